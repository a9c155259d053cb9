/*
 * Wraps a Java class from the com.ralvato.soma.internal.statemachine package so .NET code can
 * create instances, call its fourteen parameterless void methods and override them. Each Java
 * method gets the same set of members: a cached method ID for managed-to-Java calls, a cached
 * delegate and a static n_ callback for Java-to-managed calls, and a public virtual wrapper. Class
 * and method handles are looked up the first time they are needed and kept in static fields for
 * later calls. Calls in both directions go through the shared class_ref and the Handle of the Java
 * peer, and the constructors set up that Handle.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal.Statemachine
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']"
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/statemachine/LoadingStateDelegate", DoNotGenerateAcw=true)]
	public class LoadingStateDelegate : global::Java.Lang.Object {
		/// <summary>
		/// Holds the Java class reference. It stays IntPtr.Zero until class_ref is first read, and
		/// FindClass fills it through the ref argument.
		/// </summary>
		internal  static IntPtr java_class_handle;
		/// <summary>
		/// Every method ID lookup and every non-virtual call below uses this class handle, so it
		/// has to resolve before any of those JNI calls can work.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				// Because the field is passed by ref, FindClass can store the handle it finds.
				// Only the first read then does a name lookup, and later reads get the stored
				// handle back.
				return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/LoadingStateDelegate", ref java_class_handle);
			}
		}

		/// <summary>
		/// Gives the bound Java class, which the runtime uses to tell it apart from the Java
		/// classes of managed subclasses. The wrappers below pass it to their non-virtual calls.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Works together with ThresholdClass. Each wrapper compares GetType() with this type to
		/// choose between a virtual and a non-virtual Java call.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (LoadingStateDelegate); }
		}


		/// <summary>
		/// Used when a managed wrapper is needed for a Java object that already exists, as in the
		/// n_ callbacks. The transfer argument says whether the wrapper takes over the given JNI
		/// reference or leaves it with the caller.
		/// </summary>
		protected LoadingStateDelegate (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Holds the method ID of the Java "()V" constructor. It is fetched on the first direct
		/// construction of this exact type and reused after that.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/constructor[@name='LoadingStateDelegate' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public LoadingStateDelegate ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means the Java object was made first and the runtime is
			// attaching this managed wrapper to it. Creating a second Java object would give one
			// wrapper two peers.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a managed subclass, the Java object must be an instance of the subclass's
				// own Java class, or Java could never reach its overrides. CreateInstance builds
				// that class from the runtime type with an empty argument list.
				if (GetType () != typeof (LoadingStateDelegate)) {
					SetHandle (
							JNIEnv.CreateInstance (GetType (), "()V", new JValue [0]),
							JniHandleOwnership.TransferLocalRef);
					// Returning here skips the NewObject path below. That path would create a
					// plain LoadingStateDelegate whose methods never call into the subclass.
					return;
				}

				// Only the exact type reaches this point. The ID is fetched once and shared by
				// every later direct construction.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// NewObject returns a local reference. TransferLocalRef hands it to SetHandle,
				// which becomes responsible for it from here on.
				SetHandle (
						JNIEnv.NewObject (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Caches the delegate for the Java-to-managed path of stateBannerLoadingEntered. It stays
		/// null until the handler below is first asked for it.
		/// </summary>
		static Delegate cb_stateBannerLoadingEntered;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of StateBannerLoadingEntered. The runtime looks it up by
		/// that name when it binds the Java method of a managed subclass, and the delegate it
		/// returns is what Java then invokes.
		/// </summary>
		static Delegate GetStateBannerLoadingEnteredHandler ()
		{
			// JNINativeWrapper.CreateDelegate wraps n_StateBannerLoadingEntered in a form that can
			// be handed to JNI. The null check makes every later request return the same delegate
			// object.
			if (cb_stateBannerLoadingEntered == null)
				cb_stateBannerLoadingEntered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBannerLoadingEntered);
			return cb_stateBannerLoadingEntered;
		}

		/// <summary>
		/// Entry point for calls coming from Java. The jnienv parameter is not used, and
		/// native__this is the JNI reference to the Java object that received the call.
		/// </summary>
		static void n_StateBannerLoadingEntered (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer leaves the incoming reference with the caller. GetObject returns the
			// managed wrapper that stands for that Java object.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			// This is a virtual call, so a subclass override runs here. If that override calls
			// base, the public wrapper forwards the call to the Java implementation.
			__this.StateBannerLoadingEntered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the method ID for stateBannerLoadingEntered. IntPtr.Zero means it has not been
		/// looked up yet.
		/// </summary>
		static IntPtr id_stateBannerLoadingEntered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateBannerLoadingEntered' and count(parameter)=0]"
		[Register ("stateBannerLoadingEntered", "()V", "GetStateBannerLoadingEnteredHandler")]
		public virtual unsafe void StateBannerLoadingEntered ()
		{
			// The lookup is made on class_ref, so the ID belongs to the bound Java class and works
			// for both call forms below.
			if (id_stateBannerLoadingEntered == IntPtr.Zero)
				id_stateBannerLoadingEntered = JNIEnv.GetMethodID (class_ref, "stateBannerLoadingEntered", "()V");
			try {
				// Example: for a plain LoadingStateDelegate, GetType() equals ThresholdType and
				// Java dispatches virtually. For a subclass MyDelegate whose override calls
				// base.StateBannerLoadingEntered(), the types differ. The non-virtual call then
				// runs the bound class's own method, not the Java subclass method, which would
				// call back into the override again and again.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateBannerLoadingEntered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBannerLoadingEntered);
			} finally {
			}
		}

		/// <summary>
		/// Caches the delegate for stateBannerLoadingExit. It is null until the runtime first asks
		/// for it.
		/// </summary>
		static Delegate cb_stateBannerLoadingExit;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute of StateBannerLoadingExit names this method, which is how the
		/// runtime finds it.
		/// </summary>
		static Delegate GetStateBannerLoadingExitHandler ()
		{
			// Builds the wrapper only once. Without this cache, each request would wrap
			// n_StateBannerLoadingExit again.
			if (cb_stateBannerLoadingExit == null)
				cb_stateBannerLoadingExit = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBannerLoadingExit);
			return cb_stateBannerLoadingExit;
		}

		/// <summary>
		/// Sends a Java call of stateBannerLoadingExit to the managed virtual method of the wrapper
		/// found for native__this.
		/// </summary>
		static void n_StateBannerLoadingExit (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateBannerLoadingExit ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Stays zero until StateBannerLoadingExit is first called from managed code.
		/// </summary>
		static IntPtr id_stateBannerLoadingExit;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateBannerLoadingExit' and count(parameter)=0]"
		[Register ("stateBannerLoadingExit", "()V", "GetStateBannerLoadingExitHandler")]
		public virtual unsafe void StateBannerLoadingExit ()
		{
			if (id_stateBannerLoadingExit == IntPtr.Zero)
				id_stateBannerLoadingExit = JNIEnv.GetMethodID (class_ref, "stateBannerLoadingExit", "()V");
			try {
				// A subclass instance takes the non-virtual branch, so Java runs the bound class's
				// method directly instead of the subclass override that would call back into
				// managed code.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateBannerLoadingExit);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBannerLoadingExit);
			} finally {
			}
		}

		/// <summary>
		/// Holds the callback delegate for stateBlockedEntered, built lazily by the handler below.
		/// </summary>
		static Delegate cb_stateBlockedEntered;
#pragma warning disable 0169
		/// <summary>
		/// Reached by the name given in the Register attribute of StateBlockedEntered when a
		/// managed subclass has its Java methods bound.
		/// </summary>
		static Delegate GetStateBlockedEnteredHandler ()
		{
			if (cb_stateBlockedEntered == null)
				cb_stateBlockedEntered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBlockedEntered);
			return cb_stateBlockedEntered;
		}

		static void n_StateBlockedEntered (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the wrapper without taking over native__this, which stays with the caller.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			// Any override of StateBlockedEntered in a subclass runs from this call.
			__this.StateBlockedEntered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the cached ID for stateBlockedEntered, filled on the first managed call.
		/// </summary>
		static IntPtr id_stateBlockedEntered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateBlockedEntered' and count(parameter)=0]"
		[Register ("stateBlockedEntered", "()V", "GetStateBlockedEnteredHandler")]
		public virtual unsafe void StateBlockedEntered ()
		{
			if (id_stateBlockedEntered == IntPtr.Zero)
				id_stateBlockedEntered = JNIEnv.GetMethodID (class_ref, "stateBlockedEntered", "()V");
			try {
				// Follows the same dispatch rule as the other wrappers: the exact type gets a
				// virtual call, and a subclass gets a non-virtual call on ThresholdClass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateBlockedEntered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBlockedEntered);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate for the Java side of stateBlockedExit, created on first request.
		/// </summary>
		static Delegate cb_stateBlockedExit;
#pragma warning disable 0169
		static Delegate GetStateBlockedExitHandler ()
		{
			if (cb_stateBlockedExit == null)
				cb_stateBlockedExit = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBlockedExit);
			return cb_stateBlockedExit;
		}

		/// <summary>
		/// Java calls of stateBlockedExit arrive here and are forwarded to the managed virtual
		/// method.
		/// </summary>
		static void n_StateBlockedExit (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateBlockedExit ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the method ID for stateBlockedExit, looked up once through class_ref.
		/// </summary>
		static IntPtr id_stateBlockedExit;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateBlockedExit' and count(parameter)=0]"
		[Register ("stateBlockedExit", "()V", "GetStateBlockedExitHandler")]
		public virtual unsafe void StateBlockedExit ()
		{
			if (id_stateBlockedExit == IntPtr.Zero)
				id_stateBlockedExit = JNIEnv.GetMethodID (class_ref, "stateBlockedExit", "()V");
			try {
				// The non-virtual branch keeps a base call from a subclass override from looping
				// back through Java into that same override.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateBlockedExit);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBlockedExit);
			} finally {
			}
		}

		/// <summary>
		/// Caches the delegate for the stateIdleEntered callback.
		/// </summary>
		static Delegate cb_stateIdleEntered;
#pragma warning disable 0169
		/// <summary>
		/// Returned to the runtime under the name listed in the Register attribute of
		/// StateIdleEntered.
		/// </summary>
		static Delegate GetStateIdleEnteredHandler ()
		{
			if (cb_stateIdleEntered == null)
				cb_stateIdleEntered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateIdleEntered);
			return cb_stateIdleEntered;
		}

		static void n_StateIdleEntered (IntPtr jnienv, IntPtr native__this)
		{
			// Gets the managed object that stands for the Java receiver, leaving ownership of
			// native__this with the caller.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateIdleEntered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the ID for stateIdleEntered. It is zero until the first managed call and reused
		/// after that.
		/// </summary>
		static IntPtr id_stateIdleEntered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateIdleEntered' and count(parameter)=0]"
		[Register ("stateIdleEntered", "()V", "GetStateIdleEnteredHandler")]
		public virtual unsafe void StateIdleEntered ()
		{
			if (id_stateIdleEntered == IntPtr.Zero)
				id_stateIdleEntered = JNIEnv.GetMethodID (class_ref, "stateIdleEntered", "()V");
			try {
				// When GetType() is exactly LoadingStateDelegate, CallVoidMethod lets Java pick
				// the implementation. Otherwise the call is pinned to the bound class.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateIdleEntered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateIdleEntered);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate for stateIdleExit, kept after the first request.
		/// </summary>
		static Delegate cb_stateIdleExit;
#pragma warning disable 0169
		static Delegate GetStateIdleExitHandler ()
		{
			if (cb_stateIdleExit == null)
				cb_stateIdleExit = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateIdleExit);
			return cb_stateIdleExit;
		}

		/// <summary>
		/// Forwards a Java call of stateIdleExit to the virtual managed method, so overrides run.
		/// </summary>
		static void n_StateIdleExit (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateIdleExit ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Caches the method ID for stateIdleExit.
		/// </summary>
		static IntPtr id_stateIdleExit;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateIdleExit' and count(parameter)=0]"
		[Register ("stateIdleExit", "()V", "GetStateIdleExitHandler")]
		public virtual unsafe void StateIdleExit ()
		{
			if (id_stateIdleExit == IntPtr.Zero)
				id_stateIdleExit = JNIEnv.GetMethodID (class_ref, "stateIdleExit", "()V");
			try {
				// Same rule as the other wrappers: only an exact-type instance gets a virtual Java
				// call.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateIdleExit);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateIdleExit);
			} finally {
			}
		}

		/// <summary>
		/// Caches the delegate for the stateXmlLoadingEntered callback.
		/// </summary>
		static Delegate cb_stateXmlLoadingEntered;
#pragma warning disable 0169
		/// <summary>
		/// The runtime finds this handler through the Register attribute of StateXmlLoadingEntered.
		/// </summary>
		static Delegate GetStateXmlLoadingEnteredHandler ()
		{
			if (cb_stateXmlLoadingEntered == null)
				cb_stateXmlLoadingEntered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateXmlLoadingEntered);
			return cb_stateXmlLoadingEntered;
		}

		static void n_StateXmlLoadingEntered (IntPtr jnienv, IntPtr native__this)
		{
			// Turns the Java receiver reference into its managed wrapper before the virtual call.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateXmlLoadingEntered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the ID for stateXmlLoadingEntered, fetched on the first call from managed code.
		/// </summary>
		static IntPtr id_stateXmlLoadingEntered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateXmlLoadingEntered' and count(parameter)=0]"
		[Register ("stateXmlLoadingEntered", "()V", "GetStateXmlLoadingEnteredHandler")]
		public virtual unsafe void StateXmlLoadingEntered ()
		{
			if (id_stateXmlLoadingEntered == IntPtr.Zero)
				id_stateXmlLoadingEntered = JNIEnv.GetMethodID (class_ref, "stateXmlLoadingEntered", "()V");
			try {
				// A subclass instance gets a non-virtual call here, so a base call from its
				// override reaches Java's own method.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateXmlLoadingEntered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateXmlLoadingEntered);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate for stateXmlLoadingExit, built once and reused.
		/// </summary>
		static Delegate cb_stateXmlLoadingExit;
#pragma warning disable 0169
		static Delegate GetStateXmlLoadingExitHandler ()
		{
			if (cb_stateXmlLoadingExit == null)
				cb_stateXmlLoadingExit = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateXmlLoadingExit);
			return cb_stateXmlLoadingExit;
		}

		static void n_StateXmlLoadingExit (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the managed wrapper for the Java object that received stateXmlLoadingExit.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateXmlLoadingExit ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Caches the method ID for stateXmlLoadingExit.
		/// </summary>
		static IntPtr id_stateXmlLoadingExit;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='stateXmlLoadingExit' and count(parameter)=0]"
		[Register ("stateXmlLoadingExit", "()V", "GetStateXmlLoadingExitHandler")]
		public virtual unsafe void StateXmlLoadingExit ()
		{
			if (id_stateXmlLoadingExit == IntPtr.Zero)
				id_stateXmlLoadingExit = JNIEnv.GetMethodID (class_ref, "stateXmlLoadingExit", "()V");
			try {
				// Uses virtual dispatch only when the runtime type is exactly this class.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_stateXmlLoadingExit);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateXmlLoadingExit);
			} finally {
			}
		}

		/// <summary>
		/// Caches the delegate for transitionBlockLoadingTriggered.
		/// </summary>
		static Delegate cb_transitionBlockLoadingTriggered;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute of TransitionBlockLoadingTriggered, which is how the
		/// runtime finds it.
		/// </summary>
		static Delegate GetTransitionBlockLoadingTriggeredHandler ()
		{
			if (cb_transitionBlockLoadingTriggered == null)
				cb_transitionBlockLoadingTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionBlockLoadingTriggered);
			return cb_transitionBlockLoadingTriggered;
		}

		static void n_TransitionBlockLoadingTriggered (IntPtr jnienv, IntPtr native__this)
		{
			// Gets the wrapper for native__this with DoNotTransfer, so the incoming reference is
			// not taken over.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionBlockLoadingTriggered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the ID for transitionBlockLoadingTriggered, looked up on first use.
		/// </summary>
		static IntPtr id_transitionBlockLoadingTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='transitionBlockLoadingTriggered' and count(parameter)=0]"
		[Register ("transitionBlockLoadingTriggered", "()V", "GetTransitionBlockLoadingTriggeredHandler")]
		public virtual unsafe void TransitionBlockLoadingTriggered ()
		{
			if (id_transitionBlockLoadingTriggered == IntPtr.Zero)
				id_transitionBlockLoadingTriggered = JNIEnv.GetMethodID (class_ref, "transitionBlockLoadingTriggered", "()V");
			try {
				// The dispatch choice here matches every other wrapper in the class.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_transitionBlockLoadingTriggered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionBlockLoadingTriggered);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate for the Java-to-managed call of transitionErrorLoadingTriggered.
		/// </summary>
		static Delegate cb_transitionErrorLoadingTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionErrorLoadingTriggeredHandler ()
		{
			if (cb_transitionErrorLoadingTriggered == null)
				cb_transitionErrorLoadingTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionErrorLoadingTriggered);
			return cb_transitionErrorLoadingTriggered;
		}

		static void n_TransitionErrorLoadingTriggered (IntPtr jnienv, IntPtr native__this)
		{
			// Forwards Java's transitionErrorLoadingTriggered to the managed virtual method.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionErrorLoadingTriggered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Caches the method ID for transitionErrorLoadingTriggered.
		/// </summary>
		static IntPtr id_transitionErrorLoadingTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='transitionErrorLoadingTriggered' and count(parameter)=0]"
		[Register ("transitionErrorLoadingTriggered", "()V", "GetTransitionErrorLoadingTriggeredHandler")]
		public virtual unsafe void TransitionErrorLoadingTriggered ()
		{
			if (id_transitionErrorLoadingTriggered == IntPtr.Zero)
				id_transitionErrorLoadingTriggered = JNIEnv.GetMethodID (class_ref, "transitionErrorLoadingTriggered", "()V");
			try {
				// A subclass instance gets a non-virtual call so its override is not re-entered
				// from Java.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_transitionErrorLoadingTriggered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionErrorLoadingTriggered);
			} finally {
			}
		}

		/// <summary>
		/// Caches the delegate for transitionFinishLoadingTriggered.
		/// </summary>
		static Delegate cb_transitionFinishLoadingTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionFinishLoadingTriggeredHandler ()
		{
			if (cb_transitionFinishLoadingTriggered == null)
				cb_transitionFinishLoadingTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionFinishLoadingTriggered);
			return cb_transitionFinishLoadingTriggered;
		}

		static void n_TransitionFinishLoadingTriggered (IntPtr jnienv, IntPtr native__this)
		{
			// Gets the managed wrapper for the Java receiver of transitionFinishLoadingTriggered.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionFinishLoadingTriggered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the ID for transitionFinishLoadingTriggered, filled on the first managed call.
		/// </summary>
		static IntPtr id_transitionFinishLoadingTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='transitionFinishLoadingTriggered' and count(parameter)=0]"
		[Register ("transitionFinishLoadingTriggered", "()V", "GetTransitionFinishLoadingTriggeredHandler")]
		public virtual unsafe void TransitionFinishLoadingTriggered ()
		{
			if (id_transitionFinishLoadingTriggered == IntPtr.Zero)
				id_transitionFinishLoadingTriggered = JNIEnv.GetMethodID (class_ref, "transitionFinishLoadingTriggered", "()V");
			try {
				// For an exact-type instance, Java resolves the method virtually. For a subclass,
				// the call goes straight to ThresholdClass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_transitionFinishLoadingTriggered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionFinishLoadingTriggered);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate for transitionLoadBannerTriggered, created on first request.
		/// </summary>
		static Delegate cb_transitionLoadBannerTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionLoadBannerTriggeredHandler ()
		{
			if (cb_transitionLoadBannerTriggered == null)
				cb_transitionLoadBannerTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionLoadBannerTriggered);
			return cb_transitionLoadBannerTriggered;
		}

		static void n_TransitionLoadBannerTriggered (IntPtr jnienv, IntPtr native__this)
		{
			// Looks up the managed object for native__this before calling the virtual method.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionLoadBannerTriggered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Caches the method ID for transitionLoadBannerTriggered.
		/// </summary>
		static IntPtr id_transitionLoadBannerTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='transitionLoadBannerTriggered' and count(parameter)=0]"
		[Register ("transitionLoadBannerTriggered", "()V", "GetTransitionLoadBannerTriggeredHandler")]
		public virtual unsafe void TransitionLoadBannerTriggered ()
		{
			if (id_transitionLoadBannerTriggered == IntPtr.Zero)
				id_transitionLoadBannerTriggered = JNIEnv.GetMethodID (class_ref, "transitionLoadBannerTriggered", "()V");
			try {
				// Same two-way dispatch based on comparing GetType() with ThresholdType.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_transitionLoadBannerTriggered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionLoadBannerTriggered);
			} finally {
			}
		}

		/// <summary>
		/// Caches the delegate for transitionLoadXmlTriggered.
		/// </summary>
		static Delegate cb_transitionLoadXmlTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionLoadXmlTriggeredHandler ()
		{
			if (cb_transitionLoadXmlTriggered == null)
				cb_transitionLoadXmlTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionLoadXmlTriggered);
			return cb_transitionLoadXmlTriggered;
		}

		static void n_TransitionLoadXmlTriggered (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the wrapper for the Java object that received transitionLoadXmlTriggered.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionLoadXmlTriggered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Holds the ID for transitionLoadXmlTriggered. It is zero until the first managed call.
		/// </summary>
		static IntPtr id_transitionLoadXmlTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='transitionLoadXmlTriggered' and count(parameter)=0]"
		[Register ("transitionLoadXmlTriggered", "()V", "GetTransitionLoadXmlTriggeredHandler")]
		public virtual unsafe void TransitionLoadXmlTriggered ()
		{
			if (id_transitionLoadXmlTriggered == IntPtr.Zero)
				id_transitionLoadXmlTriggered = JNIEnv.GetMethodID (class_ref, "transitionLoadXmlTriggered", "()V");
			try {
				// The non-virtual branch keeps a base call from a subclass override from being
				// sent back through the Java subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_transitionLoadXmlTriggered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionLoadXmlTriggered);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate for transitionUnblockLoadingTriggered, kept after the first request.
		/// </summary>
		static Delegate cb_transitionUnblockLoadingTriggered;
#pragma warning disable 0169
		/// <summary>
		/// The runtime reaches this handler through the Register attribute of
		/// TransitionUnblockLoadingTriggered.
		/// </summary>
		static Delegate GetTransitionUnblockLoadingTriggeredHandler ()
		{
			if (cb_transitionUnblockLoadingTriggered == null)
				cb_transitionUnblockLoadingTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionUnblockLoadingTriggered);
			return cb_transitionUnblockLoadingTriggered;
		}

		static void n_TransitionUnblockLoadingTriggered (IntPtr jnienv, IntPtr native__this)
		{
			// Turns native__this into its managed wrapper without taking ownership of the
			// reference.
			global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.LoadingStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			// A virtual call, so an override of TransitionUnblockLoadingTriggered in a subclass
			// runs here.
			__this.TransitionUnblockLoadingTriggered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Caches the method ID for transitionUnblockLoadingTriggered.
		/// </summary>
		static IntPtr id_transitionUnblockLoadingTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='LoadingStateDelegate']/method[@name='transitionUnblockLoadingTriggered' and count(parameter)=0]"
		[Register ("transitionUnblockLoadingTriggered", "()V", "GetTransitionUnblockLoadingTriggeredHandler")]
		public virtual unsafe void TransitionUnblockLoadingTriggered ()
		{
			if (id_transitionUnblockLoadingTriggered == IntPtr.Zero)
				id_transitionUnblockLoadingTriggered = JNIEnv.GetMethodID (class_ref, "transitionUnblockLoadingTriggered", "()V");
			try {
				// Virtual dispatch for the exact type, and a non-virtual call on ThresholdClass
				// for any subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_transitionUnblockLoadingTriggered);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionUnblockLoadingTriggered);
			} finally {
			}
		}

	}
}
