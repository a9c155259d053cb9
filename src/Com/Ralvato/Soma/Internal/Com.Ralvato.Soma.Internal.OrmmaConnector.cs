/*
 * Exposes a Java class to C# through JNI. Each member looks up a JNI class or method ID on first
 * use, caches it, and then calls into the Java object held by Handle. Two properties and three
 * void methods forward to the Java getters, setters and methods of the same names. Each of them
 * also has a static n_ callback and a Get...Handler factory, so that Java can call back into a
 * managed subclass that overrides the member. Method IDs and callback delegates live in static
 * fields shared by all instances, while each instance is tied to its own Java peer through Handle.
 */
using System;
using Java.Interop;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']"
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/OrmmaConnector", DoNotGenerateAcw=true)]
	public class OrmmaConnector : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/field[@name='TAG']"
		[Register ("TAG")]
		public const string Tag = "OrmmaConnector";

		/// <summary>
		/// Holds the Java class reference for class_ref. FindClass fills it on the first lookup and
		/// passes it back on later ones.
		/// </summary>
		internal static IntPtr java_class_handle;

		/// <summary>
		/// Class and managed type used to choose dispatch. Members compare GetType() with
		/// ThresholdType. When the caller is a subclass, they make a nonvirtual call against
		/// ThresholdClass, so this class's Java implementation runs instead of the subclass's Java
		/// override, which would route back into managed code and recurse.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (OrmmaConnector); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether this wrapper takes over the given
		/// JNI reference or leaves it with the caller.
		/// </summary>
		protected OrmmaConnector (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/OrmmaConnector", ref java_class_handle);
			}
		}

		static IntPtr id_ctor_Landroid_content_Context_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/constructor[@name='OrmmaConnector' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe OrmmaConnector (global::Android.Content.Context p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means the Java peer already exists, for example when Java created
			// the object and only its managed side is being built, so no second Java object is
			// made.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass the Java object must be an instance of the subclass's own
			// Java type so its overrides are reachable from Java; CreateInstance builds it from
			// the runtime type using the same constructor signature.
			if (GetType () != typeof (OrmmaConnector)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			// Exact type: the Context constructor's method ID is looked up once into a static
			// field, then NewObject builds the Java object and the wrapper takes ownership of the
			// returned local reference.
			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_, new JValue (p0)),
					JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate for the getBannerView callback, created on the first request and then shared by
		/// all instances.
		/// </summary>
		static Delegate cb_getBannerView;
		#pragma warning disable 0169
		/// <summary>
		/// Named by the Register attribute on the getter, so the runtime asks for it when Java's
		/// getBannerView has to dispatch into a managed override; JNINativeWrapper wraps
		/// n_GetBannerView so native code can call it.
		/// </summary>
		static Delegate GetGetBannerViewHandler ()
		{
			if (cb_getBannerView == null)
				cb_getBannerView = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBannerView);
			return cb_getBannerView;
		}

		/// <summary>
		/// Entry from Java: finds the managed wrapper for native__this without taking the caller's
		/// reference, reads the possibly overridden BannerView, and returns it as a new local
		/// reference for the Java caller to own.
		/// </summary>
		static IntPtr n_GetBannerView (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.OrmmaConnector __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.BannerView);
		}
		#pragma warning restore 0169

		static Delegate cb_setBannerView_Lcom_ralvato_soma_BannerView_;
		#pragma warning disable 0169
		static Delegate GetSetBannerView_Lcom_ralvato_soma_BannerView_Handler ()
		{
			if (cb_setBannerView_Lcom_ralvato_soma_BannerView_ == null)
				cb_setBannerView_Lcom_ralvato_soma_BannerView_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetBannerView_Lcom_ralvato_soma_BannerView_);
			return cb_setBannerView_Lcom_ralvato_soma_BannerView_;
		}

		/// <summary>
		/// Both incoming references belong to the Java caller, so they are wrapped with
		/// DoNotTransfer before the managed setter runs.
		/// </summary>
		static void n_SetBannerView_Lcom_ralvato_soma_BannerView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.OrmmaConnector __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.BannerView p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.BannerView = p0;
		}
		#pragma warning restore 0169

		static IntPtr id_getBannerView;
		static IntPtr id_setBannerView_Lcom_ralvato_soma_BannerView_;
		/// <summary>
		/// Getter and setter share one pattern: fetch the Java method ID once, then call virtually
		/// when this is exactly OrmmaConnector, or nonvirtually on ThresholdClass for a subclass,
		/// so a managed override that calls base reaches the Java code rather than itself.
		/// </summary>
		public virtual unsafe global::Com.Ralvato.Soma.BannerView BannerView {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/method[@name='getBannerView' and count(parameter)=0]"
			[Register ("getBannerView", "()Lcom/ralvato/soma/BannerView;", "GetGetBannerViewHandler")]
			get {
				if (id_getBannerView == IntPtr.Zero)
					id_getBannerView = JNIEnv.GetMethodID (class_ref, "getBannerView", "()Lcom/ralvato/soma/BannerView;");
				// The returned local reference goes to GetObject with TransferLocalRef, so the
				// resulting wrapper owns it and releases it.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerView> (JNIEnv.CallObjectMethod  (Handle, id_getBannerView), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerView> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getBannerView), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/method[@name='setBannerView' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.BannerView']]"
			[Register ("setBannerView", "(Lcom/ralvato/soma/BannerView;)V", "GetSetBannerView_Lcom_ralvato_soma_BannerView_Handler")]
			set {
				if (id_setBannerView_Lcom_ralvato_soma_BannerView_ == IntPtr.Zero)
					id_setBannerView_Lcom_ralvato_soma_BannerView_ = JNIEnv.GetMethodID (class_ref, "setBannerView", "(Lcom/ralvato/soma/BannerView;)V");
				// value travels as a JValue built from the Java object behind the managed wrapper.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setBannerView_Lcom_ralvato_soma_BannerView_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setBannerView_Lcom_ralvato_soma_BannerView_, new JValue (value));
			}
		}

		static Delegate cb_getWebView;
		#pragma warning disable 0169
		static Delegate GetGetWebViewHandler ()
		{
			if (cb_getWebView == null)
				cb_getWebView = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetWebView);
			return cb_getWebView;
		}

		static IntPtr n_GetWebView (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.OrmmaConnector __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.WebView);
		}
		#pragma warning restore 0169

		static Delegate cb_setWebView_Landroid_webkit_WebView_;
		#pragma warning disable 0169
		static Delegate GetSetWebView_Landroid_webkit_WebView_Handler ()
		{
			if (cb_setWebView_Landroid_webkit_WebView_ == null)
				cb_setWebView_Landroid_webkit_WebView_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetWebView_Landroid_webkit_WebView_);
			return cb_setWebView_Landroid_webkit_WebView_;
		}

		static void n_SetWebView_Landroid_webkit_WebView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.OrmmaConnector __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Webkit.WebView p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.WebView = p0;
		}
		#pragma warning restore 0169

		static IntPtr id_getWebView;
		static IntPtr id_setWebView_Landroid_webkit_WebView_;
		/// <summary>
		/// Same caching and dispatch as BannerView, applied to getWebView and setWebView with an
		/// android.webkit.WebView value.
		/// </summary>
		public virtual unsafe global::Android.Webkit.WebView WebView {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/method[@name='getWebView' and count(parameter)=0]"
			[Register ("getWebView", "()Landroid/webkit/WebView;", "GetGetWebViewHandler")]
			get {
				if (id_getWebView == IntPtr.Zero)
					id_getWebView = JNIEnv.GetMethodID (class_ref, "getWebView", "()Landroid/webkit/WebView;");
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView> (JNIEnv.CallObjectMethod  (Handle, id_getWebView), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getWebView), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/method[@name='setWebView' and count(parameter)=1 and parameter[1][@type='android.webkit.WebView']]"
			[Register ("setWebView", "(Landroid/webkit/WebView;)V", "GetSetWebView_Landroid_webkit_WebView_Handler")]
			set {
				if (id_setWebView_Landroid_webkit_WebView_ == IntPtr.Zero)
					id_setWebView_Landroid_webkit_WebView_ = JNIEnv.GetMethodID (class_ref, "setWebView", "(Landroid/webkit/WebView;)V");
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setWebView_Landroid_webkit_WebView_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setWebView_Landroid_webkit_WebView_, new JValue (value));
			}
		}

		static Delegate cb_bannerHasBeenLoaded;
		#pragma warning disable 0169
		static Delegate GetBannerHasBeenLoadedHandler ()
		{
			if (cb_bannerHasBeenLoaded == null)
				cb_bannerHasBeenLoaded = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_BannerHasBeenLoaded);
			return cb_bannerHasBeenLoaded;
		}

		/// <summary>
		/// Runs when Java calls bannerHasBeenLoaded on a peer whose method is bound to this
		/// callback. It forwards to the managed virtual method, and in the base type that method
		/// calls back into Java.
		/// </summary>
		static void n_BannerHasBeenLoaded (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.OrmmaConnector __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.BannerHasBeenLoaded ();
		}
		#pragma warning restore 0169

		/// <summary>
		/// Zero until the first call looks up the method ID; after that it is shared by all
		/// instances.
		/// </summary>
		static IntPtr id_bannerHasBeenLoaded;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/method[@name='bannerHasBeenLoaded' and count(parameter)=0]"
		[Register ("bannerHasBeenLoaded", "()V", "GetBannerHasBeenLoadedHandler")]
		public virtual unsafe void BannerHasBeenLoaded ()
		{
			if (id_bannerHasBeenLoaded == IntPtr.Zero)
				id_bannerHasBeenLoaded = JNIEnv.GetMethodID (class_ref, "bannerHasBeenLoaded", "()V");

			// A void call with no arguments, so the only decision left is virtual or nonvirtual
			// dispatch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_bannerHasBeenLoaded);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_bannerHasBeenLoaded);
		}

		/// <summary>
		/// The notifyDefault and notifyExpanded members repeat the bannerHasBeenLoaded pattern: a
		/// cached delegate, a callback that forwards Java calls to the managed method, and a method
		/// that calls the Java method of the same name.
		/// </summary>
		static Delegate cb_notifyDefault;
		#pragma warning disable 0169
		static Delegate GetNotifyDefaultHandler ()
		{
			if (cb_notifyDefault == null)
				cb_notifyDefault = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_NotifyDefault);
			return cb_notifyDefault;
		}

		static void n_NotifyDefault (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.OrmmaConnector __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.NotifyDefault ();
		}
		#pragma warning restore 0169

		static IntPtr id_notifyDefault;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/method[@name='notifyDefault' and count(parameter)=0]"
		[Register ("notifyDefault", "()V", "GetNotifyDefaultHandler")]
		public virtual unsafe void NotifyDefault ()
		{
			if (id_notifyDefault == IntPtr.Zero)
				id_notifyDefault = JNIEnv.GetMethodID (class_ref, "notifyDefault", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_notifyDefault);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_notifyDefault);
		}

		static Delegate cb_notifyExpanded;
		#pragma warning disable 0169
		static Delegate GetNotifyExpandedHandler ()
		{
			if (cb_notifyExpanded == null)
				cb_notifyExpanded = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_NotifyExpanded);
			return cb_notifyExpanded;
		}

		static void n_NotifyExpanded (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.OrmmaConnector __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.NotifyExpanded ();
		}
		#pragma warning restore 0169

		/// <summary>
		/// Method ID for notifyExpanded, filled on the first call; a zero value means it has not
		/// been looked up yet.
		/// </summary>
		static IntPtr id_notifyExpanded;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='OrmmaConnector']/method[@name='notifyExpanded' and count(parameter)=0]"
		[Register ("notifyExpanded", "()V", "GetNotifyExpandedHandler")]
		public virtual unsafe void NotifyExpanded ()
		{
			if (id_notifyExpanded == IntPtr.Zero)
				id_notifyExpanded = JNIEnv.GetMethodID (class_ref, "notifyExpanded", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_notifyExpanded);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_notifyExpanded);
		}

	}
}
