/*
 * AdDownloader wraps a Java object of the same class so that managed code can configure it, start
 * banner and beacon loads, register ad listeners and act as an Android location listener. Each
 * managed member works the same way: it looks up and caches a JNI method or field ID on first use,
 * converts its arguments to JNI values, calls into Java and converts the result back. For each
 * virtual member, a static n_ callback and a Get...Handler method form the reverse route, so a
 * Java call on the peer of a managed subclass reaches the managed override. Each member compares
 * GetType() with ThresholdType to choose a virtual or a nonvirtual Java call, which keeps the two
 * routes from calling each other in a loop. The static ID and delegate caches are shared by all
 * instances, while Handle is the per-instance Java reference set by the constructors.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Ralvato.Soma
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']"
	[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/AdDownloader", DoNotGenerateAcw=true)]
	public class AdDownloader : global::Java.Lang.Object, global::Android.Locations.ILocationListener, global::Com.Ralvato.Soma.IAdDownloaderInterface, global::Com.Ralvato.Soma.Internal.IConnectionListenerInterface {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/field[@name='SDK_VERSION']"
		[Register ("SDK_VERSION")]
		public const string SdkVersion = (string) "3-2-0";

		/// <summary>
		/// Cached JNI field ID for the Java field mConnector. IntPtr.Zero means it has not been
		/// looked up yet, and the first use of either accessor of MConnector fills it in.
		/// </summary>
		static IntPtr mConnector_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/field[@name='mConnector']"
		[Register ("mConnector")]
		protected  global::Com.Ralvato.Soma.Internal.IHttpConnectorInterface MConnector {
			// Reads the Java field directly rather than calling a Java getter, so no virtual or
			// nonvirtual choice is made here. The value comes from whatever Java object Handle
			// refers to, including a managed subclass's peer.
			get {
				// A field ID stays valid while its class is loaded, so one lookup serves both
				// accessors. The signature string must match the declared Java type of mConnector,
				// or GetFieldID fails.
				if (mConnector_jfieldId == IntPtr.Zero)
					mConnector_jfieldId = JNIEnv.GetFieldID (class_ref, "mConnector", "Lcom/ralvato/soma/internal/HttpConnectorInterface;");
				// GetObjectField returns a new local reference, or a null reference when the Java
				// field holds null.
				IntPtr __ret = JNIEnv.GetObjectField (Handle, mConnector_jfieldId);
				// TransferLocalRef hands that local reference over to GetObject, which releases it
				// after producing the managed wrapper. A null reference gives a null result.
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.IHttpConnectorInterface> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (mConnector_jfieldId == IntPtr.Zero)
					mConnector_jfieldId = JNIEnv.GetFieldID (class_ref, "mConnector", "Lcom/ralvato/soma/internal/HttpConnectorInterface;");
				// ToLocalJniHandle makes a fresh local reference to the value's Java object. A
				// null value gives IntPtr.Zero, which clears the Java field.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				// The field is written on Handle's object with no type check on the managed side.
				// JNI expects the object to be assignable to the field's declared Java interface.
				JNIEnv.SetField (Handle, mConnector_jfieldId, native_value);
				// The local reference is needed only for the SetField call, because the Java field
				// now holds its own reference. Deleting it keeps repeated sets from filling the
				// thread's local reference table.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Holds the class reference that FindClass stores on its first call. Later reads of
		/// class_ref reuse it instead of searching for the class again.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every method ID, field ID and constructor ID lookup below, and every nonvirtual call,
		/// goes through this class reference. It must therefore name the Java class whose members
		/// the signature strings describe.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/AdDownloader", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass is the Java class used for nonvirtual calls. Passing it runs the
		/// AdDownloader implementation itself rather than whatever override the object's runtime
		/// class has.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each member compares GetType() with this type. An exact AdDownloader gets a normal
		/// virtual call; a managed subclass gets a nonvirtual call, because its Java peer would
		/// send a virtual call straight back into the managed override and recurse.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (AdDownloader); }
		}

		/// <summary>
		/// The runtime uses this constructor to wrap a Java object that already exists, for example
		/// inside the n_ callbacks below. The transfer argument says whether the wrapper takes
		/// ownership of javaReference and must release the incoming local reference.
		/// </summary>
		protected AdDownloader (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached ID of the Java (Context, String) constructor. Only constructions of the exact
		/// AdDownloader type fill it in and use it.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Ljava_lang_String_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/constructor[@name='AdDownloader' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public unsafe AdDownloader (global::Android.Content.Context p0, string p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists and this managed object
			// has been bound to it. Creating another Java object here would leave two Java objects
			// for one managed instance.
			if (Handle != IntPtr.Zero)
				return;

			// The managed string is converted into a Java string local reference before the branch
			// because both branches pass it to Java. Each branch deletes it after its own
			// construction call.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			// A managed subclass needs an instance of its own Java peer class rather than a plain
			// AdDownloader, so that Java calls to overridden methods reach the managed overrides.
			// CreateInstance builds that peer for GetType() using the same constructor signature.
			if (GetType () != typeof (AdDownloader)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;Ljava/lang/String;)V", new JValue (p0), new JValue (native_p1)),
						JniHandleOwnership.TransferLocalRef);
				// The Java constructor has returned, and whatever it kept of the string is
				// referenced from Java, so this local reference is no longer needed.
				JNIEnv.DeleteLocalRef (native_p1);
				return;
			}

			// Only exact AdDownloader instances reach this point. For them, NewObject constructs
			// the Java class itself using the cached constructor ID.
			if (id_ctor_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Ljava/lang/String;)V");
			// SetHandle with TransferLocalRef turns the local reference returned by NewObject into
			// the reference this object keeps for its lifetime, and releases the local one.
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1)),
					JniHandleOwnership.TransferLocalRef);
			// The deletion comes after SetHandle so that the string reference stays valid for the
			// whole NewObject call.
			JNIEnv.DeleteLocalRef (native_p1);
		}

		/// <summary>
		/// Cached ID of the Java constructor that takes only a Context. It is kept apart from the
		/// two-argument ID because JNI identifies constructors by signature.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/constructor[@name='AdDownloader' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe AdDownloader (global::Android.Content.Context p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as in the two-argument constructor: an existing handle means a
			// Java object is already bound to this instance.
			if (Handle != IntPtr.Zero)
				return;

			// No string is converted in this overload, so neither branch has a local reference of
			// its own to delete. The Context is passed through its existing handle.
			if (GetType () != typeof (AdDownloader)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			// Example: the first construction of an exact AdDownloader from a Context looks up
			// this ID, and every later one reuses it. Subclass constructions never touch it.
			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_, new JValue (p0)),
					JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Cached delegate that Java uses to call getAdSettings on a managed subclass's peer. It is
		/// built on the first request and the same delegate is returned afterwards.
		/// </summary>
		static Delegate cb_getAdSettings;
#pragma warning disable 0169
		static Delegate GetGetAdSettingsHandler ()
		{
			// JNINativeWrapper.CreateDelegate wraps the static callback so that it can be called
			// from native code, including handling a managed exception raised inside it.
			if (cb_getAdSettings == null)
				cb_getAdSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAdSettings);
			return cb_getAdSettings;
		}

		/// <summary>
		/// Java calls this with the JNI environment and a reference to the Java object.
		/// DoNotTransfer is used because that reference belongs to the calling Java frame.
		/// </summary>
		static IntPtr n_GetAdSettings (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// The virtual property is read, so a managed override supplies the value.
			// ToLocalJniHandle then gives Java a new local reference, which the Java caller owns
			// from then on.
			return JNIEnv.ToLocalJniHandle (__this.AdSettings);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls to setAdSettings on a managed subclass's peer.
		/// </summary>
		static Delegate cb_setAdSettings_Lcom_ralvato_soma_AdSettings_;
#pragma warning disable 0169
		static Delegate GetSetAdSettings_Lcom_ralvato_soma_AdSettings_Handler ()
		{
			if (cb_setAdSettings_Lcom_ralvato_soma_AdSettings_ == null)
				cb_setAdSettings_Lcom_ralvato_soma_AdSettings_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAdSettings_Lcom_ralvato_soma_AdSettings_);
			return cb_setAdSettings_Lcom_ralvato_soma_AdSettings_;
		}

		/// <summary>
		/// native_p0 may be a null Java reference, in which case GetObject yields null and the
		/// managed setter receives null.
		/// </summary>
		static void n_SetAdSettings_Lcom_ralvato_soma_AdSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer again, because the argument reference belongs to the Java caller and
			// the wrapper must not delete it.
			global::Com.Ralvato.Soma.AdSettings p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Assigning through the virtual property means a managed override of the setter
			// receives the value that Java passed.
			__this.AdSettings = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// The getter and setter each have their own ID, looked up the first time that accessor
		/// runs.
		/// </summary>
		static IntPtr id_getAdSettings;
		static IntPtr id_setAdSettings_Lcom_ralvato_soma_AdSettings_;
		/// <summary>
		/// The settings object lives on the Java side; no managed field caches it. Each get asks
		/// Java again and returns a wrapper for whatever Java currently returns.
		/// </summary>
		public virtual unsafe global::Com.Ralvato.Soma.AdSettings AdSettings {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getAdSettings' and count(parameter)=0]"
			[Register ("getAdSettings", "()Lcom/ralvato/soma/AdSettings;", "GetGetAdSettingsHandler")]
			get {
				if (id_getAdSettings == IntPtr.Zero)
					id_getAdSettings = JNIEnv.GetMethodID (class_ref, "getAdSettings", "()Lcom/ralvato/soma/AdSettings;");
				// For an exact AdDownloader, a virtual call lets any Java-level override run. For
				// a managed subclass, the nonvirtual call runs the AdDownloader body, because a
				// virtual call would come back through n_GetAdSettings into the override.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (JNIEnv.CallObjectMethod  (Handle, id_getAdSettings), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getAdSettings), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setAdSettings' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdSettings']]"
			[Register ("setAdSettings", "(Lcom/ralvato/soma/AdSettings;)V", "GetSetAdSettings_Lcom_ralvato_soma_AdSettings_Handler")]
			set {
				// Setter ID, filled on first use and shared by all instances.
				if (id_setAdSettings_Lcom_ralvato_soma_AdSettings_ == IntPtr.Zero)
					id_setAdSettings_Lcom_ralvato_soma_AdSettings_ = JNIEnv.GetMethodID (class_ref, "setAdSettings", "(Lcom/ralvato/soma/AdSettings;)V");
				try {

					// new JValue (value) passes the Java handle of the settings wrapper, or a null
					// reference when value is null. No local reference is created, so nothing
					// needs deleting afterwards.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setAdSettings_Lcom_ralvato_soma_AdSettings_, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setAdSettings_Lcom_ralvato_soma_AdSettings_, new JValue (value));
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate through which Java reads AdSpaceId from a managed subclass.
		/// </summary>
		static Delegate cb_getAdSpaceId;
#pragma warning disable 0169
		static Delegate GetGetAdSpaceIdHandler ()
		{
			if (cb_getAdSpaceId == null)
				cb_getAdSpaceId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAdSpaceId);
			return cb_getAdSpaceId;
		}

		/// <summary>
		/// The value crosses JNI as a 32-bit Java int with no conversion, so every int value passes
		/// through unchanged in both directions.
		/// </summary>
		static int n_GetAdSpaceId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AdSpaceId;
		}
#pragma warning restore 0169

		static Delegate cb_setAdSpaceId_I;
#pragma warning disable 0169
		static Delegate GetSetAdSpaceId_IHandler ()
		{
			if (cb_setAdSpaceId_I == null)
				cb_setAdSpaceId_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAdSpaceId_I);
			return cb_setAdSpaceId_I;
		}

		/// <summary>
		/// Java's int argument arrives as a plain int and is assigned through the virtual property,
		/// so a managed override sees it.
		/// </summary>
		static void n_SetAdSpaceId_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AdSpaceId = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getAdSpaceId;
		static IntPtr id_setAdSpaceId_I;
		/// <summary>
		/// The value is held only by the Java object. Each get and each set makes a JNI call, and
		/// the same virtual-versus-nonvirtual rule as AdSettings applies.
		/// </summary>
		public virtual unsafe int AdSpaceId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getAdSpaceId' and count(parameter)=0]"
			[Register ("getAdSpaceId", "()I", "GetGetAdSpaceIdHandler")]
			get {
				if (id_getAdSpaceId == IntPtr.Zero)
					id_getAdSpaceId = JNIEnv.GetMethodID (class_ref, "getAdSpaceId", "()I");
				// Example: for a managed subclass that overrides AdSpaceId, calling base.AdSpaceId
				// reaches this branch with GetType() not equal to ThresholdType. The nonvirtual
				// call reads the value in the Java AdDownloader code instead of looping back into
				// the override.
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod  (Handle, id_getAdSpaceId);
				else
					return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, id_getAdSpaceId);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setAdSpaceId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setAdSpaceId", "(I)V", "GetSetAdSpaceId_IHandler")]
			set {
				if (id_setAdSpaceId_I == IntPtr.Zero)
					id_setAdSpaceId_I = JNIEnv.GetMethodID (class_ref, "setAdSpaceId", "(I)V");
				try {
					// The int is wrapped in a JValue by value, so no reference management is
					// needed on this path.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setAdSpaceId_I, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setAdSpaceId_I, new JValue (value));
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate through which Java reads AutoReloadEnabled from a managed subclass.
		/// </summary>
		static Delegate cb_getAutoReloadEnabled;
#pragma warning disable 0169
		static Delegate GetGetAutoReloadEnabledHandler ()
		{
			if (cb_getAutoReloadEnabled == null)
				cb_getAutoReloadEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetAutoReloadEnabled);
			return cb_getAutoReloadEnabled;
		}

		/// <summary>
		/// The Java boolean is marshaled to a managed bool, and the managed result is marshaled
		/// back the same way.
		/// </summary>
		static bool n_GetAutoReloadEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AutoReloadEnabled;
		}
#pragma warning restore 0169

		static Delegate cb_setAutoReloadEnabled_Z;
#pragma warning disable 0169
		static Delegate GetSetAutoReloadEnabled_ZHandler ()
		{
			if (cb_setAutoReloadEnabled_Z == null)
				cb_setAutoReloadEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAutoReloadEnabled_Z);
			return cb_setAutoReloadEnabled_Z;
		}

		static void n_SetAutoReloadEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AutoReloadEnabled = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getAutoReloadEnabled;
		static IntPtr id_setAutoReloadEnabled_Z;
		/// <summary>
		/// Reads and writes the Java object's value on every access. Nothing here checks the value
		/// against AutoReloadFrequency or other settings.
		/// </summary>
		public virtual unsafe bool AutoReloadEnabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getAutoReloadEnabled' and count(parameter)=0]"
			[Register ("getAutoReloadEnabled", "()Z", "GetGetAutoReloadEnabledHandler")]
			get {
				if (id_getAutoReloadEnabled == IntPtr.Zero)
					id_getAutoReloadEnabled = JNIEnv.GetMethodID (class_ref, "getAutoReloadEnabled", "()Z");
				// Same dispatch choice as the other accessors: virtual for the exact type,
				// nonvirtual through ThresholdClass for managed subclasses.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_getAutoReloadEnabled);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_getAutoReloadEnabled);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setAutoReloadEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setAutoReloadEnabled", "(Z)V", "GetSetAutoReloadEnabled_ZHandler")]
			set {
				if (id_setAutoReloadEnabled_Z == IntPtr.Zero)
					id_setAutoReloadEnabled_Z = JNIEnv.GetMethodID (class_ref, "setAutoReloadEnabled", "(Z)V");
				try {
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setAutoReloadEnabled_Z, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setAutoReloadEnabled_Z, new JValue (value));
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate through which Java reads AutoReloadFrequency from a managed subclass.
		/// </summary>
		static Delegate cb_getAutoReloadFrequency;
#pragma warning disable 0169
		static Delegate GetGetAutoReloadFrequencyHandler ()
		{
			if (cb_getAutoReloadFrequency == null)
				cb_getAutoReloadFrequency = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAutoReloadFrequency);
			return cb_getAutoReloadFrequency;
		}

		static int n_GetAutoReloadFrequency (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AutoReloadFrequency;
		}
#pragma warning restore 0169

		static Delegate cb_setAutoReloadFrequency_I;
#pragma warning disable 0169
		static Delegate GetSetAutoReloadFrequency_IHandler ()
		{
			if (cb_setAutoReloadFrequency_I == null)
				cb_setAutoReloadFrequency_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAutoReloadFrequency_I);
			return cb_setAutoReloadFrequency_I;
		}

		static void n_SetAutoReloadFrequency_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AutoReloadFrequency = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getAutoReloadFrequency;
		static IntPtr id_setAutoReloadFrequency_I;
		/// <summary>
		/// The int is passed through as given. No range is checked on this side, so zero or
		/// negative values reach the Java setter unchanged.
		/// </summary>
		public virtual unsafe int AutoReloadFrequency {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getAutoReloadFrequency' and count(parameter)=0]"
			[Register ("getAutoReloadFrequency", "()I", "GetGetAutoReloadFrequencyHandler")]
			get {
				if (id_getAutoReloadFrequency == IntPtr.Zero)
					id_getAutoReloadFrequency = JNIEnv.GetMethodID (class_ref, "getAutoReloadFrequency", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod  (Handle, id_getAutoReloadFrequency);
				else
					return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, id_getAutoReloadFrequency);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setAutoReloadFrequency' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setAutoReloadFrequency", "(I)V", "GetSetAutoReloadFrequency_IHandler")]
			set {
				if (id_setAutoReloadFrequency_I == IntPtr.Zero)
					id_setAutoReloadFrequency_I = JNIEnv.GetMethodID (class_ref, "setAutoReloadFrequency", "(I)V");
				try {
					// The value travels by value in a JValue, so there is no local reference to
					// release in the finally block.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setAutoReloadFrequency_I, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setAutoReloadFrequency_I, new JValue (value));
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate through which Java reads KeywordList from a managed subclass.
		/// </summary>
		static Delegate cb_getKeywordList;
#pragma warning disable 0169
		static Delegate GetGetKeywordListHandler ()
		{
			if (cb_getKeywordList == null)
				cb_getKeywordList = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetKeywordList);
			return cb_getKeywordList;
		}

		static IntPtr n_GetKeywordList (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// NewString creates a Java string local reference that becomes the return value, so
			// Java owns it and this method must not delete it.
			return JNIEnv.NewString (__this.KeywordList);
		}
#pragma warning restore 0169

		static Delegate cb_setKeywordList_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetKeywordList_Ljava_lang_String_Handler ()
		{
			if (cb_setKeywordList_Ljava_lang_String_ == null)
				cb_setKeywordList_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetKeywordList_Ljava_lang_String_);
			return cb_setKeywordList_Ljava_lang_String_;
		}

		static void n_SetKeywordList_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// GetString with DoNotTransfer copies the Java string into a managed string and leaves
			// the caller's reference untouched.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.KeywordList = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getKeywordList;
		static IntPtr id_setKeywordList_Ljava_lang_String_;
		/// <summary>
		/// The keyword string is stored on the Java side and copied on every get. Changing the
		/// returned managed string has no effect on the Java object.
		/// </summary>
		public virtual unsafe string KeywordList {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getKeywordList' and count(parameter)=0]"
			[Register ("getKeywordList", "()Ljava/lang/String;", "GetGetKeywordListHandler")]
			get {
				if (id_getKeywordList == IntPtr.Zero)
					id_getKeywordList = JNIEnv.GetMethodID (class_ref, "getKeywordList", "()Ljava/lang/String;");
				// TransferLocalRef lets GetString delete the local reference after copying it,
				// since this code owns what CallObjectMethod returned.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getKeywordList), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getKeywordList), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setKeywordList' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setKeywordList", "(Ljava/lang/String;)V", "GetSetKeywordList_Ljava_lang_String_Handler")]
			set {
				if (id_setKeywordList_Ljava_lang_String_ == IntPtr.Zero)
					id_setKeywordList_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setKeywordList", "(Ljava/lang/String;)V");
				// The conversion happens before the try so that the finally block always has a
				// reference to delete, whether or not the Java call throws.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setKeywordList_Ljava_lang_String_, new JValue (native_value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setKeywordList_Ljava_lang_String_, new JValue (native_value));
				} finally {
					// This deletion runs even when the Java setter throws, so a failing call does
					// not leave the local reference behind.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for Java's isLocationUpdateEnabled. The Java name uses the "is" prefix
		/// even though the managed property drops it.
		/// </summary>
		static Delegate cb_isLocationUpdateEnabled;
#pragma warning disable 0169
		static Delegate GetIsLocationUpdateEnabledHandler ()
		{
			if (cb_isLocationUpdateEnabled == null)
				cb_isLocationUpdateEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLocationUpdateEnabled);
			return cb_isLocationUpdateEnabled;
		}

		static bool n_IsLocationUpdateEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LocationUpdateEnabled;
		}
#pragma warning restore 0169

		static Delegate cb_setLocationUpdateEnabled_Z;
#pragma warning disable 0169
		static Delegate GetSetLocationUpdateEnabled_ZHandler ()
		{
			if (cb_setLocationUpdateEnabled_Z == null)
				cb_setLocationUpdateEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetLocationUpdateEnabled_Z);
			return cb_setLocationUpdateEnabled_Z;
		}

		static void n_SetLocationUpdateEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.LocationUpdateEnabled = p0;
		}
#pragma warning restore 0169

		static IntPtr id_isLocationUpdateEnabled;
		static IntPtr id_setLocationUpdateEnabled_Z;
		/// <summary>
		/// The Java getter is isLocationUpdateEnabled while the setter is setLocationUpdateEnabled,
		/// so the two Register attributes use different name patterns for the same property.
		/// </summary>
		public virtual unsafe bool LocationUpdateEnabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='isLocationUpdateEnabled' and count(parameter)=0]"
			[Register ("isLocationUpdateEnabled", "()Z", "GetIsLocationUpdateEnabledHandler")]
			get {
				if (id_isLocationUpdateEnabled == IntPtr.Zero)
					id_isLocationUpdateEnabled = JNIEnv.GetMethodID (class_ref, "isLocationUpdateEnabled", "()Z");
				// Returns whatever the Java object reports each time. No managed copy is kept
				// between calls.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_isLocationUpdateEnabled);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_isLocationUpdateEnabled);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setLocationUpdateEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setLocationUpdateEnabled", "(Z)V", "GetSetLocationUpdateEnabled_ZHandler")]
			set {
				if (id_setLocationUpdateEnabled_Z == IntPtr.Zero)
					id_setLocationUpdateEnabled_Z = JNIEnv.GetMethodID (class_ref, "setLocationUpdateEnabled", "(Z)V");
				try {
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setLocationUpdateEnabled_Z, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setLocationUpdateEnabled_Z, new JValue (value));
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate through which Java reads PublisherId from a managed subclass.
		/// </summary>
		static Delegate cb_getPublisherId;
#pragma warning disable 0169
		static Delegate GetGetPublisherIdHandler ()
		{
			if (cb_getPublisherId == null)
				cb_getPublisherId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetPublisherId);
			return cb_getPublisherId;
		}

		static int n_GetPublisherId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.PublisherId;
		}
#pragma warning restore 0169

		static Delegate cb_setPublisherId_I;
#pragma warning disable 0169
		static Delegate GetSetPublisherId_IHandler ()
		{
			if (cb_setPublisherId_I == null)
				cb_setPublisherId_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetPublisherId_I);
			return cb_setPublisherId_I;
		}

		static void n_SetPublisherId_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.PublisherId = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getPublisherId;
		static IntPtr id_setPublisherId_I;
		/// <summary>
		/// Stored only in the Java object. Reads and writes follow the same ID caching and dispatch
		/// rules as AdSpaceId.
		/// </summary>
		public virtual unsafe int PublisherId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getPublisherId' and count(parameter)=0]"
			[Register ("getPublisherId", "()I", "GetGetPublisherIdHandler")]
			get {
				if (id_getPublisherId == IntPtr.Zero)
					id_getPublisherId = JNIEnv.GetMethodID (class_ref, "getPublisherId", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod  (Handle, id_getPublisherId);
				else
					return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, id_getPublisherId);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setPublisherId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setPublisherId", "(I)V", "GetSetPublisherId_IHandler")]
			set {
				if (id_setPublisherId_I == IntPtr.Zero)
					id_setPublisherId_I = JNIEnv.GetMethodID (class_ref, "setPublisherId", "(I)V");
				try {
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setPublisherId_I, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setPublisherId_I, new JValue (value));
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate through which Java reads SearchQuery from a managed subclass.
		/// </summary>
		static Delegate cb_getSearchQuery;
#pragma warning disable 0169
		static Delegate GetGetSearchQueryHandler ()
		{
			if (cb_getSearchQuery == null)
				cb_getSearchQuery = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSearchQuery);
			return cb_getSearchQuery;
		}

		static IntPtr n_GetSearchQuery (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// The managed value is converted into a new Java string local reference, which Java
			// receives as the return value and owns.
			return JNIEnv.NewString (__this.SearchQuery);
		}
#pragma warning restore 0169

		static Delegate cb_setSearchQuery_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetSearchQuery_Ljava_lang_String_Handler ()
		{
			if (cb_setSearchQuery_Ljava_lang_String_ == null)
				cb_setSearchQuery_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSearchQuery_Ljava_lang_String_);
			return cb_setSearchQuery_Ljava_lang_String_;
		}

		static void n_SetSearchQuery_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SearchQuery = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getSearchQuery;
		static IntPtr id_setSearchQuery_Ljava_lang_String_;
		/// <summary>
		/// Same string handling as KeywordList: the getter copies the Java string into managed
		/// memory, and the setter makes a temporary Java string and deletes it afterwards.
		/// </summary>
		public virtual unsafe string SearchQuery {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getSearchQuery' and count(parameter)=0]"
			[Register ("getSearchQuery", "()Ljava/lang/String;", "GetGetSearchQueryHandler")]
			get {
				if (id_getSearchQuery == IntPtr.Zero)
					id_getSearchQuery = JNIEnv.GetMethodID (class_ref, "getSearchQuery", "()Ljava/lang/String;");
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getSearchQuery), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getSearchQuery), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setSearchQuery' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setSearchQuery", "(Ljava/lang/String;)V", "GetSetSearchQuery_Ljava_lang_String_Handler")]
			set {
				if (id_setSearchQuery_Ljava_lang_String_ == IntPtr.Zero)
					id_setSearchQuery_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setSearchQuery", "(Ljava/lang/String;)V");
				// Converted outside the try so that the finally block can always release it after
				// the Java call.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setSearchQuery_Ljava_lang_String_, new JValue (native_value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setSearchQuery_Ljava_lang_String_, new JValue (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for Java's getUserSettings. This property has no setter, so no set
		/// handler exists for it.
		/// </summary>
		static Delegate cb_getUserSettings;
#pragma warning disable 0169
		static Delegate GetGetUserSettingsHandler ()
		{
			if (cb_getUserSettings == null)
				cb_getUserSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUserSettings);
			return cb_getUserSettings;
		}

		static IntPtr n_GetUserSettings (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives the Java caller a new local reference to the managed
			// override's result, or IntPtr.Zero for null.
			return JNIEnv.ToLocalJniHandle (__this.UserSettings);
		}
#pragma warning restore 0169

		static IntPtr id_getUserSettings;
		/// <summary>
		/// Read-only: only getUserSettings is bound. Each get returns a wrapper for the object Java
		/// currently returns, with nothing cached on the managed side.
		/// </summary>
		public virtual unsafe global::Com.Ralvato.Soma.UserSettings UserSettings {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='getUserSettings' and count(parameter)=0]"
			[Register ("getUserSettings", "()Lcom/ralvato/soma/UserSettings;", "GetGetUserSettingsHandler")]
			get {
				if (id_getUserSettings == IntPtr.Zero)
					id_getUserSettings = JNIEnv.GetMethodID (class_ref, "getUserSettings", "()Lcom/ralvato/soma/UserSettings;");
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.UserSettings> (JNIEnv.CallObjectMethod  (Handle, id_getUserSettings), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.UserSettings> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getUserSettings), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed override of AddAdListener.
		/// </summary>
		static Delegate cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
#pragma warning disable 0169
		static Delegate GetAddAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler ()
		{
			if (cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ == null)
				cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AddAdListener_Lcom_ralvato_soma_AdListenerInterface_);
			return cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		}

		static void n_AddAdListener_Lcom_ralvato_soma_AdListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// The listener reference from Java is wrapped as an IAdListenerInterface without
			// taking ownership, then passed to the virtual method.
			global::Com.Ralvato.Soma.IAdListenerInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IAdListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddAdListener (p0);
		}
#pragma warning restore 0169

		static IntPtr id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='addAdListener' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdListenerInterface']]"
		[Register ("addAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V", "GetAddAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler")]
		public virtual unsafe void AddAdListener (global::Com.Ralvato.Soma.IAdListenerInterface p0)
		{
			if (id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ == IntPtr.Zero)
				id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNIEnv.GetMethodID (class_ref, "addAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_, new JValue (p0));
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed override of AsyncLoadBeacons.
		/// </summary>
		static Delegate cb_asyncLoadBeacons;
#pragma warning disable 0169
		static Delegate GetAsyncLoadBeaconsHandler ()
		{
			if (cb_asyncLoadBeacons == null)
				cb_asyncLoadBeacons = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_AsyncLoadBeacons);
			return cb_asyncLoadBeacons;
		}

		static void n_AsyncLoadBeacons (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadBeacons ();
		}
#pragma warning restore 0169

		static IntPtr id_asyncLoadBeacons;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='asyncLoadBeacons' and count(parameter)=0]"
		[Register ("asyncLoadBeacons", "()V", "GetAsyncLoadBeaconsHandler")]
		public virtual unsafe void AsyncLoadBeacons ()
		{
			if (id_asyncLoadBeacons == IntPtr.Zero)
				id_asyncLoadBeacons = JNIEnv.GetMethodID (class_ref, "asyncLoadBeacons", "()V");
			try {
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_asyncLoadBeacons);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_asyncLoadBeacons);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for the parameterless asyncLoadNewBanner. The overload that takes
		/// AdSettings has its own delegate and ID because JNI tells the two apart by signature.
		/// </summary>
		static Delegate cb_asyncLoadNewBanner;
#pragma warning disable 0169
		static Delegate GetAsyncLoadNewBannerHandler ()
		{
			if (cb_asyncLoadNewBanner == null)
				cb_asyncLoadNewBanner = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_AsyncLoadNewBanner);
			return cb_asyncLoadNewBanner;
		}

		static void n_AsyncLoadNewBanner (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadNewBanner ();
		}
#pragma warning restore 0169

		static IntPtr id_asyncLoadNewBanner;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='asyncLoadNewBanner' and count(parameter)=0]"
		[Register ("asyncLoadNewBanner", "()V", "GetAsyncLoadNewBannerHandler")]
		public virtual unsafe void AsyncLoadNewBanner ()
		{
			if (id_asyncLoadNewBanner == IntPtr.Zero)
				id_asyncLoadNewBanner = JNIEnv.GetMethodID (class_ref, "asyncLoadNewBanner", "()V");
			try {
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_asyncLoadNewBanner);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_asyncLoadNewBanner);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for the asyncLoadNewBanner overload that takes an AdSettings.
		/// </summary>
		static Delegate cb_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_;
#pragma warning disable 0169
		static Delegate GetAsyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_Handler ()
		{
			if (cb_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_ == null)
				cb_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AsyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_);
			return cb_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_;
		}

		static void n_AsyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.AdSettings p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadNewBanner (p0);
		}
#pragma warning restore 0169

		static IntPtr id_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='asyncLoadNewBanner' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdSettings']]"
		[Register ("asyncLoadNewBanner", "(Lcom/ralvato/soma/AdSettings;)V", "GetAsyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_Handler")]
		public virtual unsafe void AsyncLoadNewBanner (global::Com.Ralvato.Soma.AdSettings p0)
		{
			if (id_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_ == IntPtr.Zero)
				id_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_ = JNIEnv.GetMethodID (class_ref, "asyncLoadNewBanner", "(Lcom/ralvato/soma/AdSettings;)V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_asyncLoadNewBanner_Lcom_ralvato_soma_AdSettings_, new JValue (p0));
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed override of BannerDownloadComplete.
		/// </summary>
		static Delegate cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_;
#pragma warning disable 0169
		static Delegate GetBannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_Handler ()
		{
			if (cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ == null)
				cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_BannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_);
			return cb_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_;
		}

		static void n_BannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// The banner reference from Java is wrapped as an IReceivedBannerInterface without
			// taking ownership, so the Java caller still controls its lifetime.
			global::Com.Ralvato.Soma.IReceivedBannerInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IReceivedBannerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.BannerDownloadComplete (p0);
		}
#pragma warning restore 0169

		static IntPtr id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='bannerDownloadComplete' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.ReceivedBannerInterface']]"
		[Register ("bannerDownloadComplete", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V", "GetBannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_Handler")]
		public virtual unsafe void BannerDownloadComplete (global::Com.Ralvato.Soma.IReceivedBannerInterface p0)
		{
			if (id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ == IntPtr.Zero)
				id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNIEnv.GetMethodID (class_ref, "bannerDownloadComplete", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_bannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue (p0));
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed override of MakeURL, including the
		/// string conversion of its result.
		/// </summary>
		static Delegate cb_makeURL_Lcom_ralvato_soma_AdSettings_;
#pragma warning disable 0169
		static Delegate GetMakeURL_Lcom_ralvato_soma_AdSettings_Handler ()
		{
			if (cb_makeURL_Lcom_ralvato_soma_AdSettings_ == null)
				cb_makeURL_Lcom_ralvato_soma_AdSettings_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_MakeURL_Lcom_ralvato_soma_AdSettings_);
			return cb_makeURL_Lcom_ralvato_soma_AdSettings_;
		}

		static IntPtr n_MakeURL_Lcom_ralvato_soma_AdSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.AdSettings p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed override's string becomes a new Java string local reference, which Java
			// receives as the return value.
			IntPtr __ret = JNIEnv.NewString (__this.MakeURL (p0));
			return __ret;
		}
#pragma warning restore 0169

		static IntPtr id_makeURL_Lcom_ralvato_soma_AdSettings_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='makeURL' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdSettings']]"
		[Register ("makeURL", "(Lcom/ralvato/soma/AdSettings;)Ljava/lang/String;", "GetMakeURL_Lcom_ralvato_soma_AdSettings_Handler")]
		protected virtual unsafe string MakeURL (global::Com.Ralvato.Soma.AdSettings p0)
		{
			if (id_makeURL_Lcom_ralvato_soma_AdSettings_ == IntPtr.Zero)
				id_makeURL_Lcom_ralvato_soma_AdSettings_ = JNIEnv.GetMethodID (class_ref, "makeURL", "(Lcom/ralvato/soma/AdSettings;)Ljava/lang/String;");
			try {
				string __ret;
				// The string returned by Java is copied into managed memory, and its local
				// reference is released because of TransferLocalRef.
				if (GetType () == ThresholdType)
					__ret = JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_makeURL_Lcom_ralvato_soma_AdSettings_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				else
					__ret = JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_makeURL_Lcom_ralvato_soma_AdSettings_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				return __ret;
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for onLocationChanged. Android's location service calls this Java method
		/// directly on the peer, and for a managed subclass that call comes through here.
		/// </summary>
		static Delegate cb_onLocationChanged_Landroid_location_Location_;
#pragma warning disable 0169
		static Delegate GetOnLocationChanged_Landroid_location_Location_Handler ()
		{
			if (cb_onLocationChanged_Landroid_location_Location_ == null)
				cb_onLocationChanged_Landroid_location_Location_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnLocationChanged_Landroid_location_Location_);
			return cb_onLocationChanged_Landroid_location_Location_;
		}

		static void n_OnLocationChanged_Landroid_location_Location_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// The Location reference from Java is wrapped without taking ownership, because it
			// belongs to the Java caller.
			global::Android.Locations.Location p0 = global::Java.Lang.Object.GetObject<global::Android.Locations.Location> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnLocationChanged (p0);
		}
#pragma warning restore 0169

		static IntPtr id_onLocationChanged_Landroid_location_Location_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='onLocationChanged' and count(parameter)=1 and parameter[1][@type='android.location.Location']]"
		[Register ("onLocationChanged", "(Landroid/location/Location;)V", "GetOnLocationChanged_Landroid_location_Location_Handler")]
		public virtual unsafe void OnLocationChanged (global::Android.Locations.Location p0)
		{
			if (id_onLocationChanged_Landroid_location_Location_ == IntPtr.Zero)
				id_onLocationChanged_Landroid_location_Location_ = JNIEnv.GetMethodID (class_ref, "onLocationChanged", "(Landroid/location/Location;)V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onLocationChanged_Landroid_location_Location_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onLocationChanged_Landroid_location_Location_, new JValue (p0));
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for onProviderDisabled, reached when Java calls it on a managed
		/// subclass's peer.
		/// </summary>
		static Delegate cb_onProviderDisabled_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnProviderDisabled_Ljava_lang_String_Handler ()
		{
			if (cb_onProviderDisabled_Ljava_lang_String_ == null)
				cb_onProviderDisabled_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnProviderDisabled_Ljava_lang_String_);
			return cb_onProviderDisabled_Ljava_lang_String_;
		}

		static void n_OnProviderDisabled_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			// The provider name is copied into a managed string. The Java reference remains the
			// caller's.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnProviderDisabled (p0);
		}
#pragma warning restore 0169

		static IntPtr id_onProviderDisabled_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='onProviderDisabled' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onProviderDisabled", "(Ljava/lang/String;)V", "GetOnProviderDisabled_Ljava_lang_String_Handler")]
		public virtual unsafe void OnProviderDisabled (string p0)
		{
			if (id_onProviderDisabled_Ljava_lang_String_ == IntPtr.Zero)
				id_onProviderDisabled_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onProviderDisabled", "(Ljava/lang/String;)V");
			// A temporary Java string is made for the call and deleted in the finally block below.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onProviderDisabled_Ljava_lang_String_, new JValue (native_p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onProviderDisabled_Ljava_lang_String_, new JValue (native_p0));
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached delegate for onProviderEnabled, reached when Java calls it on a managed
		/// subclass's peer.
		/// </summary>
		static Delegate cb_onProviderEnabled_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnProviderEnabled_Ljava_lang_String_Handler ()
		{
			if (cb_onProviderEnabled_Ljava_lang_String_ == null)
				cb_onProviderEnabled_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnProviderEnabled_Ljava_lang_String_);
			return cb_onProviderEnabled_Ljava_lang_String_;
		}

		static void n_OnProviderEnabled_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnProviderEnabled (p0);
		}
#pragma warning restore 0169

		static IntPtr id_onProviderEnabled_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='onProviderEnabled' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onProviderEnabled", "(Ljava/lang/String;)V", "GetOnProviderEnabled_Ljava_lang_String_Handler")]
		public virtual unsafe void OnProviderEnabled (string p0)
		{
			if (id_onProviderEnabled_Ljava_lang_String_ == IntPtr.Zero)
				id_onProviderEnabled_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onProviderEnabled", "(Ljava/lang/String;)V");
			// Same lifetime rule as OnProviderDisabled: the string is created before the try and
			// always deleted afterwards.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onProviderEnabled_Ljava_lang_String_, new JValue (native_p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onProviderEnabled_Ljava_lang_String_, new JValue (native_p0));
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached delegate for onStatusChanged. The delegate type lists the JNI arguments in order:
		/// environment, this, provider string, status int, Bundle.
		/// </summary>
		static Delegate cb_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_;
#pragma warning disable 0169
		static Delegate GetOnStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_Handler ()
		{
			if (cb_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_ == null)
				cb_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr>) n_OnStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_);
			return cb_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_;
		}

		static void n_OnStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1, IntPtr native_p2)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// The Java status int is cast to Availability with the same numeric value. A C# enum
			// cast does not validate, so a number with no named member still passes through as is.
			global::Android.Locations.Availability p1 = (global::Android.Locations.Availability) native_p1;
			// The Bundle reference is wrapped without taking ownership. A null reference gives a
			// null Bundle.
			global::Android.OS.Bundle p2 = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.OnStatusChanged (p0, p1, p2);
		}
#pragma warning restore 0169

		static IntPtr id_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='onStatusChanged' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int'] and parameter[3][@type='android.os.Bundle']]"
		[Register ("onStatusChanged", "(Ljava/lang/String;ILandroid/os/Bundle;)V", "GetOnStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_Handler")]
		public virtual unsafe void OnStatusChanged (string p0, global::Android.Locations.Availability p1, global::Android.OS.Bundle p2)
		{
			if (id_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_ == IntPtr.Zero)
				id_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_ = JNIEnv.GetMethodID (class_ref, "onStatusChanged", "(Ljava/lang/String;ILandroid/os/Bundle;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_, new JValue (native_p0), new JValue ((int) p1), new JValue (p2));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onStatusChanged_Ljava_lang_String_ILandroid_os_Bundle_, new JValue (native_p0), new JValue ((int) p1), new JValue (p2));
			} finally {
				// Only the provider string is released here. The Bundle goes by its existing
				// handle and the status by value, so neither has a local reference of its own.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed override of ReleaseLock.
		/// </summary>
		static Delegate cb_releaseLock;
#pragma warning disable 0169
		static Delegate GetReleaseLockHandler ()
		{
			if (cb_releaseLock == null)
				cb_releaseLock = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ReleaseLock);
			return cb_releaseLock;
		}

		static void n_ReleaseLock (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.ReleaseLock ();
		}
#pragma warning restore 0169

		static IntPtr id_releaseLock;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='releaseLock' and count(parameter)=0]"
		[Register ("releaseLock", "()V", "GetReleaseLockHandler")]
		protected virtual unsafe void ReleaseLock ()
		{
			if (id_releaseLock == IntPtr.Zero)
				id_releaseLock = JNIEnv.GetMethodID (class_ref, "releaseLock", "()V");
			try {
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_releaseLock);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_releaseLock);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed override of RemoveAdListener.
		/// </summary>
		static Delegate cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
#pragma warning disable 0169
		static Delegate GetRemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler ()
		{
			if (cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ == null)
				cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_);
			return cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		}

		static void n_RemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IAdListenerInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IAdListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RemoveAdListener (p0);
		}
#pragma warning restore 0169

		static IntPtr id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='removeAdListener' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdListenerInterface']]"
		[Register ("removeAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V", "GetRemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler")]
		public virtual unsafe void RemoveAdListener (global::Com.Ralvato.Soma.IAdListenerInterface p0)
		{
			if (id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ == IntPtr.Zero)
				id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNIEnv.GetMethodID (class_ref, "removeAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V");
			try {

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_, new JValue (p0));
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for setLocation. The two doubles arrive from Java by value and in the
		/// same order as they were sent.
		/// </summary>
		static Delegate cb_setLocation_DD;
#pragma warning disable 0169
		static Delegate GetSetLocation_DDHandler ()
		{
			if (cb_setLocation_DD == null)
				cb_setLocation_DD = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, double, double>) n_SetLocation_DD);
			return cb_setLocation_DD;
		}

		static void n_SetLocation_DD (IntPtr jnienv, IntPtr native__this, double p0, double p1)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetLocation (p0, p1);
		}
#pragma warning restore 0169

		static IntPtr id_setLocation_DD;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='setLocation' and count(parameter)=2 and parameter[1][@type='double'] and parameter[2][@type='double']]"
		[Register ("setLocation", "(DD)V", "GetSetLocation_DDHandler")]
		public virtual unsafe void SetLocation (double p0, double p1)
		{
			if (id_setLocation_DD == IntPtr.Zero)
				id_setLocation_DD = JNIEnv.GetMethodID (class_ref, "setLocation", "(DD)V");
			try {
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setLocation_DD, new JValue (p0), new JValue (p1));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setLocation_DD, new JValue (p0), new JValue (p1));
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed override of TryGetLock.
		/// </summary>
		static Delegate cb_tryGetLock;
#pragma warning disable 0169
		static Delegate GetTryGetLockHandler ()
		{
			if (cb_tryGetLock == null)
				cb_tryGetLock = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TryGetLock);
			return cb_tryGetLock;
		}

		/// <summary>
		/// The managed override's bool is marshaled back to Java as a boolean return value.
		/// </summary>
		static bool n_TryGetLock (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdDownloader __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDownloader> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TryGetLock ();
		}
#pragma warning restore 0169

		static IntPtr id_tryGetLock;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdDownloader']/method[@name='tryGetLock' and count(parameter)=0]"
		[Register ("tryGetLock", "()Z", "GetTryGetLockHandler")]
		protected virtual unsafe bool TryGetLock ()
		{
			if (id_tryGetLock == IntPtr.Zero)
				id_tryGetLock = JNIEnv.GetMethodID (class_ref, "tryGetLock", "()Z");
			try {
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_tryGetLock);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_tryGetLock);
			} finally {
			}
		}
	}
}
