/*
 * Mirrors the Java listener for ad events as a C# interface, and every callback takes the IAd it
 * concerns. Each Register entry names the Java method, its JNI signature and the
 * IAdListenerInvoker handler.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads {
	[Register ("com/google/ads/AdListener", "", "Com.Google.Ads.IAdListenerInvoker")]
	public partial interface IAdListener : IJavaObject
	{

		[Register ("onDismissScreen", "(Lcom/google/ads/Ad;)V", "GetOnDismissScreen_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, AdMobAndroidBinding")]
		void OnDismissScreen (IAd p0);

		/// <summary>
		/// The JNI signature uses AdRequest$ErrorCode, the nested Java type that appears in C# as
		/// AdRequest.ErrorCode.
		/// </summary>
		[Register ("onFailedToReceiveAd", "(Lcom/google/ads/Ad;Lcom/google/ads/AdRequest$ErrorCode;)V", "GetOnFailedToReceiveAd_Lcom_google_ads_Ad_Lcom_google_ads_AdRequest_ErrorCode_Handler:Com.Google.Ads.IAdListenerInvoker, AdMobAndroidBinding")]
		void OnFailedToReceiveAd (IAd p0, AdRequest.ErrorCode p1);

		[Register ("onLeaveApplication", "(Lcom/google/ads/Ad;)V", "GetOnLeaveApplication_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, AdMobAndroidBinding")]
		void OnLeaveApplication (IAd p0);

		[Register ("onPresentScreen", "(Lcom/google/ads/Ad;)V", "GetOnPresentScreen_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, AdMobAndroidBinding")]
		void OnPresentScreen (IAd p0);

		[Register ("onReceiveAd", "(Lcom/google/ads/Ad;)V", "GetOnReceiveAd_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, AdMobAndroidBinding")]
		void OnReceiveAd (IAd p0);
	}

}
