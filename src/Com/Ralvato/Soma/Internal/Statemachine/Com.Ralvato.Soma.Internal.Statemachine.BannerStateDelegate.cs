/*
 * Wraps a Java banner state-machine delegate so managed code can create one, call its state-entry,
 * state-exit and transition methods, and override them in subclasses. Outgoing calls go through
 * JNI: each public method looks up its Java method ID once, caches it in a static field and
 * invokes it on this object's handle. Incoming calls from Java go through per-method static
 * callbacks: a getter builds and caches a delegate around an n_ method, which finds the managed
 * peer for the Java reference and calls the virtual method, so a managed override runs.
 * ThresholdType and ThresholdClass let each method choose virtual or non-virtual dispatch, and all
 * cached handles and IDs are static and shared by every instance.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal.Statemachine {
	/// <summary>
	/// Delegate for the banner state machine. Its methods are called when the banner enters or leaves the empty, displayed and expanded states, and on the display, expand and close transitions.
	/// </summary>
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/statemachine/BannerStateDelegate", DoNotGenerateAcw=true)]
	public partial class BannerStateDelegate : global::Java.Lang.Object {
		/// <summary>
		/// Cached JNI class handle, filled in by FindClass the first time class_ref is read and
		/// reused afterwards; it starts as IntPtr.Zero.
		/// </summary>
		internal static new IntPtr java_class_handle;
		/// <summary>
		/// Resolves the Java class by its JNI name, passing the cache field by ref so later reads
		/// skip the lookup; method ID lookups and the non-virtual calls all depend on this handle.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/statemachine/BannerStateDelegate", ref java_class_handle);
			}
		}

		/// <summary>
		/// Java class used as the base for non-virtual calls when the instance is a managed
		/// subclass; it must be this class, not the subclass, so the Java implementation of this
		/// class is the one reached.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Compared with GetType() in every method wrapper: equal means the object is exactly this
		/// type, anything else means a managed subclass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (BannerStateDelegate); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether this wrapper takes ownership of the
		/// passed reference or leaves it with the caller.
		/// </summary>
		protected BannerStateDelegate (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Method ID of the Java no-argument constructor, looked up on first construction of this
		/// exact type and reused.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/constructor[@name='BannerStateDelegate' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BannerStateDelegate () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already set means the Java object exists and this managed peer is only
			// being attached to it, so creating another Java object would leave two objects for
			// one peer.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a managed subclass the Java object must be an instance of the subclass's own
				// Java type, so that its overridden methods call back into managed code;
				// CreateInstance builds it from GetType() with the no-argument signature.
				if (GetType () != typeof (BannerStateDelegate)) {
					SetHandle (
							JNIEnv.CreateInstance (GetType (), "()V", null),
							JniHandleOwnership.TransferLocalRef);
					return;
				}

				// The constructor ID is fetched once; TransferLocalRef then hands the new local
				// reference to this wrapper, which takes ownership of it.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.NewObject (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for the Java-to-managed callback of stateBannerDisplayedEntered; null
		/// until the handler getter first runs.
		/// </summary>
		static Delegate cb_stateBannerDisplayedEntered;
#pragma warning disable 0169
		/// <summary>
		/// Named as the third argument of the Register attribute below, so this getter is what
		/// supplies the native callback when a managed subclass overrides the method; it creates
		/// the wrapped delegate once and returns the same one on later calls.
		/// </summary>
		static Delegate GetStateBannerDisplayedEnteredHandler ()
		{
			if (cb_stateBannerDisplayedEntered == null)
				cb_stateBannerDisplayedEntered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBannerDisplayedEntered);
			return cb_stateBannerDisplayedEntered;
		}

		/// <summary>
		/// Entry point for calls made on the Java side: jnienv is unused here and native__this is
		/// the Java object being called.
		/// </summary>
		static void n_StateBannerDisplayedEntered (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer finds or creates the managed peer without taking ownership of the
			// reference, which stays with the caller; the call that follows is virtual, so a
			// subclass override runs.
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateBannerDisplayedEntered ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Java method ID for stateBannerDisplayedEntered, looked up lazily on the first managed
		/// call.
		/// </summary>
		static IntPtr id_stateBannerDisplayedEntered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='stateBannerDisplayedEntered' and count(parameter)=0]"
		[Register ("stateBannerDisplayedEntered", "()V", "GetStateBannerDisplayedEnteredHandler")]
		public virtual unsafe void StateBannerDisplayedEntered ()
		{
			// Looked up against class_ref rather than the runtime type, so the same ID serves both
			// the virtual and the non-virtual call below.
			if (id_stateBannerDisplayedEntered == IntPtr.Zero)
				id_stateBannerDisplayedEntered = JNIEnv.GetMethodID (class_ref, "stateBannerDisplayedEntered", "()V");

			// For this exact type a normal virtual call is made. For a subclass, say one
			// overriding StateEmptyEntered and calling base.StateEmptyEntered(), a virtual call
			// would reach the subclass's Java override, which calls back into the managed override
			// again; the non-virtual call against ThresholdClass runs this class's Java body
			// directly instead.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stateBannerDisplayedEntered);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBannerDisplayedEntered);
		}

		/// <summary>
		/// Callback cache for stateBannerDisplayedExit, built lazily by the getter below in the
		/// same way as the entered callback.
		/// </summary>
		static Delegate cb_stateBannerDisplayedExit;
#pragma warning disable 0169
		static Delegate GetStateBannerDisplayedExitHandler ()
		{
			if (cb_stateBannerDisplayedExit == null)
				cb_stateBannerDisplayedExit = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBannerDisplayedExit);
			return cb_stateBannerDisplayedExit;
		}

		/// <summary>
		/// Java-side entry for stateBannerDisplayedExit; resolves the peer without taking ownership
		/// and dispatches virtually.
		/// </summary>
		static void n_StateBannerDisplayedExit (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateBannerDisplayedExit ();
		}
#pragma warning restore 0169

		static IntPtr id_stateBannerDisplayedExit;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='stateBannerDisplayedExit' and count(parameter)=0]"
		[Register ("stateBannerDisplayedExit", "()V", "GetStateBannerDisplayedExitHandler")]
		public virtual unsafe void StateBannerDisplayedExit ()
		{
			// Same lazy ID lookup and virtual-or-non-virtual choice as
			// StateBannerDisplayedEntered.
			if (id_stateBannerDisplayedExit == IntPtr.Zero)
				id_stateBannerDisplayedExit = JNIEnv.GetMethodID (class_ref, "stateBannerDisplayedExit", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stateBannerDisplayedExit);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBannerDisplayedExit);
		}

		/// <summary>
		/// Callback cache for stateBannerExpandedEntered, null until its handler getter first runs.
		/// </summary>
		static Delegate cb_stateBannerExpandedEntered;
#pragma warning disable 0169
		static Delegate GetStateBannerExpandedEnteredHandler ()
		{
			if (cb_stateBannerExpandedEntered == null)
				cb_stateBannerExpandedEntered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBannerExpandedEntered);
			return cb_stateBannerExpandedEntered;
		}

		/// <summary>
		/// Java-side entry for stateBannerExpandedEntered; the managed call that follows is
		/// virtual.
		/// </summary>
		static void n_StateBannerExpandedEntered (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateBannerExpandedEntered ();
		}
#pragma warning restore 0169

		static IntPtr id_stateBannerExpandedEntered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='stateBannerExpandedEntered' and count(parameter)=0]"
		[Register ("stateBannerExpandedEntered", "()V", "GetStateBannerExpandedEnteredHandler")]
		public virtual unsafe void StateBannerExpandedEntered ()
		{
			// Same lazy ID lookup and dispatch choice as the other wrappers; only the Java method
			// name differs.
			if (id_stateBannerExpandedEntered == IntPtr.Zero)
				id_stateBannerExpandedEntered = JNIEnv.GetMethodID (class_ref, "stateBannerExpandedEntered", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stateBannerExpandedEntered);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBannerExpandedEntered);
		}

		/// <summary>
		/// Callback cache for stateBannerExpandedExit, filled once by its getter.
		/// </summary>
		static Delegate cb_stateBannerExpandedExit;
#pragma warning disable 0169
		static Delegate GetStateBannerExpandedExitHandler ()
		{
			if (cb_stateBannerExpandedExit == null)
				cb_stateBannerExpandedExit = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateBannerExpandedExit);
			return cb_stateBannerExpandedExit;
		}

		/// <summary>
		/// Java-side entry for stateBannerExpandedExit, resolving the peer without ownership
		/// transfer.
		/// </summary>
		static void n_StateBannerExpandedExit (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateBannerExpandedExit ();
		}
#pragma warning restore 0169

		static IntPtr id_stateBannerExpandedExit;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='stateBannerExpandedExit' and count(parameter)=0]"
		[Register ("stateBannerExpandedExit", "()V", "GetStateBannerExpandedExitHandler")]
		public virtual unsafe void StateBannerExpandedExit ()
		{
			// ID cached on first call; the type check below picks the dispatch mode.
			if (id_stateBannerExpandedExit == IntPtr.Zero)
				id_stateBannerExpandedExit = JNIEnv.GetMethodID (class_ref, "stateBannerExpandedExit", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stateBannerExpandedExit);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateBannerExpandedExit);
		}

		/// <summary>
		/// Callback cache for stateEmptyEntered, filled once by its getter.
		/// </summary>
		static Delegate cb_stateEmptyEntered;
#pragma warning disable 0169
		static Delegate GetStateEmptyEnteredHandler ()
		{
			if (cb_stateEmptyEntered == null)
				cb_stateEmptyEntered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateEmptyEntered);
			return cb_stateEmptyEntered;
		}

		/// <summary>
		/// Java-side entry for stateEmptyEntered, dispatching to any managed override.
		/// </summary>
		static void n_StateEmptyEntered (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateEmptyEntered ();
		}
#pragma warning restore 0169

		static IntPtr id_stateEmptyEntered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='stateEmptyEntered' and count(parameter)=0]"
		[Register ("stateEmptyEntered", "()V", "GetStateEmptyEnteredHandler")]
		public virtual unsafe void StateEmptyEntered ()
		{
			// Same lazy lookup and dispatch pattern, for stateEmptyEntered.
			if (id_stateEmptyEntered == IntPtr.Zero)
				id_stateEmptyEntered = JNIEnv.GetMethodID (class_ref, "stateEmptyEntered", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stateEmptyEntered);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateEmptyEntered);
		}

		/// <summary>
		/// Callback cache for stateEmptyExit, filled once by its getter.
		/// </summary>
		static Delegate cb_stateEmptyExit;
#pragma warning disable 0169
		static Delegate GetStateEmptyExitHandler ()
		{
			if (cb_stateEmptyExit == null)
				cb_stateEmptyExit = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StateEmptyExit);
			return cb_stateEmptyExit;
		}

		/// <summary>
		/// Java-side entry for stateEmptyExit, dispatching to any managed override.
		/// </summary>
		static void n_StateEmptyExit (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.StateEmptyExit ();
		}
#pragma warning restore 0169

		static IntPtr id_stateEmptyExit;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='stateEmptyExit' and count(parameter)=0]"
		[Register ("stateEmptyExit", "()V", "GetStateEmptyExitHandler")]
		public virtual unsafe void StateEmptyExit ()
		{
			// Same lazy lookup and dispatch pattern, for stateEmptyExit.
			if (id_stateEmptyExit == IntPtr.Zero)
				id_stateEmptyExit = JNIEnv.GetMethodID (class_ref, "stateEmptyExit", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stateEmptyExit);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_stateEmptyExit);
		}

		/// <summary>
		/// Callback cache for transitionCloseNoOrmmaTriggered, filled once by its getter.
		/// </summary>
		static Delegate cb_transitionCloseNoOrmmaTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionCloseNoOrmmaTriggeredHandler ()
		{
			if (cb_transitionCloseNoOrmmaTriggered == null)
				cb_transitionCloseNoOrmmaTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionCloseNoOrmmaTriggered);
			return cb_transitionCloseNoOrmmaTriggered;
		}

		/// <summary>
		/// Java-side entry for transitionCloseNoOrmmaTriggered, dispatching to any managed
		/// override.
		/// </summary>
		static void n_TransitionCloseNoOrmmaTriggered (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionCloseNoOrmmaTriggered ();
		}
#pragma warning restore 0169

		static IntPtr id_transitionCloseNoOrmmaTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='transitionCloseNoOrmmaTriggered' and count(parameter)=0]"
		[Register ("transitionCloseNoOrmmaTriggered", "()V", "GetTransitionCloseNoOrmmaTriggeredHandler")]
		public virtual unsafe void TransitionCloseNoOrmmaTriggered ()
		{
			// Same lazy lookup and dispatch pattern, for transitionCloseNoOrmmaTriggered.
			if (id_transitionCloseNoOrmmaTriggered == IntPtr.Zero)
				id_transitionCloseNoOrmmaTriggered = JNIEnv.GetMethodID (class_ref, "transitionCloseNoOrmmaTriggered", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_transitionCloseNoOrmmaTriggered);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionCloseNoOrmmaTriggered);
		}

		/// <summary>
		/// Callback cache for transitionCloseOrmmaTriggered, filled once by its getter.
		/// </summary>
		static Delegate cb_transitionCloseOrmmaTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionCloseOrmmaTriggeredHandler ()
		{
			if (cb_transitionCloseOrmmaTriggered == null)
				cb_transitionCloseOrmmaTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionCloseOrmmaTriggered);
			return cb_transitionCloseOrmmaTriggered;
		}

		/// <summary>
		/// Java-side entry for transitionCloseOrmmaTriggered, dispatching to any managed override.
		/// </summary>
		static void n_TransitionCloseOrmmaTriggered (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionCloseOrmmaTriggered ();
		}
#pragma warning restore 0169

		static IntPtr id_transitionCloseOrmmaTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='transitionCloseOrmmaTriggered' and count(parameter)=0]"
		[Register ("transitionCloseOrmmaTriggered", "()V", "GetTransitionCloseOrmmaTriggeredHandler")]
		public virtual unsafe void TransitionCloseOrmmaTriggered ()
		{
			// Same lazy lookup and dispatch pattern, for transitionCloseOrmmaTriggered.
			if (id_transitionCloseOrmmaTriggered == IntPtr.Zero)
				id_transitionCloseOrmmaTriggered = JNIEnv.GetMethodID (class_ref, "transitionCloseOrmmaTriggered", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_transitionCloseOrmmaTriggered);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionCloseOrmmaTriggered);
		}

		/// <summary>
		/// Callback cache for transitionDisplayBannerTriggered, filled once by its getter.
		/// </summary>
		static Delegate cb_transitionDisplayBannerTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionDisplayBannerTriggeredHandler ()
		{
			if (cb_transitionDisplayBannerTriggered == null)
				cb_transitionDisplayBannerTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionDisplayBannerTriggered);
			return cb_transitionDisplayBannerTriggered;
		}

		/// <summary>
		/// Java-side entry for transitionDisplayBannerTriggered, dispatching to any managed
		/// override.
		/// </summary>
		static void n_TransitionDisplayBannerTriggered (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionDisplayBannerTriggered ();
		}
#pragma warning restore 0169

		static IntPtr id_transitionDisplayBannerTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='transitionDisplayBannerTriggered' and count(parameter)=0]"
		[Register ("transitionDisplayBannerTriggered", "()V", "GetTransitionDisplayBannerTriggeredHandler")]
		public virtual unsafe void TransitionDisplayBannerTriggered ()
		{
			// Same lazy lookup and dispatch pattern, for transitionDisplayBannerTriggered.
			if (id_transitionDisplayBannerTriggered == IntPtr.Zero)
				id_transitionDisplayBannerTriggered = JNIEnv.GetMethodID (class_ref, "transitionDisplayBannerTriggered", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_transitionDisplayBannerTriggered);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionDisplayBannerTriggered);
		}

		/// <summary>
		/// Callback cache for transitionExpandBannerTriggered, filled once by its getter.
		/// </summary>
		static Delegate cb_transitionExpandBannerTriggered;
#pragma warning disable 0169
		static Delegate GetTransitionExpandBannerTriggeredHandler ()
		{
			if (cb_transitionExpandBannerTriggered == null)
				cb_transitionExpandBannerTriggered = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TransitionExpandBannerTriggered);
			return cb_transitionExpandBannerTriggered;
		}

		/// <summary>
		/// Java-side entry for transitionExpandBannerTriggered, dispatching to any managed
		/// override.
		/// </summary>
		static void n_TransitionExpandBannerTriggered (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.Statemachine.BannerStateDelegate> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.TransitionExpandBannerTriggered ();
		}
#pragma warning restore 0169

		static IntPtr id_transitionExpandBannerTriggered;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal.statemachine']/class[@name='BannerStateDelegate']/method[@name='transitionExpandBannerTriggered' and count(parameter)=0]"
		[Register ("transitionExpandBannerTriggered", "()V", "GetTransitionExpandBannerTriggeredHandler")]
		public virtual unsafe void TransitionExpandBannerTriggered ()
		{
			// Same lazy lookup and dispatch pattern, for transitionExpandBannerTriggered; a
			// subclass calling the base method gets the non-virtual path.
			if (id_transitionExpandBannerTriggered == IntPtr.Zero)
				id_transitionExpandBannerTriggered = JNIEnv.GetMethodID (class_ref, "transitionExpandBannerTriggered", "()V");

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_transitionExpandBannerTriggered);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_transitionExpandBannerTriggered);
		}

	}
}
