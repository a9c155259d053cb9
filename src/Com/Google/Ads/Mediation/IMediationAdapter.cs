/*
 * Base interface for the mediation banner and interstitial adapters. It exposes two Java Class
 * getters and a destroy call, which both subinterfaces inherit.
 */
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationAdapter", "", "Com.Google.Ads.Mediation.IMediationAdapterInvoker")]
	public partial interface IMediationAdapter : IJavaObject
	{

		/// <summary>
		/// Returns Java.Lang.Class, the Java reflection type named by the ()Ljava/lang/Class;
		/// signature, not a System.Type.
		/// </summary>
		Java.Lang.Class AdditionalParametersType {
			[Register ("getAdditionalParametersType", "()Ljava/lang/Class;", "GetGetAdditionalParametersTypeHandler:Com.Google.Ads.Mediation.IMediationAdapterInvoker, AdMobAndroidBinding")]
			get; 
		}

		Java.Lang.Class ServerParametersType {
			[Register ("getServerParametersType", "()Ljava/lang/Class;", "GetGetServerParametersTypeHandler:Com.Google.Ads.Mediation.IMediationAdapterInvoker, AdMobAndroidBinding")]
			get; 
		}

		[Register ("destroy", "()V", "GetDestroyHandler:Com.Google.Ads.Mediation.IMediationAdapterInvoker, AdMobAndroidBinding")]
		void Destroy ();
	}

}
