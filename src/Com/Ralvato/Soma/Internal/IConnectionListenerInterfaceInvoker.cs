/*
 * Lets C# code call a Java object that implements
 * com/ralvato/soma/internal/ConnectionListenerInterface through IConnectionListenerInterface, and
 * routes Java calls on that interface to a managed implementation. The constructor checks the
 * handle against the interface and keeps a global reference to the object's runtime class.
 * BannerDownloadComplete resolves its method ID on that class the first time it is called, then
 * makes a void JNI call. In the other direction, the static n_ handler finds the managed peers for
 * the Java receiver and argument and forwards the call. Dispose releases the class reference.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Com.Ralvato.Soma;

namespace Com.Ralvato.Soma.Internal {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.ralvato.soma.internal']/interface[@name='ConnectionListenerInterface']"
	[Register ("com/ralvato/soma/internal/ConnectionListenerInterface", DoNotGenerateAcw=true)]
	internal class IConnectionListenerInterfaceInvoker : Java.Lang.Object, IConnectionListenerInterface {

		/// <summary>
		/// Resolved once, during type initialization, and shared by every instance; Validate tests
		/// incoming handles against it.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/internal/ConnectionListenerInterface");
		/// <summary>
		/// Global reference to the wrapped object's actual class, owned by this instance; method
		/// IDs are looked up on it, and Dispose releases it.
		/// </summary>
		IntPtr class_ref;

		public static new IConnectionListenerInterface GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IConnectionListenerInterface> (handle, transfer);
		}
		/// <summary>
		/// Runs before the base constructor takes the handle, so an object of the wrong Java type
		/// throws InvalidCastException before any wrapper exists.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.internal.ConnectionListenerInterface"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing the field after the delete means a second Dispose call skips the delete
			// instead of freeing the same global reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IConnectionListenerInterfaceInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local reference from GetObjectClass is valid only in the current JNI frame, so
			// it is promoted to a global reference and the local one is deleted at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return this.class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IConnectionListenerInterfaceInvoker); }
		}

		static Delegate cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_;
#pragma warning disable 0169
		static Delegate GetBannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_Handler ()
		{
			// The delegate is built on the first request and cached in the static field, so later
			// requests reuse the same instance.
			if (cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ == null)
				cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_BannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_);
			return cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_;
		}

		static void n_BannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer leaves ownership of both incoming handles with the Java caller; only
			// managed peers are looked up, and nothing is freed here.
			IConnectionListenerInterface __this = global::Java.Lang.Object.GetObject<IConnectionListenerInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IReceivedBannerInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.BannerDownloadComplete (p0);
		}
#pragma warning restore 0169

		IntPtr id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_;
		public unsafe void BannerDownloadComplete (global::Com.Ralvato.Soma.IReceivedBannerInterface p0)
		{
			// IntPtr.Zero marks an unresolved ID; the lookup happens once per instance, using the
			// signature for one ReceivedBannerInterface argument and a void result.
			if (id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ == IntPtr.Zero)
				id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNIEnv.GetMethodID (class_ref, "bannerDownloadComplete", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V");
			JNIEnv.CallVoidMethod  (Handle, id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue[] { new JValue (p0) });
		}

	}

}
