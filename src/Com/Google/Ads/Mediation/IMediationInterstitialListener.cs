/*
 * Binds the Java listener that an interstitial adapter reports to, with five callbacks that each
 * receive the IMediationInterstitialAdapter concerned. It matches the banner listener except that
 * it has no onClick.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationInterstitialListener", "", "Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker")]
	public partial interface IMediationInterstitialListener : IJavaObject
	{

		/// <summary>
		/// Each handler named after the colon, such as GetOnDismissScreen_..._Handler, is looked up
		/// on IMediationInterstitialListenerInvoker in the AdMobAndroidBinding assembly.
		/// </summary>
		[Register ("onDismissScreen", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnDismissScreen_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, AdMobAndroidBinding")]
		void OnDismissScreen (IMediationInterstitialAdapter p0);

		/// <summary>
		/// Carries an AdRequest.ErrorCode as its second argument; the JNI name AdRequest$ErrorCode
		/// marks it as a nested Java type.
		/// </summary>
		[Register ("onFailedToReceiveAd", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;Lcom/google/ads/AdRequest$ErrorCode;)V", "GetOnFailedToReceiveAd_Lcom_google_ads_mediation_MediationInterstitialAdapter_Lcom_google_ads_AdRequest_ErrorCode_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, AdMobAndroidBinding")]
		void OnFailedToReceiveAd (IMediationInterstitialAdapter p0, AdRequest.ErrorCode p1);

		[Register ("onLeaveApplication", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnLeaveApplication_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, AdMobAndroidBinding")]
		void OnLeaveApplication (IMediationInterstitialAdapter p0);

		[Register ("onPresentScreen", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnPresentScreen_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, AdMobAndroidBinding")]
		void OnPresentScreen (IMediationInterstitialAdapter p0);

		/// <summary>
		/// Takes only the adapter, because IMediationInterstitialAdapter has no View getter to
		/// match BannerView on the banner adapter.
		/// </summary>
		[Register ("onReceivedAd", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnReceivedAd_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, AdMobAndroidBinding")]
		void OnReceivedAd (IMediationInterstitialAdapter p0);
	}

}
