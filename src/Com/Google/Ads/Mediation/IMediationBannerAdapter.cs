/*
 * Extends IMediationAdapter with a banner request and a getter for an Android View. Progress is
 * reported to the IMediationBannerListener passed in, whose callbacks receive this adapter back.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Android.App;
using Android.Views;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationBannerAdapter", "", "Com.Google.Ads.Mediation.IMediationBannerAdapterInvoker")]
	public partial interface IMediationBannerAdapter : IMediationAdapter
	{

		View BannerView {
			[Register ("getBannerView", "()Landroid/view/View;", "GetGetBannerViewHandler:Com.Google.Ads.Mediation.IMediationBannerAdapterInvoker, AdMobAndroidBinding")]
			get; 
		}

		/// <summary>
		/// The JNI signature types p2 as MediationServerParameters and p5 as NetworkExtras, but
		/// both appear here as plain Java.Lang.Object. Callers therefore get no compile-time type
		/// checking of those two arguments.
		/// </summary>
		[Register ("requestBannerAd", "(Lcom/google/ads/mediation/MediationBannerListener;Landroid/app/Activity;Lcom/google/ads/mediation/MediationServerParameters;Lcom/google/ads/AdSize;Lcom/google/ads/mediation/MediationAdRequest;Lcom/google/ads/mediation/NetworkExtras;)V", "GetRequestBannerAd_Lcom_google_ads_mediation_MediationBannerListener_Landroid_app_Activity_Lcom_google_ads_mediation_MediationServerParameters_Lcom_google_ads_AdSize_Lcom_google_ads_mediation_MediationAdRequest_Lcom_google_ads_mediation_NetworkExtras_Handler:Com.Google.Ads.Mediation.IMediationBannerAdapterInvoker, AdMobAndroidBinding")]
		void RequestBannerAd (IMediationBannerListener p0, Activity p1, Java.Lang.Object p2, AdSize p3, MediationAdRequest p4, Java.Lang.Object p5);
	}

}
