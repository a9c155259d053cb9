/*
 * Exposes a Java class and its two nested Java enums to managed code through JNI. Each managed
 * member finds and caches a JNI class, method or field ID on first use, then calls across to the
 * Java object. Each virtual member also has a static n_ callback and a cached delegate for it.
 * Through these, a Java-side call on a managed subclass reaches the managed override. The outer
 * class wraps one Java instance through Handle, while the nested State and Transition classes
 * expose only static enum constants, read and written through static field IDs.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal.Statemachine
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']"
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/statemachine/LoadingState", DoNotGenerateAcw=true)]
	public class LoadingState : global::Java.Lang.Object {
		/// <summary>
		/// Cached JNI reference to the Java class; it stays zero until class_ref first resolves it,
		/// and FindClass then reuses it instead of searching again.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every method ID lookup and the constructor in the outer class go through this property,
		/// so the Java class is resolved lazily on first access rather than when the managed type
		/// loads.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/LoadingState", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark the level of the hierarchy this binding covers;
		/// the members below compare GetType() with ThresholdType to choose between virtual and
		/// nonvirtual calls into Java.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (LoadingState); }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java instance that already exists; transfer says whether
		/// the new peer takes over the given reference or leaves it with the caller.
		/// </summary>
		protected LoadingState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached ID of the Java no-argument constructor; zero means it has not been looked up yet.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/constructor[@name='LoadingState' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public LoadingState () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means a Java object is already bound to this peer, so no
			// second Java instance may be created for it.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass needs a Java object of its own counterpart class so Java can
			// reach its overrides; CreateInstance builds an instance of that class for GetType()
			// using the "()V" constructor, instead of a plain object of this Java class.
			if (GetType () != typeof (LoadingState)) {
				SetHandle (
					JNIEnv.CreateInstance (GetType (), "()V"), 
					JniHandleOwnership.TransferLocalRef);
				return;
			}

			// Only an exact LoadingState reaches here: the constructor ID is looked up once and
			// NewObject makes the Java instance, whose local reference the peer takes over through
			// TransferLocalRef.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate wrapping n_GetCurrentState; null until GetGetCurrentStateHandler first builds
		/// it, then reused.
		/// </summary>
		static Delegate cb_getCurrentState;
#pragma warning disable 0169
		/// <summary>
		/// Named as the third argument of the Register attribute on CurrentState; the runtime asks
		/// it for the delegate to register as the native body of getCurrentState when a managed
		/// subclass overrides the property.
		/// </summary>
		static Delegate GetGetCurrentStateHandler ()
		{
			if (cb_getCurrentState == null)
				cb_getCurrentState = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCurrentState);
			return cb_getCurrentState;
		}

		/// <summary>
		/// Entry point when Java calls getCurrentState on an object with a managed peer.
		/// native__this is borrowed from the JNI call, hence DoNotTransfer. The call goes through
		/// the virtual property so an override runs, and the result goes back to Java as a new
		/// local reference.
		/// </summary>
		static IntPtr n_GetCurrentState (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CurrentState);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for getCurrentState; zero until the first read of CurrentState.
		/// </summary>
		static IntPtr id_getCurrentState;
		/// <summary>
		/// Asks the Java object for its current state and wraps the returned enum constant as a
		/// State peer; TransferLocalRef lets the wrapper own the local reference that the call
		/// returned.
		/// </summary>
		public virtual global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State CurrentState {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='getCurrentState' and count(parameter)=0]"
			[Register ("getCurrentState", "()Lcom/ralvato/soma/internal/statemachine/LoadingState$State;", "GetGetCurrentStateHandler")]
			get {
				if (id_getCurrentState == IntPtr.Zero)
					id_getCurrentState = JNIEnv.GetMethodID (class_ref, "getCurrentState", "()Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
				// For an exact LoadingState a normal virtual call lets Java choose the
				// implementation. For a managed subclass whose override calls base, a virtual call
				// would go through n_GetCurrentState back into that override without end. The
				// nonvirtual call on ThresholdClass runs this Java class's own method instead.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State> (JNIEnv.CallObjectMethod  (Handle, id_getCurrentState), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getCurrentState), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate for the isLoggingEnabled callback, built on first request.
		/// </summary>
		static Delegate cb_isLoggingEnabled;
#pragma warning disable 0169
		/// <summary>
		/// Referenced by name from the Register attribute on the LoggingEnabled getter, so an
		/// overriding getter in a subclass is reachable from Java.
		/// </summary>
		static Delegate GetIsLoggingEnabledHandler ()
		{
			if (cb_isLoggingEnabled == null)
				cb_isLoggingEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLoggingEnabled);
			return cb_isLoggingEnabled;
		}

		/// <summary>
		/// Java-to-managed path for isLoggingEnabled: wraps the borrowed this reference and returns
		/// the virtual getter's value as the Java boolean result.
		/// </summary>
		static bool n_IsLoggingEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LoggingEnabled;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate for the setLoggingEnabled callback, built on first request.
		/// </summary>
		static Delegate cb_setLoggingEnabled_Z;
#pragma warning disable 0169
		/// <summary>
		/// Referenced by name from the Register attribute on the LoggingEnabled setter; the getter
		/// and setter each have their own handler because Java sees them as two methods.
		/// </summary>
		static Delegate GetSetLoggingEnabled_ZHandler ()
		{
			if (cb_setLoggingEnabled_Z == null)
				cb_setLoggingEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetLoggingEnabled_Z);
			return cb_setLoggingEnabled_Z;
		}

		/// <summary>
		/// Java-to-managed path for setLoggingEnabled; p0 is the boolean Java passed, assigned
		/// through the virtual setter so an override sees it.
		/// </summary>
		static void n_SetLoggingEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.LoggingEnabled = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// The getter and setter map to two distinct Java methods, so each keeps its own cached ID.
		/// </summary>
		static IntPtr id_isLoggingEnabled;
		static IntPtr id_setLoggingEnabled_Z;
		/// <summary>
		/// Joins the Java pair isLoggingEnabled and setLoggingEnabled into one managed property;
		/// each accessor carries its own Register attribute.
		/// </summary>
		public virtual bool LoggingEnabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='isLoggingEnabled' and count(parameter)=0]"
			[Register ("isLoggingEnabled", "()Z", "GetIsLoggingEnabledHandler")]
			get {
				if (id_isLoggingEnabled == IntPtr.Zero)
					id_isLoggingEnabled = JNIEnv.GetMethodID (class_ref, "isLoggingEnabled", "()Z");
				// Same dispatch rule as CurrentState: nonvirtual for subclasses so a base call
				// from an override does not loop back into it.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isLoggingEnabled);
				else
					return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, id_isLoggingEnabled);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='setLoggingEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setLoggingEnabled", "(Z)V", "GetSetLoggingEnabled_ZHandler")]
			set {
				// The setter's ID is looked up separately from the getter's, on the first
				// assignment.
				if (id_setLoggingEnabled_Z == IntPtr.Zero)
					id_setLoggingEnabled_Z = JNIEnv.GetMethodID (class_ref, "setLoggingEnabled", "(Z)V");
				// JValue carries the bool as the single Java boolean argument that the "(Z)V"
				// signature expects.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setLoggingEnabled_Z, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setLoggingEnabled_Z, new JValue (value));
			}
		}

		/// <summary>
		/// Delegate for the setStatesDelegate callback, built on first request.
		/// </summary>
		static Delegate cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_;
#pragma warning disable 0169
		static Delegate GetSetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_Handler ()
		{
			if (cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_ == null)
				cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_);
			return cb_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_;
		}

		/// <summary>
		/// Both the this reference and the argument are borrowed from the JNI call, so both are
		/// wrapped with DoNotTransfer; p0 becomes the managed peer of the Java argument before the
		/// virtual method is called.
		/// </summary>
		static void n_SetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetStatesDelegate (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for setStatesDelegate; zero until the first call.
		/// </summary>
		static IntPtr id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='setStatesDelegate' and count(parameter)=1 and parameter[1][@type='com.ralvato.soma.internal.statemachine.LoadingStateDelegate']]"
		[Register ("setStatesDelegate", "(Lcom/ralvato/soma/internal/statemachine/LoadingStateDelegate;)V", "GetSetStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_Handler")]
		public virtual void SetStatesDelegate (global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate p0)
		{
			// Passes p0 to the Java object; JValue(p0) sends the Java handle of p0's peer as the
			// one object argument.
			if (id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_ == IntPtr.Zero)
				id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_ = JNIEnv.GetMethodID (class_ref, "setStatesDelegate", "(Lcom/ralvato/soma/internal/statemachine/LoadingStateDelegate;)V");
			// A managed subclass gets the nonvirtual call, for the same reason as the other
			// members.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setStatesDelegate_Lcom_ralvato_soma_internal_statemachine_LoadingStateDelegate_, new JValue (p0));
		}

		/// <summary>
		/// Delegate for the transitionBlockLoading callback, built on first request.
		/// </summary>
		static Delegate cb_transitionBlockLoading;
#pragma warning disable 0169
		static Delegate GetTransitionBlockLoadingHandler ()
		{
			if (cb_transitionBlockLoading == null)
				cb_transitionBlockLoading = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionBlockLoading);
			return cb_transitionBlockLoading;
		}

		/// <summary>
		/// Java-to-managed path for transitionBlockLoading; the boolean from the virtual method is
		/// returned to Java unchanged.
		/// </summary>
		static bool n_TransitionBlockLoading (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionBlockLoading ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for transitionBlockLoading. Each transition method in this class takes
		/// no arguments and returns a Java boolean, whose meaning is decided on the Java side.
		/// </summary>
		static IntPtr id_transitionBlockLoading;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='transitionBlockLoading' and count(parameter)=0]"
		[Register ("transitionBlockLoading", "()Z", "GetTransitionBlockLoadingHandler")]
		public virtual bool TransitionBlockLoading ()
		{
			// ID lookup happens on the first call only; later calls reuse the stored value.
			if (id_transitionBlockLoading == IntPtr.Zero)
				id_transitionBlockLoading = JNIEnv.GetMethodID (class_ref, "transitionBlockLoading", "()Z");
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_transitionBlockLoading);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_transitionBlockLoading);
		}

		/// <summary>
		/// Delegate for the transitionErrorLoading callback, built on first request.
		/// </summary>
		static Delegate cb_transitionErrorLoading;
#pragma warning disable 0169
		static Delegate GetTransitionErrorLoadingHandler ()
		{
			if (cb_transitionErrorLoading == null)
				cb_transitionErrorLoading = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionErrorLoading);
			return cb_transitionErrorLoading;
		}

		/// <summary>
		/// Java-to-managed path for transitionErrorLoading, forwarding to the virtual method so an
		/// override answers Java.
		/// </summary>
		static bool n_TransitionErrorLoading (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionErrorLoading ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for transitionErrorLoading.
		/// </summary>
		static IntPtr id_transitionErrorLoading;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='transitionErrorLoading' and count(parameter)=0]"
		[Register ("transitionErrorLoading", "()Z", "GetTransitionErrorLoadingHandler")]
		public virtual bool TransitionErrorLoading ()
		{
			if (id_transitionErrorLoading == IntPtr.Zero)
				id_transitionErrorLoading = JNIEnv.GetMethodID (class_ref, "transitionErrorLoading", "()Z");
			// Virtual call for an exact LoadingState, nonvirtual on ThresholdClass for subclasses.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_transitionErrorLoading);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_transitionErrorLoading);
		}

		/// <summary>
		/// Delegate for the transitionFinishLoading callback, built on first request.
		/// </summary>
		static Delegate cb_transitionFinishLoading;
#pragma warning disable 0169
		static Delegate GetTransitionFinishLoadingHandler ()
		{
			if (cb_transitionFinishLoading == null)
				cb_transitionFinishLoading = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionFinishLoading);
			return cb_transitionFinishLoading;
		}

		/// <summary>
		/// Java-to-managed path for transitionFinishLoading.
		/// </summary>
		static bool n_TransitionFinishLoading (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionFinishLoading ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for transitionFinishLoading.
		/// </summary>
		static IntPtr id_transitionFinishLoading;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='transitionFinishLoading' and count(parameter)=0]"
		[Register ("transitionFinishLoading", "()Z", "GetTransitionFinishLoadingHandler")]
		public virtual bool TransitionFinishLoading ()
		{
			if (id_transitionFinishLoading == IntPtr.Zero)
				id_transitionFinishLoading = JNIEnv.GetMethodID (class_ref, "transitionFinishLoading", "()Z");
			// Same dispatch choice as the other transition methods; the returned boolean comes
			// straight from Java.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_transitionFinishLoading);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_transitionFinishLoading);
		}

		/// <summary>
		/// Delegate for the transitionLoadBanner callback, built on first request.
		/// </summary>
		static Delegate cb_transitionLoadBanner;
#pragma warning disable 0169
		static Delegate GetTransitionLoadBannerHandler ()
		{
			if (cb_transitionLoadBanner == null)
				cb_transitionLoadBanner = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionLoadBanner);
			return cb_transitionLoadBanner;
		}

		/// <summary>
		/// Java-to-managed path for transitionLoadBanner.
		/// </summary>
		static bool n_TransitionLoadBanner (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionLoadBanner ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for transitionLoadBanner.
		/// </summary>
		static IntPtr id_transitionLoadBanner;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='transitionLoadBanner' and count(parameter)=0]"
		[Register ("transitionLoadBanner", "()Z", "GetTransitionLoadBannerHandler")]
		public virtual bool TransitionLoadBanner ()
		{
			// Signature "()Z" must match the Java method exactly, or GetMethodID cannot find it.
			if (id_transitionLoadBanner == IntPtr.Zero)
				id_transitionLoadBanner = JNIEnv.GetMethodID (class_ref, "transitionLoadBanner", "()Z");
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_transitionLoadBanner);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_transitionLoadBanner);
		}

		/// <summary>
		/// Delegate for the transitionLoadXml callback, built on first request.
		/// </summary>
		static Delegate cb_transitionLoadXml;
#pragma warning disable 0169
		static Delegate GetTransitionLoadXmlHandler ()
		{
			if (cb_transitionLoadXml == null)
				cb_transitionLoadXml = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionLoadXml);
			return cb_transitionLoadXml;
		}

		/// <summary>
		/// Java-to-managed path for transitionLoadXml.
		/// </summary>
		static bool n_TransitionLoadXml (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionLoadXml ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for transitionLoadXml.
		/// </summary>
		static IntPtr id_transitionLoadXml;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='transitionLoadXml' and count(parameter)=0]"
		[Register ("transitionLoadXml", "()Z", "GetTransitionLoadXmlHandler")]
		public virtual bool TransitionLoadXml ()
		{
			if (id_transitionLoadXml == IntPtr.Zero)
				id_transitionLoadXml = JNIEnv.GetMethodID (class_ref, "transitionLoadXml", "()Z");
			// Virtual call for an exact LoadingState, nonvirtual for subclasses.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_transitionLoadXml);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_transitionLoadXml);
		}

		/// <summary>
		/// Delegate for the transitionUnblockLoading callback, built on first request.
		/// </summary>
		static Delegate cb_transitionUnblockLoading;
#pragma warning disable 0169
		static Delegate GetTransitionUnblockLoadingHandler ()
		{
			if (cb_transitionUnblockLoading == null)
				cb_transitionUnblockLoading = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_TransitionUnblockLoading);
			return cb_transitionUnblockLoading;
		}

		/// <summary>
		/// Java-to-managed path for transitionUnblockLoading.
		/// </summary>
		static bool n_TransitionUnblockLoading (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.TransitionUnblockLoading ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for transitionUnblockLoading.
		/// </summary>
		static IntPtr id_transitionUnblockLoading;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState']/method[@name='transitionUnblockLoading' and count(parameter)=0]"
		[Register ("transitionUnblockLoading", "()Z", "GetTransitionUnblockLoadingHandler")]
		public virtual bool TransitionUnblockLoading ()
		{
			if (id_transitionUnblockLoading == IntPtr.Zero)
				id_transitionUnblockLoading = JNIEnv.GetMethodID (class_ref, "transitionUnblockLoading", "()Z");
			// Same dispatch rule as the other transition methods.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_transitionUnblockLoading);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_transitionUnblockLoading);
		}
		/// <summary>
		/// Binds the nested Java enum LoadingState$State; managed code gets its values only from
		/// the static properties, ValueOf or Values, never by constructing one.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/internal/statemachine/LoadingState$State", DoNotGenerateAcw=true)]
		public sealed class State : global::Java.Lang.Enum {
			/// <summary>
			/// Class reference separate from the outer class's, because the nested Java enum is a
			/// distinct Java class with its own name.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/LoadingState$State", ref java_class_handle);
				}
			}

			/// <summary>
			/// Used by the inherited enum members for their dispatch decisions, as in the outer
			/// class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (State); }
			}

			/// <summary>
			/// Internal, so code outside this assembly cannot create State values; every instance
			/// wraps an existing Java enum constant.
			/// </summary>
			internal State (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Cached field ID for STATE_BANNERLOADING; zero until either accessor first runs.
			/// </summary>
			static IntPtr STATE_BANNERLOADING_jfieldId;

			/// <summary>
			/// Each read wraps the current value of the Java static field; TransferLocalRef lets
			/// the wrapper take over the local reference from GetStaticObjectField.
			/// </summary>
			[global::Android.Runtime.Register ("STATE_BANNERLOADING")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State StateBannerloading {
				get {
					if (STATE_BANNERLOADING_jfieldId == IntPtr.Zero)
						STATE_BANNERLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BANNERLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_BANNERLOADING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// ToLocalJniHandle makes a temporary local reference to value for SetStaticField.
				// The Java field keeps its own reference, so the temporary one is deleted right
				// after.
				set {
					if (STATE_BANNERLOADING_jfieldId == IntPtr.Zero)
						STATE_BANNERLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BANNERLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, STATE_BANNERLOADING_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for STATE_BLOCKED, filled by whichever accessor runs first.
			/// </summary>
			static IntPtr STATE_BLOCKED_jfieldId;

			/// <summary>
			/// Read and write follow the same pattern as StateBannerloading.
			/// </summary>
			[global::Android.Runtime.Register ("STATE_BLOCKED")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State StateBlocked {
				get {
					if (STATE_BLOCKED_jfieldId == IntPtr.Zero)
						STATE_BLOCKED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BLOCKED", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_BLOCKED_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_BLOCKED_jfieldId == IntPtr.Zero)
						STATE_BLOCKED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_BLOCKED", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, STATE_BLOCKED_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for STATE_IDLE.
			/// </summary>
			static IntPtr STATE_IDLE_jfieldId;

			[global::Android.Runtime.Register ("STATE_IDLE")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State StateIdle {
				get {
					if (STATE_IDLE_jfieldId == IntPtr.Zero)
						STATE_IDLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_IDLE", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_IDLE_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// The local reference made for value is deleted once the field is written, so
				// repeated sets do not build up local references.
				set {
					if (STATE_IDLE_jfieldId == IntPtr.Zero)
						STATE_IDLE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_IDLE", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, STATE_IDLE_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for STATE_XMLLOADING.
			/// </summary>
			static IntPtr STATE_XMLLOADING_jfieldId;

			/// <summary>
			/// Read and write follow the same pattern as StateBannerloading.
			/// </summary>
			[global::Android.Runtime.Register ("STATE_XMLLOADING")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State StateXmlloading {
				get {
					if (STATE_XMLLOADING_jfieldId == IntPtr.Zero)
						STATE_XMLLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_XMLLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, STATE_XMLLOADING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (STATE_XMLLOADING_jfieldId == IntPtr.Zero)
						STATE_XMLLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "STATE_XMLLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, STATE_XMLLOADING_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached static method ID for valueOf(String).
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState.State']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/internal/statemachine/LoadingState$State;", "")]
			public static new global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State ValueOf (string p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
				// The managed string is copied into a Java string, since the Java method needs a
				// Java object reference as its argument.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				// The Java string is only needed for the call, so its local reference is released
				// before returning.
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}

			/// <summary>
			/// Cached static method ID for values().
			/// </summary>
			static IntPtr id_values;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState.State']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/ralvato/soma/internal/statemachine/LoadingState$State;", "")]
			public static new global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State[] Values ()
			{
				// Values() returns a Java array of constants; GetArray copies it into a managed
				// State[] and takes ownership of the array reference, and the cast is needed
				// because GetArray returns a general Array.
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/ralvato/soma/internal/statemachine/LoadingState$State;");
				return (global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.State));
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingState.Transition']"
		[global::Android.Runtime.Register ("com/ralvato/soma/internal/statemachine/LoadingState$Transition", DoNotGenerateAcw=true)]
		public sealed class Transition : global::Java.Lang.Enum {

			/// <summary>
			/// Class reference for the nested Java enum LoadingState$Transition, cached apart from
			/// State's.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/LoadingState$Transition", ref java_class_handle);
				}
			}

			/// <summary>
			/// Used by the inherited enum members for their dispatch decisions.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Transition); }
			}

			/// <summary>
			/// Internal, so Transition values come only from the static properties below.
			/// </summary>
			internal Transition (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Cached field ID for TRANSITION_BLOCKLOADING; zero until either accessor first runs.
			/// </summary>
			static IntPtr TRANSITION_BLOCKLOADING_jfieldId;

			/// <summary>
			/// Reads wrap the Java static field's value as a Transition peer; writes go through a
			/// temporary local reference that is deleted after SetStaticField.
			/// </summary>
			[global::Android.Runtime.Register ("TRANSITION_BLOCKLOADING")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition TransitionBlockloading {
				get {
					if (TRANSITION_BLOCKLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_BLOCKLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_BLOCKLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_BLOCKLOADING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_BLOCKLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_BLOCKLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_BLOCKLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_BLOCKLOADING_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for TRANSITION_ERRORLOADING.
			/// </summary>
			static IntPtr TRANSITION_ERRORLOADING_jfieldId;

			/// <summary>
			/// Read and write follow the same pattern as TransitionBlockloading.
			/// </summary>
			[global::Android.Runtime.Register ("TRANSITION_ERRORLOADING")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition TransitionErrorloading {
				get {
					if (TRANSITION_ERRORLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_ERRORLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_ERRORLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_ERRORLOADING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_ERRORLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_ERRORLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_ERRORLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_ERRORLOADING_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for TRANSITION_FINISHLOADING.
			/// </summary>
			static IntPtr TRANSITION_FINISHLOADING_jfieldId;

			/// <summary>
			/// Read and write follow the same pattern as TransitionBlockloading.
			/// </summary>
			[global::Android.Runtime.Register ("TRANSITION_FINISHLOADING")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition TransitionFinishloading {
				get {
					if (TRANSITION_FINISHLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_FINISHLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_FINISHLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_FINISHLOADING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_FINISHLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_FINISHLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_FINISHLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_FINISHLOADING_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for TRANSITION_LOADBANNER.
			/// </summary>
			static IntPtr TRANSITION_LOADBANNER_jfieldId;

			/// <summary>
			/// Read and write follow the same pattern as TransitionBlockloading.
			/// </summary>
			[global::Android.Runtime.Register ("TRANSITION_LOADBANNER")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition TransitionLoadbanner {
				get {
					if (TRANSITION_LOADBANNER_jfieldId == IntPtr.Zero)
						TRANSITION_LOADBANNER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_LOADBANNER", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_LOADBANNER_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_LOADBANNER_jfieldId == IntPtr.Zero)
						TRANSITION_LOADBANNER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_LOADBANNER", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_LOADBANNER_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for TRANSITION_LOADXML.
			/// </summary>
			static IntPtr TRANSITION_LOADXML_jfieldId;

			/// <summary>
			/// Read and write follow the same pattern as TransitionBlockloading.
			/// </summary>
			[global::Android.Runtime.Register ("TRANSITION_LOADXML")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition TransitionLoadxml {
				get {
					if (TRANSITION_LOADXML_jfieldId == IntPtr.Zero)
						TRANSITION_LOADXML_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_LOADXML", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_LOADXML_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (TRANSITION_LOADXML_jfieldId == IntPtr.Zero)
						TRANSITION_LOADXML_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_LOADXML", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_LOADXML_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}

			/// <summary>
			/// Cached field ID for TRANSITION_UNBLOCKLOADING.
			/// </summary>
			static IntPtr TRANSITION_UNBLOCKLOADING_jfieldId;

			[global::Android.Runtime.Register ("TRANSITION_UNBLOCKLOADING")]
			public static global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition TransitionUnblockloading {
				get {
					if (TRANSITION_UNBLOCKLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_UNBLOCKLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_UNBLOCKLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TRANSITION_UNBLOCKLOADING_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingState.Transition> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				// A write replaces the Java static field for all Java code that reads it, not just
				// for this wrapper.
				set {
					if (TRANSITION_UNBLOCKLOADING_jfieldId == IntPtr.Zero)
						TRANSITION_UNBLOCKLOADING_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TRANSITION_UNBLOCKLOADING", "Lcom/ralvato/soma/internal/statemachine/LoadingState$Transition;");
					IntPtr __ret = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, TRANSITION_UNBLOCKLOADING_jfieldId, __ret);
					JNIEnv.DeleteLocalRef (__ret);
				}
			}
		}
	}
}
