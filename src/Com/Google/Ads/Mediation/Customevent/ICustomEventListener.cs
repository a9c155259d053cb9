/*
 * Holds the four callbacks shared by the banner and interstitial custom-event listeners, which
 * both extend it. Every method here has the JNI signature ()V, so no ad object or error code is
 * passed, unlike the IAdListener callbacks.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads.Mediation.Customevent {
	[Register ("com/google/ads/mediation/customevent/CustomEventListener", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker")]
	public partial interface ICustomEventListener : IJavaObject
	{

		[Register ("onDismissScreen", "()V", "GetOnDismissScreenHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, AdMobAndroidBinding")]
		void OnDismissScreen ();

		/// <summary>
		/// No error code is carried here, unlike onFailedToReceiveAd in the mediation listeners.
		/// </summary>
		[Register ("onFailedToReceiveAd", "()V", "GetOnFailedToReceiveAdHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, AdMobAndroidBinding")]
		void OnFailedToReceiveAd ();

		[Register ("onLeaveApplication", "()V", "GetOnLeaveApplicationHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, AdMobAndroidBinding")]
		void OnLeaveApplication ();

		[Register ("onPresentScreen", "()V", "GetOnPresentScreenHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, AdMobAndroidBinding")]
		void OnPresentScreen ();
	}

}
