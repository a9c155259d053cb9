/*
 * Binds a Java listener with two void callbacks, each of which receives the IAd concerned. An
 * implementer must supply both, since the interface declares no default bodies.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads {
	[Register ("com/google/ads/SwipeableAdListener", "", "Com.Google.Ads.ISwipeableAdListenerInvoker")]
	public partial interface ISwipeableAdListener : IJavaObject
	{

		[Register ("onAdActivated", "(Lcom/google/ads/Ad;)V", "GetOnAdActivated_Lcom_google_ads_Ad_Handler:Com.Google.Ads.ISwipeableAdListenerInvoker, AdMobAndroidBinding")]
		void OnAdActivated (IAd p0);

		[Register ("onAdDeactivated", "(Lcom/google/ads/Ad;)V", "GetOnAdDeactivated_Lcom_google_ads_Ad_Handler:Com.Google.Ads.ISwipeableAdListenerInvoker, AdMobAndroidBinding")]
		void OnAdDeactivated (IAd p0);
	}

}
