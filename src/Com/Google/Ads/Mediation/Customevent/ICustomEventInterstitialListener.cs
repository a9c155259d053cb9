/*
 * Extends ICustomEventListener with one parameterless onReceivedAd. This variant carries no View,
 * unlike the banner listener's, so its JNI signature is just ()V.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads.Mediation.Customevent {
	[Register ("com/google/ads/mediation/customevent/CustomEventInterstitialListener", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialListenerInvoker")]
	public partial interface ICustomEventInterstitialListener : ICustomEventListener
	{

		[Register ("onReceivedAd", "()V", "GetOnReceivedAdHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialListenerInvoker, AdMobAndroidBinding")]
		void OnReceivedAd ();
	}

}
