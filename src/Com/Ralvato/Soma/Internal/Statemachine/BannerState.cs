/*
 * Lets managed code drive a Java banner state machine: read its current State, toggle logging,
 * attach a BannerStateDelegate, and request four transitions, each of which returns a boolean from
 * Java. Each managed member looks up its JNI method ID once, stores it in a static field, and
 * calls it on the object's Java handle. It uses virtual dispatch when the instance is exactly
 * BannerState and non-virtual dispatch against ThresholdClass when it is a managed subclass. For
 * each overridable member, a lazily built delegate named in the Register attribute lets Java call
 * back into an n_ static method, which finds the managed wrapper and forwards to the virtual
 * member. The nested State and Transition types expose Java enum constants by reading Java static
 * fields through their own class references.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal.Statemachine {
	/// <summary>
	/// DoNotGenerateAcw means no Java callable wrapper is produced for this type; the Java class
	/// already exists and is found by name through class_ref.
	/// </summary>
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/statemachine/BannerState", DoNotGenerateAcw=true)]
	public class BannerState : global::Java.Lang.Object {
		/// <summary>
		/// Cached JNI class handle; it stays zero until FindClass fills it on first use.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// FindClass receives the cache field by reference, so the Java class is looked up only
		/// while java_class_handle is still zero, and later reads return the stored handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/BannerState", ref java_class_handle);
			}
		}

		/// <summary>
		/// Works with ThresholdType: when a call comes from a managed subclass, it uses this class
		/// reference to dispatch non-virtually to BannerState's own Java implementation.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Because this returns exactly typeof(BannerState), every GetType() == ThresholdType test
		/// is false for a managed subclass, and its base calls take the non-virtual path.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (BannerState); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists; transfer says whether
		/// this wrapper takes over the given reference or leaves it with the caller.
		/// </summary>
		protected BannerState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// JNI ID of the no-argument Java constructor, cached on first use of the exact-type path
		/// below.
		/// </summary>
		static IntPtr id_ctor;
		/// <summary>
		/// Creates a new Java peer. The base is given a zero handle, so no Java object exists yet,
		/// and the steps below decide how to make one.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BannerState () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle here means a peer is already attached, for example when Java
			// created the object first. Creating a second Java object would leave that one
			// unreferenced by this wrapper.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass the Java object must be an instance of the subclass's own
			// Java type, not plain BannerState, so CreateInstance builds it from the runtime type
			// with the same "()V" signature and the constructor returns early.
			if (GetType () != typeof (BannerState)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			// Exact-type path: the constructor ID is resolved once, then NewObject returns a local
			// reference that SetHandle takes ownership of through TransferLocalRef.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for getCurrentState, built by the handler method below on first
		/// request and reused after that.
		/// </summary>
		static Delegate cb_getCurrentState;
#pragma warning restore 0169

		/// <summary>
		/// Named as the connector in CurrentState's Register attribute. The runtime uses the
		/// delegate it returns when a managed subclass overrides the property; the null check makes
		/// later calls return the same instance.
		/// </summary>
		static Delegate GetGetCurrentStateHandler ()
		{
			if (cb_getCurrentState == null)
				cb_getCurrentState = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCurrentState);
			return cb_getCurrentState;
		}

		/// <summary>
		/// Java reaches this when getCurrentState runs on a subclassed peer. It wraps native__this
		/// without taking ownership, because the caller keeps that reference, then reads the
		/// virtual property so an override runs.
		/// </summary>
		static IntPtr n_GetCurrentState (IntPtr jnienv, IntPtr native__this)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			// Java expects an object reference as the return value, so the managed State is turned
			// into a new JNI local reference.
			return JNIEnv.ToLocalJniHandle (__this.CurrentState);
		}

		/// <summary>
		/// Stays zero until the first read of CurrentState resolves the getCurrentState method ID.
		/// </summary>
		static IntPtr id_getCurrentState;
		public virtual unsafe Com.Ralvato.Soma.Internal.Statemachine.BannerState.State CurrentState {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='getCurrentState' and count(parameter)=0]"
			[Register ("getCurrentState", "()Lcom/ralvato/soma/internal/statemachine/BannerState$State;", "GetGetCurrentStateHandler")]
			get {
				// The method ID is resolved on the first read and reused on every later one.
				if (id_getCurrentState == IntPtr.Zero)
					id_getCurrentState = JNIEnv.GetMethodID (class_ref, "getCurrentState", "()Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
				// Calling getCurrentState virtually from a subclass would route back through
				// n_GetCurrentState into the override and could recurse, so subclasses call the
				// Java base non-virtually. In both branches the result's local reference goes to
				// GetObject with TransferLocalRef, so the wrapper owns it.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.State> (JNIEnv.CallObjectMethod  (Handle, id_getCurrentState), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.State> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getCurrentState), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegates for the Java getter and setter of the logging flag, one for each
		/// direction.
		/// </summary>
		static Delegate cb_isLoggingEnabled;
		static Delegate cb_setLoggingEnabled_Z;
#pragma warning restore 0169

		/// <summary>
		/// Connector for isLoggingEnabled, cached in cb_isLoggingEnabled after the first call.
		/// </summary>
		static Delegate GetIsLoggingEnabledHandler ()
		{
			if (cb_isLoggingEnabled == null)
				cb_isLoggingEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLoggingEnabled);
			return cb_isLoggingEnabled;
		}

		/// <summary>
		/// Bridge for the Java getter. The boolean is returned as is, since a JNI boolean needs no
		/// handle conversion.
		/// </summary>
		static bool n_IsLoggingEnabled (IntPtr jnienv, IntPtr native__this)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LoggingEnabled;
		}

		/// <summary>
		/// Connector for setLoggingEnabled, cached the same way as the getter's.
		/// </summary>
		static Delegate GetSetLoggingEnabled_ZHandler ()
		{
			if (cb_setLoggingEnabled_Z == null)
				cb_setLoggingEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetLoggingEnabled_Z);
			return cb_setLoggingEnabled_Z;
		}

		/// <summary>
		/// Bridge for the Java setter: p0 is the boolean Java passed in, and it is assigned to the
		/// virtual property so a managed override receives it.
		/// </summary>
		static void n_SetLoggingEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.LoggingEnabled = p0;
		}

		/// <summary>
		/// The getter and setter IDs are resolved separately, so code that only reads the flag
		/// never looks up setLoggingEnabled.
		/// </summary>
		static IntPtr id_isLoggingEnabled;
		static IntPtr id_setLoggingEnabled_Z;
		/// <summary>
		/// Combines the Java isLoggingEnabled and setLoggingEnabled methods into one property, with
		/// each accessor using its own cached ID.
		/// </summary>
		public virtual unsafe bool LoggingEnabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='isLoggingEnabled' and count(parameter)=0]"
			[Register ("isLoggingEnabled", "()Z", "GetIsLoggingEnabledHandler")]
			get {
				if (id_isLoggingEnabled == IntPtr.Zero)
					id_isLoggingEnabled = JNIEnv.GetMethodID (class_ref, "isLoggingEnabled", "()Z");
				// Same choice as CurrentState: virtual for the exact type, non-virtual against
				// ThresholdClass for subclasses, so an override calling base does not loop.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isLoggingEnabled);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_isLoggingEnabled);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='setLoggingEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setLoggingEnabled", "(Z)V", "GetSetLoggingEnabled_ZHandler")]
			set {
				// The ID is resolved on the first write. value is wrapped in a JValue so it is
				// passed as a JNI boolean argument.
				if (id_setLoggingEnabled_Z == IntPtr.Zero)
					id_setLoggingEnabled_Z = JNIEnv.GetMethodID (class_ref, "setLoggingEnabled", "(Z)V");
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setLoggingEnabled_Z, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setLoggingEnabled_Z, new JValue (value));
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for setStatesDelegate, built on first request.
		/// </summary>
		static Delegate cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_;
#pragma warning restore 0169

		/// <summary>
		/// Connector for SetStatesDelegate; it creates the delegate once and returns the cached one
		/// after that.
		/// </summary>
		static Delegate GetSetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_Handler ()
		{
			if (cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_ == null)
				cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_);
			return cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_;
		}

		/// <summary>
		/// Both the target and the argument are wrapped with DoNotTransfer, because Java owns those
		/// references for the length of the call. A managed override therefore receives a managed
		/// BannerStateDelegate rather than a raw handle.
		/// </summary>
		static void n_SetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate p0 = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetStatesDelegate (p0);
		}

		/// <summary>
		/// Stays zero until SetStatesDelegate is first called.
		/// </summary>
		static IntPtr id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='setStatesDelegate' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.internal.statemachine.BannerStateDelegate']]"
		[Register ("setStatesDelegate", "(Lcom/ralvato/soma/internal/statemachine/BannerStateDelegate;)V", "GetSetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_Handler")]
		public virtual unsafe void SetStatesDelegate (Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate p0)
		{
			// Resolves the method ID once. new JValue(p0) passes p0's Java handle as the object
			// argument.
			if (id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_ == IntPtr.Zero)
				id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_ = JNIEnv.GetMethodID (class_ref, "setStatesDelegate", "(Lcom/ralvato/soma/internal/statemachine/BannerStateDelegate;)V");
			// Virtual dispatch for the exact type, non-virtual against ThresholdClass for
			// subclasses, which keeps the Java base method from calling back into a managed
			// override.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_BannerStateDelegate_, new JValue (p0));
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for transitionCloseNoOrmma.
		/// </summary>
		static Delegate cb_transitionCloseNoOrmma;
#pragma warning restore 0169

		/// <summary>
		/// Connector for TransitionCloseNoOrmma, cached after the first call.
		/// </summary>
		static Delegate GetTransitionCloseNoOrmmaHandler ()
		{
			if (cb_transitionCloseNoOrmma == null)
				cb_transitionCloseNoOrmma = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionCloseNoOrmma);
			return cb_transitionCloseNoOrmma;
		}

		/// <summary>
		/// Bridge: calls the virtual method so an override decides the boolean that Java receives.
		/// </summary>
		static bool n_TransitionCloseNoOrmma (IntPtr jnienv, IntPtr native__this)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionCloseNoOrmma ();
		}

		/// <summary>
		/// Stays zero until TransitionCloseNoOrmma is first called.
		/// </summary>
		static IntPtr id_transitionCloseNoOrmma;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='transitionCloseNoOrmma' and count(parameter)=0]"
		[Register ("transitionCloseNoOrmma", "()Z", "GetTransitionCloseNoOrmmaHandler")]
		public virtual unsafe bool TransitionCloseNoOrmma ()
		{
			// Asks the Java object to perform the transition and returns the boolean Java gives
			// back; this wrapper passes it through without reading it.
			if (id_transitionCloseNoOrmma == IntPtr.Zero)
				id_transitionCloseNoOrmma = JNIEnv.GetMethodID (class_ref, "transitionCloseNoOrmma", "()Z");
			// The dispatch rule is the same as for the other members, so a subclass calling base
			// reaches the Java implementation directly.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod (Handle, id_transitionCloseNoOrmma);
			else
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_transitionCloseNoOrmma);
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for transitionCloseOrmma.
		/// </summary>
		static Delegate cb_transitionCloseOrmma;
#pragma warning restore 0169

		/// <summary>
		/// Connector for TransitionCloseOrmma, cached after the first call.
		/// </summary>
		static Delegate GetTransitionCloseOrmmaHandler ()
		{
			if (cb_transitionCloseOrmma == null)
				cb_transitionCloseOrmma = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionCloseOrmma);
			return cb_transitionCloseOrmma;
		}

		/// <summary>
		/// Bridge that forwards to the virtual method and returns its boolean to Java.
		/// </summary>
		static bool n_TransitionCloseOrmma (IntPtr jnienv, IntPtr native__this)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionCloseOrmma ();
		}

		/// <summary>
		/// Stays zero until TransitionCloseOrmma is first called.
		/// </summary>
		static IntPtr id_transitionCloseOrmma;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='transitionCloseOrmma' and count(parameter)=0]"
		[Register ("transitionCloseOrmma", "()Z", "GetTransitionCloseOrmmaHandler")]
		public virtual unsafe bool TransitionCloseOrmma ()
		{
			// Resolves the ID once, then returns Java's boolean result unchanged, using the same
			// virtual or non-virtual choice.
			if (id_transitionCloseOrmma == IntPtr.Zero)
				id_transitionCloseOrmma = JNIEnv.GetMethodID (class_ref, "transitionCloseOrmma", "()Z");
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod (Handle, id_transitionCloseOrmma);
			else
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_transitionCloseOrmma);
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for transitionDisplayBanner.
		/// </summary>
		static Delegate cb_transitionDisplayBanner;
#pragma warning restore 0169

		/// <summary>
		/// Connector for TransitionDisplayBanner, cached after the first call.
		/// </summary>
		static Delegate GetTransitionDisplayBannerHandler ()
		{
			if (cb_transitionDisplayBanner == null)
				cb_transitionDisplayBanner = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionDisplayBanner);
			return cb_transitionDisplayBanner;
		}

		/// <summary>
		/// Bridge that forwards to the virtual method so an override decides the result.
		/// </summary>
		static bool n_TransitionDisplayBanner (IntPtr jnienv, IntPtr native__this)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionDisplayBanner ();
		}

		/// <summary>
		/// Stays zero until TransitionDisplayBanner is first called.
		/// </summary>
		static IntPtr id_transitionDisplayBanner;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='transitionDisplayBanner' and count(parameter)=0]"
		[Register ("transitionDisplayBanner", "()Z", "GetTransitionDisplayBannerHandler")]
		public virtual unsafe bool TransitionDisplayBanner ()
		{
			// Resolves the ID once, then returns the boolean from the Java method.
			if (id_transitionDisplayBanner == IntPtr.Zero)
				id_transitionDisplayBanner = JNIEnv.GetMethodID (class_ref, "transitionDisplayBanner", "()Z");
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod (Handle, id_transitionDisplayBanner);
			else
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_transitionDisplayBanner);
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for transitionExpandBanner.
		/// </summary>
		static Delegate cb_transitionExpandBanner;
#pragma warning restore 0169

		/// <summary>
		/// Connector for TransitionExpandBanner, cached after the first call.
		/// </summary>
		static Delegate GetTransitionExpandBannerHandler ()
		{
			if (cb_transitionExpandBanner == null)
				cb_transitionExpandBanner = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionExpandBanner);
			return cb_transitionExpandBanner;
		}

		/// <summary>
		/// Bridge that forwards to the virtual method and returns its boolean to Java.
		/// </summary>
		static bool n_TransitionExpandBanner (IntPtr jnienv, IntPtr native__this)
		{
			Com.Ralvato.Soma.Internal.Statemachine.BannerState __this = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionExpandBanner ();
		}

		/// <summary>
		/// Stays zero until TransitionExpandBanner is first called.
		/// </summary>
		static IntPtr id_transitionExpandBanner;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerState']/method[@name='transitionExpandBanner' and count(parameter)=0]"
		[Register ("transitionExpandBanner", "()Z", "GetTransitionExpandBannerHandler")]
		public virtual unsafe bool TransitionExpandBanner ()
		{
			// Resolves the ID once, then returns Java's boolean, choosing virtual or non-virtual
			// dispatch like the other members.
			if (id_transitionExpandBanner == IntPtr.Zero)
				id_transitionExpandBanner = JNIEnv.GetMethodID (class_ref, "transitionExpandBanner", "()Z");
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod (Handle, id_transitionExpandBanner);
			else
				return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_transitionExpandBanner);
		}

		/// <summary>
		/// Wraps the nested Java enum of banner states. Its constants are not managed constants;
		/// each one is read from a Java static field when it is accessed.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/internal/statemachine/BannerState$State", DoNotGenerateAcw=true)]
		public sealed class State : global::Java.Lang.Enum {
			/// <summary>
			/// JNI field ID of STATE_BANNERDISPLAYED, resolved on the first get or set.
			/// </summary>
			static IntPtr STATE_BANNERDISPLAYED_jfieldId;
			[global::Android.Runtime.Register ("STATE_BANNERDISPLAYED")]
			public static Com.Ralvato.Soma.Internal.Statemachine.BannerState.State StateBannerdisplayed {
				// class_ref here means State's own member, which hides BannerState.class_ref, so
				// the field is looked up on BannerState$State. The returned local reference is
				// handed to the wrapper with TransferLocalRef.
				get {
					if (STATE_BANNERDISPLAYED_jfieldId == IntPtr.Zero)
						STATE_BANNERDISPLAYED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BANNERDISPLAYED", "Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_BANNERDISPLAYED_jfieldId);
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.State> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// The value becomes a temporary local reference, is stored in the Java static
				// field, and is then deleted, since the field itself now refers to the object and
				// the temporary is no longer needed.
				set {
					if (STATE_BANNERDISPLAYED_jfieldId == IntPtr.Zero)
						STATE_BANNERDISPLAYED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BANNERDISPLAYED", "Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
					IntPtr __value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, STATE_BANNERDISPLAYED_jfieldId, __value);
					JNIEnv.DeleteLocalRef (__value);
				}
			}

			/// <summary>
			/// JNI field ID of STATE_BANNEREXPANDED, resolved on first access.
			/// </summary>
			static IntPtr STATE_BANNEREXPANDED_jfieldId;
			[global::Android.Runtime.Register ("STATE_BANNEREXPANDED")]
			public static Com.Ralvato.Soma.Internal.Statemachine.BannerState.State StateBannerexpanded {
				// Reads the Java static field on each get, in the same way as
				// StateBannerdisplayed.
				get {
					if (STATE_BANNEREXPANDED_jfieldId == IntPtr.Zero)
						STATE_BANNEREXPANDED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BANNEREXPANDED", "Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_BANNEREXPANDED_jfieldId);
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.State> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_BANNEREXPANDED_jfieldId == IntPtr.Zero)
						STATE_BANNEREXPANDED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BANNEREXPANDED", "Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
					IntPtr __value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, STATE_BANNEREXPANDED_jfieldId, __value);
					JNIEnv.DeleteLocalRef (__value);
				}
			}

			/// <summary>
			/// JNI field ID of STATE_EMPTY, resolved on first access.
			/// </summary>
			static IntPtr STATE_EMPTY_jfieldId;
			[global::Android.Runtime.Register ("STATE_EMPTY")]
			public static Com.Ralvato.Soma.Internal.Statemachine.BannerState.State StateEmpty {
				// Each get reads the Java static field through State's class reference and wraps
				// the result.
				get {
					if (STATE_EMPTY_jfieldId == IntPtr.Zero)
						STATE_EMPTY_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_EMPTY", "Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_EMPTY_jfieldId);
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.State> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_EMPTY_jfieldId == IntPtr.Zero)
						STATE_EMPTY_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_EMPTY", "Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
					IntPtr __value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, STATE_EMPTY_jfieldId, __value);
					JNIEnv.DeleteLocalRef (__value);
				}
			}

			/// <summary>
			/// State's own cached class handle, separate from the one in BannerState.
			/// </summary>
			internal static IntPtr java_class_handle;
			/// <summary>
			/// Looks up BannerState$State; the $ is the JNI form of a nested class name.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/BannerState$State", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Lets State's Java calls tell its exact wrapper type apart in the same way the outer
			/// class does.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (State); }
			}

			/// <summary>
			/// Internal, so only the binding creates State wrappers, always from an existing Java
			/// handle; other code gets values through the static properties, ValueOf or Values.
			/// </summary>
			internal State (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Static method ID of valueOf, resolved on first use.
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/internal/statemachine/BannerState$State;", "")]
			public static unsafe Com.Ralvato.Soma.Internal.Statemachine.BannerState.State ValueOf (string p0)
			{
				// The name goes to Java as a new local string reference, and the enum returned is
				// wrapped with TransferLocalRef. For example, ValueOf("STATE_EMPTY") yields the
				// same Java constant that StateEmpty reads.
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
				IntPtr native_p0 = JNIEnv.NewString (p0);
				Com.Ralvato.Soma.Internal.Statemachine.BannerState.State __ret = global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.State> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				// The string is deleted only after the call, because Java needs it during valueOf
				// and nothing holds it afterward.
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}

			/// <summary>
			/// Static method ID of values, resolved on first use.
			/// </summary>
			static IntPtr id_values;
			[Register ("values", "()[Lcom/ralvato/soma/internal/statemachine/BannerState$State;", "")]
			public static unsafe Com.Ralvato.Soma.Internal.Statemachine.BannerState.State[] Values ()
			{
				// Java's values() returns an array reference. GetArray turns it into a managed
				// State array, taking ownership of that local reference through TransferLocalRef.
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/ralvato/soma/internal/statemachine/BannerState$State;");
				return (Com.Ralvato.Soma.Internal.Statemachine.BannerState.State[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (Com.Ralvato.Soma.Internal.Statemachine.BannerState.State));
			}
		}

		/// <summary>
		/// Wraps the nested Java enum of transition kinds. It exposes the four constants but no
		/// ValueOf or Values methods.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/internal/statemachine/BannerState$Transition", DoNotGenerateAcw=true)]
		public sealed class Transition : global::Java.Lang.Enum {
			/// <summary>
			/// JNI field ID of TRANSITION_CLOSENOORMMA, resolved on first access.
			/// </summary>
			static IntPtr TRANSITION_CLOSENOORMMA_jfieldId;
			[global::Android.Runtime.Register ("TRANSITION_CLOSENOORMMA")]
			public static Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition TransitionClosenoormma {
				// This class_ref is Transition's own, so the field is read from
				// BannerState$Transition and wrapped with TransferLocalRef.
				get {
					if (TRANSITION_CLOSENOORMMA_jfieldId == IntPtr.Zero)
						TRANSITION_CLOSENOORMMA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_CLOSENOORMMA", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_CLOSENOORMMA_jfieldId);
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// Uses a temporary local reference for the store and deletes it afterward, like
				// the State setters.
				set {
					if (TRANSITION_CLOSENOORMMA_jfieldId == IntPtr.Zero)
						TRANSITION_CLOSENOORMMA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_CLOSENOORMMA", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_CLOSENOORMMA_jfieldId, __value);
					JNIEnv.DeleteLocalRef (__value);
				}
			}

			/// <summary>
			/// JNI field ID of TRANSITION_CLOSEORMMA, resolved on first access.
			/// </summary>
			static IntPtr TRANSITION_CLOSEORMMA_jfieldId;
			[global::Android.Runtime.Register ("TRANSITION_CLOSEORMMA")]
			public static Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition TransitionCloseormma {
				get {
					if (TRANSITION_CLOSEORMMA_jfieldId == IntPtr.Zero)
						TRANSITION_CLOSEORMMA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_CLOSEORMMA", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_CLOSEORMMA_jfieldId);
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_CLOSEORMMA_jfieldId == IntPtr.Zero)
						TRANSITION_CLOSEORMMA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_CLOSEORMMA", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_CLOSEORMMA_jfieldId, __value);
					JNIEnv.DeleteLocalRef (__value);
				}
			}

			/// <summary>
			/// JNI field ID of TRANSITION_DISPLAYBANNER, resolved on first access.
			/// </summary>
			static IntPtr TRANSITION_DISPLAYBANNER_jfieldId;
			[global::Android.Runtime.Register ("TRANSITION_DISPLAYBANNER")]
			public static Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition TransitionDisplaybanner {
				get {
					if (TRANSITION_DISPLAYBANNER_jfieldId == IntPtr.Zero)
						TRANSITION_DISPLAYBANNER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_DISPLAYBANNER", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_DISPLAYBANNER_jfieldId);
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_DISPLAYBANNER_jfieldId == IntPtr.Zero)
						TRANSITION_DISPLAYBANNER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_DISPLAYBANNER", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_DISPLAYBANNER_jfieldId, __value);
					JNIEnv.DeleteLocalRef (__value);
				}
			}

			/// <summary>
			/// JNI field ID of TRANSITION_EXPANDBANNER, resolved on first access.
			/// </summary>
			static IntPtr TRANSITION_EXPANDBANNER_jfieldId;
			[global::Android.Runtime.Register ("TRANSITION_EXPANDBANNER")]
			public static Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition TransitionExpandbanner {
				get {
					if (TRANSITION_EXPANDBANNER_jfieldId == IntPtr.Zero)
						TRANSITION_EXPANDBANNER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_EXPANDBANNER", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_EXPANDBANNER_jfieldId);
					return global::Java.Lang.Object.GetObject<Com.Ralvato.Soma.Internal.Statemachine.BannerState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_EXPANDBANNER_jfieldId == IntPtr.Zero)
						TRANSITION_EXPANDBANNER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_EXPANDBANNER", "Lcom/ralvato/soma/internal/statemachine/BannerState$Transition;");
					IntPtr __value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_EXPANDBANNER_jfieldId, __value);
					JNIEnv.DeleteLocalRef (__value);
				}
			}

			/// <summary>
			/// Transition's own cached class handle, separate from the outer class's and from
			/// State's.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/BannerState$Transition", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Transition); }
			}

			/// <summary>
			/// Internal, so Transition wrappers exist only around Java handles obtained through the
			/// static properties.
			/// </summary>
			internal Transition (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}
}
