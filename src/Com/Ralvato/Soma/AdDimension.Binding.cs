using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	/// <summary>
	/// Managed view of the Java enum com.ralvato.soma.AdDimension, the banner size an AdSettings
	/// asks for.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/AdDimension", DoNotGenerateAcw=true)]
	public sealed partial class AdDimension : global::Java.Lang.Enum {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/AdDimension", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdDimension); }
		}

		internal AdDimension (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
