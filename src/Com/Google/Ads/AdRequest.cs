/*
 * Managed peer of the Java AdRequest, with a no-argument constructor, plus a peer for the nested
 * ErrorCode enum. Each of the two classes keeps its own Java class handle, so the outer and the
 * nested class_ref look up different Java classes.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']/class[@name='AdRequest']"
	[global::Android.Runtime.Register ("com/google/ads/AdRequest", DoNotGenerateAcw=true)]
	public class AdRequest : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/ads/AdRequest", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdRequest); }
		}

		/// <summary>
		/// Wraps an AdRequest created on the Java side.
		/// </summary>
		protected AdRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		/// <summary>
		/// A generic request: no targeting, no test devices.
		/// </summary>
		[Register (".ctor", "()V", "")]
		public unsafe AdRequest () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle set before this body runs means a Java object already backs this peer, so
			// none is made here.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass creates its own Java type instead of calling the AdRequest
			// constructor, and its handle is set before returning.
			if (GetType () != typeof (AdRequest)) {
				SetHandle (global::Android.Runtime.JNIEnv.CreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
				return;
			}

			// The constructor ID is looked up once and reused for every later plain AdRequest.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (global::Android.Runtime.JNIEnv.NewObject (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']/class[@name='AdRequest.ErrorCode']"
		/// <summary>
		/// Why a request brought no ad; handed to IAdListener.OnFailedToReceiveAd.
		/// </summary>
		[global::Android.Runtime.Register ("com/google/ads/AdRequest$ErrorCode", DoNotGenerateAcw=true)]
		public sealed class ErrorCode : global::Java.Lang.Enum {

			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/google/ads/AdRequest$ErrorCode", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ErrorCode); }
			}

			/// <summary>
			/// Internal, so code outside this assembly cannot make ErrorCode values; they are
			/// wrapped from Java enum constants.
			/// </summary>
			internal ErrorCode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}
}
