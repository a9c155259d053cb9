/*
 * Exposes the Java class com.google.ads.internal.ActivationOverlay to C# as a subclass of the
 * AdWebView wrapper, forwarding every call across JNI. Each Java method is bound with three
 * pieces: a cached JNI method ID, a public virtual C# method that invokes the Java method through
 * that ID, and a static handler delegate plus marshalling method that let Java call back into a
 * managed override. The class handle, method IDs and delegates are static, so they are filled once
 * and shared by every instance. Calls need a live Java peer behind Handle.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads.Internal {
	
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads.internal']/class[@name='ActivationOverlay']"
	[global::Android.Runtime.Register("com/google/ads/internal/ActivationOverlay", DoNotGenerateAcw=true)]
	public class ActivationOverlay : global::Com.Google.Ads.Internal.AdWebView {
		
		/// <summary>
		/// Holds the Java class reference once JNIEnv.FindClass has resolved it; stays IntPtr.Zero
		/// until class_ref is first read, and hides the AdWebView field of the same name.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				// FindClass looks up the class only while the ref field is still unset, then keeps
				// returning the stored handle.
				return JNIEnv.FindClass ("com/google/ads/internal/ActivationOverlay", ref java_class_handle);
			}
		}
		
		/// <summary>
		/// Java class used for nonvirtual calls when this object is a managed subclass instance.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// The exact managed type whose instances can use ordinary virtual Java dispatch; each
		/// wrapper compares GetType() against it.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (ActivationOverlay); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer decides whether this wrapper takes over the JNI
		/// reference or leaves it with the caller.
		/// </summary>
		protected ActivationOverlay (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Handler delegate for Java calls to a(), built on first request and kept so the same
		/// delegate is reused.
		/// </summary>
		static Delegate cb_a;
		static IntPtr id_a;
		/// <summary>
		/// Named in the Register attribute on A, so the runtime calls it when a managed subclass
		/// overrides A and its Java peer needs a native entry point.
		/// </summary>
		static Delegate GetAHandler ()
		{
			if (cb_a == null)
				cb_a = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_A);
			return cb_a;
		}
		
		/// <summary>
		/// Entry point invoked from Java; jnienv is unused and native__this is the Java object
		/// whose managed wrapper receives the call.
		/// </summary>
		static bool n_A (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer leaves ownership of native__this with the JNI caller, so the wrapper
			// lookup does not release that reference.
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.A ();
		}
		
		/// <summary>
		/// Binds to Java method a with signature ()Z, meaning no arguments and a boolean result,
		/// and names GetAHandler as its callback connector.
		/// </summary>
		[global::Android.Runtime.Register ("a", "()Z", "GetAHandler")]
		public virtual unsafe bool A ()
		{
			// The method ID is resolved on the first call and reused after, since it stays the
			// same for the class.
			if (id_a == IntPtr.Zero)
				id_a = JNIEnv.GetMethodID (class_ref, "a", "()Z");
			// An exact ActivationOverlay uses normal virtual dispatch; a managed subclass calls
			// the Java implementation nonvirtually, so a C# override that calls base.A() runs
			// Java's a() instead of being routed back into itself.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_a);
			else
 				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_a);
		}

		/// <summary>
		/// Same pattern as for a(): a cached handler and a method ID for Java method b.
		/// </summary>
		static Delegate cb_b;
		static IntPtr id_b;
		static Delegate GetBHandler ()
		{
			if (cb_b == null)
				cb_b = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_B);
			return cb_b;
		}
		
		static bool n_B (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.B ();
		}
		
		[global::Android.Runtime.Register ("b", "()Z", "GetBHandler")]
		public virtual unsafe bool B ()
		{
			if (id_b == IntPtr.Zero)
				id_b = JNIEnv.GetMethodID (class_ref, "b", "()Z");
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_b);
			else
 				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_b);
		}

		/// <summary>
		/// Java method c returns a Java int (signature ()I), so the delegate and native method use
		/// int rather than bool.
		/// </summary>
		static Delegate cb_c;
		static IntPtr id_c;
		static Delegate GetCHandler ()
		{
			if (cb_c == null)
				cb_c = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_C);
			return cb_c;
		}
		
		/// <summary>
		/// Returns the managed override's int result to the Java caller of c().
		/// </summary>
		static int n_C (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.C ();
		}
		
		[global::Android.Runtime.Register ("c", "()I", "GetCHandler")]
		public virtual unsafe int C ()
		{
			if (id_c == IntPtr.Zero)
				id_c = JNIEnv.GetMethodID (class_ref, "c", "()I");
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod  (Handle, id_c);
			else
 				return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, id_c);
		}

		/// <summary>
		/// Cached handler and method ID for Java method d, which also returns an int.
		/// </summary>
		static Delegate cb_d;
		static IntPtr id_d;
		static Delegate GetDHandler ()
		{
			if (cb_d == null)
				cb_d = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_D);
			return cb_d;
		}
		
		static int n_D (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.D ();
		}
		
		[global::Android.Runtime.Register ("d", "()I", "GetDHandler")]
		public virtual unsafe int D ()
		{
			if (id_d == IntPtr.Zero)
				id_d = JNIEnv.GetMethodID (class_ref, "d", "()I");
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod  (Handle, id_d);
			else
 				return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, id_d);
		}

		/// <summary>
		/// Binding for setOverlayActivated(boolean); it returns nothing, so the handler delegate is
		/// an Action rather than a Func.
		/// </summary>
		static Delegate cb_setOverlayActivated_Z;
		static IntPtr id_setOverlayActivated_Z;
		static Delegate GetSetOverlayActivated_ZHandler ()
		{
			if (cb_setOverlayActivated_Z == null)
				cb_setOverlayActivated_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetOverlayActivated_Z);
			return cb_setOverlayActivated_Z;
		}
		
		/// <summary>
		/// p0 carries the boolean argument passed by Java and is handed on unchanged to the managed
		/// override.
		/// </summary>
		static void n_SetOverlayActivated_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetOverlayActivated (p0);
		}
		
		[global::Android.Runtime.Register ("setOverlayActivated", "(Z)V", "GetSetOverlayActivated_ZHandler")]
		public virtual unsafe void SetOverlayActivated (bool p0)
		{
			if (id_setOverlayActivated_Z == IntPtr.Zero)
				id_setOverlayActivated_Z = JNIEnv.GetMethodID (class_ref, "setOverlayActivated", "(Z)V");
			// The argument is packed into a JValue because JNI takes call arguments as an array of
			// jvalue entries.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setOverlayActivated_Z, new JValue (p0));
			else
 				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setOverlayActivated_Z, new JValue (p0));
		}

		/// <summary>
		/// Same pattern for setOverlayEnabled(boolean), with its own cached handler and method ID.
		/// </summary>
		static Delegate cb_setOverlayEnabled_Z;
		static IntPtr id_setOverlayEnabled_Z;
		static Delegate GetSetOverlayEnabled_ZHandler ()
		{
			if (cb_setOverlayEnabled_Z == null)
				cb_setOverlayEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetOverlayEnabled_Z);
			return cb_setOverlayEnabled_Z;
		}
		
		static void n_SetOverlayEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetOverlayEnabled (p0);
		}
		
		[global::Android.Runtime.Register ("setOverlayEnabled", "(Z)V", "GetSetOverlayEnabled_ZHandler")]
		public virtual unsafe void SetOverlayEnabled (bool p0)
		{
			if (id_setOverlayEnabled_Z == IntPtr.Zero)
				id_setOverlayEnabled_Z = JNIEnv.GetMethodID (class_ref, "setOverlayEnabled", "(Z)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setOverlayEnabled_Z, new JValue (p0));
			else
 				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setOverlayEnabled_Z, new JValue (p0));
		}

		/// <summary>
		/// Binding for setXPosition(int); signature (I)V takes one Java int and returns void.
		/// </summary>
		static Delegate cb_setXPosition_I;
		static IntPtr id_setXPosition_I;
		static Delegate GetSetXPosition_IHandler ()
		{
			if (cb_setXPosition_I == null)
				cb_setXPosition_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetXPosition_I);
			return cb_setXPosition_I;
		}
		
		static void n_SetXPosition_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetXPosition (p0);
		}
		
		/// <summary>
		/// p0 crosses to Java as a 32-bit int with no range check on the C# side.
		/// </summary>
		[global::Android.Runtime.Register ("setXPosition", "(I)V", "GetSetXPosition_IHandler")]
		public virtual unsafe void SetXPosition (int p0)
		{
			if (id_setXPosition_I == IntPtr.Zero)
				id_setXPosition_I = JNIEnv.GetMethodID (class_ref, "setXPosition", "(I)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setXPosition_I, new JValue (p0));
			else
 				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setXPosition_I, new JValue (p0));
		}
		
		/// <summary>
		/// Binding for setYPosition(int), matching setXPosition apart from the Java method name.
		/// </summary>
		static Delegate cb_setYPosition_I;
		static IntPtr id_setYPosition_I;
		static Delegate GetSetYPosition_IHandler ()
		{
			if (cb_setYPosition_I == null)
				cb_setYPosition_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetYPosition_I);
			return cb_setYPosition_I;
		}
		
		static void n_SetYPosition_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Google.Ads.Internal.ActivationOverlay __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.Internal.ActivationOverlay> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetYPosition (p0);
		}
		
		[global::Android.Runtime.Register ("setYPosition", "(I)V", "GetSetYPosition_IHandler")]
		public virtual unsafe void SetYPosition (int p0)
		{
			if (id_setYPosition_I == IntPtr.Zero)
				id_setYPosition_I = JNIEnv.GetMethodID (class_ref, "setYPosition", "(I)V");
			// Same virtual or nonvirtual choice as the other wrappers, passing the y value as a
			// single JValue.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setYPosition_I, new JValue (p0));
			else
 				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setYPosition_I, new JValue (p0));
		}
		
	}
}
