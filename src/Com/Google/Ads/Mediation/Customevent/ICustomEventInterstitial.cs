/*
 * Extends ICustomEvent with an interstitial request and a separate show call. Results of the
 * request go back through the ICustomEventInterstitialListener supplied as its first argument.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Android.App;

namespace Com.Google.Ads.Mediation.Customevent {
	[Register ("com/google/ads/mediation/customevent/CustomEventInterstitial", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialInvoker")]
	public partial interface ICustomEventInterstitial : ICustomEvent
	{

		/// <summary>
		/// Takes the same arguments in the same order as the banner request, minus the AdSize:
		/// listener, Activity, two Java strings, MediationAdRequest and a java.lang.Object.
		/// </summary>
		[Register ("requestInterstitialAd", "(Lcom/google/ads/mediation/customevent/CustomEventInterstitialListener;Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Lcom/google/ads/mediation/MediationAdRequest;Ljava/lang/Object;)V", "GetRequestInterstitialAd_Lcom_google_ads_mediation_customevent_CustomEventInterstitialListener_Landroid_app_Activity_Ljava_lang_String_Ljava_lang_String_Lcom_google_ads_mediation_MediationAdRequest_Ljava_lang_Object_Handler:Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialInvoker, AdMobAndroidBinding")]
		void RequestInterstitialAd (ICustomEventInterstitialListener p0, Activity p1, string p2, string p3, MediationAdRequest p4, Java.Lang.Object p5);

		/// <summary>
		/// Takes no arguments and returns void, as its ()V signature shows.
		/// </summary>
		[Register ("showInterstitial", "()V", "GetShowInterstitialHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialInvoker, AdMobAndroidBinding")]
		void ShowInterstitial ();
	}

}
