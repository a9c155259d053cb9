/*
 * Lets C# code drive a Java object implementing com/ralvato/soma/internal/HttpConnectorInterface
 * through IHttpConnectorInterface, and sends Java calls on that interface back to managed code. It
 * covers asynchronous loads, a synchronous banner load that returns a ReceivedBannerInterface, and
 * the registration of a ConnectionListenerInterface. That listener is wrapped by the invoker in
 * the first file. The constructor validates the handle and caches a global class reference before
 * any method ID is looked up. Each managed method resolves its ID lazily on that class. String
 * arguments become Java local references that are deleted right after the call.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Com.Ralvato.Soma.Internal;

namespace Com.Ralvato.Soma.Internal {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.ralvato.soma.internal']/interface[@name='HttpConnectorInterface']"
	[Register ("com/ralvato/soma/internal/HttpConnectorInterface", DoNotGenerateAcw=true)]
	internal class IHttpConnectorInterfaceInvoker : Java.Lang.Object, IHttpConnectorInterface {

		/// <summary>
		/// Shared class handle used only by Validate to reject handles that do not implement the
		/// Java interface.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/internal/HttpConnectorInterface");
		IntPtr class_ref;

		public static new IHttpConnectorInterface GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IHttpConnectorInterface> (handle, transfer);
		}
		static IntPtr Validate (IntPtr handle)
		{
			// The check runs before the base constructor stores the handle, so a mismatch fails
			// with InvalidCastException and leaves no partly built wrapper.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.internal.HttpConnectorInterface"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Clearing the field makes a repeated Dispose a no-op for the class reference.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IHttpConnectorInterfaceInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// A local reference cannot outlive the current JNI frame, so it is copied into a
			// global reference that lasts until Dispose; then the local one is freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return this.class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IHttpConnectorInterfaceInvoker); }
		}

		static Delegate cb_asyncLoadBeacons;
#pragma warning disable 0169
		static Delegate GetAsyncLoadBeaconsHandler ()
		{
			// The delegate is created lazily and cached statically, so all instances share one
			// callback object.
			if (cb_asyncLoadBeacons == null)
				cb_asyncLoadBeacons = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_AsyncLoadBeacons);
			return cb_asyncLoadBeacons;
		}

		static void n_AsyncLoadBeacons (IntPtr jnienv, IntPtr native__this)
		{
			IHttpConnectorInterface __this = global::Java.Lang.Object.GetObject<IHttpConnectorInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadBeacons ();
		}
#pragma warning restore 0169

		IntPtr id_asyncLoadBeacons;
		public unsafe void AsyncLoadBeacons ()
		{
			// The cached ID stays IntPtr.Zero until the first call resolves it against the
			// signature with no arguments and a void result.
			if (id_asyncLoadBeacons == IntPtr.Zero)
				id_asyncLoadBeacons = JNIEnv.GetMethodID (class_ref, "asyncLoadBeacons", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_asyncLoadBeacons);
		}

		static Delegate cb_asyncLoadNewBanner_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAsyncLoadNewBanner_Ljava_lang_String_Handler ()
		{
			if (cb_asyncLoadNewBanner_Ljava_lang_String_ == null)
				cb_asyncLoadNewBanner_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AsyncLoadNewBanner_Ljava_lang_String_);
			return cb_asyncLoadNewBanner_Ljava_lang_String_;
		}

		static void n_AsyncLoadNewBanner_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			IHttpConnectorInterface __this = global::Java.Lang.Object.GetObject<IHttpConnectorInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			// The Java string is copied into a managed string without taking its reference, which
			// stays with the Java caller.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadNewBanner (p0);
		}
#pragma warning restore 0169

		IntPtr id_asyncLoadNewBanner_Ljava_lang_String_;
		public unsafe void AsyncLoadNewBanner (string p0)
		{
			if (id_asyncLoadNewBanner_Ljava_lang_String_ == IntPtr.Zero)
				id_asyncLoadNewBanner_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "asyncLoadNewBanner", "(Ljava/lang/String;)V");
			// NewString creates a Java string as a local reference owned by this method; it is
			// deleted after the call so that repeated calls do not pile up local references.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JNIEnv.CallVoidMethod  (Handle, id_asyncLoadNewBanner_Ljava_lang_String_, new JValue[] { new JValue (native_p0) });
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_loadNewBanner_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetLoadNewBanner_Ljava_lang_String_Handler ()
		{
			if (cb_loadNewBanner_Ljava_lang_String_ == null)
				cb_loadNewBanner_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_LoadNewBanner_Ljava_lang_String_);
			return cb_loadNewBanner_Ljava_lang_String_;
		}

		static IntPtr n_LoadNewBanner_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			IHttpConnectorInterface __this = global::Java.Lang.Object.GetObject<IHttpConnectorInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle turns the managed result into a fresh local reference, which the
			// Java caller receives as the return value.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.LoadNewBanner (p0));
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_loadNewBanner_Ljava_lang_String_;
		public unsafe global::Com.Ralvato.Soma.IReceivedBannerInterface LoadNewBanner (string p0)
		{
			if (id_loadNewBanner_Ljava_lang_String_ == IntPtr.Zero)
				id_loadNewBanner_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "loadNewBanner", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// TransferLocalRef hands the returned local reference to the wrapper that GetObject
			// produces, so only the argument string needs an explicit delete afterwards.
			global::Com.Ralvato.Soma.IReceivedBannerInterface __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_loadNewBanner_Ljava_lang_String_, new JValue[] { new JValue (native_p0) }), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static Delegate cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_;
#pragma warning disable 0169
		static Delegate GetSetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_Handler ()
		{
			if (cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ == null)
				cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_);
			return cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_;
		}

		static void n_SetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			IHttpConnectorInterface __this = global::Java.Lang.Object.GetObject<IHttpConnectorInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			// The listener argument is looked up as a managed IConnectionListenerInterface without
			// taking ownership of its handle.
			global::Com.Ralvato.Soma.Internal.IConnectionListenerInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.IConnectionListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetConnectionListener (p0);
		}
#pragma warning restore 0169

		IntPtr id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_;
		public unsafe void SetConnectionListener (global::Com.Ralvato.Soma.Internal.IConnectionListenerInterface p0)
		{
			if (id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ == IntPtr.Zero)
				id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ = JNIEnv.GetMethodID (class_ref, "setConnectionListener", "(Lcom/ralvato/soma/internal/ConnectionListenerInterface;)V");
			// The listener is passed as a JValue wrapping its Java handle; callbacks then arrive
			// through the listener's own interface methods.
			JNIEnv.CallVoidMethod  (Handle, id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_, new JValue[] { new JValue (p0) });
		}

	}

}
