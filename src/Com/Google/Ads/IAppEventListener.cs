/*
 * Binds the Java app-event callback. Its JNI signature passes the IAd and two Java strings, which
 * reach a C# implementer as p1 and p2.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads {
	[Register ("com/google/ads/AppEventListener", "", "Com.Google.Ads.IAppEventListenerInvoker")]
	public partial interface IAppEventListener : IJavaObject
	{

		[Register ("onAppEvent", "(Lcom/google/ads/Ad;Ljava/lang/String;Ljava/lang/String;)V", "GetOnAppEvent_Lcom_google_ads_Ad_Ljava_lang_String_Ljava_lang_String_Handler:Com.Google.Ads.IAppEventListenerInvoker, AdMobAndroidBinding")]
		void OnAppEvent (IAd p0, string p1, string p2);
	}

}
