/*
 * Exposes the Java class com.ralvato.soma.AdSettings to C# through JNI, in both directions. Each
 * C# property or method looks up its Java method ID once, caches it in a static field, and then
 * calls the Java method on this object's Handle. In the other direction, each static Get…Handler
 * method builds and caches a delegate around an n_ method. Java calls that n_ method when it
 * invokes a member that a managed subclass may override; the n_ method finds the managed instance
 * for the JNI reference and calls the virtual C# member. The class handle and all method IDs are
 * shared statics filled on first use, and every ID lookup goes through class_ref first.
 */
using System;
using System.Text;

using Android.Runtime;

namespace Com.Ralvato.Soma {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']"
	[global::Android.Runtime.Register ("com/ralvato/soma/AdSettings", DoNotGenerateAcw=true)]
	public partial class AdSettings : global::Java.Lang.Object {
	
		/// <summary>
		/// Cache for the Java class reference. FindClass takes it by ref so the lookup runs only
		/// while it is still zero, and later calls reuse the stored handle.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/AdSettings", ref java_class_handle);
			}
		}

		/// <summary>
		/// Used as the class argument of every nonvirtual call below, so a call from a subclass
		/// goes to AdSettings' own Java implementation rather than to the Java-side override.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each member compares GetType() with this to choose between a virtual and a nonvirtual
		/// Java call.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (AdSettings); }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer tells the base class whether it takes
		/// ownership of javaReference or must leave it to the caller.
		/// </summary>
		protected AdSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Method ID of the no-argument Java constructor ("()V" is the JNI descriptor for no
		/// parameters and a void return). It is filled on the first direct AdSettings construction.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/constructor[@name='AdSettings' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public AdSettings () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java object is already bound to this instance, so creating
			// another would leave the wrapper pointing at the wrong one.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass must be instantiated through its own generated Java peer so that
			// overridden getters and setters are reachable from Java; NewObject on class_ref would
			// create a plain com.ralvato.soma.AdSettings and lose those overrides.
			if (GetType () != typeof (AdSettings)) {
				// TransferLocalRef hands the local reference from CreateInstance to this wrapper,
				// which then owns it.
				SetHandle (
						global::Android.Runtime.JNIEnv.CreateInstance (GetType (), "()V", null),
						JniHandleOwnership.TransferLocalRef);
				// The direct NewObject path below must not also run, or a second Java object would
				// replace this handle.
				return;
			}

			// Looked up lazily, because class_ref can only resolve once the Java class is
			// loadable.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// NewObject yields a local reference; TransferLocalRef makes this wrapper its owner.
			SetHandle (
					global::Android.Runtime.JNIEnv.NewObject (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Holds the delegate that Java calls for getAdDimension on a managed subclass. It is
		/// created once and reused for the lifetime of the process.
		/// </summary>
		static Delegate cb_getAdDimension;
#pragma warning disable 0169
		/// <summary>
		/// Named in the third argument of the getter's Register attribute. The runtime calls it
		/// when it binds the Java method to managed code for a subclass.
		/// </summary>
		static Delegate GetGetAdDimensionHandler ()
		{
			if (cb_getAdDimension == null)
				cb_getAdDimension = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAdDimension);
			return cb_getAdDimension;
		}

		/// <summary>
		/// Entry point from Java. DoNotTransfer is used because native__this belongs to the
		/// caller's JNI frame. The C# property runs virtually, so a subclass override is honoured,
		/// and its result goes back to Java as a fresh local reference.
		/// </summary>
		static IntPtr n_GetAdDimension (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AdDimension);
		}
#pragma warning restore 0169

		/// <summary>
		/// The same caching scheme as the getter delegate, here for setAdDimension.
		/// </summary>
		static Delegate cb_setAdDimension_Lcom_ralvato_soma_AdDimension_;
#pragma warning disable 0169
		static Delegate GetSetAdDimension_Lcom_ralvato_soma_AdDimension_Handler ()
		{
			if (cb_setAdDimension_Lcom_ralvato_soma_AdDimension_ == null)
				cb_setAdDimension_Lcom_ralvato_soma_AdDimension_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAdDimension_Lcom_ralvato_soma_AdDimension_);
			return cb_setAdDimension_Lcom_ralvato_soma_AdDimension_;
		}

		/// <summary>
		/// Both Java references are borrowed from the caller, so neither wrapper takes ownership.
		/// The assignment goes through the virtual property, reaching any managed override.
		/// </summary>
		static void n_SetAdDimension_Lcom_ralvato_soma_AdDimension_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.AdDimension p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDimension> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AdDimension = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method IDs for the AdDimension getter and setter. Each one is resolved independently on
		/// its first use.
		/// </summary>
		static IntPtr id_getAdDimension;
		static IntPtr id_setAdDimension_Lcom_ralvato_soma_AdDimension_;
		// Metadata.xml XPath property reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/property[@name='AdDimension']"
		public virtual unsafe global::Com.Ralvato.Soma.AdDimension AdDimension {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='getAdDimension' and count(parameter)=0]"
			[Register ("getAdDimension", "()Lcom/ralvato/soma/AdDimension;", "GetGetAdDimensionHandler")]
			get {
				// GetMethodID fails if the name or descriptor differs from the Java class by even
				// one character; here the descriptor means no arguments and a return type of
				// com.ralvato.soma.AdDimension.
				if (id_getAdDimension == IntPtr.Zero)
					id_getAdDimension = JNIEnv.GetMethodID (class_ref, "getAdDimension", "()Lcom/ralvato/soma/AdDimension;");
				// For a subclass, a virtual Java call would be dispatched to the subclass's Java
				// override, which would call back into the managed override. If that override
				// called base.AdDimension, the calls would loop without end, so the nonvirtual
				// call pins the AdSettings implementation. TransferLocalRef lets GetObject take
				// ownership of the returned local reference.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDimension> (JNIEnv.CallObjectMethod (Handle, id_getAdDimension), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdDimension> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_getAdDimension), JniHandleOwnership.TransferLocalRef);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='setAdDimension' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdDimension']]"
			[Register ("setAdDimension", "(Lcom/ralvato/soma/AdDimension;)V", "GetSetAdDimension_Lcom_ralvato_soma_AdDimension_Handler")]
			set {
				// The value is wrapped in a JValue carrying its Java handle; the Java side
				// receives the same object that the C# wrapper refers to.
				if (id_setAdDimension_Lcom_ralvato_soma_AdDimension_ == IntPtr.Zero)
					id_setAdDimension_Lcom_ralvato_soma_AdDimension_ = JNIEnv.GetMethodID (class_ref, "setAdDimension", "(Lcom/ralvato/soma/AdDimension;)V");
				// The virtual/nonvirtual choice mirrors the getter, for the same reason.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setAdDimension_Lcom_ralvato_soma_AdDimension_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setAdDimension_Lcom_ralvato_soma_AdDimension_, new JValue (value));
			}
		}

		/// <summary>
		/// Caches the delegate for getAdspaceId, following the same pattern as the AdDimension
		/// handlers.
		/// </summary>
		static Delegate cb_getAdspaceId;
#pragma warning disable 0169
		static Delegate GetGetAdspaceIdHandler ()
		{
			if (cb_getAdspaceId == null)
				cb_getAdspaceId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetAdspaceId);
			return cb_getAdspaceId;
		}

		/// <summary>
		/// An int crosses JNI by value, so only the instance needs converting and no reference is
		/// returned.
		/// </summary>
		static int n_GetAdspaceId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.AdspaceId;
		}
#pragma warning restore 0169

		static Delegate cb_setAdspaceId_I;
#pragma warning disable 0169
		static Delegate GetSetAdspaceId_IHandler ()
		{
			if (cb_setAdspaceId_I == null)
				cb_setAdspaceId_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAdspaceId_I);
			return cb_setAdspaceId_I;
		}

		/// <summary>
		/// p0 arrives as a plain Java int and is passed straight to the virtual setter.
		/// </summary>
		static void n_SetAdspaceId_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AdspaceId = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getAdspaceId;
		static IntPtr id_setAdspaceId_I;
		// Metadata.xml XPath property reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/property[@name='AdspaceId']"
		public virtual unsafe int AdspaceId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='getAdspaceId' and count(parameter)=0]"
			[Register ("getAdspaceId", "()I", "GetGetAdspaceIdHandler")]
			get {
				// "()I" means no parameters and an int return.
				if (id_getAdspaceId == IntPtr.Zero)
					id_getAdspaceId = JNIEnv.GetMethodID (class_ref, "getAdspaceId", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getAdspaceId);
				else
					return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, id_getAdspaceId);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='setAdspaceId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setAdspaceId", "(I)V", "GetSetAdspaceId_IHandler")]
			set {
				// "(I)V" means one int parameter and a void return. JValue(value) carries the int
				// directly.
				if (id_setAdspaceId_I == IntPtr.Zero)
					id_setAdspaceId_I = JNIEnv.GetMethodID (class_ref, "setAdspaceId", "(I)V");
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setAdspaceId_I, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setAdspaceId_I, new JValue (value));
			}
		}

		/// <summary>
		/// Caches the delegate for getAdType, paired with the setter delegate below.
		/// </summary>
		static Delegate cb_getAdType;
#pragma warning disable 0169
		static Delegate GetGetAdTypeHandler ()
		{
			if (cb_getAdType == null)
				cb_getAdType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAdType);
			return cb_getAdType;
		}

		/// <summary>
		/// Returns a new local reference to the AdType that the managed getter produces, following
		/// the AdDimension pattern.
		/// </summary>
		static IntPtr n_GetAdType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AdType);
		}
#pragma warning restore 0169

		static Delegate cb_setAdType_Lcom_ralvato_soma_AdType_;
#pragma warning disable 0169
		static Delegate GetSetAdType_Lcom_ralvato_soma_AdType_Handler ()
		{
			if (cb_setAdType_Lcom_ralvato_soma_AdType_ == null)
				cb_setAdType_Lcom_ralvato_soma_AdType_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAdType_Lcom_ralvato_soma_AdType_);
			return cb_setAdType_Lcom_ralvato_soma_AdType_;
		}

		/// <summary>
		/// The incoming AdType reference is borrowed, so it is wrapped with DoNotTransfer before
		/// assignment.
		/// </summary>
		static void n_SetAdType_Lcom_ralvato_soma_AdType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.AdType p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AdType = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getAdType;
		static IntPtr id_setAdType_Lcom_ralvato_soma_AdType_;
		// Metadata.xml XPath property reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/property[@name='AdType']"
		public virtual unsafe global::Com.Ralvato.Soma.AdType AdType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='getAdType' and count(parameter)=0]"
			[Register ("getAdType", "()Lcom/ralvato/soma/AdType;", "GetGetAdTypeHandler")]
			get {
				// The descriptor returns com.ralvato.soma.AdType, so the result is wrapped as that
				// managed type.
				if (id_getAdType == IntPtr.Zero)
					id_getAdType = JNIEnv.GetMethodID (class_ref, "getAdType", "()Lcom/ralvato/soma/AdType;");
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (JNIEnv.CallObjectMethod (Handle, id_getAdType), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_getAdType), JniHandleOwnership.TransferLocalRef);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='setAdType' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdType']]"
			[Register ("setAdType", "(Lcom/ralvato/soma/AdType;)V", "GetSetAdType_Lcom_ralvato_soma_AdType_Handler")]
			set {
				// The setter's descriptor takes a single com.ralvato.soma.AdType argument.
				if (id_setAdType_Lcom_ralvato_soma_AdType_ == IntPtr.Zero)
					id_setAdType_Lcom_ralvato_soma_AdType_ = JNIEnv.GetMethodID (class_ref, "setAdType", "(Lcom/ralvato/soma/AdType;)V");
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setAdType_Lcom_ralvato_soma_AdType_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setAdType_Lcom_ralvato_soma_AdType_, new JValue (value));
			}
		}

		/// <summary>
		/// Caches the delegate for getPublisherId; it has the same int shape as AdspaceId.
		/// </summary>
		static Delegate cb_getPublisherId;
#pragma warning disable 0169
		static Delegate GetGetPublisherIdHandler ()
		{
			if (cb_getPublisherId == null)
				cb_getPublisherId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetPublisherId);
			return cb_getPublisherId;
		}

		/// <summary>
		/// Returns the managed int directly to Java, with no reference conversion.
		/// </summary>
		static int n_GetPublisherId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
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

		/// <summary>
		/// Forwards Java's int argument to the virtual setter.
		/// </summary>
		static void n_SetPublisherId_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.PublisherId = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getPublisherId;
		static IntPtr id_setPublisherId_I;
		// Metadata.xml XPath property reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/property[@name='PublisherId']"
		public virtual unsafe int PublisherId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='getPublisherId' and count(parameter)=0]"
			[Register ("getPublisherId", "()I", "GetGetPublisherIdHandler")]
			get {
				// The ID is looked up once and shared by all instances.
				if (id_getPublisherId == IntPtr.Zero)
					id_getPublisherId = JNIEnv.GetMethodID (class_ref, "getPublisherId", "()I");
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod (Handle, id_getPublisherId);
				else
					return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, id_getPublisherId);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='setPublisherId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setPublisherId", "(I)V", "GetSetPublisherId_IHandler")]
			set {
				// The setter ID is cached separately from the getter's, so calling one does not
				// resolve the other.
				if (id_setPublisherId_I == IntPtr.Zero)
					id_setPublisherId_I = JNIEnv.GetMethodID (class_ref, "setPublisherId", "(I)V");
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setPublisherId_I, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setPublisherId_I, new JValue (value));
			}
		}

		/// <summary>
		/// Only a getter exists for RequestString, so no setter handler or setter method ID is
		/// defined.
		/// </summary>
		static Delegate cb_getRequestString;
#pragma warning disable 0169
		static Delegate GetGetRequestStringHandler ()
		{
			if (cb_getRequestString == null)
				cb_getRequestString = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRequestString);
			return cb_getRequestString;
		}

		static IntPtr n_GetRequestString (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			// NewString builds a Java string from the managed result and returns it as a local
			// reference for the Java caller.
			return JNIEnv.NewString (__this.RequestString);
		}
#pragma warning restore 0169

		/// <summary>
		/// Because only this ID exists, RequestString is read-only from C#.
		/// </summary>
		static IntPtr id_getRequestString;
		// Metadata.xml XPath property reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/property[@name='RequestString']"
		public virtual unsafe string RequestString {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='getRequestString' and count(parameter)=0]"
			[Register ("getRequestString", "()Ljava/lang/String;", "GetGetRequestStringHandler")]
			get {
				// "()Ljava/lang/String;" means no parameters and a java.lang.String return.
				if (id_getRequestString == IntPtr.Zero)
					id_getRequestString = JNIEnv.GetMethodID (class_ref, "getRequestString", "()Ljava/lang/String;");
				// GetString converts the Java string to a managed string. TransferLocalRef makes
				// it release the local reference afterwards.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getRequestString), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, id_getRequestString), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Banner height and width are bound as plain methods rather than properties. The Java
		/// names keep a lowercase b after get/set, and the Register strings must match them
		/// exactly.
		/// </summary>
		static Delegate cb_getbannerHeight;
#pragma warning disable 0169
		static Delegate GetGetbannerHeightHandler ()
		{
			if (cb_getbannerHeight == null)
				cb_getbannerHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetbannerHeight);
			return cb_getbannerHeight;
		}

		/// <summary>
		/// Calls the virtual managed method so that a subclass override answers Java's
		/// getbannerHeight.
		/// </summary>
		static int n_GetbannerHeight (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.GetbannerHeight ();
		}
#pragma warning restore 0169

		static IntPtr id_getbannerHeight;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='getbannerHeight' and count(parameter)=0]"
		[Register ("getbannerHeight", "()I", "GetGetbannerHeightHandler")]
		public virtual unsafe int GetbannerHeight ()
		{
			// Looks up "getbannerHeight" exactly as spelled; a capitalised B would not be found.
			if (id_getbannerHeight == IntPtr.Zero)
				id_getbannerHeight = JNIEnv.GetMethodID (class_ref, "getbannerHeight", "()I");
			// Nonvirtual for subclasses, so an override that calls base.GetbannerHeight() reaches
			// Java's implementation instead of itself.
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod (Handle, id_getbannerHeight);
			else
				return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, id_getbannerHeight);
		}

		static Delegate cb_getbannerWidth;
#pragma warning disable 0169
		static Delegate GetGetbannerWidthHandler ()
		{
			if (cb_getbannerWidth == null)
				cb_getbannerWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetbannerWidth);
			return cb_getbannerWidth;
		}

		/// <summary>
		/// Mirrors n_GetbannerHeight for the width.
		/// </summary>
		static int n_GetbannerWidth (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.GetbannerWidth ();
		}
#pragma warning restore 0169

		static IntPtr id_getbannerWidth;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='getbannerWidth' and count(parameter)=0]"
		[Register ("getbannerWidth", "()I", "GetGetbannerWidthHandler")]
		public virtual unsafe int GetbannerWidth ()
		{
			// Looks up "getbannerWidth" with the same lowercase-b rule.
			if (id_getbannerWidth == IntPtr.Zero)
				id_getbannerWidth = JNIEnv.GetMethodID (class_ref, "getbannerWidth", "()I");
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod (Handle, id_getbannerWidth);
			else
				return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, id_getbannerWidth);
		}

		static Delegate cb_setbannerHeight_I;
#pragma warning disable 0169
		static Delegate GetSetbannerHeight_IHandler ()
		{
			if (cb_setbannerHeight_I == null)
				cb_setbannerHeight_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetbannerHeight_I);
			return cb_setbannerHeight_I;
		}

		/// <summary>
		/// Forwards the int from Java to the virtual SetbannerHeight, so a managed override
		/// receives it.
		/// </summary>
		static void n_SetbannerHeight_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetbannerHeight (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setbannerHeight_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='setbannerHeight' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setbannerHeight", "(I)V", "GetSetbannerHeight_IHandler")]
		public virtual unsafe void SetbannerHeight (int p0)
		{
			// "(I)V" means one int parameter and a void return. p0 is sent as a JValue holding
			// that int.
			if (id_setbannerHeight_I == IntPtr.Zero)
				id_setbannerHeight_I = JNIEnv.GetMethodID (class_ref, "setbannerHeight", "(I)V");
			// The same dispatch rule as the getters: a virtual call for exact AdSettings instances
			// and a nonvirtual call through ThresholdClass for subclasses.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setbannerHeight_I, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setbannerHeight_I, new JValue (p0));
		}

		static Delegate cb_setbannerWidth_I;
#pragma warning disable 0169
		static Delegate GetSetbannerWidth_IHandler ()
		{
			if (cb_setbannerWidth_I == null)
				cb_setbannerWidth_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetbannerWidth_I);
			return cb_setbannerWidth_I;
		}

		/// <summary>
		/// Forwards the width from Java to the virtual SetbannerWidth.
		/// </summary>
		static void n_SetbannerWidth_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Ralvato.Soma.AdSettings __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdSettings> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetbannerWidth (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setbannerWidth_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma']/class[@name='AdSettings']/method[@name='setbannerWidth' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setbannerWidth", "(I)V", "GetSetbannerWidth_IHandler")]
		public virtual unsafe void SetbannerWidth (int p0)
		{
			// Resolved on first call; every later call reuses id_setbannerWidth_I.
			if (id_setbannerWidth_I == IntPtr.Zero)
				id_setbannerWidth_I = JNIEnv.GetMethodID (class_ref, "setbannerWidth", "(I)V");
			// Dispatch follows the same virtual/nonvirtual split as SetbannerHeight.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setbannerWidth_I, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setbannerWidth_I, new JValue (p0));
		}
	}
}
