/*
 * Extends IMediationAdapter with an interstitial request and a parameterless show call. Request
 * results flow back through the IMediationInterstitialListener passed as the first argument, and
 * the inherited Destroy remains part of the contract.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Android.App;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationInterstitialAdapter", "", "Com.Google.Ads.Mediation.IMediationInterstitialAdapterInvoker")]
	public partial interface IMediationInterstitialAdapter : IMediationAdapter
	{

		/// <summary>
		/// Has the same shape as the banner request without AdSize. In Java, p2 and p4 are
		/// MediationServerParameters and NetworkExtras, but here they are typed as
		/// Java.Lang.Object.
		/// </summary>
		[Register ("requestInterstitialAd", "(Lcom/google/ads/mediation/MediationInterstitialListener;Landroid/app/Activity;Lcom/google/ads/mediation/MediationServerParameters;Lcom/google/ads/mediation/MediationAdRequest;Lcom/google/ads/mediation/NetworkExtras;)V", "GetRequestInterstitialAd_Lcom_google_ads_mediation_MediationInterstitialListener_Landroid_app_Activity_Lcom_google_ads_mediation_MediationServerParameters_Lcom_google_ads_mediation_MediationAdRequest_Lcom_google_ads_mediation_NetworkExtras_Handler:Com.Google.Ads.Mediation.IMediationInterstitialAdapterInvoker, AdMobAndroidBinding")]
		void RequestInterstitialAd (IMediationInterstitialListener p0, Activity p1, Java.Lang.Object p2, MediationAdRequest p3, Java.Lang.Object p4);

		[Register ("showInterstitial", "()V", "GetShowInterstitialHandler:Com.Google.Ads.Mediation.IMediationInterstitialAdapterInvoker, AdMobAndroidBinding")]
		void ShowInterstitial ();
	}

}
