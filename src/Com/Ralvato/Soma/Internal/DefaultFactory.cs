/*
 * Exposes a Java factory class to managed code, so callers can invoke its object-creating methods
 * and managed subclasses can replace them. Each instance method looks up and caches its Java
 * method ID on first use, turns its arguments into JNI values, calls into Java and wraps the
 * returned reference as a managed interface. When a managed subclass overrides one of these
 * methods, the runtime registers the matching handler delegate, and Java calls then enter through
 * the static n_ callbacks, which find the managed peer and run its override. The two static
 * methods call the Java class's getDefaultFactory and setDefaultFactory directly.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal
{

	/// <summary>
	/// <para>The application of the TemplateFactoryInterface factory pattern. The factory method used is also called DI (Dependency Injection).</para><para>
	/// </para><para>It instantiates all class instances related to the Soma SDK by itself. You can create your own DefaultFactory for modifying the behaviour of the SDK.</para><para></para><para></para>
	/// </summary>
	/// <java-name>
	/// com/ralvato/soma/internal/DefaultFactory
	/// </java-name>
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/DefaultFactory", DoNotGenerateAcw=true)]
	public class DefaultFactory : global::Java.Lang.Object {
		/// <summary>
		/// Cached JNI reference to the Java class, shared by every instance; it stays zero until
		/// the first lookup fills it.
		/// </summary>
		internal static new IntPtr java_class_handle;
		/// <summary>
		/// Passing the field by ref lets FindClass store the handle on the first call and return
		/// the cached value afterwards, so the class is looked up once.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/DefaultFactory", ref DefaultFactory.java_class_handle);
			}
		}

		/// <summary>
		/// This is the Java class that the non-virtual calls below target when the instance is a
		/// managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return DefaultFactory.class_ref; }
		}

		/// <summary>
		/// Each method compares this with GetType(): if they are equal, the object is a plain
		/// instance and the call is virtual; if they differ, the Java base body is called
		/// non-virtually so that base calls from an override do not loop back into the managed
		/// override.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (DefaultFactory); }
		}

		/// <summary>
		/// The runtime uses this to wrap an existing Java object; transfer tells the wrapper
		/// whether it takes over the given reference.
		/// </summary>
		protected DefaultFactory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public DefaultFactory () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The handle is already set when this peer is being built for a Java object that
			// already exists, so no second Java object may be created.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, CreateInstance builds the subclass's own Java type, so Java
			// calls to overridden methods reach the managed overrides; a plain DefaultFactory Java
			// object would bypass them.
			if (GetType () != typeof (DefaultFactory)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			// The constructor method ID is cached in a static field after the first lookup.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// TransferLocalRef makes the wrapper take ownership of the new local reference
			// returned by NewObject.
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Each Java signature has a cached method ID and, for overridable methods, a cached
		/// callback delegate; zero or null means it has not been looked up yet.
		/// </summary>
		static IntPtr id_ctor;
		static Delegate cb_createAdDownloader_Landroid_content_Context_;
		static IntPtr id_createAdDownloader_Landroid_content_Context_;
		static Delegate cb_createAdDownloader_Landroid_content_Context_Ljava_lang_String_;
		static IntPtr id_createAdDownloader_Landroid_content_Context_Ljava_lang_String_;
		static Delegate cb_createHttpConnector_Ljava_lang_String_;
		static IntPtr id_createHttpConnector_Ljava_lang_String_;
		static Delegate cb_createXmlParser;
		static IntPtr id_createXmlParser;
		static IntPtr id_getDefaultFactory;
		static IntPtr id_setDefaultFactory_Lcom_ralvato_soma_internal_DefaultFactory_;

		/// <summary>
		/// The Register attribute on CreateAdDownloader(Context) names this method; it builds the
		/// Java-to-managed delegate once and then returns the same delegate on every call.
		/// </summary>
		static Delegate GetCreateAdDownloader_Landroid_content_Context_Handler ()
		{
			if (cb_createAdDownloader_Landroid_content_Context_ == null)
				cb_createAdDownloader_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateAdDownloader_Landroid_content_Context_);
			return cb_createAdDownloader_Landroid_content_Context_;
		}

		/// <summary>
		/// Java calls this when a managed subclass overrides createAdDownloader(Context); the
		/// incoming references belong to Java (DoNotTransfer), and the result goes back as a new
		/// local reference.
		/// </summary>
		static IntPtr n_CreateAdDownloader_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.DefaultFactory __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.DefaultFactory> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateAdDownloader (p0));
			return __ret;
		}

		[Register ("createAdDownloader", "(Landroid/content/Context;)Lcom/ralvato/soma/AdDownloaderInterface;", "GetCreateAdDownloader_Landroid_content_Context_Handler")]
		public virtual unsafe global::Com.Ralvato.Soma.IAdDownloaderInterface CreateAdDownloader (global::Android.Content.Context p0)
		{
			// The ID is looked up on class_ref, so it also resolves for subclass objects.
			if (id_createAdDownloader_Landroid_content_Context_ == IntPtr.Zero)
				id_createAdDownloader_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "createAdDownloader", "(Landroid/content/Context;)Lcom/ralvato/soma/AdDownloaderInterface;");
			global::Com.Ralvato.Soma.IAdDownloaderInterface __ret;
			// For example, new DefaultFactory() takes the virtual branch, while a subclass that
			// calls base.CreateAdDownloader(ctx) takes the non-virtual branch and runs the Java
			// DefaultFactory body.
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IAdDownloaderInterface> (JNIEnv.CallObjectMethod  (Handle, id_createAdDownloader_Landroid_content_Context_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IAdDownloaderInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createAdDownloader_Landroid_content_Context_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		/// <summary>
		/// This does the same as the one-argument handler, but for the (Context, String) overload.
		/// </summary>
		static Delegate GetCreateAdDownloader_Landroid_content_Context_Ljava_lang_String_Handler ()
		{
			if (cb_createAdDownloader_Landroid_content_Context_Ljava_lang_String_ == null)
				cb_createAdDownloader_Landroid_content_Context_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateAdDownloader_Landroid_content_Context_Ljava_lang_String_);
			return cb_createAdDownloader_Landroid_content_Context_Ljava_lang_String_;
		}

		/// <summary>
		/// Java calls this for subclass overrides of the two-argument overload; the Java string is
		/// copied into a managed string before the override runs.
		/// </summary>
		static IntPtr n_CreateAdDownloader_Landroid_content_Context_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Ralvato.Soma.Internal.DefaultFactory __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.DefaultFactory> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateAdDownloader (p0, p1));
			return __ret;
		}

		[Register ("createAdDownloader", "(Landroid/content/Context;Ljava/lang/String;)Lcom/ralvato/soma/AdDownloaderInterface;", "GetCreateAdDownloader_Landroid_content_Context_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Ralvato.Soma.IAdDownloaderInterface CreateAdDownloader (global::Android.Content.Context p0, string p1)
		{
			if (id_createAdDownloader_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
				id_createAdDownloader_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "createAdDownloader", "(Landroid/content/Context;Ljava/lang/String;)Lcom/ralvato/soma/AdDownloaderInterface;");
			// The managed string becomes a new Java local reference, and the call must use it
			// before it is freed below.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			global::Com.Ralvato.Soma.IAdDownloaderInterface __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IAdDownloaderInterface> (JNIEnv.CallObjectMethod  (Handle, id_createAdDownloader_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IAdDownloaderInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createAdDownloader_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			// The local string reference is deleted only after the Java call has returned, so the
			// callee never sees a freed reference.
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// The delegate for createHttpConnector overrides is created on the first request and then
		/// reused.
		/// </summary>
		static Delegate GetCreateHttpConnector_Ljava_lang_String_Handler ()
		{
			if (cb_createHttpConnector_Ljava_lang_String_ == null)
				cb_createHttpConnector_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateHttpConnector_Ljava_lang_String_);
			return cb_createHttpConnector_Ljava_lang_String_;
		}

		/// <summary>
		/// This is the Java-to-managed entry for createHttpConnector; the URL-like string argument
		/// is copied into managed code before the override is called.
		/// </summary>
		static IntPtr n_CreateHttpConnector_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.DefaultFactory __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.DefaultFactory> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateHttpConnector (p0));
			return __ret;
		}

		[Register ("createHttpConnector", "(Ljava/lang/String;)Lcom/ralvato/soma/internal/HttpConnectorInterface;", "GetCreateHttpConnector_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Ralvato.Soma.Internal.IHttpConnectorInterface CreateHttpConnector (string p0)
		{
			if (id_createHttpConnector_Ljava_lang_String_ == IntPtr.Zero)
				id_createHttpConnector_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "createHttpConnector", "(Ljava/lang/String;)Lcom/ralvato/soma/internal/HttpConnectorInterface;");
			// This string reference has the same lifetime rule as in the two-argument
			// CreateAdDownloader: it is created here and deleted after the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.Internal.IHttpConnectorInterface __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.IHttpConnectorInterface> (JNIEnv.CallObjectMethod  (Handle, id_createHttpConnector_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.IHttpConnectorInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createHttpConnector_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// The delegate for createXmlParser overrides is built lazily and kept in a static field.
		/// </summary>
		static Delegate GetCreateXmlParserHandler ()
		{
			if (cb_createXmlParser == null)
				cb_createXmlParser = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateXmlParser);
			return cb_createXmlParser;
		}

		/// <summary>
		/// This callback takes no arguments besides the receiver, so it only resolves the peer and
		/// marshals the returned parser.
		/// </summary>
		static IntPtr n_CreateXmlParser (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.DefaultFactory __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.DefaultFactory> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CreateXmlParser ());
		}

		[Register ("createXmlParser", "()Lcom/ralvato/soma/internal/XmlParserInterface;", "GetCreateXmlParserHandler")]
		public virtual unsafe global::Com.Ralvato.Soma.Internal.IXmlParserInterface CreateXmlParser ()
		{
			if (id_createXmlParser == IntPtr.Zero)
				id_createXmlParser = JNIEnv.GetMethodID (class_ref, "createXmlParser", "()Lcom/ralvato/soma/internal/XmlParserInterface;");
			// The choice between virtual and non-virtual dispatch works as in the other methods;
			// the Java result is a local reference that the wrapper takes over.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.IXmlParserInterface> (JNIEnv.CallObjectMethod  (Handle, id_createXmlParser), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.IXmlParserInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createXmlParser), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// This is a static call with no subclass dispatch: it always goes to the Java class
		/// itself, and GetObject wraps whatever object the Java method returns.
		/// </summary>
		[Register ("getDefaultFactory", "()Lcom/ralvato/soma/internal/DefaultFactory;", "")]
		public static unsafe global::Com.Ralvato.Soma.Internal.DefaultFactory GetDefaultFactory ()
		{
			if (id_getDefaultFactory == IntPtr.Zero)
				id_getDefaultFactory = JNIEnv.GetStaticMethodID (class_ref, "getDefaultFactory", "()Lcom/ralvato/soma/internal/DefaultFactory;");
			return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.DefaultFactory> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getDefaultFactory), JniHandleOwnership.TransferLocalRef);
		}

		[Register ("setDefaultFactory", "(Lcom/ralvato/soma/internal/DefaultFactory;)V", "")]
		public static unsafe void SetDefaultFactory (global::Com.Ralvato.Soma.Internal.DefaultFactory p0)
		{
			// The static method ID is cached after the first lookup, like the instance IDs.
			if (id_setDefaultFactory_Lcom_ralvato_soma_internal_DefaultFactory_ == IntPtr.Zero)
				id_setDefaultFactory_Lcom_ralvato_soma_internal_DefaultFactory_ = JNIEnv.GetStaticMethodID (class_ref, "setDefaultFactory", "(Lcom/ralvato/soma/internal/DefaultFactory;)V");
			// JValue passes p0's Java handle to the Java setter.
			JNIEnv.CallStaticVoidMethod  (class_ref, id_setDefaultFactory_Lcom_ralvato_soma_internal_DefaultFactory_, new JValue (p0));
		}

	}
}
