/*
 * Lets C# code call a Java object implementing com/ralvato/soma/internal/XmlParserInterface
 * through IXmlParserInterface, and routes Java calls back to a managed implementation. Both
 * operations share the Java name doParsing: one takes a stream and one takes a string, and both
 * yield a ReceivedBannerInterface. Each overload therefore keeps its own callback delegate and
 * method ID, told apart by JNI signature. The constructor validates the handle and caches a global
 * class reference, which the method lookups depend on. Dispose releases that reference.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;
using Com.Ralvato.Soma.Internal;

namespace Com.Ralvato.Soma.Internal {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.ralvato.soma.internal']/interface[@name='XmlParserInterface']"
	[Register ("com/ralvato/soma/internal/XmlParserInterface", DoNotGenerateAcw=true)]
	internal class IXmlParserInterfaceInvoker : Java.Lang.Object, IXmlParserInterface {

		/// <summary>
		/// Class handle resolved once per type; Validate uses it to refuse objects that are not
		/// XmlParserInterface implementations.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/internal/XmlParserInterface");
		IntPtr class_ref;

		public static new IXmlParserInterface GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IXmlParserInterface> (handle, transfer);
		}
		static IntPtr Validate (IntPtr handle)
		{
			// Throws InvalidCastException, naming the actual Java class, before the base
			// constructor can adopt a handle of the wrong type.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.internal.XmlParserInterface"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// After the global reference is deleted, the field is reset so that a later Dispose
			// does not delete it again.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IXmlParserInterfaceInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The object's class arrives as a frame-scoped local reference, so it is promoted to a
			// global reference for this instance's lifetime before the local one is deleted.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return this.class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IXmlParserInterfaceInvoker); }
		}

		static Delegate cb_doParsing_Ljava_io_InputStream_;
#pragma warning disable 0169
		static Delegate GetDoParsing_Ljava_io_InputStream_Handler ()
		{
			// The delegate is built on first use and then reused from the static field.
			if (cb_doParsing_Ljava_io_InputStream_ == null)
				cb_doParsing_Ljava_io_InputStream_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_DoParsing_Ljava_io_InputStream_);
			return cb_doParsing_Ljava_io_InputStream_;
		}

		static IntPtr n_DoParsing_Ljava_io_InputStream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			IXmlParserInterface __this = global::Java.Lang.Object.GetObject<IXmlParserInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			// InputStreamInvoker wraps the incoming Java InputStream as a System.IO.Stream, while
			// the Java caller keeps ownership of the handle.
			global::System.IO.Stream p0 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.DoParsing (p0));
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_doParsing_Ljava_io_InputStream_;
		public unsafe global::Com.Ralvato.Soma.IReceivedBannerInterface DoParsing (global::System.IO.Stream p0)
		{
			// The signature string is what separates this lookup from the string overload below,
			// which has the same Java name.
			if (id_doParsing_Ljava_io_InputStream_ == IntPtr.Zero)
				id_doParsing_Ljava_io_InputStream_ = JNIEnv.GetMethodID (class_ref, "doParsing", "(Ljava/io/InputStream;)Lcom/ralvato/soma/ReceivedBannerInterface;");
			// InputStreamAdapter exposes the managed stream to Java as an InputStream local
			// reference; it is deleted once the call returns.
			IntPtr native_p0 = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (p0);
			// The returned Java object is adopted by its managed wrapper through TransferLocalRef,
			// so it is not deleted separately.
			global::Com.Ralvato.Soma.IReceivedBannerInterface __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_doParsing_Ljava_io_InputStream_, new JValue[] { new JValue (native_p0) }), JniHandleOwnership.TransferLocalRef);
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
			IXmlParserInterface __this = global::Java.Lang.Object.GetObject<IXmlParserInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			// The Java string is copied into a managed string without taking over its reference.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.DoParsing (p0));
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_doParsing_Ljava_lang_String_;
		public unsafe global::Com.Ralvato.Soma.IReceivedBannerInterface DoParsing (string p0)
		{
			if (id_doParsing_Ljava_lang_String_ == IntPtr.Zero)
				id_doParsing_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "doParsing", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;");
			// The managed string becomes a Java local reference for the duration of the call and
			// is freed right after the result has been wrapped.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.IReceivedBannerInterface __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_doParsing_Ljava_lang_String_, new JValue[] { new JValue (native_p0) }), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

	}

}
