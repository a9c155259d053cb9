/*
 * Extends ICustomEvent with the banner request, so an implementer also inherits Destroy. Results
 * are reported through the ICustomEventBannerListener passed as the first argument.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Android.App;

namespace Com.Google.Ads.Mediation.Customevent {
	[Register ("com/google/ads/mediation/customevent/CustomEventBanner", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventBannerInvoker")]
	public partial interface ICustomEventBanner : ICustomEvent
	{

		/// <summary>
		/// The seven JNI parameters map in order to the listener, the Activity, two Java strings,
		/// AdSize, MediationAdRequest and a plain java.lang.Object.
		/// </summary>
		[Register ("requestBannerAd", "(Lcom/google/ads/mediation/customevent/CustomEventBannerListener;Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Lcom/google/ads/AdSize;Lcom/google/ads/mediation/MediationAdRequest;Ljava/lang/Object;)V", "GetRequestBannerAd_Lcom_google_ads_mediation_customevent_CustomEventBannerListener_Landroid_app_Activity_Ljava_lang_String_Ljava_lang_String_Lcom_google_ads_AdSize_Lcom_google_ads_mediation_MediationAdRequest_Ljava_lang_Object_Handler:Com.Google.Ads.Mediation.Customevent.ICustomEventBannerInvoker, AdMobAndroidBinding")]
		void RequestBannerAd (ICustomEventBannerListener p0, Activity p1, string p2, string p3, AdSize p4, MediationAdRequest p5, Java.Lang.Object p6);
	}

}
