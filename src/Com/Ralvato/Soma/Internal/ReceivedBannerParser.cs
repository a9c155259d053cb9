/*
 * Lets managed code use a Java parser class through JNI. Managed callers invoke DoParsing with
 * either a stream or a string, and the call is forwarded to the Java doParsing method, whose
 * result comes back wrapped as an IReceivedBannerInterface. Calls from Java go the other way: they
 * reach the n_ handlers through the handler names in the Register attributes, which unwrap the
 * arguments and call the managed DoParsing. The class handle, method IDs and handler delegates are
 * looked up once and cached in static fields shared by all instances.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal {
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/ReceivedBannerParser", DoNotGenerateAcw=true)]
	public class ReceivedBannerParser : global::Java.Lang.Object, global::Com.Ralvato.Soma.Internal.IXmlParserInterface {
		[global::Android.Runtime.Register ("TAG")]
		public const string Tag = (string) "SOMA_PARSER";
		/// <summary>
		/// Filled in by FindClass through the ref argument on first access of class_ref, so later
		/// lookups reuse the same class handle.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/ReceivedBannerParser", ref java_class_handle);
			}
		}

		/// <summary>
		/// Compared against GetType() in each DoParsing overload to choose between a virtual and a
		/// nonvirtual Java call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ReceivedBannerParser); }
		}

		/// <summary>
		/// Used when wrapping a Java object that already exists; transfer decides whether this
		/// wrapper takes ownership of the reference.
		/// </summary>
		protected ReceivedBannerParser (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor;
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe ReceivedBannerParser ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle set before this body runs means a Java peer already exists, so no second
			// Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			try {

				// A managed subclass needs an instance of its own Java counterpart, so
				// CreateInstance builds it from the runtime type rather than from this class.
				if (GetType () != typeof (ReceivedBannerParser)) {
					SetHandle (JNIEnv.CreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
					return;
				}


				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (JNIEnv.NewObject (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_doParsing_Ljava_io_InputStream_;
		#pragma warning disable 0169
		/// <summary>
		/// The delegate is built on first request and reused, so each later Java call costs no new
		/// allocation.
		/// </summary>
		static Delegate GetDoParsing_Ljava_io_InputStream_Handler ()
		{
			if (cb_doParsing_Ljava_io_InputStream_ == null)
				cb_doParsing_Ljava_io_InputStream_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_DoParsing_Ljava_io_InputStream_);
			return cb_doParsing_Ljava_io_InputStream_;
		}

		static IntPtr n_DoParsing_Ljava_io_InputStream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBannerParser __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBannerParser> (native__this, JniHandleOwnership.DoNotTransfer);
			// Both arguments are borrowed from the Java caller (DoNotTransfer), so releasing them
			// here would invalidate the caller's references.
			global::System.IO.Stream p0 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed result is converted to a local reference, which is what the Java side
			// receives as its return value.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.DoParsing (p0));
			return __ret;
		}
		#pragma warning restore 0169

		static IntPtr id_doParsing_Ljava_io_InputStream_;
		[global::Android.Runtime.Register ("doParsing", "(Ljava/io/InputStream;)Lcom/ralvato/soma/ReceivedBannerInterface;", "GetDoParsing_Ljava_io_InputStream_Handler")]
		public virtual unsafe global::Com.Ralvato.Soma.IReceivedBannerInterface DoParsing (global::System.IO.Stream p0)
		{
			if (id_doParsing_Ljava_io_InputStream_ == IntPtr.Zero)
				id_doParsing_Ljava_io_InputStream_ = JNIEnv.GetMethodID (class_ref, "doParsing", "(Ljava/io/InputStream;)Lcom/ralvato/soma/ReceivedBannerInterface;");
			// The managed stream is adapted into a Java InputStream local reference, which is
			// freed after the call.
			IntPtr native_p0 = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (p0);
			global::Com.Ralvato.Soma.IReceivedBannerInterface __ret;
				// For an exact instance, a normal virtual call is made. For a managed subclass,
				// the Java method is called nonvirtually, so Java does not dispatch back into the
				// subclass override and recurse.
				if (GetType () == ThresholdType)
					__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_doParsing_Ljava_io_InputStream_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				else
					__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_doParsing_Ljava_io_InputStream_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			// Only the argument reference is freed here; the returned reference was already handed
			// to the wrapper by TransferLocalRef.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static Delegate cb_doParsing_Ljava_lang_String_;
		#pragma warning disable 0169
		static Delegate GetDoParsing_Ljava_lang_String_Handler ()
		{
			if (cb_doParsing_Ljava_lang_String_ == null)
				cb_doParsing_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_DoParsing_Ljava_lang_String_);
			return cb_doParsing_Ljava_lang_String_;
		}

		static IntPtr n_DoParsing_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBannerParser __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBannerParser> (native__this, JniHandleOwnership.DoNotTransfer);
			// The Java string is copied into a managed string, borrowing the caller's reference.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.DoParsing (p0));
			return __ret;
		}
		#pragma warning restore 0169

		static IntPtr id_doParsing_Ljava_lang_String_;
		[global::Android.Runtime.Register ("doParsing", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;", "GetDoParsing_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Ralvato.Soma.IReceivedBannerInterface DoParsing (string p0)
		{
			if (id_doParsing_Ljava_lang_String_ == IntPtr.Zero)
				id_doParsing_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "doParsing", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;");
			// A new Java string local reference is created for the call and deleted once it
			// returns.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.IReceivedBannerInterface __ret;
				if (GetType () == ThresholdType)
					__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_doParsing_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				else
					__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_doParsing_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

	}
}
