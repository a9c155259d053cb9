/*
 * Wraps a Java banner view so managed code can drive it, and lets Java call back into managed
 * overrides. Outgoing calls look up a JNI method ID on first use, cache it in a static field and
 * invoke it on Handle. They use virtual dispatch when the object is exactly BannerView and
 * nonvirtual dispatch to the Java method when it is a managed subclass. Incoming calls arrive at
 * the static n_ methods, whose delegates the matching Get...Handler methods build once; each
 * resolves the Java references to managed objects and calls the virtual managed member. The
 * constructors create the Java peer unless a handle is already set, and the two landing-page
 * events share one weakly held listener implementor registered through SetBannerStateListener.
 */
using System;
using Android.Runtime;
using Android.Content;
using Android.Util;
using Java.Interop;
using Com.Ralvato.Soma.Internal.Statemachine;

namespace Com.Ralvato.Soma
{
	[Register ("com/ralvato/soma/BannerView", DoNotGenerateAcw = true)]
	public partial class BannerView : global::Android.Widget.RelativeLayout, IAdDownloaderInterface, IAdListenerInterface
	{
		/// <summary>
		/// These values must match the Java constants of the same names, because both sides
		/// exchange them as message codes.
		/// </summary>
		[Register ("MESSAGE_CLOSE")]
		public const int MessageClose = 102;
		/// <summary>
		/// The codes in this block run from 101 to 106 with none repeated, but they are declared
		/// out of numeric order, so a new code must be checked against all six values as well as
		/// its Java field.
		/// </summary>
		[Register ("MESSAGE_EXPAND")]
		public const int MessageExpand = 101;
		[Register ("MESSAGE_HIDE")]
		public const int MessageHide = 105;
		[Register ("MESSAGE_LEGACYEXPAND")]
		public const int MessageLegacyexpand = 106;
		[Register ("MESSAGE_RESIZE")]
		public const int MessageResize = 103;
		[Register ("MESSAGE_SHOW")]
		public const int MessageShow = 104;

		/// <summary>
		/// Every instance and every member of this type shares this field, since all method-ID
		/// lookups and ThresholdClass go through class_ref.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			// FindClass fills java_class_handle on the first call and reuses it on every later
			// call.
			get { return JNIEnv.FindClass ("com/ralvato/soma/BannerView", ref java_class_handle); }
		}

		/// <summary>
		/// Together with ThresholdType, this decides whether calls go through virtual or nonvirtual
		/// dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Every member compares GetType() with this value. An exact BannerView matches and gets
		/// virtual calls, while any managed subclass fails the match and gets nonvirtual calls to
		/// the Java base method.
		/// </summary>
		protected override Type ThresholdType {
			get { return typeof (BannerView); }
		}

		/// <summary>
		/// This is a weak reference, so the managed listener wrapper does not keep itself alive.
		/// The Java side holds the strong reference once the wrapper is registered.
		/// </summary>
		private WeakReference weak_implementor_SetBannerStateListener;

		/// <summary>
		/// The runtime uses this constructor when wrapping a Java object that already exists.
		/// Ownership of the handle follows the transfer argument.
		/// </summary>
		protected BannerView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		/// <summary>
		/// This field is filled on the first direct construction of an exact BannerView with this
		/// signature and reused afterwards. Subclass construction never reads it, because it builds
		/// its peer through CreateInstance.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_;
		/// <summary>
		/// The JNI signature must match the Java constructor exactly: two object parameters,
		/// Context then AttributeSet, and a void result. If it does not match, the method-ID lookup
		/// fails.
		/// </summary>
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public BannerView (Context p0, IAttributeSet p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a derived constructor or the runtime has already bound a Java object, a second
			// one must not be created.
			if (Handle != IntPtr.Zero)
				return;
			// The arguments are placed in the order the signature lists them, and the same array
			// serves both the subclass path and the direct path below.
			JValue[] __args = new JValue[] { new JValue (p0), new JValue (p1) };
			// A managed subclass needs its own Java peer so that Java-side virtual calls can reach
			// its overrides. CreateInstance builds that peer from the subclass type.
			if (GetType () != typeof (BannerView)) {
				// The subclass path passes the signature rather than a cached ID, because
				// CreateInstance must find the constructor on the subclass's own Java class and
				// not on the base class that class_ref names.
				SetHandle (JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;)V", __args), JniHandleOwnership.TransferLocalRef);
				// Returning here matters, because falling through would make a second, plain
				// base-class Java object and set it as the handle in place of the subclass peer.
				return;
			}
			// The method ID is looked up once and cached, because it stays valid for as long as
			// the class is loaded.
			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;)V");
			// The new object's local reference is transferred to this wrapper, which owns the Java
			// instance from here on.
			SetHandle (JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Each constructor signature needs its own cached ID, since a method ID identifies one
		/// specific overload. This one is for the variant with a trailing int.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I;
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public BannerView (Context p0, IAttributeSet p1, int p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;
			JValue[] __args = new JValue[] { new JValue (p0), new JValue (p1), new JValue (p2) };
			if (GetType () != typeof (BannerView)) {
				SetHandle (JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", __args), JniHandleOwnership.TransferLocalRef);
				return;
			}
			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V");
			SetHandle (JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// This is the cache for the single-argument constructor. That constructor follows the same
		/// flow: return if already bound, build a subclass peer, or call the cached Java
		/// constructor.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_;
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public BannerView (Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;
			JValue[] __args = new JValue[] { new JValue (p0) };
			if (GetType () != typeof (BannerView)) {
				SetHandle (JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;)V", __args), JniHandleOwnership.TransferLocalRef);
				return;
			}
			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			SetHandle (JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// This field holds the delegate for Java's getAdSettings. It stays null until the runtime
		/// first asks for it through the handler method below.
		/// </summary>
		static Delegate cb_getAdSettings;
		/// <summary>
		/// The runtime calls this method, named as the third argument of the Register attribute on
		/// the getter, when it binds Java's getAdSettings to managed code.
		/// </summary>
		static Delegate GetGetAdSettingsHandler ()
		{
			// The delegate is created once and cached in a static field. This keeps it from being
			// collected while the Java method stays bound to it.
			if (cb_getAdSettings == null)
				cb_getAdSettings = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetAdSettings));
			return cb_getAdSettings;
		}

		/// <summary>
		/// Java reaches this entry when getAdSettings is called on the Java peer of a managed
		/// subclass. Reading the virtual property lets the subclass override supply the value.
		/// </summary>
		static IntPtr n_GetAdSettings (IntPtr jnienv, IntPtr native__this)
		{
			// Callback arguments are borrowed JNI references owned by the Java caller, so
			// DoNotTransfer is used here and they are not deleted.
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			// The value is returned to Java as a new local reference, which the Java caller then
			// owns.
			return JNIEnv.ToLocalJniHandle (__this.AdSettings);
		}

		/// <summary>
		/// This uses the same lazy caching as cb_getAdSettings, here for the setter's callback.
		/// </summary>
		static Delegate cb_setAdSettings_Lcom_ralvato_soma_AdSettings_;
		static Delegate GetSetAdSettings_Lcom_ralvato_soma_AdSettings_Handler ()
		{
			if (cb_setAdSettings_Lcom_ralvato_soma_AdSettings_ == null)
				cb_setAdSettings_Lcom_ralvato_soma_AdSettings_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_SetAdSettings_Lcom_ralvato_soma_AdSettings_));
			return cb_setAdSettings_Lcom_ralvato_soma_AdSettings_;
		}

		/// <summary>
		/// Both references are borrowed from the Java caller. A null native_p0 resolves to a null
		/// AdSettings, which is passed on to the property.
		/// </summary>
		static void n_SetAdSettings_Lcom_ralvato_soma_AdSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			AdSettings p0 = Java.Lang.Object.GetObject<AdSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Assigning through the virtual property runs a subclass override. If that override
			// calls base, the base setter dispatches nonvirtually, so Java does not route back
			// into this method.
			__this.AdSettings = p0;
		}

		/// <summary>
		/// The getter and setter keep separate IDs, each found lazily, so a view whose setter is
		/// never used never looks that ID up.
		/// </summary>
		static IntPtr id_getAdSettings;
		static IntPtr id_setAdSettings_Lcom_ralvato_soma_AdSettings_;
		public virtual AdSettings AdSettings {
			[Register ("getAdSettings", "()Lcom/ralvato/soma/AdSettings;", "GetGetAdSettingsHandler")]
			get {
				if (id_getAdSettings == IntPtr.Zero)
					id_getAdSettings = JNIEnv.GetMethodID (class_ref, "getAdSettings", "()Lcom/ralvato/soma/AdSettings;");
				// An instance of exactly this type uses a normal virtual call. A managed subclass
				// uses a nonvirtual call to the Java base method, so that a managed override
				// calling base does not loop back into itself through Java.
				IntPtr __ret = GetType () == ThresholdType
					? JNIEnv.CallObjectMethod (Handle, id_getAdSettings)
					: JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_getAdSettings);
				// TransferLocalRef hands the returned local reference to the wrapper, which
				// releases it. A null reference from Java yields null.
				return Java.Lang.Object.GetObject<AdSettings> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setAdSettings", "(Lcom/ralvato/soma/AdSettings;)V", "GetSetAdSettings_Lcom_ralvato_soma_AdSettings_Handler")]
			set {
				if (id_setAdSettings_Lcom_ralvato_soma_AdSettings_ == IntPtr.Zero)
					id_setAdSettings_Lcom_ralvato_soma_AdSettings_ = JNIEnv.GetMethodID (class_ref, "setAdSettings", "(Lcom/ralvato/soma/AdSettings;)V");
				// The single argument is wrapped in a new array on every assignment.
				JValue[] __args = new JValue[] { new JValue (value) };
				// The rule is the same as in the getter: virtual for an exact BannerView,
				// nonvirtual for a subclass. This keeps an overriding setter that calls base from
				// recursing through Java.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setAdSettings_Lcom_ralvato_soma_AdSettings_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setAdSettings_Lcom_ralvato_soma_AdSettings_, __args);
			}
		}

		/// <summary>
		/// This field holds the delegate for Java's getAutoReloadEnabled callback. It is created on
		/// the first request and kept in this static field afterwards.
		/// </summary>
		static Delegate cb_getAutoReloadEnabled;
		static Delegate GetGetAutoReloadEnabledHandler ()
		{
			if (cb_getAutoReloadEnabled == null)
				cb_getAutoReloadEnabled = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool> (n_GetAutoReloadEnabled));
			return cb_getAutoReloadEnabled;
		}

		/// <summary>
		/// The bool result is returned directly. Primitives need no reference handling, unlike the
		/// object getters such as n_GetAdSettings.
		/// </summary>
		static bool n_GetAutoReloadEnabled (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AutoReloadEnabled;
		}

		static Delegate cb_setAutoReloadEnabled_Z;
		static Delegate GetSetAutoReloadEnabled_ZHandler ()
		{
			if (cb_setAutoReloadEnabled_Z == null)
				cb_setAutoReloadEnabled_Z = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, bool> (n_SetAutoReloadEnabled_Z));
			return cb_setAutoReloadEnabled_Z;
		}

		/// <summary>
		/// The boolean from the Java setter arrives as p0 and is handed to the virtual property, so
		/// a subclass override runs first.
		/// </summary>
		static void n_SetAutoReloadEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AutoReloadEnabled = p0;
		}

		static IntPtr id_getAutoReloadEnabled;
		static IntPtr id_setAutoReloadEnabled_Z;
		/// <summary>
		/// This property is kept only for compatibility, and the Java getter and setter are still
		/// called as they are.
		/// </summary>
		[Obsolete ("deprecated")]
		public virtual bool AutoReloadEnabled {
			[Register ("getAutoReloadEnabled", "()Z", "GetGetAutoReloadEnabledHandler")]
			get {
				if (id_getAutoReloadEnabled == IntPtr.Zero)
					id_getAutoReloadEnabled = JNIEnv.GetMethodID (class_ref, "getAutoReloadEnabled", "()Z");
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_getAutoReloadEnabled);
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_getAutoReloadEnabled);
			}
			// The setter signature (Z)V takes one boolean and returns nothing, and the value is
			// copied into a JValue for the call.
			[Register ("setAutoReloadEnabled", "(Z)V", "GetSetAutoReloadEnabled_ZHandler")]
			set {
				if (id_setAutoReloadEnabled_Z == IntPtr.Zero)
					id_setAutoReloadEnabled_Z = JNIEnv.GetMethodID (class_ref, "setAutoReloadEnabled", "(Z)V");
				JValue[] __args = new JValue[] { new JValue (value) };
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setAutoReloadEnabled_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setAutoReloadEnabled_Z, __args);
			}
		}

		/// <summary>
		/// This caches the frequency getter's callback delegate, and the n_ method it wraps returns
		/// a plain int.
		/// </summary>
		static Delegate cb_getAutoReloadFrequency;
		static Delegate GetGetAutoReloadFrequencyHandler ()
		{
			if (cb_getAutoReloadFrequency == null)
				cb_getAutoReloadFrequency = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetAutoReloadFrequency));
			return cb_getAutoReloadFrequency;
		}

		static int n_GetAutoReloadFrequency (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AutoReloadFrequency;
		}

		static Delegate cb_setAutoReloadFrequency_I;
		static Delegate GetSetAutoReloadFrequency_IHandler ()
		{
			if (cb_setAutoReloadFrequency_I == null)
				cb_setAutoReloadFrequency_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetAutoReloadFrequency_I));
			return cb_setAutoReloadFrequency_I;
		}

		/// <summary>
		/// The int from Java goes to the virtual property, and the base setter forwards it straight
		/// back to Java's setAutoReloadFrequency. Only a subclass override could alter or reject it
		/// on the managed side.
		/// </summary>
		static void n_SetAutoReloadFrequency_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AutoReloadFrequency = p0;
		}

		static IntPtr id_getAutoReloadFrequency;
		static IntPtr id_setAutoReloadFrequency_I;
		/// <summary>
		/// The value is passed through to Java unchanged, with no range check made on the managed
		/// side.
		/// </summary>
		public virtual int AutoReloadFrequency {
			[Register ("getAutoReloadFrequency", "()I", "GetGetAutoReloadFrequencyHandler")]
			get {
				if (id_getAutoReloadFrequency == IntPtr.Zero)
					id_getAutoReloadFrequency = JNIEnv.GetMethodID (class_ref, "getAutoReloadFrequency", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getAutoReloadFrequency);
				return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, id_getAutoReloadFrequency);
			}
			[Register ("setAutoReloadFrequency", "(I)V", "GetSetAutoReloadFrequency_IHandler")]
			set {
				if (id_setAutoReloadFrequency_I == IntPtr.Zero)
					id_setAutoReloadFrequency_I = JNIEnv.GetMethodID (class_ref, "setAutoReloadFrequency", "(I)V");
				// For example, setting 30 wraps 30 in the argument array and Java receives 30. No
				// scaling or unit change happens here.
				JValue[] __args = new JValue[] { new JValue (value) };
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setAutoReloadFrequency_I, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setAutoReloadFrequency_I, __args);
			}
		}

		/// <summary>
		/// This caches the delegate for the background-color getter callback.
		/// </summary>
		static Delegate cb_getBackgroundColor;
		static Delegate GetGetBackgroundColorHandler ()
		{
			if (cb_getBackgroundColor == null)
				cb_getBackgroundColor = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetBackgroundColor));
			return cb_getBackgroundColor;
		}

		/// <summary>
		/// The callback returns the int from the virtual property, so an overriding subclass can
		/// report a different color to Java callers of getBackgroundColor.
		/// </summary>
		static int n_GetBackgroundColor (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.BackgroundColor;
		}

		static IntPtr id_getBackgroundColor;
		/// <summary>
		/// This property has a getter only, because no setter is bound for the background color.
		/// </summary>
		public virtual int BackgroundColor {
			[Register ("getBackgroundColor", "()I", "GetGetBackgroundColorHandler")]
			get {
				if (id_getBackgroundColor == IntPtr.Zero)
					id_getBackgroundColor = JNIEnv.GetMethodID (class_ref, "getBackgroundColor", "()I");
				// The value is the int the Java method returns, passed through untouched on either
				// dispatch path.
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getBackgroundColor);
				return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, id_getBackgroundColor);
			}
		}

		/// <summary>
		/// This caches the delegate for the BannerState getter callback, built on the first
		/// request.
		/// </summary>
		static Delegate cb_getBannerState;
		static Delegate GetGetBannerStateHandler ()
		{
			if (cb_getBannerState == null)
				cb_getBannerState = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetBannerState));
			return cb_getBannerState;
		}

		/// <summary>
		/// The state object is handed back to Java as a fresh local reference, or as a null
		/// reference when the property returns null.
		/// </summary>
		static IntPtr n_GetBannerState (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.BannerState);
		}

		static IntPtr id_getBannerState;
		/// <summary>
		/// BannerState comes from the state-machine namespace imported at the top. Only a getter is
		/// bound, so managed code can read the state but this wrapper offers no way to set it.
		/// </summary>
		public virtual BannerState BannerState {
			[Register ("getBannerState", "()Lcom/ralvato/soma/internal/statemachine/BannerState;", "GetGetBannerStateHandler")]
			get {
				if (id_getBannerState == IntPtr.Zero)
					id_getBannerState = JNIEnv.GetMethodID (class_ref, "getBannerState", "()Lcom/ralvato/soma/internal/statemachine/BannerState;");
				IntPtr __ret = GetType () == ThresholdType
					? JNIEnv.CallObjectMethod (Handle, id_getBannerState)
					: JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_getBannerState);
				// GetObject reuses the existing managed wrapper when this Java object already has
				// one, and otherwise creates a new wrapper that owns the transferred reference.
				return Java.Lang.Object.GetObject<BannerState> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// This caches the delegate for the callback behind Java's isLocationUpdateEnabled.
		/// </summary>
		static Delegate cb_isLocationUpdateEnabled;
		static Delegate GetIsLocationUpdateEnabledHandler ()
		{
			if (cb_isLocationUpdateEnabled == null)
				cb_isLocationUpdateEnabled = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool> (n_IsLocationUpdateEnabled));
			return cb_isLocationUpdateEnabled;
		}

		static bool n_IsLocationUpdateEnabled (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LocationUpdateEnabled;
		}

		static Delegate cb_setLocationUpdateEnabled_Z;
		static Delegate GetSetLocationUpdateEnabled_ZHandler ()
		{
			if (cb_setLocationUpdateEnabled_Z == null)
				cb_setLocationUpdateEnabled_Z = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, bool> (n_SetLocationUpdateEnabled_Z));
			return cb_setLocationUpdateEnabled_Z;
		}

		/// <summary>
		/// The boolean from Java is forwarded to the virtual property setter, as with
		/// AutoReloadEnabled.
		/// </summary>
		static void n_SetLocationUpdateEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.LocationUpdateEnabled = p0;
		}

		static IntPtr id_isLocationUpdateEnabled;
		static IntPtr id_setLocationUpdateEnabled_Z;
		public virtual bool LocationUpdateEnabled {
			// The Java getter uses an is- name and the setter a set- name. Both map onto this one
			// managed property, and each keeps its own cached ID.
			[Register ("isLocationUpdateEnabled", "()Z", "GetIsLocationUpdateEnabledHandler")]
			get {
				if (id_isLocationUpdateEnabled == IntPtr.Zero)
					id_isLocationUpdateEnabled = JNIEnv.GetMethodID (class_ref, "isLocationUpdateEnabled", "()Z");
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isLocationUpdateEnabled);
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_isLocationUpdateEnabled);
			}
			[Register ("setLocationUpdateEnabled", "(Z)V", "GetSetLocationUpdateEnabled_ZHandler")]
			set {
				if (id_setLocationUpdateEnabled_Z == IntPtr.Zero)
					id_setLocationUpdateEnabled_Z = JNIEnv.GetMethodID (class_ref, "setLocationUpdateEnabled", "(Z)V");
				JValue[] __args = new JValue[] { new JValue (value) };
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setLocationUpdateEnabled_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setLocationUpdateEnabled_Z, __args);
			}
		}

		/// <summary>
		/// This caches the delegate for the UserSettings getter callback.
		/// </summary>
		static Delegate cb_getUserSettings;
		static Delegate GetGetUserSettingsHandler ()
		{
			if (cb_getUserSettings == null)
				cb_getUserSettings = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetUserSettings));
			return cb_getUserSettings;
		}

		static IntPtr n_GetUserSettings (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			// A subclass override of UserSettings decides what Java receives here, and a null
			// result becomes a null Java reference.
			return JNIEnv.ToLocalJniHandle (__this.UserSettings);
		}

		static IntPtr id_getUserSettings;
		/// <summary>
		/// This property is read-only, because no setter is bound. Callers get whatever object the
		/// Java view returns, which may be null.
		/// </summary>
		public virtual UserSettings UserSettings {
			[Register ("getUserSettings", "()Lcom/ralvato/soma/UserSettings;", "GetGetUserSettingsHandler")]
			get {
				if (id_getUserSettings == IntPtr.Zero)
					id_getUserSettings = JNIEnv.GetMethodID (class_ref, "getUserSettings", "()Lcom/ralvato/soma/UserSettings;");
				IntPtr __ret = GetType () == ThresholdType
					? JNIEnv.CallObjectMethod (Handle, id_getUserSettings)
					: JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_getUserSettings);
				return Java.Lang.Object.GetObject<UserSettings> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// This caches the delegate for the callback that Java uses to add an ad listener through a
		/// managed subclass.
		/// </summary>
		static Delegate cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		static Delegate GetAddAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler ()
		{
			if (cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ == null)
				cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_AddAdListener_Lcom_ralvato_soma_AdListenerInterface_));
			return cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		}

		static void n_AddAdListener_Lcom_ralvato_soma_AdListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			// The listener reference is borrowed, so the resulting managed object does not take
			// ownership of it.
			IAdListenerInterface p0 = Java.Lang.Object.GetObject<IAdListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Calling the virtual method lets a subclass override see listeners that Java code
			// adds, and a base call then goes nonvirtually to Java.
			__this.AddAdListener (p0);
		}

		static IntPtr id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		/// <summary>
		/// A null listener is passed on to Java as a null reference, and any handling of it happens
		/// on the Java side.
		/// </summary>
		[Register ("addAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V", "GetAddAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler")]
		public virtual void AddAdListener (IAdListenerInterface p0)
		{
			if (id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ == IntPtr.Zero)
				id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNIEnv.GetMethodID (class_ref, "addAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V");
			JValue[] __args = new JValue[] { new JValue (p0) };
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_, __args);
		}

		/// <summary>
		/// This caches the delegate for the no-argument asyncLoadBeacons callback.
		/// </summary>
		static Delegate cb_asyncLoadBeacons;
		static Delegate GetAsyncLoadBeaconsHandler ()
		{
			if (cb_asyncLoadBeacons == null)
				cb_asyncLoadBeacons = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_AsyncLoadBeacons));
			return cb_asyncLoadBeacons;
		}

		static void n_AsyncLoadBeacons (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			// The callback forwards to the virtual method, so an override runs when Java triggers
			// the load.
			__this.AsyncLoadBeacons ();
		}

		static IntPtr id_asyncLoadBeacons;
		[Register ("asyncLoadBeacons", "()V", "GetAsyncLoadBeaconsHandler")]
		public virtual void AsyncLoadBeacons ()
		{
			// With the signature ()V no argument array is built, unlike the methods that take
			// parameters.
			if (id_asyncLoadBeacons == IntPtr.Zero)
				id_asyncLoadBeacons = JNIEnv.GetMethodID (class_ref, "asyncLoadBeacons", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_asyncLoadBeacons);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_asyncLoadBeacons);
		}

		/// <summary>
		/// This caches the delegate for the asyncLoadNewBanner callback, following the same pattern
		/// as asyncLoadBeacons.
		/// </summary>
		static Delegate cb_asyncLoadNewBanner;
		static Delegate GetAsyncLoadNewBannerHandler ()
		{
			if (cb_asyncLoadNewBanner == null)
				cb_asyncLoadNewBanner = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_AsyncLoadNewBanner));
			return cb_asyncLoadNewBanner;
		}

		static void n_AsyncLoadNewBanner (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadNewBanner ();
		}

		static IntPtr id_asyncLoadNewBanner;
		[Register ("asyncLoadNewBanner", "()V", "GetAsyncLoadNewBannerHandler")]
		public virtual void AsyncLoadNewBanner ()
		{
			if (id_asyncLoadNewBanner == IntPtr.Zero)
				id_asyncLoadNewBanner = JNIEnv.GetMethodID (class_ref, "asyncLoadNewBanner", "()V");
			// This wrapper adds no managed state or checks before calling the Java method.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_asyncLoadNewBanner);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_asyncLoadNewBanner);
		}

		/// <summary>
		/// This caches the delegate for the notifyOnPause callback.
		/// </summary>
		static Delegate cb_notifyOnPause;
		static Delegate GetNotifyOnPauseHandler ()
		{
			if (cb_notifyOnPause == null)
				cb_notifyOnPause = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_NotifyOnPause));
			return cb_notifyOnPause;
		}

		static void n_NotifyOnPause (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.NotifyOnPause ();
		}

		static IntPtr id_notifyOnPause;
		[Register ("notifyOnPause", "()V", "GetNotifyOnPauseHandler")]
		public virtual void NotifyOnPause ()
		{
			if (id_notifyOnPause == IntPtr.Zero)
				id_notifyOnPause = JNIEnv.GetMethodID (class_ref, "notifyOnPause", "()V");
			// NotifyOnPause and NotifyOnResume are plain forwards. Neither touches a managed
			// field, so whatever they change lives in the Java object.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_notifyOnPause);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_notifyOnPause);
		}

		/// <summary>
		/// This caches the delegate for the notifyOnResume callback.
		/// </summary>
		static Delegate cb_notifyOnResume;
		static Delegate GetNotifyOnResumeHandler ()
		{
			if (cb_notifyOnResume == null)
				cb_notifyOnResume = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_NotifyOnResume));
			return cb_notifyOnResume;
		}

		static void n_NotifyOnResume (IntPtr jnienv, IntPtr native__this)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.NotifyOnResume ();
		}

		static IntPtr id_notifyOnResume;
		[Register ("notifyOnResume", "()V", "GetNotifyOnResumeHandler")]
		public virtual void NotifyOnResume ()
		{
			if (id_notifyOnResume == IntPtr.Zero)
				id_notifyOnResume = JNIEnv.GetMethodID (class_ref, "notifyOnResume", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_notifyOnResume);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_notifyOnResume);
		}

		/// <summary>
		/// This caches the delegate for the onReceiveAd callback, whose signature carries two
		/// object arguments.
		/// </summary>
		static Delegate cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_;
		static Delegate GetOnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_Handler ()
		{
			if (cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ == null)
				cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr, IntPtr> (n_OnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_));
			return cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_;
		}

		/// <summary>
		/// Besides the environment, Java passes three references: the view, the downloader and the
		/// received banner. All three are borrowed and wrapped without taking ownership.
		/// </summary>
		static void n_OnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			IAdDownloaderInterface p0 = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			IReceivedBannerInterface p1 = Java.Lang.Object.GetObject<IReceivedBannerInterface> (native_p1, JniHandleOwnership.DoNotTransfer);
			// Dispatching to the virtual OnReceiveAd means a subclass override handles the
			// arrival, and the Java base method runs only if that override calls base.
			__this.OnReceiveAd (p0, p1);
		}

		static IntPtr id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_;
		/// <summary>
		/// This handler is public and virtual, so a managed subclass can override it. Java calls
		/// come in through the registered handler and reach that override.
		/// </summary>
		[Register ("onReceiveAd", "(Lcom/ralvato/soma/AdDownloaderInterface;Lcom/ralvato/soma/ReceivedBannerInterface;)V", "GetOnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_Handler")]
		public virtual void OnReceiveAd (IAdDownloaderInterface p0, IReceivedBannerInterface p1)
		{
			if (id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ == IntPtr.Zero)
				id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNIEnv.GetMethodID (class_ref, "onReceiveAd", "(Lcom/ralvato/soma/AdDownloaderInterface;Lcom/ralvato/soma/ReceivedBannerInterface;)V");
			// The arguments keep the signature's order, with the downloader first and the received
			// banner second.
			JValue[] __args = new JValue[] { new JValue (p0), new JValue (p1) };
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_, __args);
		}

		/// <summary>
		/// This caches the delegate for the removeAdListener callback.
		/// </summary>
		static Delegate cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		static Delegate GetRemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler ()
		{
			if (cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ == null)
				cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_RemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_));
			return cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		}

		static void n_RemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			IAdListenerInterface p0 = Java.Lang.Object.GetObject<IAdListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Removal also goes through the virtual method, so an override that tracks listeners
			// sees adds and removes alike.
			__this.RemoveAdListener (p0);
		}

		static IntPtr id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		[Register ("removeAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V", "GetRemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler")]
		public virtual void RemoveAdListener (IAdListenerInterface p0)
		{
			if (id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ == IntPtr.Zero)
				id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNIEnv.GetMethodID (class_ref, "removeAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V");
			JValue[] __args = new JValue[] { new JValue (p0) };
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_, __args);
		}

		/// <summary>
		/// This caches the delegate for the setBannerStateListener callback.
		/// </summary>
		static Delegate cb_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_;
		static Delegate GetSetBannerStateListener_Lcom_ralvato_soma_BannerStateListener_Handler ()
		{
			if (cb_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_ == null)
				cb_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_SetBannerStateListener_Lcom_ralvato_soma_BannerStateListener_));
			return cb_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_;
		}

		static void n_SetBannerStateListener_Lcom_ralvato_soma_BannerStateListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			BannerView __this = Java.Lang.Object.GetObject<BannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			IBannerStateListener p0 = Java.Lang.Object.GetObject<IBannerStateListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			// A subclass that overrides SetBannerStateListener sees both Java-side calls arriving
			// here and the registrations made by the event accessors below.
			__this.SetBannerStateListener (p0);
		}

		static IntPtr id_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_;
		/// <summary>
		/// This call replaces the single listener slot that the landing-page events also use.
		/// </summary>
		[Register ("setBannerStateListener", "(Lcom/ralvato/soma/BannerStateListener;)V", "GetSetBannerStateListener_Lcom_ralvato_soma_BannerStateListener_Handler")]
		public virtual void SetBannerStateListener (IBannerStateListener p0)
		{
			if (id_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_ == IntPtr.Zero)
				id_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_ = JNIEnv.GetMethodID (class_ref, "setBannerStateListener", "(Lcom/ralvato/soma/BannerStateListener;)V");
			// A null p0 is allowed, because the event remove accessors pass null to clear the slot
			// once no handlers remain.
			JValue[] __args = new JValue[] { new JValue (p0) };
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setBannerStateListener_Lcom_ralvato_soma_BannerStateListener_, __args);
		}
		
		/// <summary>
		/// The Java side holds a single state listener. Calling SetBannerStateListener directly
		/// replaces the implementor these events rely on, and their handlers then stop firing.
		/// </summary>
		public event EventHandler<WillCloseLandingPageEventArgs> WillCloseLandingPage {
            add {
                // Both landing-page events share one implementor, held weakly. The first handler
                // creates it and registers it with SetBannerStateListener. Later handlers only add
                // to its delegate list.
                EventHelper.AddEventHandler<IBannerStateListener, IBannerStateListenerImplementor>(ref weak_implementor_SetBannerStateListener,
                    __CreateIBannerStateListenerImplementor,
                    SetBannerStateListener,
                    (__h) => __h.OnWillCloseLandingPageHandler += value);
            }
            remove {
                // When __IsEmpty reports no handlers left on the implementor, the listener is
                // cleared by passing null. The Java view then no longer calls back into managed
                // code.
                EventHelper.RemoveEventHandler<IBannerStateListener, IBannerStateListenerImplementor>(ref weak_implementor_SetBannerStateListener,
                    IBannerStateListenerImplementor.__IsEmpty, 
                    (__v) => SetBannerStateListener(null),
                    (__h) => __h.OnWillCloseLandingPageHandler -= value);
            }
        }

        /// <summary>
        /// This event shares the same listener slot and implementor as WillCloseLandingPage, so
        /// adding to either one registers the listener.
        /// </summary>
        public event EventHandler<WillOpenLandingPageEventArgs> WillOpenLandingPage {
            // Subscribing to WillOpenLandingPage alone is enough to register the listener, even if
            // WillCloseLandingPage has no handlers.
            add {
                EventHelper.AddEventHandler<IBannerStateListener, IBannerStateListenerImplementor>(ref weak_implementor_SetBannerStateListener,
                    __CreateIBannerStateListenerImplementor,
                    SetBannerStateListener,
                    (__h) => __h.OnWillOpenLandingPageHandler += value);
            }
            remove {
                // The listener is cleared only after the handlers for both events are gone,
                // because __IsEmpty checks the whole implementor.
                EventHelper.RemoveEventHandler<IBannerStateListener, IBannerStateListenerImplementor>(ref weak_implementor_SetBannerStateListener,
                    IBannerStateListenerImplementor.__IsEmpty, 
                    (__v) => SetBannerStateListener(null),
                    (__h) => __h.OnWillOpenLandingPageHandler -= value);
            }
        }
			
		/// <summary>
		/// This is the factory EventHelper calls lazily, on the first event subscription. The
		/// implementor keeps a reference to this view as its sender.
		/// </summary>
		private IBannerStateListenerImplementor __CreateIBannerStateListenerImplementor()
		{
		    // A fresh implementor is made only when the weak reference holds no live one, so while
		    // one is registered both events keep sharing it.
		    return new IBannerStateListenerImplementor(this);
		}
	}
}
