/*
 * Binds the Java BannerPackage class, which carries a WebView, a received-banner object, an
 * OrmmaConnector, the owning BannerView and boolean flags, along with clear, close and
 * createBannerPage. Public Java fields are read and written directly through cached field IDs.
 * Methods go through cached method IDs, choosing a virtual call or, for a managed subclass, a
 * nonvirtual one. Overridable methods also carry a static n_ entry point and a cached handler
 * delegate so Java can call into a managed override. The class reference and all ID caches are
 * static and shared by every instance, and the nested types in this partial class follow the same
 * pattern.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']"
	[global::Android.Runtime.Register("com/ralvato/soma/internal/BannerPackage", DoNotGenerateAcw=true)]
	public partial class BannerPackage : global::Java.Lang.Object {
		/// <summary>
		/// Field ID for the Java boolean isVideo. Whichever accessor runs first looks it up, and
		/// both accessors reuse it.
		/// </summary>
		static IntPtr id_isVideo;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/field[@name='isVideo']"
		[Register ("isVideo")]
		public bool IsVideo {
			get {
				if (id_isVideo == IntPtr.Zero)
					id_isVideo = JNIEnv.GetFieldID (class_ref, "isVideo", "Z");
				// Reads the Java field directly, so no Java method and no managed override takes
				// part.
				return JNIEnv.GetBooleanField (Handle, id_isVideo);
			}
			set {
				if (id_isVideo == IntPtr.Zero)
					id_isVideo = JNIEnv.GetFieldID (class_ref, "isVideo", "Z");
				// Writes the field in place. The "Z" signature used for the lookup matches the
				// bool value being stored.
				JNIEnv.SetField (Handle, id_isVideo, value);
			}
		}

		/// <summary>
		/// Field ID for mBannerView, shared by the getter and setter once either has resolved it.
		/// </summary>
		static IntPtr id_mBannerView;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/field[@name='mBannerView']"
		[Register ("mBannerView")]
		public global::Com.Ralvato.Soma.BannerView MBannerView {
			get {
				if (id_mBannerView == IntPtr.Zero)
					id_mBannerView = JNIEnv.GetFieldID (class_ref, "mBannerView", "Lcom/ralvato/soma/BannerView;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, id_mBannerView);
				// GetObjectField returns a new local reference. TransferLocalRef gives that
				// reference to the wrapper so it is not left behind in the current frame.
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerView> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (id_mBannerView == IntPtr.Zero)
					id_mBannerView = JNIEnv.GetFieldID (class_ref, "mBannerView", "Lcom/ralvato/soma/BannerView;");
				// Makes a local reference to the value's Java object for SetField and deletes it
				// right after. The Java field keeps its own reference to the object it now holds.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetField (Handle, id_mBannerView, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}

		}

		/// <summary>
		/// Field ID for ormmaConnector, resolved on first use by either accessor.
		/// </summary>
		static IntPtr id_ormmaConnector;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/field[@name='ormmaConnector']"
		[Register ("ormmaConnector")]
		public global::Com.Ralvato.Soma.Internal.OrmmaConnector OrmmaConnector {
			get {
				if (id_ormmaConnector == IntPtr.Zero)
					id_ormmaConnector = JNIEnv.GetFieldID (class_ref, "ormmaConnector", "Lcom/ralvato/soma/internal/OrmmaConnector;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, id_ormmaConnector);
				// Follows the same ownership rule as MBannerView: the local reference from
				// GetObjectField passes to the returned wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.OrmmaConnector> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (id_ormmaConnector == IntPtr.Zero)
					id_ormmaConnector = JNIEnv.GetFieldID (class_ref, "ormmaConnector", "Lcom/ralvato/soma/internal/OrmmaConnector;");
				// The temporary local reference exists only for the duration of SetField and is
				// deleted once the field is written.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetField (Handle, id_ormmaConnector, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}

		}

		/// <summary>
		/// Class reference shared by every BannerPackage accessor. The nested classes hide it with
		/// their own.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/BannerPackage", ref java_class_handle);
			}
		}

		/// <summary>
		/// Paired with ThresholdType below: when the runtime type differs from BannerPackage, calls
		/// are made nonvirtually on this class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BannerPackage); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java object. The ownership value says whether
		/// the wrapper takes over the reference.
		/// </summary>
		protected BannerPackage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/constructor[@name='BannerPackage' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BannerPackage ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// When the runtime has already attached a Java object to this wrapper before the
			// constructor body runs, no second object is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass needs an instance of its own Java class so that Java calls to
				// overridden methods reach managed code. CreateInstance builds that class through
				// its no-argument constructor.
				if (GetType () != typeof (BannerPackage)) {
					SetHandle (
							JNIEnv.CreateInstance (GetType (), "()V", new JValue [0]),
							JniHandleOwnership.TransferLocalRef);
					return;
				}

				// For an exact BannerPackage the Java constructor is called directly with the
				// cached ID. TransferLocalRef hands the new local reference to the wrapper.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (JNIEnv.NewObject (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_getBanner;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Banner getter's Register attribute. The delegate is built once and handed
		/// to the runtime whenever getBanner is registered.
		/// </summary>
		static Delegate GetGetBannerHandler ()
		{
			if (cb_getBanner == null)
				cb_getBanner = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBanner);
			return cb_getBanner;
		}

		/// <summary>
		/// Java calling getBanner on a managed subclass lands here. The managed result goes back as
		/// a new local reference, which the Java caller then owns.
		/// </summary>
		static IntPtr n_GetBanner (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Banner);
		}
#pragma warning restore 0169

		static Delegate cb_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_;
#pragma warning disable 0169
		static Delegate GetSetBanner_Lcom_ralvato_soma_ReceivedBannerInterface_Handler ()
		{
			if (cb_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_ == null)
				cb_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetBanner_Lcom_ralvato_soma_ReceivedBannerInterface_);
			return cb_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_;
		}

		static void n_SetBanner_Lcom_ralvato_soma_ReceivedBannerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			// The argument is wrapped as the received-banner interface without taking ownership,
			// then assigned through the managed Banner setter so any override runs.
			global::Com.Ralvato.Soma.IReceivedBannerInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Banner = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getBanner;
		static IntPtr id_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_;
		/// <summary>
		/// Wraps getBanner and setBanner as one property. Each accessor has its own method ID cache
		/// and its own incoming n_ entry.
		/// </summary>
		public virtual unsafe global::Com.Ralvato.Soma.IReceivedBannerInterface Banner {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='getBanner' and count(parameter)=0]"
			[Register ("getBanner", "()Lcom/ralvato/soma/ReceivedBannerInterface;", "GetGetBannerHandler")]
			get {
				if (id_getBanner == IntPtr.Zero)
					id_getBanner = JNIEnv.GetMethodID (class_ref, "getBanner", "()Lcom/ralvato/soma/ReceivedBannerInterface;");

				// The returned object arrives as a local reference whose ownership passes to the
				// wrapper. A subclass gets a nonvirtual call so its own override is not
				// re-entered.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_getBanner), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getBanner), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='setBanner' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.ReceivedBannerInterface']]"
			[Register ("setBanner", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V", "GetSetBanner_Lcom_ralvato_soma_ReceivedBannerInterface_Handler")]
			set {
				if (id_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_ == IntPtr.Zero)
					id_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNIEnv.GetMethodID (class_ref, "setBanner", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V");

				// The value is passed by its handle. The virtual or nonvirtual choice matches the
				// getter's.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setBanner_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue (value));
			}
		}

		static Delegate cb_isOrmma;
#pragma warning disable 0169
		static Delegate GetIsOrmmaHandler ()
		{
			if (cb_isOrmma == null)
				cb_isOrmma = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsOrmma);
			return cb_isOrmma;
		}

		/// <summary>
		/// Reached from Java's isOrmma on a managed subclass. It returns the managed Ormma value,
		/// which crosses JNI as a plain boolean.
		/// </summary>
		static bool n_IsOrmma (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Ormma;
		}
#pragma warning restore 0169

		static Delegate cb_setOrmma_Z;
#pragma warning disable 0169
		static Delegate GetSetOrmma_ZHandler ()
		{
			if (cb_setOrmma_Z == null)
				cb_setOrmma_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetOrmma_Z);
			return cb_setOrmma_Z;
		}

		static void n_SetOrmma_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			// Assigns through the managed setter, so an override of Ormma runs for calls coming
			// from Java.
			__this.Ormma = p0;
		}
#pragma warning restore 0169

		static IntPtr id_isOrmma;
		static IntPtr id_setOrmma_Z;
		/// <summary>
		/// Wraps isOrmma and setOrmma. Both accessors cache their own IDs and share the class's
		/// dispatch rule.
		/// </summary>
		public virtual unsafe bool Ormma {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='isOrmma' and count(parameter)=0]"
			[Register ("isOrmma", "()Z", "GetIsOrmmaHandler")]
			get {
				if (id_isOrmma == IntPtr.Zero)
					id_isOrmma = JNIEnv.GetMethodID (class_ref, "isOrmma", "()Z");

				// An exact BannerPackage calls Java virtually. A managed subclass calls this
				// class's isOrmma nonvirtually.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_isOrmma);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_isOrmma);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='setOrmma' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setOrmma", "(Z)V", "GetSetOrmma_ZHandler")]
			set {
				if (id_setOrmma_Z == IntPtr.Zero)
					id_setOrmma_Z = JNIEnv.GetMethodID (class_ref, "setOrmma", "(Z)V");

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setOrmma_Z, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setOrmma_Z, new JValue (value));
			}
		}

		static Delegate cb_isRichMedia;
#pragma warning disable 0169
		static Delegate GetIsRichMediaHandler ()
		{
			if (cb_isRichMedia == null)
				cb_isRichMedia = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsRichMedia);
			return cb_isRichMedia;
		}

		static bool n_IsRichMedia (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			// Reached from Java's isRichMedia on a managed subclass. It returns the managed
			// RichMedia value.
			return __this.RichMedia;
		}
#pragma warning restore 0169

		static Delegate cb_setRichMedia_Z;
#pragma warning disable 0169
		static Delegate GetSetRichMedia_ZHandler ()
		{
			if (cb_setRichMedia_Z == null)
				cb_setRichMedia_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetRichMedia_Z);
			return cb_setRichMedia_Z;
		}

		static void n_SetRichMedia_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			// Routes Java's setRichMedia through the managed setter so a subclass override takes
			// effect.
			__this.RichMedia = p0;
		}
#pragma warning restore 0169

		static IntPtr id_isRichMedia;
		static IntPtr id_setRichMedia_Z;
		/// <summary>
		/// Wraps isRichMedia and setRichMedia with separate cached method IDs.
		/// </summary>
		public virtual unsafe bool RichMedia {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='isRichMedia' and count(parameter)=0]"
			[Register ("isRichMedia", "()Z", "GetIsRichMediaHandler")]
			get {
				if (id_isRichMedia == IntPtr.Zero)
					id_isRichMedia = JNIEnv.GetMethodID (class_ref, "isRichMedia", "()Z");

				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_isRichMedia);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_isRichMedia);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='setRichMedia' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setRichMedia", "(Z)V", "GetSetRichMedia_ZHandler")]
			set {
				if (id_setRichMedia_Z == IntPtr.Zero)
					id_setRichMedia_Z = JNIEnv.GetMethodID (class_ref, "setRichMedia", "(Z)V");

				// A subclass gets a nonvirtual call so that a base call from its override reaches
				// the Java method rather than itself.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setRichMedia_Z, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setRichMedia_Z, new JValue (value));
			}
		}

		static Delegate cb_getView;
#pragma warning disable 0169
		static Delegate GetGetViewHandler ()
		{
			if (cb_getView == null)
				cb_getView = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetView);
			return cb_getView;
		}

		static IntPtr n_GetView (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			// The managed WebView is converted into a new local reference for the Java caller.
			return JNIEnv.ToLocalJniHandle (__this.View);
		}
#pragma warning restore 0169

		static Delegate cb_setView_Landroid_webkit_WebView_;
#pragma warning disable 0169
		static Delegate GetSetView_Landroid_webkit_WebView_Handler ()
		{
			if (cb_setView_Landroid_webkit_WebView_ == null)
				cb_setView_Landroid_webkit_WebView_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetView_Landroid_webkit_WebView_);
			return cb_setView_Landroid_webkit_WebView_;
		}

		static void n_SetView_Landroid_webkit_WebView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			// The WebView argument is wrapped without taking ownership, because the reference
			// belongs to the Java caller.
			global::Android.Webkit.WebView p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.View = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getView;
		static IntPtr id_setView_Landroid_webkit_WebView_;
		/// <summary>
		/// Wraps getView and setView as one property typed as the platform WebView.
		/// </summary>
		public virtual unsafe global::Android.Webkit.WebView View {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='getView' and count(parameter)=0]"
			[Register ("getView", "()Landroid/webkit/WebView;", "GetGetViewHandler")]
			get {
				if (id_getView == IntPtr.Zero)
					id_getView = JNIEnv.GetMethodID (class_ref, "getView", "()Landroid/webkit/WebView;");

				// The local reference returned by getView passes to the wrapper through
				// TransferLocalRef.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView> (JNIEnv.CallObjectMethod  (Handle, id_getView), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getView), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='setView' and count(parameter)=1 and parameter[1][@type='android.webkit.WebView']]"
			[Register ("setView", "(Landroid/webkit/WebView;)V", "GetSetView_Landroid_webkit_WebView_Handler")]
			set {
				if (id_setView_Landroid_webkit_WebView_ == IntPtr.Zero)
					id_setView_Landroid_webkit_WebView_ = JNIEnv.GetMethodID (class_ref, "setView", "(Landroid/webkit/WebView;)V");

				// The WebView is passed by its handle. A managed subclass gets a nonvirtual call,
				// as elsewhere in this class.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setView_Landroid_webkit_WebView_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setView_Landroid_webkit_WebView_, new JValue (value));
			}
		}

		/// <summary>
		/// Clear is not virtual and its Register attribute names no handler, so there is no
		/// Java-to-managed entry for it.
		/// </summary>
		static IntPtr id_clear;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='clear' and count(parameter)=0]"
		[Register ("clear", "()V", "")]
		public unsafe void Clear ()
		{
			if (id_clear == IntPtr.Zero)
				id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");

			try {
				// Always a plain virtual call into Java, with no threshold check.
				JNIEnv.CallVoidMethod (Handle, id_clear);
			} finally {
			}
		}

		static Delegate cb_close;
#pragma warning disable 0169
		/// <summary>
		/// Named in Close's Register attribute. The delegate is created on the first request and
		/// reused afterwards.
		/// </summary>
		static Delegate GetCloseHandler ()
		{
			if (cb_close == null)
				cb_close = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Close);
			return cb_close;
		}

		/// <summary>
		/// Java's close on a managed subclass comes here and calls the managed Close override.
		/// </summary>
		static void n_Close (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.Close ();
		}
#pragma warning restore 0169

		static IntPtr id_close;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='close' and count(parameter)=0]"
		[Register ("close", "()V", "GetCloseHandler")]
		public virtual unsafe void Close ()
		{
			if (id_close == IntPtr.Zero)
				id_close = JNIEnv.GetMethodID (class_ref, "close", "()V");

			// A managed subclass calls close nonvirtually, so a base call from its override does
			// not re-enter it.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_close);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_close);
		}

		static Delegate cb_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_;
#pragma warning disable 0169
		static Delegate GetCreateBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_Handler ()
		{
			if (cb_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_ == null)
				cb_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_);
			return cb_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_;
		}

		/// <summary>
		/// Wraps each argument without taking ownership, in the order Context, BannerView,
		/// LoadingState, Handler, before calling the managed override.
		/// </summary>
		static void n_CreateBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, IntPtr native_p3)
		{
			global::Com.Ralvato.Soma.Internal.BannerPackage __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.BannerView p1 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerView> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState p2 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native_p2, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Handler p3 = global::Java.Lang.Object.GetObject<global::Android.OS.Handler> (native_p3, JniHandleOwnership.DoNotTransfer);
			__this.CreateBannerPage (p0, p1, p2, p3);
		}
#pragma warning restore 0169

		static IntPtr id_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage']/method[@name='createBannerPage' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.ralvato.soma.BannerView'] and parameter[3][@type='com.ralvato.soma.internal.statemachine.LoadingState'] and parameter[4][@type='android.os.Handler']]"
		[Register ("createBannerPage", "(Landroid/content/Context;Lcom/ralvato/soma/BannerView;Lcom/ralvato/soma/internal/statemachine/LoadingState;Landroid/os/Handler;)V", "GetCreateBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_Handler")]
		public virtual unsafe void CreateBannerPage (global::Android.Content.Context p0, global::Com.Ralvato.Soma.BannerView p1, global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState p2, global::Android.OS.Handler p3)
		{
			if (id_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_ == IntPtr.Zero)
				id_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_ = JNIEnv.GetMethodID (class_ref, "createBannerPage", "(Landroid/content/Context;Lcom/ralvato/soma/BannerView;Lcom/ralvato/soma/internal/statemachine/LoadingState;Landroid/os/Handler;)V");

			// All four arguments are passed by their handles in declared order, matching the JNI
			// signature. A managed subclass gets a nonvirtual call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_createBannerPage_Landroid_content_Context_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_internal_statemachine_LoadingState_Landroid_os_Handler_, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
		}

	}
}
