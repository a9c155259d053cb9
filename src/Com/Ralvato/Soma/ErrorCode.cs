/*
 * Managed peer of the Java enum ErrorCode, exposing its NO_ERROR constant as the static property
 * NoError.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	/// <summary>
	/// Managed view of the Java enum com.ralvato.soma.ErrorCode: why a banner request failed, or
	/// NoError.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/ErrorCode", DoNotGenerateAcw=true)]
	public sealed class ErrorCode : global::Java.Lang.Enum {
		static IntPtr NO_ERROR_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("NO_ERROR")]
		public static global::Com.Ralvato.Soma.ErrorCode NoError {
			get {
				// The field ID is found once, but the constant itself is read from Java on every
				// access of NoError.
				if (NO_ERROR_jfieldId == IntPtr.Zero)
					NO_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NO_ERROR", "Lcom/ralvato/soma/ErrorCode;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NO_ERROR_jfieldId);
				// Takes over the local reference; GetObject returns the managed peer for the enum
				// constant.
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.ErrorCode> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/ErrorCode", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ErrorCode); }
		}

		/// <summary>
		/// Internal, so values come from Java constants such as NoError rather than from managed
		/// construction.
		/// </summary>
		internal ErrorCode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
