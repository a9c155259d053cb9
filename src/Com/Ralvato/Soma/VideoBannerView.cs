/*
 * Wraps a Java video banner view class as a managed BannerView subclass: constructors create the
 * Java peer, virtual methods forward calls to Java through JNI, and static n_ callbacks let Java
 * invoke managed overrides. Method IDs and callback delegates are cached in static fields on first
 * use, and class_ref caches the Java class handle. The VideoPrepared and VideoFinished events
 * share one listener implementor, which is installed through SetVideoListener.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {

	/// <summary>
	/// DoNotGenerateAcw=true means no Java callable wrapper is generated for this type, since its
	/// Java class already exists; managed subclasses still get their own.
	/// </summary>
	[global::Android.Runtime.Register("com/ralvato/soma/VideoBannerView", DoNotGenerateAcw=true)]
	public class VideoBannerView : global::Com.Ralvato.Soma.BannerView {

		/// <summary>
		/// Filled by JNIEnv.FindClass on the first access to class_ref and reused on later
		/// accesses, so the class lookup is done only once.
		/// </summary>
		static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/VideoBannerView", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark the Java/managed boundary for the method wrappers
		/// below; comparing GetType() with ThresholdType decides between virtual and nonvirtual
		/// dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (VideoBannerView); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java instance; transfer says whether this
		/// wrapper takes over the JNI reference.
		/// </summary>
		protected VideoBannerView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Landroid_content_Context_;
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public VideoBannerView (global::Android.Content.Context p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java side created this object and the runtime
			// is attaching the managed peer, so creating another Java instance here would make
			// two.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, CreateInstance builds the subclass's own generated Java
			// class so that Java calls reach its overrides; creating the base Java class would
			// bypass them.
			if (GetType () != typeof (VideoBannerView)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			// The constructor's method ID is looked up once and cached in the static field; zero
			// means it has not been looked up yet.
			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			// TransferLocalRef hands the new local reference to SetHandle, which takes ownership
			// of it.
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_, new JValue (p0)),
					JniHandleOwnership.TransferLocalRef);
		}

		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_;
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public VideoBannerView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same steps as the single-argument constructor, with the AttributeSet added as a
			// second argument on both the CreateInstance and NewObject paths.
			if (Handle != IntPtr.Zero)
				return;

			if (GetType () != typeof (VideoBannerView)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;)V", new JValue (p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;)V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, new JValue (p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
		}

		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I;
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public VideoBannerView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1, int p2)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// As above, with the int passed as a third JValue; the signature string must match in
			// all three places, or the constructor lookup fails.
			if (Handle != IntPtr.Zero)
				return;

			if (GetType () != typeof (VideoBannerView)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", new JValue (p0), new JValue (p1), new JValue (p2)),
						JniHandleOwnership.TransferLocalRef);
				return;
			}

			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I, new JValue (p0), new JValue (p1), new JValue (p2)),
					JniHandleOwnership.TransferLocalRef);
		}

		static IntPtr id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_;

		static Delegate cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_;
		/// <summary>
		/// Returns the delegate Java uses to call into managed code for onVideoFinished; it is
		/// created once and kept in a static field, so it stays alive while Java can still call it.
		/// </summary>
		static Delegate GetOnVideoFinished_Lcom_ralvato_soma_VideoInterface_Handler ()
		{
			if (cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ == null)
				cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnVideoFinished_Lcom_ralvato_soma_VideoInterface_);
			return cb_onVideoFinished_Lcom_ralvato_soma_VideoInterface_;
		}

		/// <summary>
		/// Runs when Java calls onVideoFinished: it resolves the managed peer and the argument from
		/// their handles with DoNotTransfer, since those references belong to the JNI call, then
		/// calls the virtual method so that a subclass override runs.
		/// </summary>
		static void n_OnVideoFinished_Lcom_ralvato_soma_VideoInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.VideoBannerView __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.VideoBannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IVideoInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnVideoFinished (p0);
		}

		[Register ("onVideoFinished", "(Lcom/ralvato/soma/VideoInterface;)V", "GetOnVideoFinished_Lcom_ralvato_soma_VideoInterface_Handler")]
		public virtual void OnVideoFinished (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			// If this object is exactly a VideoBannerView, a normal virtual call lets Java
			// dispatch. For a managed subclass, the nonvirtual call runs the Java VideoBannerView
			// code directly, because a virtual call would reach the subclass's Java wrapper and
			// come back into the managed override, looping when the override calls base.
			if (id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ == IntPtr.Zero)
				id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_ = JNIEnv.GetMethodID (class_ref, "onVideoFinished", "(Lcom/ralvato/soma/VideoInterface;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_onVideoFinished_Lcom_ralvato_soma_VideoInterface_, new JValue (p0));
		}

		static IntPtr id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_;

		static Delegate cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_;
		static Delegate GetOnVideoPrepared_Lcom_ralvato_soma_VideoInterface_Handler ()
		{
			if (cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ == null)
				cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnVideoPrepared_Lcom_ralvato_soma_VideoInterface_);
			return cb_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_;
		}

		/// <summary>
		/// Same pattern as n_OnVideoFinished: wraps the handles without taking ownership and calls
		/// the possibly overridden OnVideoPrepared.
		/// </summary>
		static void n_OnVideoPrepared_Lcom_ralvato_soma_VideoInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.VideoBannerView __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.VideoBannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IVideoInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnVideoPrepared (p0);
		}

		[Register ("onVideoPrepared", "(Lcom/ralvato/soma/VideoInterface;)V", "GetOnVideoPrepared_Lcom_ralvato_soma_VideoInterface_Handler")]
		public virtual void OnVideoPrepared (global::Com.Ralvato.Soma.IVideoInterface p0)
		{
			if (id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ == IntPtr.Zero)
				id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_ = JNIEnv.GetMethodID (class_ref, "onVideoPrepared", "(Lcom/ralvato/soma/VideoInterface;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_onVideoPrepared_Lcom_ralvato_soma_VideoInterface_, new JValue (p0));
		}

		static IntPtr id_setVideoListener_Lcom_ralvato_soma_VideoListener_;

		static Delegate cb_setVideoListener_Lcom_ralvato_soma_VideoListener_;
		static Delegate GetSetVideoListener_Lcom_ralvato_soma_VideoListener_Handler ()
		{
			if (cb_setVideoListener_Lcom_ralvato_soma_VideoListener_ == null)
				cb_setVideoListener_Lcom_ralvato_soma_VideoListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetVideoListener_Lcom_ralvato_soma_VideoListener_);
			return cb_setVideoListener_Lcom_ralvato_soma_VideoListener_;
		}

		static void n_SetVideoListener_Lcom_ralvato_soma_VideoListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Ralvato.Soma.VideoBannerView __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.VideoBannerView> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Ralvato.Soma.IVideoListener p0 = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.IVideoListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoListener (p0);
		}

		[Register ("setVideoListener", "(Lcom/ralvato/soma/VideoListener;)V", "GetSetVideoListener_Lcom_ralvato_soma_VideoListener_Handler")]
		public virtual void SetVideoListener (global::Com.Ralvato.Soma.IVideoListener p0)
		{
			// p0 may be null: the event remove accessors pass null here once no handlers remain.
			if (id_setVideoListener_Lcom_ralvato_soma_VideoListener_ == IntPtr.Zero)
				id_setVideoListener_Lcom_ralvato_soma_VideoListener_ = JNIEnv.GetMethodID (class_ref, "setVideoListener", "(Lcom/ralvato/soma/VideoListener;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setVideoListener_Lcom_ralvato_soma_VideoListener_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, id_setVideoListener_Lcom_ralvato_soma_VideoListener_, new JValue (p0));
		}

		/// <summary>
		/// Shared by both events below, so VideoFinished and VideoPrepared handlers live on one
		/// IVideoListenerImplementor; it is held weakly, so this view alone does not keep the
		/// implementor alive.
		/// </summary>
		WeakReference weak_implementor_SetVideoListener;
		public event EventHandler<VideoFinishedEventArgs> VideoFinished {
			// EventHelper reuses the implementor if the weak reference still holds one; otherwise
			// it creates one with __CreateIVideoListenerImplementor and passes it to
			// SetVideoListener, then adds the handler to OnVideoFinishedHandler.
			add {
				Java.Interop.EventHelper.AddEventHandler<global::Com.Ralvato.Soma.IVideoListener, global::Com.Ralvato.Soma.IVideoListenerImplementor>(
						ref this.weak_implementor_SetVideoListener,
						__CreateIVideoListenerImplementor,
						I => SetVideoListener (I),
						h => h.OnVideoFinishedHandler += value);
			}
			// After the handler is removed, the listener is cleared with SetVideoListener(null)
			// only when __IsEmpty reports no handlers left on the implementor, so unsubscribing
			// from one event keeps the other working.
			remove {
				Java.Interop.EventHelper.RemoveEventHandler<global::Com.Ralvato.Soma.IVideoListener, global::Com.Ralvato.Soma.IVideoListenerImplementor>(
						ref this.weak_implementor_SetVideoListener,
						global::Com.Ralvato.Soma.IVideoListenerImplementor.__IsEmpty,
						I => SetVideoListener (null),
						h => h.OnVideoFinishedHandler -= value);
			}
		}

		/// <summary>
		/// Subscribing here after VideoFinished reuses the same implementor rather than installing
		/// a second listener.
		/// </summary>
		public event EventHandler<VideoPreparedEventArgs> VideoPrepared {
			add {
				Java.Interop.EventHelper.AddEventHandler<global::Com.Ralvato.Soma.IVideoListener, global::Com.Ralvato.Soma.IVideoListenerImplementor>(
						ref this.weak_implementor_SetVideoListener,
						__CreateIVideoListenerImplementor,
						I => SetVideoListener (I),
						h => h.OnVideoPreparedHandler += value);
			}
			remove {
				Java.Interop.EventHelper.RemoveEventHandler<global::Com.Ralvato.Soma.IVideoListener, global::Com.Ralvato.Soma.IVideoListenerImplementor>(
						ref this.weak_implementor_SetVideoListener,
						global::Com.Ralvato.Soma.IVideoListenerImplementor.__IsEmpty,
						I => SetVideoListener (null),
						h => h.OnVideoPreparedHandler -= value);
			}
		}

		IVideoListenerImplementor __CreateIVideoListenerImplementor () {
			return new IVideoListenerImplementor(this);
		}
	}
}
