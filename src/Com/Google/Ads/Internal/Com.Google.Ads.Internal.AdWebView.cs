using System;
using Android.Runtime;

namespace Com.Google.Ads.Internal {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads.internal']/class[@name='AdWebView']"
	/// <summary>
	/// The WebView an ad is rendered in; ActivationOverlay builds on it.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/ads/internal/AdWebView", DoNotGenerateAcw=true)]
	public class AdWebView : global::Android.Webkit.WebView {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/ads/internal/AdWebView", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdWebView); }
		}

		protected AdWebView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
