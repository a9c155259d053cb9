/*
 * Declares the single destroy call shared by the custom-event banner and interstitial interfaces,
 * which both extend this one.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads.Mediation.Customevent {
	[Register ("com/google/ads/mediation/customevent/CustomEvent", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventInvoker")]
	public partial interface ICustomEvent : IJavaObject
	{

		[Register ("destroy", "()V", "GetDestroyHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventInvoker, AdMobAndroidBinding")]
		void Destroy ();
	}

}
