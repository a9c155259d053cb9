using System;
using Android.Runtime;

namespace Com.Google.Ads.Mediation {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads.mediation']/class[@name='MediationAdRequest']"
	/// <summary>
	/// The request details a mediation adapter receives with each banner or interstitial request.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/ads/mediation/MediationAdRequest", DoNotGenerateAcw=true)]
	public class MediationAdRequest : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/ads/mediation/MediationAdRequest", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (MediationAdRequest); }
		}

		protected MediationAdRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
