/*
 * Lets .NET code and Java code call each other across JNI through three Java interfaces, and
 * defines two event-argument classes that carry a BannerView. Each invoker wraps one Java object
 * handle. The constructor first checks that the handle is an instance of the Java interface, then
 * keeps a global reference to the object's own class. Each .NET member looks up its Java method ID
 * on first use, caches it, and calls through JNIEnv. In the other direction, the static handler
 * getters build each delegate once and cache it in a static field. Each delegate wraps an n_
 * method that finds the .NET peer of a Java handle and calls the matching interface member.
 * Dispose releases the class reference before handing off to the base class.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma
{
	/// <summary>
	/// Wraps a Java object that implements com/ralvato/soma/AdDownloaderInterface so .NET code can
	/// call it through JNI. The static n_ methods work the other way: Java calls them, and they
	/// forward to the .NET implementation.
	/// </summary>
	[Register ("com/ralvato/soma/AdDownloaderInterface", DoNotGenerateAcw = true)]
	internal class IAdDownloaderInterfaceInvoker : Java.Lang.Object, IAdDownloaderInterface
	{
		/// <summary>
		/// Set once, when the type is initialized, to the Java interface class. Only Validate reads
		/// it, to test incoming handles. It differs from class_ref, which is the concrete class of
		/// one wrapped object.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/AdDownloaderInterface");

		/// <summary>
		/// A global reference to the runtime class of this wrapped object. Every GetMethodID call
		/// here resolves against it, which is why the id_ fields are per instance and not static.
		/// It is IntPtr.Zero after Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Each cb_ field starts null and is filled by its handler getter. After that it holds the
		/// same delegate for the rest of the process, and the static field keeps that delegate
		/// reachable. Each id_ field is IntPtr.Zero until its member is first called.
		/// </summary>
		static Delegate cb_getAdSettings;
		static Delegate cb_setAdSettings_Lcom_ralvato_soma_AdSettings_;
		IntPtr id_getAdSettings;
		IntPtr id_setAdSettings_Lcom_ralvato_soma_AdSettings_;

		static Delegate cb_getAutoReloadEnabled;
		static Delegate cb_setAutoReloadEnabled_Z;
		IntPtr id_getAutoReloadEnabled;
		IntPtr id_setAutoReloadEnabled_Z;

		static Delegate cb_getAutoReloadFrequency;
		static Delegate cb_setAutoReloadFrequency_I;
		IntPtr id_getAutoReloadFrequency;
		IntPtr id_setAutoReloadFrequency_I;

		static Delegate cb_isLocationUpdateEnabled;
		static Delegate cb_setLocationUpdateEnabled_Z;
		IntPtr id_isLocationUpdateEnabled;
		IntPtr id_setLocationUpdateEnabled_Z;

		static Delegate cb_getUserSettings;
		IntPtr id_getUserSettings;

		static Delegate cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		IntPtr id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;

		static Delegate cb_asyncLoadBeacons;
		IntPtr id_asyncLoadBeacons;

		static Delegate cb_asyncLoadNewBanner;
		IntPtr id_asyncLoadNewBanner;

		static Delegate cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		IntPtr id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;

		/// <summary>
		/// Turns a raw JNI handle into the interface type through the runtime's peer lookup. The
		/// transfer argument says whether the caller's reference is taken over or only borrowed.
		/// </summary>
		public static IAdDownloaderInterface GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IAdDownloaderInterface> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the constructor initializer, before the base constructor gets the handle. A
		/// handle whose object does not implement the Java interface therefore throws
		/// InvalidCastException before any wrapper state exists. The message names the instance's
		/// actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
					JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.AdDownloaderInterface"));
			return handle;
		}

		/// <summary>
		/// Zeroing class_ref after deleting it means a second Dispose skips DeleteGlobalRef and
		/// does not free the same global reference twice. The base Dispose runs last, after this
		/// class's own reference is gone.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass returns a local reference that is only valid in the current JNI frame. It
		/// is promoted to a global reference so that later calls on other frames or threads can use
		/// it. The local reference is then deleted so it does not take up a slot in the local
		/// reference table.
		/// </summary>
		public IAdDownloaderInterfaceInvoker (IntPtr handle, JniHandleOwnership transfer)
			: base (Validate (handle), transfer)
		{
			IntPtr localRef = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (localRef);
			JNIEnv.DeleteLocalRef (localRef);
		}

		/// <summary>
		/// Both threshold members point at this object's own Java class and this invoker type, not
		/// at a base class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IAdDownloaderInterfaceInvoker); }
		}

		/// <summary>
		/// The first call wraps n_GetAdSettings with JNINativeWrapper.CreateDelegate and stores the
		/// result. Later calls skip creation and return the cached delegate. The other Get…Handler
		/// methods below follow the same pattern.
		/// </summary>
		static Delegate GetGetAdSettingsHandler ()
		{
			if (cb_getAdSettings == null)
				cb_getAdSettings = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetAdSettings));
			return cb_getAdSettings;
		}

		/// <summary>
		/// The incoming handle is borrowed (DoNotTransfer) because the JNI caller still owns it.
		/// The result is returned as a fresh local reference, which becomes the caller's to manage.
		/// </summary>
		static IntPtr n_GetAdSettings (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AdSettings);
		}

		static Delegate GetSetAdSettings_Lcom_ralvato_soma_AdSettings_Handler ()
		{
			if (cb_setAdSettings_Lcom_ralvato_soma_AdSettings_ == null)
				cb_setAdSettings_Lcom_ralvato_soma_AdSettings_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_SetAdSettings_Lcom_ralvato_soma_AdSettings_));
			return cb_setAdSettings_Lcom_ralvato_soma_AdSettings_;
		}

		/// <summary>
		/// Both handles are borrowed. p0 is resolved as the concrete AdSettings wrapper type before
		/// it is assigned to the .NET implementation's property.
		/// </summary>
		static void n_SetAdSettings_Lcom_ralvato_soma_AdSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = Java.Lang.Object.GetObject<AdSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AdSettings = p0;
		}

		public AdSettings AdSettings {
			get {
				// On the first read, the ID for "getAdSettings" is looked up against class_ref and
				// cached. Later reads reuse it.
				if (id_getAdSettings == IntPtr.Zero)
					id_getAdSettings = JNIEnv.GetMethodID (class_ref, "getAdSettings", "()Lcom/ralvato/soma/AdSettings;");
				// CallObjectMethod yields a new local reference. TransferLocalRef hands that
				// reference to the returned wrapper, so repeated reads do not pile up local
				// references.
				return Java.Lang.Object.GetObject<AdSettings> (JNIEnv.CallObjectMethod (Handle, id_getAdSettings), JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (id_setAdSettings_Lcom_ralvato_soma_AdSettings_ == IntPtr.Zero)
					id_setAdSettings_Lcom_ralvato_soma_AdSettings_ = JNIEnv.GetMethodID (class_ref, "setAdSettings", "(Lcom/ralvato/soma/AdSettings;)V");
				// The JValue array must match the signature string exactly. One object argument
				// goes with "(Lcom/ralvato/soma/AdSettings;)V". A mismatch is not caught at compile
				// time.
				JNIEnv.CallVoidMethod (Handle, id_setAdSettings_Lcom_ralvato_soma_AdSettings_, new JValue [] { new JValue (value) });
			}
		}

		static Delegate GetGetAutoReloadEnabledHandler ()
		{
			if (cb_getAutoReloadEnabled == null)
				cb_getAutoReloadEnabled = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool> (n_GetAutoReloadEnabled));
			return cb_getAutoReloadEnabled;
		}

		static bool n_GetAutoReloadEnabled (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AutoReloadEnabled;
		}

		static Delegate GetSetAutoReloadEnabled_ZHandler ()
		{
			if (cb_setAutoReloadEnabled_Z == null)
				cb_setAutoReloadEnabled_Z = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, bool> (n_SetAutoReloadEnabled_Z));
			return cb_setAutoReloadEnabled_Z;
		}

		static void n_SetAutoReloadEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AutoReloadEnabled = p0;
		}

		/// <summary>
		/// Z in "()Z" and "(Z)V" is the JNI code for a Java boolean, which marshals to C# bool. The
		/// getter and the setter each cache their own method ID.
		/// </summary>
		public bool AutoReloadEnabled {
			get {
				if (id_getAutoReloadEnabled == IntPtr.Zero)
					id_getAutoReloadEnabled = JNIEnv.GetMethodID (class_ref, "getAutoReloadEnabled", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_getAutoReloadEnabled);
			}
			set {
				if (id_setAutoReloadEnabled_Z == IntPtr.Zero)
					id_setAutoReloadEnabled_Z = JNIEnv.GetMethodID (class_ref, "setAutoReloadEnabled", "(Z)V");
				JNIEnv.CallVoidMethod (Handle, id_setAutoReloadEnabled_Z, new JValue [] { new JValue (value) });
			}
		}

		static Delegate GetGetAutoReloadFrequencyHandler ()
		{
			if (cb_getAutoReloadFrequency == null)
				cb_getAutoReloadFrequency = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, int> (n_GetAutoReloadFrequency));
			return cb_getAutoReloadFrequency;
		}

		static int n_GetAutoReloadFrequency (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AutoReloadFrequency;
		}

		static Delegate GetSetAutoReloadFrequency_IHandler ()
		{
			if (cb_setAutoReloadFrequency_I == null)
				cb_setAutoReloadFrequency_I = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, int> (n_SetAutoReloadFrequency_I));
			return cb_setAutoReloadFrequency_I;
		}

		static void n_SetAutoReloadFrequency_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AutoReloadFrequency = p0;
		}

		public int AutoReloadFrequency {
			get {
				if (id_getAutoReloadFrequency == IntPtr.Zero)
					id_getAutoReloadFrequency = JNIEnv.GetMethodID (class_ref, "getAutoReloadFrequency", "()I");
				return JNIEnv.CallIntMethod (Handle, id_getAutoReloadFrequency);
			}
			set {
				if (id_setAutoReloadFrequency_I == IntPtr.Zero)
					id_setAutoReloadFrequency_I = JNIEnv.GetMethodID (class_ref, "setAutoReloadFrequency", "(I)V");
				JNIEnv.CallVoidMethod (Handle, id_setAutoReloadFrequency_I, new JValue [] { new JValue (value) });
			}
		}

		static Delegate GetIsLocationUpdateEnabledHandler ()
		{
			if (cb_isLocationUpdateEnabled == null)
				cb_isLocationUpdateEnabled = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, bool> (n_IsLocationUpdateEnabled));
			return cb_isLocationUpdateEnabled;
		}

		static bool n_IsLocationUpdateEnabled (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LocationUpdateEnabled;
		}

		static Delegate GetSetLocationUpdateEnabled_ZHandler ()
		{
			if (cb_setLocationUpdateEnabled_Z == null)
				cb_setLocationUpdateEnabled_Z = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, bool> (n_SetLocationUpdateEnabled_Z));
			return cb_setLocationUpdateEnabled_Z;
		}

		static void n_SetLocationUpdateEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.LocationUpdateEnabled = p0;
		}

		/// <summary>
		/// The Java getter is named "isLocationUpdateEnabled", not "get…". The name string passed
		/// to GetMethodID has to match the Java method name exactly, or no method ID is found.
		/// </summary>
		public bool LocationUpdateEnabled {
			get {
				if (id_isLocationUpdateEnabled == IntPtr.Zero)
					id_isLocationUpdateEnabled = JNIEnv.GetMethodID (class_ref, "isLocationUpdateEnabled", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_isLocationUpdateEnabled);
			}
			set {
				if (id_setLocationUpdateEnabled_Z == IntPtr.Zero)
					id_setLocationUpdateEnabled_Z = JNIEnv.GetMethodID (class_ref, "setLocationUpdateEnabled", "(Z)V");
				JNIEnv.CallVoidMethod (Handle, id_setLocationUpdateEnabled_Z, new JValue [] { new JValue (value) });
			}
		}

		static Delegate GetGetUserSettingsHandler ()
		{
			if (cb_getUserSettings == null)
				cb_getUserSettings = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr> (n_GetUserSettings));
			return cb_getUserSettings;
		}

		/// <summary>
		/// Like n_GetAdSettings, this borrows the handle and returns the property's value as a new
		/// local reference.
		/// </summary>
		static IntPtr n_GetUserSettings (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.UserSettings);
		}

		/// <summary>
		/// This property has only a getter, so no setter ID or setter callback exists for it. The
		/// returned reference is handed to the wrapper the same way as in AdSettings.
		/// </summary>
		public UserSettings UserSettings {
			get {
				if (id_getUserSettings == IntPtr.Zero)
					id_getUserSettings = JNIEnv.GetMethodID (class_ref, "getUserSettings", "()Lcom/ralvato/soma/UserSettings;");
				return Java.Lang.Object.GetObject<UserSettings> (JNIEnv.CallObjectMethod (Handle, id_getUserSettings), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetAddAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler ()
		{
			if (cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ == null)
				cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_AddAdListener_Lcom_ralvato_soma_AdListenerInterface_));
			return cb_addAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		}

		/// <summary>
		/// The listener handle is borrowed and resolved as IAdListenerInterface. For a Java-side
		/// listener, this may yield an IAdListenerInterfaceInvoker wrapper.
		/// </summary>
		static void n_AddAdListener_Lcom_ralvato_soma_AdListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = Java.Lang.Object.GetObject<IAdListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddAdListener (p0);
		}

		/// <summary>
		/// The listener travels to Java inside a single JValue, matching the one object parameter
		/// in the signature. RemoveAdListener below uses the same signature and argument shape.
		/// </summary>
		public void AddAdListener (IAdListenerInterface p0)
		{
			if (id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ == IntPtr.Zero)
				id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNIEnv.GetMethodID (class_ref, "addAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V");
			JNIEnv.CallVoidMethod (Handle, id_addAdListener_Lcom_ralvato_soma_AdListenerInterface_, new JValue [] { new JValue (p0) });
		}

		static Delegate GetAsyncLoadBeaconsHandler ()
		{
			if (cb_asyncLoadBeacons == null)
				cb_asyncLoadBeacons = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_AsyncLoadBeacons));
			return cb_asyncLoadBeacons;
		}

		static void n_AsyncLoadBeacons (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadBeacons ();
		}

		/// <summary>
		/// This uses the CallVoidMethod overload with no JValue array, matching the empty "()V"
		/// parameter list. It returns as soon as the Java method returns.
		/// </summary>
		public void AsyncLoadBeacons ()
		{
			if (id_asyncLoadBeacons == IntPtr.Zero)
				id_asyncLoadBeacons = JNIEnv.GetMethodID (class_ref, "asyncLoadBeacons", "()V");
			JNIEnv.CallVoidMethod (Handle, id_asyncLoadBeacons);
		}

		static Delegate GetAsyncLoadNewBannerHandler ()
		{
			if (cb_asyncLoadNewBanner == null)
				cb_asyncLoadNewBanner = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr> (n_AsyncLoadNewBanner));
			return cb_asyncLoadNewBanner;
		}

		static void n_AsyncLoadNewBanner (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadNewBanner ();
		}

		/// <summary>
		/// Same shape as AsyncLoadBeacons: a cached ID for a "()V" method and a call with no
		/// arguments.
		/// </summary>
		public void AsyncLoadNewBanner ()
		{
			if (id_asyncLoadNewBanner == IntPtr.Zero)
				id_asyncLoadNewBanner = JNIEnv.GetMethodID (class_ref, "asyncLoadNewBanner", "()V");
			JNIEnv.CallVoidMethod (Handle, id_asyncLoadNewBanner);
		}

		static Delegate GetRemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler ()
		{
			if (cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ == null)
				cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_RemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_));
			return cb_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_;
		}

		/// <summary>
		/// Mirrors the add callback. Both handles are borrowed, and the resolved listener is passed
		/// to the .NET RemoveAdListener.
		/// </summary>
		static void n_RemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = Java.Lang.Object.GetObject<IAdListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RemoveAdListener (p0);
		}

		public void RemoveAdListener (IAdListenerInterface p0)
		{
			if (id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ == IntPtr.Zero)
				id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_ = JNIEnv.GetMethodID (class_ref, "removeAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V");
			JNIEnv.CallVoidMethod (Handle, id_removeAdListener_Lcom_ralvato_soma_AdListenerInterface_, new JValue [] { new JValue (p0) });
		}
	}

	/// <summary>
	/// Applies the same invoker pattern to a Java listener interface with one callback method that
	/// takes two object arguments.
	/// </summary>
	[Register ("com/ralvato/soma/AdListenerInterface", DoNotGenerateAcw = true)]
	internal class IAdListenerInterfaceInvoker : Java.Lang.Object, IAdListenerInterface
	{
		/// <summary>
		/// Used only by this class's Validate. It is separate from the field of the same name in
		/// the other invokers, because each class has its own static fields.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/AdListenerInterface");

		IntPtr class_ref;

		static Delegate cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_;
		IntPtr id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_;

		public static IAdListenerInterface GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IAdListenerInterface> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
					JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.AdListenerInterface"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Same sequence as the downloader invoker: validate the handle, promote the object's class
		/// to a global reference, then delete the local one.
		/// </summary>
		public IAdListenerInterfaceInvoker (IntPtr handle, JniHandleOwnership transfer)
			: base (Validate (handle), transfer)
		{
			IntPtr localRef = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (localRef);
			JNIEnv.DeleteLocalRef (localRef);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IAdListenerInterfaceInvoker); }
		}

		static Delegate GetOnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_Handler ()
		{
			if (cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ == null)
				cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr, IntPtr> (n_OnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_));
			return cb_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_;
		}

		/// <summary>
		/// All three handles are borrowed. p0 and p1 are resolved to their interface types, so
		/// either may come back as an invoker wrapper around a Java object.
		/// </summary>
		static void n_OnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = Java.Lang.Object.GetObject<IAdListenerInterface> (native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = Java.Lang.Object.GetObject<IAdDownloaderInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			var p1 = Java.Lang.Object.GetObject<IReceivedBannerInterface> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnReceiveAd (p0, p1);
		}

		public void OnReceiveAd (IAdDownloaderInterface p0, IReceivedBannerInterface p1)
		{
			// The signature lists the downloader first and the banner second. The JValue array on
			// the next line must keep that order: [p0, p1]. Swapping the two would hand Java an
			// object of the wrong type in each slot.
			if (id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ == IntPtr.Zero)
				id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNIEnv.GetMethodID (class_ref, "onReceiveAd", "(Lcom/ralvato/soma/AdDownloaderInterface;Lcom/ralvato/soma/ReceivedBannerInterface;)V");
			JNIEnv.CallVoidMethod (Handle, id_onReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue [] { new JValue (p0), new JValue (p1) });
		}
	}

	/// <summary>
	/// Applies the invoker pattern to a Java listener interface with two callbacks, each taking one
	/// BannerView.
	/// </summary>
	[Register ("com/ralvato/soma/BannerStateListener", DoNotGenerateAcw = true)]
	internal class IBannerStateListenerInvoker : Java.Lang.Object, IBannerStateListener
	{
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/BannerStateListener");

		IntPtr class_ref;

		static Delegate cb_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_;
		IntPtr id_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_;

		static Delegate cb_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_;
		IntPtr id_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_;

		public static IBannerStateListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IBannerStateListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
					JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.BannerStateListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validation and the global class reference work exactly as in the other two invokers.
		/// </summary>
		public IBannerStateListenerInvoker (IntPtr handle, JniHandleOwnership transfer)
			: base (Validate (handle), transfer)
		{
			IntPtr localRef = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (localRef);
			JNIEnv.DeleteLocalRef (localRef);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IBannerStateListenerInvoker); }
		}

		static Delegate GetOnWillCloseLandingPage_Lcom_ralvato_soma_BannerView_Handler ()
		{
			if (cb_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_ == null)
				cb_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_OnWillCloseLandingPage_Lcom_ralvato_soma_BannerView_));
			return cb_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_;
		}

		/// <summary>
		/// Borrows both handles and resolves p0 as the concrete BannerView wrapper before calling
		/// the .NET OnWillCloseLandingPage.
		/// </summary>
		static void n_OnWillCloseLandingPage_Lcom_ralvato_soma_BannerView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = Java.Lang.Object.GetObject<IBannerStateListener> (native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = Java.Lang.Object.GetObject<BannerView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnWillCloseLandingPage (p0);
		}

		/// <summary>
		/// Caches the ID for "onWillCloseLandingPage" against class_ref, then passes the view as
		/// the single JValue the signature expects.
		/// </summary>
		public void OnWillCloseLandingPage (BannerView p0)
		{
			if (id_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_ == IntPtr.Zero)
				id_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_ = JNIEnv.GetMethodID (class_ref, "onWillCloseLandingPage", "(Lcom/ralvato/soma/BannerView;)V");
			JNIEnv.CallVoidMethod (Handle, id_onWillCloseLandingPage_Lcom_ralvato_soma_BannerView_, new JValue [] { new JValue (p0) });
		}

		static Delegate GetOnWillOpenLandingPage_Lcom_ralvato_soma_BannerView_Handler ()
		{
			if (cb_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_ == null)
				cb_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_ = JNINativeWrapper.CreateDelegate (new Action<IntPtr, IntPtr, IntPtr> (n_OnWillOpenLandingPage_Lcom_ralvato_soma_BannerView_));
			return cb_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_;
		}

		/// <summary>
		/// Same as the close callback, but it forwards to OnWillOpenLandingPage.
		/// </summary>
		static void n_OnWillOpenLandingPage_Lcom_ralvato_soma_BannerView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = Java.Lang.Object.GetObject<IBannerStateListener> (native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = Java.Lang.Object.GetObject<BannerView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnWillOpenLandingPage (p0);
		}

		/// <summary>
		/// Same lookup-and-call shape as OnWillCloseLandingPage, for the Java method
		/// "onWillOpenLandingPage".
		/// </summary>
		public void OnWillOpenLandingPage (BannerView p0)
		{
			if (id_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_ == IntPtr.Zero)
				id_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_ = JNIEnv.GetMethodID (class_ref, "onWillOpenLandingPage", "(Lcom/ralvato/soma/BannerView;)V");
			JNIEnv.CallVoidMethod (Handle, id_onWillOpenLandingPage_Lcom_ralvato_soma_BannerView_, new JValue [] { new JValue (p0) });
		}
	}

	/// <summary>
	/// Carries the BannerView given to its constructor. P0 has no setter, so the value cannot
	/// change after construction, and a null view passes through as null.
	/// </summary>
	public class WillCloseLandingPageEventArgs : EventArgs
	{
		BannerView p0;

		public WillCloseLandingPageEventArgs (BannerView p0)
		{
			this.p0 = p0;
		}

		public BannerView P0 {
			get { return p0; }
		}
	}

	/// <summary>
	/// Same structure as WillCloseLandingPageEventArgs: one BannerView, stored at construction and
	/// exposed read-only through P0.
	/// </summary>
	public class WillOpenLandingPageEventArgs : EventArgs
	{
		BannerView p0;

		public WillOpenLandingPageEventArgs (BannerView p0)
		{
			this.p0 = p0;
		}

		public BannerView P0 {
			get { return p0; }
		}
	}
}
