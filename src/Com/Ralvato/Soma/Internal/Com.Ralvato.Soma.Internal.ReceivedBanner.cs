/*
 * Exposes a Java banner object to managed code through JNI: each property accessor and
 * OpenLandingPage looks up its Java method once, caches the method ID in a static field, and calls
 * it on the wrapped Java instance. Values cross the boundary as JNI references: strings through
 * JNIEnv.NewString and GetString, AdType, ErrorCode and BannerStatus as wrapped Java objects, and
 * Beacons as a Java list of strings. Each member also has a static n_ callback and a lazily built
 * delegate, so Java can call back into a managed subclass that overrides it. The Register
 * attributes tie each Java name and signature to its delegate getter. All lookups share class_ref,
 * and every call picks virtual or nonvirtual dispatch by comparing GetType() with ThresholdType.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Android.Runtime;

namespace Com.Ralvato.Soma.Internal {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']"
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/ReceivedBanner", DoNotGenerateAcw=true)]
	public class ReceivedBanner : global::Java.Lang.Object, global::Com.Ralvato.Soma.IReceivedBannerInterface {
		/// <summary>
		/// Filled by JNIEnv.FindClass through its ref argument the first time class_ref is read,
		/// and zero until then. Later reads reuse it, so the Java class is resolved only once.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every method ID lookup and the direct constructor path resolve against this Java class.
		/// Reading the property performs the resolution itself, so a lookup still works before any
		/// instance exists.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/ReceivedBanner", ref java_class_handle);
			}
		}

		/// <summary>
		/// Returned to Java.Lang.Object and passed to every nonvirtual call below, so those calls
		/// run the method as this Java class implements it, not as a Java subclass overrides it.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each accessor compares GetType() with this value. If they are equal, the object is a
		/// plain ReceivedBanner and a virtual JNI call is used. Any managed subclass takes the
		/// nonvirtual path through ThresholdClass instead.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (ReceivedBanner); }
		}

		/// <summary>
		/// Wraps a Java object that already exists. The transfer value says whether the new wrapper
		/// takes over the given JNI reference or leaves it with the caller. GetObject in the n_
		/// callbacks builds wrappers this way when none exists yet for the native this pointer.
		/// </summary>
		protected ReceivedBanner (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached ID of the Java no-argument constructor. Only the plain ReceivedBanner path of the
		/// public constructor uses it.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/constructor[@name='ReceivedBanner' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public ReceivedBanner ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A Java object is already bound to this instance, so returning here avoids creating
			// and attaching a second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass is instantiated through its own registered Java type, so that
				// Java calls can reach its overrides. Example: new ReceivedBanner() falls through
				// to NewObject, while an instance of a subclass takes this branch and returns
				// right after SetHandle.
				if (GetType () != typeof (ReceivedBanner)) {
					SetHandle (
							JNIEnv.CreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					return;
				}
				// Looked up only once. A JNI method ID stays valid while its class is loaded, so
				// later constructions skip the lookup.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// TransferLocalRef lets SetHandle take ownership of the fresh local reference, so
				// the constructor deletes nothing itself.
				SetHandle (
						JNIEnv.NewObject (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);

			} finally {
			}
		}

		/// <summary>
		/// Delegate for Java's getAdText callback. It stays null until the runtime first asks for
		/// it through GetGetAdTextHandler, and is then kept.
		/// </summary>
		static Delegate cb_getAdText;
		/// <summary>
		/// Named as the connector in the Register attribute on the AdText getter, so the runtime
		/// calls it when binding the native getAdText of a managed subclass. JNINativeWrapper wraps
		/// n_GetAdText so that a managed exception is handled before control returns to Java.
		/// </summary>
		static Delegate GetGetAdTextHandler ()
		{
			if (cb_getAdText == null)
				cb_getAdText = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAdText);
			return cb_getAdText;
		}

		/// <summary>
		/// Runs when Java calls getAdText on an object whose managed type overrides AdText. It
		/// reads the managed property and returns a new local Java string, which the JVM releases
		/// when the native call returns.
		/// </summary>
		static IntPtr n_GetAdText (IntPtr jnienv, IntPtr native__this)
		{
			// Uses DoNotTransfer because the this reference belongs to the JNI caller, so the
			// wrapper found or created here must not delete it.
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.AdText);
		}

		/// <summary>
		/// Counterpart delegate for setAdText. It is built on the first request and reused after
		/// that.
		/// </summary>
		static Delegate cb_setAdText_Ljava_lang_String_;
		static Delegate GetSetAdText_Ljava_lang_String_Handler ()
		{
			if (cb_setAdText_Ljava_lang_String_ == null)
				cb_setAdText_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAdText_Ljava_lang_String_);
			return cb_setAdText_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts Java's string argument into a managed string and assigns it through the virtual
		/// AdText setter, so a managed override receives the value.
		/// </summary>
		static void n_SetAdText_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// The argument reference is borrowed from the caller and only read here. The caller
			// releases it, not this method.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AdText = p0;
		}

		/// <summary>
		/// Method IDs for the Java getAdText and setAdText. Each is looked up on the first use of
		/// its accessor and then kept in these static fields for all instances.
		/// </summary>
		static IntPtr id_getAdText;
		static IntPtr id_setAdText_Ljava_lang_String_;
		/// <summary>
		/// Every read and write goes straight to the Java object and nothing is cached on the
		/// managed side. Each read therefore builds a new managed string from the current Java
		/// value.
		/// </summary>
		public virtual unsafe string AdText {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getAdText' and count(parameter)=0]"
			[Register ("getAdText", "()Ljava/lang/String;", "GetGetAdTextHandler")]
			get {
				const string __id = "getAdText.()Ljava/lang/String;";
				// The signature ()Ljava/lang/String; selects the method that takes no arguments
				// and returns a String. If the name or signature did not match a Java method, the
				// lookup would fail.
				if (id_getAdText == IntPtr.Zero)
					id_getAdText = JNIEnv.GetMethodID (class_ref, "getAdText", "()Ljava/lang/String;");
				// The nonvirtual branch runs this Java class's own getAdText, so a managed
				// override that calls base.AdText reaches the Java code instead of being
				// dispatched back to itself. GetString takes over the returned local reference and
				// frees it.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getAdText), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getAdText), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setAdText' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setAdText", "(Ljava/lang/String;)V", "GetSetAdText_Ljava_lang_String_Handler")]
			set {
				const string __id = "setAdText.(Ljava/lang/String;)V";
				// This cache is separate from the getter's, because setAdText has its own ID and a
				// signature that takes one String and returns void.
				if (id_setAdText_Ljava_lang_String_ == IntPtr.Zero)
					id_setAdText_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setAdText", "(Ljava/lang/String;)V");
				// Creates a new Java string from value as a local reference. The call below only
				// borrows it.
				IntPtr native_value = JNIEnv.NewString (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setAdText_Ljava_lang_String_, new JValue (native_value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setAdText_Ljava_lang_String_, new JValue (native_value));
				// Frees the local reference after whichever branch ran. Without this, each
				// assignment would leave a local reference until the surrounding native frame
				// ends, and many assignments in one frame could fill the local reference table.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getAdType callback, created on the first request in the same way as
		/// the AdText delegates.
		/// </summary>
		static Delegate cb_getAdType;
		/// <summary>
		/// Connector for the AdType getter. The cast fixes the shape the native method must have:
		/// the JNI environment, the this reference, and an object reference as the result.
		/// </summary>
		static Delegate GetGetAdTypeHandler ()
		{
			if (cb_getAdType == null)
				cb_getAdType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAdType);
			return cb_getAdType;
		}

		/// <summary>
		/// Hands Java a new local reference to the Java object behind the managed AdType value. A
		/// null property gives a null reference.
		/// </summary>
		static IntPtr n_GetAdType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AdType);
		}

		static Delegate cb_setAdType_Lcom_ralvato_soma_AdType_;
		static Delegate GetSetAdType_Lcom_ralvato_soma_AdType_Handler ()
		{
			if (cb_setAdType_Lcom_ralvato_soma_AdType_ == null)
				cb_setAdType_Lcom_ralvato_soma_AdType_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAdType_Lcom_ralvato_soma_AdType_);
			return cb_setAdType_Lcom_ralvato_soma_AdType_;
		}

		/// <summary>
		/// Setter callback whose third pointer is the AdType argument, a Java object rather than a
		/// string.
		/// </summary>
		static void n_SetAdType_Lcom_ralvato_soma_AdType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// GetObject reuses or creates the managed AdType wrapper for the argument without
			// taking over the caller's reference.
			global::Com.Ralvato.Soma.AdType p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AdType = p0;
		}

		/// <summary>
		/// IDs for getAdType and setAdType, filled lazily like the other ID fields.
		/// </summary>
		static IntPtr id_getAdType;
		static IntPtr id_setAdType_Lcom_ralvato_soma_AdType_;
		/// <summary>
		/// Unlike the string properties, the value stays a Java object on both sides. Reads wrap
		/// the returned reference, and writes pass the wrapper's existing handle.
		/// </summary>
		public virtual unsafe global::Com.Ralvato.Soma.AdType AdType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getAdType' and count(parameter)=0]"
			[Register ("getAdType", "()Lcom/ralvato/soma/AdType;", "GetGetAdTypeHandler")]
			get {
				const string __id = "getAdType.()Lcom/ralvato/soma/AdType;";
				// The signature names the Java AdType class as the return type, so the lookup
				// matches only a getter that returns that type.
				if (id_getAdType == IntPtr.Zero)
					id_getAdType = JNIEnv.GetMethodID (class_ref, "getAdType", "()Lcom/ralvato/soma/AdType;");
				// GetObject with TransferLocalRef wraps the result and takes over its local
				// reference. A null Java result gives null.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (JNIEnv.CallObjectMethod  (Handle, id_getAdType), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getAdType), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setAdType' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.AdType']]"
			[Register ("setAdType", "(Lcom/ralvato/soma/AdType;)V", "GetSetAdType_Lcom_ralvato_soma_AdType_Handler")]
			set {
				const string __id = "setAdType.(Lcom/ralvato/soma/AdType;)V";
				if (id_setAdType_Lcom_ralvato_soma_AdType_ == IntPtr.Zero)
					id_setAdType_Lcom_ralvato_soma_AdType_ = JNIEnv.GetMethodID (class_ref, "setAdType", "(Lcom/ralvato/soma/AdType;)V");
				// No local reference is created here. JValue carries the handle the AdType wrapper
				// already owns, so, unlike the string setters, nothing needs deleting after the
				// call.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setAdType_Lcom_ralvato_soma_AdType_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setAdType_Lcom_ralvato_soma_AdType_, new JValue (value));
			}
		}

		/// <summary>
		/// Delegate for Java's getBeacons callback, built on demand.
		/// </summary>
		static Delegate cb_getBeacons;
		static Delegate GetGetBeaconsHandler ()
		{
			if (cb_getBeacons == null)
				cb_getBeacons = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBeacons);
			return cb_getBeacons;
		}

		/// <summary>
		/// Converts the managed list into a Java list and returns it as a new local reference, so
		/// the Java caller receives a java.util.List.
		/// </summary>
		static IntPtr n_GetBeacons (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<string>.ToLocalJniHandle (__this.Beacons);
		}

		static Delegate cb_setBeacons_Ljava_util_List_;
		static Delegate GetSetBeacons_Ljava_util_List_Handler ()
		{
			if (cb_setBeacons_Ljava_util_List_ == null)
				cb_setBeacons_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetBeacons_Ljava_util_List_);
			return cb_setBeacons_Ljava_util_List_;
		}

		/// <summary>
		/// Setter callback that receives a java.util.List argument.
		/// </summary>
		static void n_SetBeacons_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the caller's Java list as an IList<string> without taking over its reference.
			// The next line assigns it through the virtual Beacons setter.
			System.Collections.Generic.IList<string> p0 = global::Android.Runtime.JavaList<string>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Beacons = p0;
		}

		static IntPtr id_getBeacons;
		static IntPtr id_setBeacons_Ljava_util_List_;
		/// <summary>
		/// Surfaces the Java List&lt;String&gt; as IList&lt;string&gt;. The JNI signature carries
		/// only java.util.List because Java generics are erased, so the lookup does not check
		/// element types.
		/// </summary>
		public virtual unsafe global::System.Collections.Generic.IList<string> Beacons {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getBeacons' and count(parameter)=0]"
			[Register ("getBeacons", "()Ljava/util/List;", "GetGetBeaconsHandler")]
			get {
				const string __id = "getBeacons.()Ljava/util/List;";
				if (id_getBeacons == IntPtr.Zero)
					id_getBeacons = JNIEnv.GetMethodID (class_ref, "getBeacons", "()Ljava/util/List;");
				// FromJniHandle takes over the returned local reference and gives a
				// JavaList<string> over the Java list.
				if (GetType () == ThresholdType)
					return global::Android.Runtime.JavaList<string>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_getBeacons), JniHandleOwnership.TransferLocalRef);
				else
					return global::Android.Runtime.JavaList<string>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getBeacons), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setBeacons' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;']]"
			[Register ("setBeacons", "(Ljava/util/List;)V", "GetSetBeacons_Ljava_util_List_Handler")]
			set {
				const string __id = "setBeacons.(Ljava/util/List;)V";
				if (id_setBeacons_Ljava_util_List_ == IntPtr.Zero)
					id_setBeacons_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "setBeacons", "(Ljava/util/List;)V");
				IntPtr native_value = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (value);
				// ToInteroperableCollection supplies a collection that has a Java handle, which
				// JValue can carry, so the Java method receives a java.util.List.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setBeacons_Ljava_util_List_, new JValue ((IJavaObject) global::Java.Interop.JavaObjectExtensions.ToInteroperableCollection<string> (value)));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setBeacons_Ljava_util_List_, new JValue ((IJavaObject) global::Java.Interop.JavaObjectExtensions.ToInteroperableCollection<string> (value)));
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getClickUrl callback. It stays null until its handler is first
		/// requested.
		/// </summary>
		static Delegate cb_getClickUrl;
		static Delegate GetGetClickUrlHandler ()
		{
			if (cb_getClickUrl == null)
				cb_getClickUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetClickUrl);
			return cb_getClickUrl;
		}

		/// <summary>
		/// Returns the managed ClickUrl to a Java caller as a new local Java string.
		/// </summary>
		static IntPtr n_GetClickUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ClickUrl);
		}

		static Delegate cb_setClickUrl_Ljava_lang_String_;
		static Delegate GetSetClickUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setClickUrl_Ljava_lang_String_ == null)
				cb_setClickUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetClickUrl_Ljava_lang_String_);
			return cb_setClickUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// Stores the Java string argument through the virtual ClickUrl setter, reaching any
		/// managed override.
		/// </summary>
		static void n_SetClickUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Read without taking ownership; the caller keeps and releases its reference.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.ClickUrl = p0;
		}

		static IntPtr id_getClickUrl;
		static IntPtr id_setClickUrl_Ljava_lang_String_;
		/// <summary>
		/// Uses the same string round trip as AdText. Each read asks the Java object, and each
		/// write sends a new Java string and then frees it.
		/// </summary>
		public virtual unsafe string ClickUrl {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getClickUrl' and count(parameter)=0]"
			[Register ("getClickUrl", "()Ljava/lang/String;", "GetGetClickUrlHandler")]
			get {
				const string __id = "getClickUrl.()Ljava/lang/String;";
				// Looked up on the first read only. Because the field is static, id_getClickUrl
				// then stays non-zero for every instance.
				if (id_getClickUrl == IntPtr.Zero)
					id_getClickUrl = JNIEnv.GetMethodID (class_ref, "getClickUrl", "()Ljava/lang/String;");
				// Example: on a plain ReceivedBanner, GetType() equals ThresholdType and
				// CallObjectMethod dispatches normally. On a managed subclass, the nonvirtual call
				// runs the Java class's getClickUrl directly.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getClickUrl), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getClickUrl), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setClickUrl' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setClickUrl", "(Ljava/lang/String;)V", "GetSetClickUrl_Ljava_lang_String_Handler")]
			set {
				const string __id = "setClickUrl.(Ljava/lang/String;)V";
				if (id_setClickUrl_Ljava_lang_String_ == IntPtr.Zero)
					id_setClickUrl_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setClickUrl", "(Ljava/lang/String;)V");
				// This setter owns the local reference until the DeleteLocalRef call below.
				IntPtr native_value = JNIEnv.NewString (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setClickUrl_Ljava_lang_String_, new JValue (native_value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setClickUrl_Ljava_lang_String_, new JValue (native_value));
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getErrorCode callback, created lazily and then kept.
		/// </summary>
		static Delegate cb_getErrorCode;
		static Delegate GetGetErrorCodeHandler ()
		{
			if (cb_getErrorCode == null)
				cb_getErrorCode = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetErrorCode);
			return cb_getErrorCode;
		}

		/// <summary>
		/// Returns a new local reference to the Java ErrorCode object behind the managed value.
		/// </summary>
		static IntPtr n_GetErrorCode (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ErrorCode);
		}

		static Delegate cb_setErrorCode_Lcom_ralvato_soma_ErrorCode_;
		static Delegate GetSetErrorCode_Lcom_ralvato_soma_ErrorCode_Handler ()
		{
			if (cb_setErrorCode_Lcom_ralvato_soma_ErrorCode_ == null)
				cb_setErrorCode_Lcom_ralvato_soma_ErrorCode_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetErrorCode_Lcom_ralvato_soma_ErrorCode_);
			return cb_setErrorCode_Lcom_ralvato_soma_ErrorCode_;
		}

		static void n_SetErrorCode_Lcom_ralvato_soma_ErrorCode_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// GetObject turns the argument into a managed ErrorCode wrapper while the reference
			// stays borrowed from the caller.
			global::Com.Ralvato.Soma.ErrorCode p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.ErrorCode> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.ErrorCode = p0;
		}

		static IntPtr id_getErrorCode;
		static IntPtr id_setErrorCode_Lcom_ralvato_soma_ErrorCode_;
		/// <summary>
		/// Object-valued like AdType: the getter wraps the Java result, and the setter passes the
		/// wrapper's handle.
		/// </summary>
		public virtual unsafe global::Com.Ralvato.Soma.ErrorCode ErrorCode {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getErrorCode' and count(parameter)=0]"
			[Register ("getErrorCode", "()Lcom/ralvato/soma/ErrorCode;", "GetGetErrorCodeHandler")]
			get {
				const string __id = "getErrorCode.()Lcom/ralvato/soma/ErrorCode;";
				// The signature names the Java ErrorCode class as the return type.
				if (id_getErrorCode == IntPtr.Zero)
					id_getErrorCode = JNIEnv.GetMethodID (class_ref, "getErrorCode", "()Lcom/ralvato/soma/ErrorCode;");
				// TransferLocalRef hands the result reference to the new or reused wrapper, so it
				// is not deleted here.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.ErrorCode> (JNIEnv.CallObjectMethod  (Handle, id_getErrorCode), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.ErrorCode> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getErrorCode), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setErrorCode' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.ErrorCode']]"
			[Register ("setErrorCode", "(Lcom/ralvato/soma/ErrorCode;)V", "GetSetErrorCode_Lcom_ralvato_soma_ErrorCode_Handler")]
			set {
				const string __id = "setErrorCode.(Lcom/ralvato/soma/ErrorCode;)V";
				if (id_setErrorCode_Lcom_ralvato_soma_ErrorCode_ == IntPtr.Zero)
					id_setErrorCode_Lcom_ralvato_soma_ErrorCode_ = JNIEnv.GetMethodID (class_ref, "setErrorCode", "(Lcom/ralvato/soma/ErrorCode;)V");
				// The value goes in directly as a JValue. Its handle stays owned by the ErrorCode
				// wrapper, so no cleanup follows.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setErrorCode_Lcom_ralvato_soma_ErrorCode_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setErrorCode_Lcom_ralvato_soma_ErrorCode_, new JValue (value));
			}
		}

		/// <summary>
		/// Delegate for Java's getErrorMessage callback, created on first request.
		/// </summary>
		static Delegate cb_getErrorMessage;
		static Delegate GetGetErrorMessageHandler ()
		{
			if (cb_getErrorMessage == null)
				cb_getErrorMessage = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetErrorMessage);
			return cb_getErrorMessage;
		}

		static IntPtr n_GetErrorMessage (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Converts the managed ErrorMessage into a new local Java string for the Java caller.
			return JNIEnv.NewString (__this.ErrorMessage);
		}

		static Delegate cb_setErrorMessage_Ljava_lang_String_;
		static Delegate GetSetErrorMessage_Ljava_lang_String_Handler ()
		{
			if (cb_setErrorMessage_Ljava_lang_String_ == null)
				cb_setErrorMessage_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetErrorMessage_Ljava_lang_String_);
			return cb_setErrorMessage_Ljava_lang_String_;
		}

		static void n_SetErrorMessage_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Borrowed argument, converted to a managed string before the virtual setter stores
			// it.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.ErrorMessage = p0;
		}

		static IntPtr id_getErrorMessage;
		static IntPtr id_setErrorMessage_Ljava_lang_String_;
		/// <summary>
		/// String property that follows the same pattern as the other string properties: read
		/// through on get, create and then free on set.
		/// </summary>
		public virtual unsafe string ErrorMessage {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getErrorMessage' and count(parameter)=0]"
			[Register ("getErrorMessage", "()Ljava/lang/String;", "GetGetErrorMessageHandler")]
			get {
				const string __id = "getErrorMessage.()Ljava/lang/String;";
				if (id_getErrorMessage == IntPtr.Zero)
					id_getErrorMessage = JNIEnv.GetMethodID (class_ref, "getErrorMessage", "()Ljava/lang/String;");
				// Subclasses take the nonvirtual path, so base.ErrorMessage inside an override
				// reaches Java's own getErrorMessage.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getErrorMessage), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getErrorMessage), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setErrorMessage' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setErrorMessage", "(Ljava/lang/String;)V", "GetSetErrorMessage_Ljava_lang_String_Handler")]
			set {
				const string __id = "setErrorMessage.(Ljava/lang/String;)V";
				if (id_setErrorMessage_Ljava_lang_String_ == IntPtr.Zero)
					id_setErrorMessage_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setErrorMessage", "(Ljava/lang/String;)V");
				// Creates a new Java string from value as a local reference, needed only for the
				// duration of the call.
				IntPtr native_value = JNIEnv.NewString (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setErrorMessage_Ljava_lang_String_, new JValue (native_value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setErrorMessage_Ljava_lang_String_, new JValue (native_value));
				// Released here so that repeated assignments do not pile up local references.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getImageUrl callback, created lazily.
		/// </summary>
		static Delegate cb_getImageUrl;
		static Delegate GetGetImageUrlHandler ()
		{
			if (cb_getImageUrl == null)
				cb_getImageUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetImageUrl);
			return cb_getImageUrl;
		}

		static IntPtr n_GetImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed ImageUrl to Java as a new local string.
			return JNIEnv.NewString (__this.ImageUrl);
		}

		static Delegate cb_setImageUrl_Ljava_lang_String_;
		static Delegate GetSetImageUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setImageUrl_Ljava_lang_String_ == null)
				cb_setImageUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetImageUrl_Ljava_lang_String_);
			return cb_setImageUrl_Ljava_lang_String_;
		}

		static void n_SetImageUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Assigns through the virtual setter so a managed override sees the Java caller's
			// value.
			__this.ImageUrl = p0;
		}

		static IntPtr id_getImageUrl;
		static IntPtr id_setImageUrl_Ljava_lang_String_;
		/// <summary>
		/// String property stored only on the Java object. Reading it twice makes two Java calls
		/// and two managed strings.
		/// </summary>
		public virtual unsafe string ImageUrl {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getImageUrl' and count(parameter)=0]"
			[Register ("getImageUrl", "()Ljava/lang/String;", "GetGetImageUrlHandler")]
			get {
				const string __id = "getImageUrl.()Ljava/lang/String;";
				if (id_getImageUrl == IntPtr.Zero)
					id_getImageUrl = JNIEnv.GetMethodID (class_ref, "getImageUrl", "()Ljava/lang/String;");
				// Chooses virtual or nonvirtual dispatch the same way as the other accessors.
				// GetString consumes the returned local reference.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getImageUrl), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getImageUrl), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setImageUrl' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setImageUrl", "(Ljava/lang/String;)V", "GetSetImageUrl_Ljava_lang_String_Handler")]
			set {
				const string __id = "setImageUrl.(Ljava/lang/String;)V";
				if (id_setImageUrl_Ljava_lang_String_ == IntPtr.Zero)
					id_setImageUrl_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setImageUrl", "(Ljava/lang/String;)V");
				// Local Java string for the call, freed right after it.
				IntPtr native_value = JNIEnv.NewString (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setImageUrl_Ljava_lang_String_, new JValue (native_value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setImageUrl_Ljava_lang_String_, new JValue (native_value));
				// Deleted whichever dispatch branch ran.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getMediaFile callback, created on first request.
		/// </summary>
		static Delegate cb_getMediaFile;
		static Delegate GetGetMediaFileHandler ()
		{
			if (cb_getMediaFile == null)
				cb_getMediaFile = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMediaFile);
			return cb_getMediaFile;
		}

		static IntPtr n_GetMediaFile (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed MediaFile to a Java caller as a new local string.
			return JNIEnv.NewString (__this.MediaFile);
		}

		static Delegate cb_setMediaFile_Ljava_lang_String_;
		static Delegate GetSetMediaFile_Ljava_lang_String_Handler ()
		{
			if (cb_setMediaFile_Ljava_lang_String_ == null)
				cb_setMediaFile_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetMediaFile_Ljava_lang_String_);
			return cb_setMediaFile_Ljava_lang_String_;
		}

		static void n_SetMediaFile_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Forwards the converted argument to the virtual MediaFile setter.
			__this.MediaFile = p0;
		}

		static IntPtr id_getMediaFile;
		static IntPtr id_setMediaFile_Ljava_lang_String_;
		/// <summary>
		/// String property read from and written to the Java object on every access.
		/// </summary>
		public virtual unsafe string MediaFile {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getMediaFile' and count(parameter)=0]"
			[Register ("getMediaFile", "()Ljava/lang/String;", "GetGetMediaFileHandler")]
			get {
				const string __id = "getMediaFile.()Ljava/lang/String;";
				if (id_getMediaFile == IntPtr.Zero)
					id_getMediaFile = JNIEnv.GetMethodID (class_ref, "getMediaFile", "()Ljava/lang/String;");
				// For a managed subclass, the nonvirtual call runs the Java class's getMediaFile
				// rather than dispatching back into the override.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getMediaFile), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getMediaFile), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setMediaFile' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setMediaFile", "(Ljava/lang/String;)V", "GetSetMediaFile_Ljava_lang_String_Handler")]
			set {
				const string __id = "setMediaFile.(Ljava/lang/String;)V";
				if (id_setMediaFile_Ljava_lang_String_ == IntPtr.Zero)
					id_setMediaFile_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setMediaFile", "(Ljava/lang/String;)V");
				// Local reference that the setter creates and frees around the call.
				IntPtr native_value = JNIEnv.NewString (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setMediaFile_Ljava_lang_String_, new JValue (native_value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setMediaFile_Ljava_lang_String_, new JValue (native_value));
				// Released so that the local reference table does not grow with each assignment.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getRichMediaData callback, built on demand.
		/// </summary>
		static Delegate cb_getRichMediaData;
		static Delegate GetGetRichMediaDataHandler ()
		{
			if (cb_getRichMediaData == null)
				cb_getRichMediaData = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRichMediaData);
			return cb_getRichMediaData;
		}

		static IntPtr n_GetRichMediaData (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed RichMediaData to Java as a new local string.
			return JNIEnv.NewString (__this.RichMediaData);
		}

		static Delegate cb_setRichMediaData_Ljava_lang_String_;
		static Delegate GetSetRichMediaData_Ljava_lang_String_Handler ()
		{
			if (cb_setRichMediaData_Ljava_lang_String_ == null)
				cb_setRichMediaData_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRichMediaData_Ljava_lang_String_);
			return cb_setRichMediaData_Ljava_lang_String_;
		}

		static void n_SetRichMediaData_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Stores the converted Java string through the virtual RichMediaData setter.
			__this.RichMediaData = p0;
		}

		static IntPtr id_getRichMediaData;
		static IntPtr id_setRichMediaData_Ljava_lang_String_;
		/// <summary>
		/// String property with no managed-side copy; every access is a JNI call on the wrapped
		/// object.
		/// </summary>
		public virtual unsafe string RichMediaData {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getRichMediaData' and count(parameter)=0]"
			[Register ("getRichMediaData", "()Ljava/lang/String;", "GetGetRichMediaDataHandler")]
			get {
				const string __id = "getRichMediaData.()Ljava/lang/String;";
				if (id_getRichMediaData == IntPtr.Zero)
					id_getRichMediaData = JNIEnv.GetMethodID (class_ref, "getRichMediaData", "()Ljava/lang/String;");
				// Equal types mean a plain ReceivedBanner and a virtual call. Otherwise
				// ThresholdClass pins the call to the Java class's own method.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getRichMediaData), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getRichMediaData), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setRichMediaData' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setRichMediaData", "(Ljava/lang/String;)V", "GetSetRichMediaData_Ljava_lang_String_Handler")]
			set {
				const string __id = "setRichMediaData.(Ljava/lang/String;)V";
				if (id_setRichMediaData_Ljava_lang_String_ == IntPtr.Zero)
					id_setRichMediaData_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setRichMediaData", "(Ljava/lang/String;)V");
				// A new Java string is created from value for this call only.
				IntPtr native_value = JNIEnv.NewString (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setRichMediaData_Ljava_lang_String_, new JValue (native_value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setRichMediaData_Ljava_lang_String_, new JValue (native_value));
				// Frees the reference created above after the call completes.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getSessionId callback, created lazily.
		/// </summary>
		static Delegate cb_getSessionId;
		static Delegate GetGetSessionIdHandler ()
		{
			if (cb_getSessionId == null)
				cb_getSessionId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSessionId);
			return cb_getSessionId;
		}

		static IntPtr n_GetSessionId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed SessionId to a Java caller as a new local string.
			return JNIEnv.NewString (__this.SessionId);
		}

		static Delegate cb_setSessionId_Ljava_lang_String_;
		static Delegate GetSetSessionId_Ljava_lang_String_Handler ()
		{
			if (cb_setSessionId_Ljava_lang_String_ == null)
				cb_setSessionId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSessionId_Ljava_lang_String_);
			return cb_setSessionId_Ljava_lang_String_;
		}

		static void n_SetSessionId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Sends the converted argument to the virtual SessionId setter.
			__this.SessionId = p0;
		}

		static IntPtr id_getSessionId;
		static IntPtr id_setSessionId_Ljava_lang_String_;
		/// <summary>
		/// String property read from and written to the Java object on each access.
		/// </summary>
		public virtual unsafe string SessionId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getSessionId' and count(parameter)=0]"
			[Register ("getSessionId", "()Ljava/lang/String;", "GetGetSessionIdHandler")]
			get {
				const string __id = "getSessionId.()Ljava/lang/String;";
				if (id_getSessionId == IntPtr.Zero)
					id_getSessionId = JNIEnv.GetMethodID (class_ref, "getSessionId", "()Ljava/lang/String;");
				// The nonvirtual path keeps a base.SessionId call from a managed override out of a
				// loop through Java dispatch.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getSessionId), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getSessionId), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setSessionId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setSessionId", "(Ljava/lang/String;)V", "GetSetSessionId_Ljava_lang_String_Handler")]
			set {
				const string __id = "setSessionId.(Ljava/lang/String;)V";
				if (id_setSessionId_Ljava_lang_String_ == IntPtr.Zero)
					id_setSessionId_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setSessionId", "(Ljava/lang/String;)V");
				// Local Java string that the setter owns until it is deleted below.
				IntPtr native_value = JNIEnv.NewString (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setSessionId_Ljava_lang_String_, new JValue (native_value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setSessionId_Ljava_lang_String_, new JValue (native_value));
				// Released after the call, in the same way as the other string setters.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Delegate for Java's getStatus callback, created on first request.
		/// </summary>
		static Delegate cb_getStatus;
		static Delegate GetGetStatusHandler ()
		{
			if (cb_getStatus == null)
				cb_getStatus = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStatus);
			return cb_getStatus;
		}

		static IntPtr n_GetStatus (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Returns a new local reference to the Java BannerStatus object behind the managed
			// Status, or a null reference if Status is null.
			return JNIEnv.ToLocalJniHandle (__this.Status);
		}

		static Delegate cb_setStatus_Lcom_ralvato_soma_BannerStatus_;
		static Delegate GetSetStatus_Lcom_ralvato_soma_BannerStatus_Handler ()
		{
			if (cb_setStatus_Lcom_ralvato_soma_BannerStatus_ == null)
				cb_setStatus_Lcom_ralvato_soma_BannerStatus_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetStatus_Lcom_ralvato_soma_BannerStatus_);
			return cb_setStatus_Lcom_ralvato_soma_BannerStatus_;
		}

		static void n_SetStatus_Lcom_ralvato_soma_BannerStatus_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			// Wraps the BannerStatus argument without taking over the caller's reference.
			global::Com.Ralvato.Soma.BannerStatus p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerStatus> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Status = p0;
		}

		static IntPtr id_getStatus;
		static IntPtr id_setStatus_Lcom_ralvato_soma_BannerStatus_;
		/// <summary>
		/// Object-valued property: the getter wraps the Java BannerStatus it receives, and the
		/// setter passes the existing wrapper's handle.
		/// </summary>
		public virtual unsafe global::Com.Ralvato.Soma.BannerStatus Status {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='getStatus' and count(parameter)=0]"
			[Register ("getStatus", "()Lcom/ralvato/soma/BannerStatus;", "GetGetStatusHandler")]
			get {
				const string __id = "getStatus.()Lcom/ralvato/soma/BannerStatus;";
				if (id_getStatus == IntPtr.Zero)
					id_getStatus = JNIEnv.GetMethodID (class_ref, "getStatus", "()Lcom/ralvato/soma/BannerStatus;");
				// TransferLocalRef lets GetObject take over the returned reference while it finds
				// or creates the BannerStatus wrapper.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerStatus> (JNIEnv.CallObjectMethod  (Handle, id_getStatus), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerStatus> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getStatus), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='setStatus' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.BannerStatus']]"
			[Register ("setStatus", "(Lcom/ralvato/soma/BannerStatus;)V", "GetSetStatus_Lcom_ralvato_soma_BannerStatus_Handler")]
			set {
				const string __id = "setStatus.(Lcom/ralvato/soma/BannerStatus;)V";
				if (id_setStatus_Lcom_ralvato_soma_BannerStatus_ == IntPtr.Zero)
					id_setStatus_Lcom_ralvato_soma_BannerStatus_ = JNIEnv.GetMethodID (class_ref, "setStatus", "(Lcom/ralvato/soma/BannerStatus;)V");
				// Passes the wrapper's own handle, so there is no local reference to free
				// afterwards.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setStatus_Lcom_ralvato_soma_BannerStatus_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setStatus_Lcom_ralvato_soma_BannerStatus_, new JValue (value));
			}
		}

		/// <summary>
		/// Delegate for Java's openLandingPage callback, created the first time its handler is
		/// requested.
		/// </summary>
		static Delegate cb_openLandingPage_Landroid_content_Context_;
		static Delegate GetOpenLandingPage_Landroid_content_Context_Handler ()
		{
			if (cb_openLandingPage_Landroid_content_Context_ == null)
				cb_openLandingPage_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OpenLandingPage_Landroid_content_Context_);
			return cb_openLandingPage_Landroid_content_Context_;
		}

		/// <summary>
		/// Lets a Java call to openLandingPage reach a managed override. The Context argument is
		/// wrapped without taking the caller's reference, and OpenLandingPage is then called
		/// virtually.
		/// </summary>
		static void n_OpenLandingPage_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.ReceivedBanner __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.ReceivedBanner> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OpenLandingPage (p0);
		}

		/// <summary>
		/// Cached ID of the Java openLandingPage method, which takes an Android Context and returns
		/// void. It is filled on the first call.
		/// </summary>
		static IntPtr id_openLandingPage_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ReceivedBanner']/method[@name='openLandingPage' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("openLandingPage", "(Landroid/content/Context;)V", "GetOpenLandingPage_Landroid_content_Context_Handler")]
		public virtual unsafe void OpenLandingPage (global::Android.Content.Context p0)
		{
			const string __id = "openLandingPage.(Landroid/content/Context;)V";
			if (id_openLandingPage_Landroid_content_Context_ == IntPtr.Zero)
				id_openLandingPage_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "openLandingPage", "(Landroid/content/Context;)V");
			// The Context passes as its existing Java handle, so nothing is allocated and nothing
			// is freed afterwards. Managed subclasses take the nonvirtual path, as in the property
			// accessors.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_openLandingPage_Landroid_content_Context_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_openLandingPage_Landroid_content_Context_, new JValue (p0));
		}

	}
}
