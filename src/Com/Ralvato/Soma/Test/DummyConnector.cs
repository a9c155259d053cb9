/*
 * Exposes the Java class com/ralvato/soma/test/DummyConnector and its nested DownloadTask to
 * managed code through JNI, and every member forwards across the boundary instead of holding logic
 * of its own. Each outbound method looks up a JNI method ID on its first call and caches it in a
 * static field. It then marshals arguments into JNI references, calls into Java, wraps any
 * returned reference as a managed object and releases the local references it created. Calls from
 * Java run the other way: each registered method names a static Get...Handler that builds a
 * delegate to an n_ method, and that method finds the managed peer and calls its virtual member.
 * All ID lookups depend on class_ref, which resolves the class handle on first use and stores it
 * in java_class_handle.
 */
namespace Com.Ralvato.Soma.Test
{
	using System;
	using global::Android.Runtime;

	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']"
	[global::Android.Runtime.Register ("com/ralvato/soma/test/DummyConnector", DoNotGenerateAcw=true)]
	public class DummyConnector : global::Java.Lang.Object, global::Com.Ralvato.Soma.Internal.IHttpConnectorInterface {
		
		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/field[@name='TAG']"
		[global::Android.Runtime.Register ("TAG")]
		public static string Tag {
			// JNI field IDs stay valid while the class stays loaded, so one lookup serves every
			// later read and write; the getter and setter share TAG_jfieldId, and whichever runs
			// first performs the lookup.
			get {
				if (TAG_jfieldId == IntPtr.Zero)
					TAG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TAG", "Ljava/lang/String;");
				// The static field read yields a local reference. TransferLocalRef lets GetString
				// release it after copying the characters into a managed string, so repeated reads
				// of Tag do not pile up local references in the current JNI frame.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TAG_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (TAG_jfieldId == IntPtr.Zero)
					TAG_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TAG", "Ljava/lang/String;");
				// NewString creates a Java string held by a local reference. Once SetStaticField
				// has stored it in the static field, the Java side keeps the string reachable, so
				// the local reference can be released right after the store.
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, TAG_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// Zero means the field ID has not been looked up yet, which is the condition both Tag
		/// accessors test before using it.
		/// </summary>
		static IntPtr TAG_jfieldId;
				
		/// <summary>
		/// Every method and field lookup in this class goes through this getter. FindClass writes
		/// the class handle into java_class_handle through the ref argument and returns the stored
		/// handle on later calls, so the class is looked up only once.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/test/DummyConnector", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType work as a pair in every dispatch check below: when the
		/// runtime type equals ThresholdType, calls use Java virtual dispatch; otherwise they are
		/// bound non-virtually to ThresholdClass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (DummyConnector); }
		}

		/// <summary>
		/// Written by FindClass inside class_ref; it is zero until class_ref is first read, so code
		/// must always go through class_ref rather than read this field directly.
		/// </summary>
		internal static IntPtr java_class_handle;

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one; transfer states whether
		/// this wrapper takes ownership of javaReference. GetObject relies on a constructor of this
		/// shape when it needs a new managed peer.
		/// </summary>
		protected DummyConnector (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// ID of the Java &lt;init&gt;(String) constructor, resolved only on the exact-type
		/// construction path and reused by every later direct construction.
		/// </summary>
		static IntPtr id_ctor_Ljava_lang_String_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/constructor[@name='DummyConnector' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public DummyConnector (string p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java object is already attached to this instance, so
			// construction stops here and does not create a second Java object or the string
			// below.
			if (Handle != IntPtr.Zero)
				return;
			
			// The Java string is needed by both branches that follow, and each branch deletes it
			// only after the Java constructor has returned, since the constructor reads it during
			// the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// For a managed subclass, CreateInstance builds an instance of the Java type
			// registered for that subclass, so Java calls to overridden methods come back to the
			// managed overrides. Using class_ref here would create a plain DummyConnector and
			// those overrides would never be reached from Java.
			if (GetType () != typeof (DummyConnector)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Ljava/lang/String;)V", new JValue (native_p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p0);
				return;
			}

			// Exact-type path: the constructor ID is resolved once, NewObject runs it, and
			// SetHandle with TransferLocalRef turns the returned local reference into the handle
			// this wrapper owns.
			if (id_ctor_Ljava_lang_String_ == IntPtr.Zero)
				id_ctor_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;)V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Ljava_lang_String_, new JValue (native_p0)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
		}

		/// <summary>
		/// Delegate Java calls through for asyncLoadBeacons. It is built on first request and kept
		/// in a static field, which also keeps it reachable for as long as Java may call it.
		/// </summary>
		static Delegate cb_asyncLoadBeacons;
#pragma warning disable 0169
		/// <summary>
		/// Named as the third argument of the Register attribute on AsyncLoadBeacons; the runtime
		/// calls it when binding the Java method to managed code, and the cached delegate makes
		/// repeated requests return the same instance.
		/// </summary>
		static Delegate GetAsyncLoadBeaconsHandler ()
		{
			if (cb_asyncLoadBeacons == null)
				cb_asyncLoadBeacons = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_AsyncLoadBeacons);
			return cb_asyncLoadBeacons;
		}

		/// <summary>
		/// Entry point from Java. The peer is looked up with DoNotTransfer because the JNI caller
		/// owns the this reference; the call then dispatches virtually, so a managed override runs
		/// if one exists.
		/// </summary>
		static void n_AsyncLoadBeacons (IntPtr jnienv, IntPtr native__this)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadBeacons ();
		}
#pragma warning restore 0169

		static IntPtr id_asyncLoadBeacons;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='asyncLoadBeacons' and count(parameter)=0]"
		[Register ("asyncLoadBeacons", "()V", "GetAsyncLoadBeaconsHandler")]
		public virtual void AsyncLoadBeacons ()
		{
			// The ID is resolved against DummyConnector's own class, so it is found even when the
			// instance belongs to a Java subclass created through CreateInstance.
			if (id_asyncLoadBeacons == IntPtr.Zero)
				id_asyncLoadBeacons = JNIEnv.GetMethodID (class_ref, "asyncLoadBeacons", "()V");
			// For an exact DummyConnector a normal virtual call is made. For a managed subclass
			// the call is bound non-virtually to DummyConnector's Java code, because a virtual
			// call would route through the subclass's Java type back into the managed override,
			// and an override calling base would then recurse without end.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_asyncLoadBeacons);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_asyncLoadBeacons);
		}

		static Delegate cb_asyncLoadNewBanner_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAsyncLoadNewBanner_Ljava_lang_String_Handler ()
		{
			if (cb_asyncLoadNewBanner_Ljava_lang_String_ == null)
				cb_asyncLoadNewBanner_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AsyncLoadNewBanner_Ljava_lang_String_);
			return cb_asyncLoadNewBanner_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java string argument to a managed string; DoNotTransfer leaves the
		/// argument's reference with the JNI caller, which owns it and will release it.
		/// </summary>
		static void n_AsyncLoadNewBanner_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AsyncLoadNewBanner (p0);
		}
#pragma warning restore 0169

		static IntPtr id_asyncLoadNewBanner_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='asyncLoadNewBanner' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("asyncLoadNewBanner", "(Ljava/lang/String;)V", "GetAsyncLoadNewBanner_Ljava_lang_String_Handler")]
		public virtual void AsyncLoadNewBanner (string p0)
		{
			// Same ID caching and dispatch choice as AsyncLoadBeacons, with the extra string
			// argument handled around the call.
			if (id_asyncLoadNewBanner_Ljava_lang_String_ == IntPtr.Zero)
				id_asyncLoadNewBanner_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "asyncLoadNewBanner", "(Ljava/lang/String;)V");
			// The local Java string must stay alive for the whole call, so it is released only
			// after either dispatch branch returns.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_asyncLoadNewBanner_Ljava_lang_String_, new JValue (native_p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_asyncLoadNewBanner_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_createImageBanner;
#pragma warning disable 0169
		/// <summary>
		/// Unlike the void callbacks above, this delegate is a Func because the Java method returns
		/// an object reference, which the n_ method must produce.
		/// </summary>
		static Delegate GetCreateImageBannerHandler ()
		{
			if (cb_createImageBanner == null)
				cb_createImageBanner = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateImageBanner);
			return cb_createImageBanner;
		}

		/// <summary>
		/// Returns the managed result to Java as a fresh local reference created by
		/// ToLocalJniHandle; a null ReceivedBanner becomes a zero handle, which Java sees as null.
		/// </summary>
		static IntPtr n_CreateImageBanner (IntPtr jnienv, IntPtr native__this)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			Com.Ralvato.Soma.Internal.ReceivedBanner __ret = __this.CreateImageBanner ();
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_createImageBanner;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='createImageBanner' and count(parameter)=0]"
		[Register ("createImageBanner", "()Lcom/ralvato/soma/internal/ReceivedBanner;", "GetCreateImageBannerHandler")]
		public virtual global::Com.Ralvato.Soma.Internal.ReceivedBanner CreateImageBanner ()
		{
			// Method IDs are per method and signature, so each Create... method keeps its own
			// cached ID field even though all share the same return type.
			if (id_createImageBanner == IntPtr.Zero)
				id_createImageBanner = JNIEnv.GetMethodID (class_ref, "createImageBanner", "()Lcom/ralvato/soma/internal/ReceivedBanner;");
			// GetObject with TransferLocalRef takes ownership of the local reference Java
			// returned, reusing an existing managed peer for that Java object when one is
			// registered, otherwise creating a wrapper.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallObjectMethod  (Handle, id_createImageBanner), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createImageBanner), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_createNoAvailable;
#pragma warning disable 0169
		static Delegate GetCreateNoAvailableHandler ()
		{
			if (cb_createNoAvailable == null)
				cb_createNoAvailable = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateNoAvailable);
			return cb_createNoAvailable;
		}

		/// <summary>
		/// Same shape as n_CreateImageBanner: find the peer without taking ownership, call the
		/// virtual member, and return its result as a new local reference.
		/// </summary>
		static IntPtr n_CreateNoAvailable (IntPtr jnienv, IntPtr native__this)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			Com.Ralvato.Soma.Internal.ReceivedBanner __ret = __this.CreateNoAvailable ();
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_createNoAvailable;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='createNoAvailable' and count(parameter)=0]"
		[Register ("createNoAvailable", "()Lcom/ralvato/soma/internal/ReceivedBanner;", "GetCreateNoAvailableHandler")]
		public virtual global::Com.Ralvato.Soma.Internal.ReceivedBanner CreateNoAvailable ()
		{
			// The JNI signature string must match the Java method exactly, return type included;
			// if it does not, the lookup fails and no call can be made.
			if (id_createNoAvailable == IntPtr.Zero)
				id_createNoAvailable = JNIEnv.GetMethodID (class_ref, "createNoAvailable", "()Lcom/ralvato/soma/internal/ReceivedBanner;");
			// The returned reference is owned by the wrapper GetObject produces, so this method
			// releases nothing itself.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallObjectMethod  (Handle, id_createNoAvailable), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createNoAvailable), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_createRichMediaBanner;
#pragma warning disable 0169
		/// <summary>
		/// Registered for createRichMediaBanner only; the numbered variants that follow each have
		/// their own handler, delegate and ID, since JNI matches methods by exact name.
		/// </summary>
		static Delegate GetCreateRichMediaBannerHandler ()
		{
			if (cb_createRichMediaBanner == null)
				cb_createRichMediaBanner = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateRichMediaBanner);
			return cb_createRichMediaBanner;
		}

		static IntPtr n_CreateRichMediaBanner (IntPtr jnienv, IntPtr native__this)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			Com.Ralvato.Soma.Internal.ReceivedBanner __ret = __this.CreateRichMediaBanner ();
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_createRichMediaBanner;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='createRichMediaBanner' and count(parameter)=0]"
		[Register ("createRichMediaBanner", "()Lcom/ralvato/soma/internal/ReceivedBanner;", "GetCreateRichMediaBannerHandler")]
		public virtual global::Com.Ralvato.Soma.Internal.ReceivedBanner CreateRichMediaBanner ()
		{
			// Lookup and dispatch follow CreateImageBanner, with the ID cached in its own static
			// field on first use.
			if (id_createRichMediaBanner == IntPtr.Zero)
				id_createRichMediaBanner = JNIEnv.GetMethodID (class_ref, "createRichMediaBanner", "()Lcom/ralvato/soma/internal/ReceivedBanner;");
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallObjectMethod  (Handle, id_createRichMediaBanner), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createRichMediaBanner), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_createRichMediaBanner2;
#pragma warning disable 0169
		/// <summary>
		/// Handler for createRichMediaBanner2, distinct from the unnumbered one because the Java
		/// method names differ.
		/// </summary>
		static Delegate GetCreateRichMediaBanner2Handler ()
		{
			if (cb_createRichMediaBanner2 == null)
				cb_createRichMediaBanner2 = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateRichMediaBanner2);
			return cb_createRichMediaBanner2;
		}

		static IntPtr n_CreateRichMediaBanner2 (IntPtr jnienv, IntPtr native__this)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			Com.Ralvato.Soma.Internal.ReceivedBanner __ret = __this.CreateRichMediaBanner2 ();
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_createRichMediaBanner2;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='createRichMediaBanner2' and count(parameter)=0]"
		[Register ("createRichMediaBanner2", "()Lcom/ralvato/soma/internal/ReceivedBanner;", "GetCreateRichMediaBanner2Handler")]
		public virtual global::Com.Ralvato.Soma.Internal.ReceivedBanner CreateRichMediaBanner2 ()
		{
			// Resolved by the name createRichMediaBanner2; renaming either side alone would make
			// this lookup fail.
			if (id_createRichMediaBanner2 == IntPtr.Zero)
				id_createRichMediaBanner2 = JNIEnv.GetMethodID (class_ref, "createRichMediaBanner2", "()Lcom/ralvato/soma/internal/ReceivedBanner;");
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallObjectMethod  (Handle, id_createRichMediaBanner2), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createRichMediaBanner2), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_createRichMediaBanner3;
#pragma warning disable 0169
		/// <summary>
		/// Handler for createRichMediaBanner3, built and cached the same way as the other Create...
		/// handlers.
		/// </summary>
		static Delegate GetCreateRichMediaBanner3Handler ()
		{
			if (cb_createRichMediaBanner3 == null)
				cb_createRichMediaBanner3 = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateRichMediaBanner3);
			return cb_createRichMediaBanner3;
		}

		static IntPtr n_CreateRichMediaBanner3 (IntPtr jnienv, IntPtr native__this)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			Com.Ralvato.Soma.Internal.ReceivedBanner __ret = __this.CreateRichMediaBanner3 ();
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_createRichMediaBanner3;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='createRichMediaBanner3' and count(parameter)=0]"
		[Register ("createRichMediaBanner3", "()Lcom/ralvato/soma/internal/ReceivedBanner;", "GetCreateRichMediaBanner3Handler")]
		public virtual global::Com.Ralvato.Soma.Internal.ReceivedBanner CreateRichMediaBanner3 ()
		{
			// Same pattern as the other Create... methods, keyed by the name
			// createRichMediaBanner3.
			if (id_createRichMediaBanner3 == IntPtr.Zero)
				id_createRichMediaBanner3 = JNIEnv.GetMethodID (class_ref, "createRichMediaBanner3", "()Lcom/ralvato/soma/internal/ReceivedBanner;");
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallObjectMethod  (Handle, id_createRichMediaBanner3), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createRichMediaBanner3), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_createTextBanner;
#pragma warning disable 0169
		/// <summary>
		/// Handler for createTextBanner, returning a delegate typed as a Func so the n_ method can
		/// return a reference to Java.
		/// </summary>
		static Delegate GetCreateTextBannerHandler ()
		{
			if (cb_createTextBanner == null)
				cb_createTextBanner = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateTextBanner);
			return cb_createTextBanner;
		}

		static IntPtr n_CreateTextBanner (IntPtr jnienv, IntPtr native__this)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			Com.Ralvato.Soma.Internal.ReceivedBanner __ret = __this.CreateTextBanner ();
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_createTextBanner;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='createTextBanner' and count(parameter)=0]"
		[Register ("createTextBanner", "()Lcom/ralvato/soma/internal/ReceivedBanner;", "GetCreateTextBannerHandler")]
		public virtual global::Com.Ralvato.Soma.Internal.ReceivedBanner CreateTextBanner ()
		{
			// Last of the Create... wrappers; all take no arguments and return ReceivedBanner, so
			// their only differences are the Java method name and cached ID.
			if (id_createTextBanner == IntPtr.Zero)
				id_createTextBanner = JNIEnv.GetMethodID (class_ref, "createTextBanner", "()Lcom/ralvato/soma/internal/ReceivedBanner;");
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallObjectMethod  (Handle, id_createTextBanner), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_createTextBanner), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_loadNewBanner_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// The Func has three IntPtr inputs here: the JNI environment, the Java this, and the
		/// string argument.
		/// </summary>
		static Delegate GetLoadNewBanner_Ljava_lang_String_Handler ()
		{
			if (cb_loadNewBanner_Ljava_lang_String_ == null)
				cb_loadNewBanner_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_LoadNewBanner_Ljava_lang_String_);
			return cb_loadNewBanner_Ljava_lang_String_;
		}

		/// <summary>
		/// The result is typed as the IReceivedBannerInterface interface; ToLocalJniHandle uses the
		/// handle of whichever Java object implements it.
		/// </summary>
		static IntPtr n_LoadNewBanner_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IReceivedBannerInterface __ret = __this.LoadNewBanner (p0);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_loadNewBanner_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='loadNewBanner' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("loadNewBanner", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;", "GetLoadNewBanner_Ljava_lang_String_Handler")]
		public virtual global::Com.Ralvato.Soma.IReceivedBannerInterface LoadNewBanner (string p0)
		{
			if (id_loadNewBanner_Ljava_lang_String_ == IntPtr.Zero)
				id_loadNewBanner_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "loadNewBanner", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;");
			// Created before the dispatch branch so both paths pass the same Java string.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.IReceivedBannerInterface __ret;
			// __ret is held in a local so the argument string can be released after the call but
			// before the method returns.
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_loadNewBanner_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_loadNewBanner_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static Delegate cb_sendSomaTrackingPing_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetSendSomaTrackingPing_Landroid_content_Context_Handler ()
		{
			if (cb_sendSomaTrackingPing_Landroid_content_Context_ == null)
				cb_sendSomaTrackingPing_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SendSomaTrackingPing_Landroid_content_Context_);
			return cb_sendSomaTrackingPing_Landroid_content_Context_;
		}

		static void n_SendSomaTrackingPing_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			// The Context argument is wrapped without taking ownership, and GetObject returns the
			// existing managed peer when that Context already has one.
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SendSomaTrackingPing (p0);
		}
#pragma warning restore 0169

		static IntPtr id_sendSomaTrackingPing_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='sendSomaTrackingPing' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("sendSomaTrackingPing", "(Landroid/content/Context;)V", "GetSendSomaTrackingPing_Landroid_content_Context_Handler")]
		public virtual void SendSomaTrackingPing (global::Android.Content.Context p0)
		{
			if (id_sendSomaTrackingPing_Landroid_content_Context_ == IntPtr.Zero)
				id_sendSomaTrackingPing_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "sendSomaTrackingPing", "(Landroid/content/Context;)V");
			// JValue uses the Context's existing handle, so no local reference is created here and
			// none needs releasing, unlike the methods that take a string.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_sendSomaTrackingPing_Landroid_content_Context_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_sendSomaTrackingPing_Landroid_content_Context_, new JValue (p0));
		}

		static Delegate cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_;
#pragma warning disable 0169
		static Delegate GetSetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_Handler ()
		{
			if (cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ == null)
				cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_);
			return cb_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_;
		}

		static void n_SetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			// The listener comes in as an interface reference; GetObject yields a managed object
			// implementing IConnectionListenerInterface for it, without taking ownership of the
			// caller's reference.
			Com.Ralvato.Soma.Internal.IConnectionListenerInterface p0 = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.IConnectionListenerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetConnectionListener (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='setConnectionListener' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.internal.ConnectionListenerInterface']]"
		[Register ("setConnectionListener", "(Lcom/ralvato/soma/internal/ConnectionListenerInterface;)V", "GetSetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_Handler")]
		public virtual void SetConnectionListener (global::Com.Ralvato.Soma.Internal.IConnectionListenerInterface p0)
		{
			if (id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ == IntPtr.Zero)
				id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_ = JNIEnv.GetMethodID (class_ref, "setConnectionListener", "(Lcom/ralvato/soma/internal/ConnectionListenerInterface;)V");
			// The listener's own handle is passed directly, so nothing is allocated or released
			// around this call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_, new JValue (p0));
		}

		static Delegate cb_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_;
#pragma warning disable 0169
		static Delegate GetSetNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_Handler ()
		{
			if (cb_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_ == null)
				cb_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_);
			return cb_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_;
		}

		static void n_SetNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DummyConnector __this = global::Java.Lang.Object.GetObject<DummyConnector> (native__this, JniHandleOwnership.DoNotTransfer);
			// The banner is wrapped with DoNotTransfer because Java still owns the argument
			// reference for the duration of the callback.
			Com.Ralvato.Soma.Internal.ReceivedBanner p0 = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.ReceivedBanner> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetNextBanner (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector']/method[@name='setNextBanner' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.internal.ReceivedBanner']]"
		[Register ("setNextBanner", "(Lcom/ralvato/soma/internal/ReceivedBanner;)V", "GetSetNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_Handler")]
		public virtual void SetNextBanner (global::Com.Ralvato.Soma.Internal.ReceivedBanner p0)
		{
			if (id_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_ == IntPtr.Zero)
				id_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_ = JNIEnv.GetMethodID (class_ref, "setNextBanner", "(Lcom/ralvato/soma/internal/ReceivedBanner;)V");
			// Passes the banner's existing handle through JValue; the dispatch choice matches
			// every other instance method here.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setNextBanner_Lcom_ralvato_soma_internal_ReceivedBanner_, new JValue (p0));
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector.DownloadTask']"
		[global::Android.Runtime.Register ("com/ralvato/soma/test/DummyConnector$DownloadTask", DoNotGenerateAcw=true)]
		public class DownloadTask : global::Android.OS.AsyncTask {

			
			/// <summary>
			/// Inside DownloadTask the name class_ref refers to this getter, so every ID lookup
			/// below resolves against the nested Java class DummyConnector$DownloadTask rather than
			/// the enclosing DummyConnector.
			/// </summary>
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/test/DummyConnector$DownloadTask", ref java_class_handle);
				}
			}
	
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}
	
			protected override global::System.Type ThresholdType {
				get { return typeof (DummyConnector.DownloadTask); }
			}

			/// <summary>
			/// Separate from the enclosing class's java_class_handle, so the nested class's handle
			/// is cached independently of it.
			/// </summary>
			internal static IntPtr java_class_handle;

			/// <summary>
			/// Wraps an existing Java DownloadTask, mirroring the enclosing class's handle
			/// constructor.
			/// </summary>
			protected DownloadTask (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	
			static Delegate cb_doInBackground_arrayLjava_lang_Object_;
#pragma warning disable 0169
			static Delegate GetDoInBackground_arrayLjava_lang_Object_Handler ()
			{
				if (cb_doInBackground_arrayLjava_lang_Object_ == null)
					cb_doInBackground_arrayLjava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_DoInBackground_arrayLjava_lang_Object_);
				return cb_doInBackground_arrayLjava_lang_Object_;
			}

			/// <summary>
			/// Java passes an Object[]; it is copied into a managed array, the override runs, and
			/// any element changes it made are copied back into the Java array so the Java caller
			/// sees them. The result is converted to a local reference before that copy-back.
			/// </summary>
			static IntPtr n_DoInBackground_arrayLjava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				DummyConnector.DownloadTask __this = global::Java.Lang.Object.GetObject<DummyConnector.DownloadTask> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Java.Lang.Object[] p0 = (global::Java.Lang.Object[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (global::Java.Lang.Object));
				IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.DoInBackground (p0));
				// The null check covers a null Java array, for which there is nothing to copy
				// back.
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
				return __ret;
			}
#pragma warning restore 0169

			static IntPtr id_doInBackground_arrayLjava_lang_Object_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector.DownloadTask']/method[@name='doInBackground' and count(parameter)=1 and parameter[1][@type='java.lang.Object[]']]"
			[Register ("doInBackground", "([Ljava/lang/Object;)Ljava/lang/Object;", "GetDoInBackground_arrayLjava_lang_Object_Handler")]
			protected override global::Java.Lang.Object DoInBackground (params global::Java.Lang.Object[] p0)
			{
				// This is the Object[] form of doInBackground that AsyncTask declares; its ID is
				// resolved on DownloadTask's class with the Object signature.
				if (id_doInBackground_arrayLjava_lang_Object_ == IntPtr.Zero)
					id_doInBackground_arrayLjava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "doInBackground", "([Ljava/lang/Object;)Ljava/lang/Object;");
				// Builds a Java array from p0. After the call, elements are copied back into p0 so
				// changes made on the Java side reach the managed caller, and only then is the
				// local array reference released; both steps are skipped when p0 is null.
				IntPtr native_p0 = JNIEnv.NewArray (p0);
				global::Java.Lang.Object __ret;
				if (GetType () == ThresholdType)
					__ret = global::Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_doInBackground_arrayLjava_lang_Object_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				else
					__ret = global::Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_doInBackground_arrayLjava_lang_Object_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				return __ret;
			}

			/// <summary>
			/// The String[] overload has a different JNI signature and return type, so it keeps its
			/// own delegate and ID fields; mixing them with the Object[] ones would bind the wrong
			/// Java method.
			/// </summary>
			static Delegate cb_doInBackground_arrayLjava_lang_String_;
#pragma warning disable 0169
			static Delegate GetDoInBackground_arrayLjava_lang_String_Handler ()
			{
				if (cb_doInBackground_arrayLjava_lang_String_ == null)
					cb_doInBackground_arrayLjava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_DoInBackground_arrayLjava_lang_String_);
				return cb_doInBackground_arrayLjava_lang_String_;
			}

			static IntPtr n_DoInBackground_arrayLjava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				DummyConnector.DownloadTask __this = global::Java.Lang.Object.GetObject<DummyConnector.DownloadTask> (native__this, JniHandleOwnership.DoNotTransfer);
				// The Java String[] is read as a managed string array; as in the Object[]
				// callback, elements are written back after the call.
				string[] p0 = (string[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (string));
				IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.DoInBackground (p0));
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
				return __ret;
			}
#pragma warning restore 0169

			static IntPtr id_doInBackground_arrayLjava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector.DownloadTask']/method[@name='doInBackground' and count(parameter)=1 and parameter[1][@type='java.lang.String[]']]"
			[Register ("doInBackground", "([Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;", "GetDoInBackground_arrayLjava_lang_String_Handler")]
			protected virtual global::Com.Ralvato.Soma.IReceivedBannerInterface DoInBackground (params string[] p0)
			{
				// Same array round trip as the Object[] overload, but declared virtual rather than
				// override, so it starts its own virtual slot in managed code.
				if (id_doInBackground_arrayLjava_lang_String_ == IntPtr.Zero)
					id_doInBackground_arrayLjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "doInBackground", "([Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;");
				IntPtr native_p0 = JNIEnv.NewArray (p0);
				global::Com.Ralvato.Soma.IReceivedBannerInterface __ret;
				if (GetType () == ThresholdType)
					__ret = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallObjectMethod  (Handle, id_doInBackground_arrayLjava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				else
					__ret = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.IReceivedBannerInterface> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_doInBackground_arrayLjava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				return __ret;
			}

			static Delegate cb_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_;
#pragma warning disable 0169
			static Delegate GetOnPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_Handler ()
			{
				if (cb_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_ == null)
					cb_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_);
				return cb_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_;
			}

			static void n_OnPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				DummyConnector.DownloadTask __this = global::Java.Lang.Object.GetObject<DummyConnector.DownloadTask> (native__this, JniHandleOwnership.DoNotTransfer);
				// The result of the background step arrives as an interface reference and is
				// wrapped without taking ownership before the managed OnPostExecute runs.
				global::Com.Ralvato.Soma.IReceivedBannerInterface p0 = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.IReceivedBannerInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnPostExecute (p0);
			}
#pragma warning restore 0169

			static IntPtr id_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.test']/class[@name='DummyConnector.DownloadTask']/method[@name='onPostExecute' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.ReceivedBannerInterface']]"
			[Register ("onPostExecute", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V", "GetOnPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_Handler")]
			protected virtual void OnPostExecute (global::Com.Ralvato.Soma.IReceivedBannerInterface p0)
			{
				// Lookup and dispatch match the enclosing class's methods, using the nested
				// class_ref and the nested type as threshold.
				if (id_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_ == IntPtr.Zero)
					id_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_ = JNIEnv.GetMethodID (class_ref, "onPostExecute", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V");
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onPostExecute_Lcom_ralvato_soma_ReceivedBannerInterface_, new JValue (p0));
			}
	
		}
	}
}
