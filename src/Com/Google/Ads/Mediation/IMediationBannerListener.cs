/*
 * Binds the Java listener that a banner adapter reports to. Every callback takes the
 * IMediationBannerAdapter that raised it, so an implementation can tell which adapter is
 * reporting. Each Register entry names a handler on IMediationBannerListenerInvoker in the
 * AdMobAndroidBinding assembly.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationBannerListener", "", "Com.Google.Ads.Mediation.IMediationBannerListenerInvoker")]
	public partial interface IMediationBannerListener : IJavaObject
	{

		/// <summary>
		/// This callback is banner-only: the interstitial listener declares no onClick counterpart.
		/// </summary>
		[Register ("onClick", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnClick_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, AdMobAndroidBinding")]
		void OnClick (IMediationBannerAdapter p0);

		[Register ("onDismissScreen", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnDismissScreen_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, AdMobAndroidBinding")]
		void OnDismissScreen (IMediationBannerAdapter p0);

		/// <summary>
		/// The only callback with a second argument, an AdRequest.ErrorCode, which matches the
		/// nested Java type AdRequest$ErrorCode in its signature.
		/// </summary>
		[Register ("onFailedToReceiveAd", "(Lcom/google/ads/mediation/MediationBannerAdapter;Lcom/google/ads/AdRequest$ErrorCode;)V", "GetOnFailedToReceiveAd_Lcom_google_ads_mediation_MediationBannerAdapter_Lcom_google_ads_AdRequest_ErrorCode_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, AdMobAndroidBinding")]
		void OnFailedToReceiveAd (IMediationBannerAdapter p0, AdRequest.ErrorCode p1);

		[Register ("onLeaveApplication", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnLeaveApplication_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, AdMobAndroidBinding")]
		void OnLeaveApplication (IMediationBannerAdapter p0);

		[Register ("onPresentScreen", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnPresentScreen_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, AdMobAndroidBinding")]
		void OnPresentScreen (IMediationBannerAdapter p0);

		/// <summary>
		/// Takes only the adapter, unlike the custom-event banner listener's version, which passes
		/// a View directly. Here the View is reachable through the adapter's BannerView getter.
		/// </summary>
		[Register ("onReceivedAd", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnReceivedAd_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, AdMobAndroidBinding")]
		void OnReceivedAd (IMediationBannerAdapter p0);
	}

}
