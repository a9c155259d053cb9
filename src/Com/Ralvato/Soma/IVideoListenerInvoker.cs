/*
 * Wraps a Java object implementing com.ralvato.soma.VideoListener so managed code can call it
 * through JNI. OnVideoFinished and OnVideoPrepared each look up their Java method ID once and then
 * invoke it. In the other direction, the static n_ methods turn a native call into a call on the
 * managed IVideoListener bound to the handle. Their delegates are built once by the Get...Handler
 * methods. The constructor rejects handles of the wrong type and keeps a global class reference
 * until Dispose.
 */
using System;

using Android.Runtime;

namespace Com.Ralvato.Soma
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.ralvato.soma']/interface[@name='VideoListener']"
	[global::Android.Runtime.Register ("com/ralvato/soma/VideoListener", DoNotGenerateAcw=true)]
	internal class IVideoListenerInvoker : global::Java.Lang.Object, global::Com.Ralvato.Soma.IVideoListener {
		/// <summary>
		/// Global reference to the wrapped object's runtime class. It is used for method-ID lookups
		/// and as ThresholdClass, is owned by this instance and is deleted in Dispose.
		/// </summary>
		IntPtr class_ref;
		
		public static global::Com.Ralvato.Soma.IVideoListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor. A handle whose object is not a VideoListener therefore
		/// fails with InvalidCastException, naming its real class, before any wrapper is built.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.VideoListener"));
			return handle;
		}
		
		protected override void Dispose (bool disposing)
		{
			// Zeroing after deletion keeps a repeated Dispose from deleting the same global
			// reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IVideoListenerInvoker (IntPtr handle, JniHandleOwnership transfer)
			: base (Validate (handle), transfer)
		{
			// The class is returned as a local reference, which is valid only in the current JNI
			// frame. It is promoted to a global reference and the local one is freed, since
			// class_ref must outlive this constructor.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_;
		static Delegate GetOnVideoFinished_Lcom_ralvato_soma_VideoInterface_Handler ()
		{
			// Built on the first call and cached in a static field, so every later call returns
			// the same delegate instance.
			if (cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ == null)
				cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnVideoFinished_Lcom_ralvato_soma_VideoInterface_);
			return cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_;
		}

		static void n_OnVideoFinished_Lcom_ralvato_soma_VideoInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Both handles are borrowed (DoNotTransfer), so the managed wrappers take no ownership
			// of them before the call is dispatched.
			global::Com.Ralvato.Soma.IVideoListener __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoListener> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IVideoInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnVideoFinished (p0);
		}

		IntPtr id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_;
		public void OnVideoFinished (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			// Resolved once per instance from class_ref using the signature that takes a
			// VideoInterface and returns void; later calls reuse the cached ID.
			if (id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ == IntPtr.Zero)
				id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ = JNIEnv.GetMethodID (class_ref, "onVideoFinished", "(Lcom/ralvato/soma/VideoInterface;)V");
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_, new JValue (p0));
		}

		static Delegate cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_;
		static Delegate GetOnVideoPrepared_Lcom_ralvato_soma_VideoInterface_Handler ()
		{
			if (cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ == null)
				cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnVideoPrepared_Lcom_ralvato_soma_VideoInterface_);
			return cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_;
		}

		static void n_OnVideoPrepared_Lcom_ralvato_soma_VideoInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Same borrowed-handle dispatch as the finished callback, routed to OnVideoPrepared.
			global::Com.Ralvato.Soma.IVideoListener __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoListener> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IVideoInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnVideoPrepared (p0);
		}

		IntPtr id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_;
		public void OnVideoPrepared (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			// Same per-instance method-ID caching as OnVideoFinished, for onVideoPrepared.
			if (id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ == IntPtr.Zero)
				id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ = JNIEnv.GetMethodID (class_ref, "onVideoPrepared", "(Lcom/ralvato/soma/VideoInterface;)V");
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_, new JValue (p0));
		}
		
		/// <summary>
		/// Loaded once at type initialization; in this class only Validate uses it, for the
		/// instance check.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/VideoListener");

		/// <summary>
		/// Hands the base class the wrapped object's runtime class rather than the interface class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return this.class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IVideoListenerInvoker); }
		}
		
	}
}
