/*
 * Maps the Java ad type to a C# interface. Each member's Register entry gives the Java method
 * name, its JNI signature, and the IAdInvoker handler that routes calls across the boundary.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads {
	[Register ("com/google/ads/Ad", "", "Com.Google.Ads.IAdInvoker")]
	public partial interface IAd : IJavaObject
	{

		bool IsReady {
			// The signature ()Z means the method takes no arguments and returns a Java boolean.
			[Register ("isReady", "()Z", "GetIsReadyHandler:Com.Google.Ads.IAdInvoker, AdMobAndroidBinding")]
			get; 
		}

		[Register ("loadAd", "(Lcom/google/ads/AdRequest;)V", "GetLoadAd_Lcom_google_ads_AdRequest_Handler:Com.Google.Ads.IAdInvoker, AdMobAndroidBinding")]
		void LoadAd (AdRequest p0);

		[Register ("setAdListener", "(Lcom/google/ads/AdListener;)V", "GetSetAdListener_Lcom_google_ads_AdListener_Handler:Com.Google.Ads.IAdInvoker, AdMobAndroidBinding")]
		void SetAdListener (IAdListener p0);

		[Register ("stopLoading", "()V", "GetStopLoadingHandler:Com.Google.Ads.IAdInvoker, AdMobAndroidBinding")]
		void StopLoading ();
	}

}
