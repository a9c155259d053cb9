using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma']/class[@name='UserSettings']"
	/// <summary>
	/// Targeting details of the user that a downloader sends with its requests.
	/// </summary>
	[global::Android.Runtime.Register ("com/ralvato/soma/UserSettings", DoNotGenerateAcw=true)]
	public class UserSettings : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/UserSettings", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (UserSettings); }
		}

		protected UserSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
