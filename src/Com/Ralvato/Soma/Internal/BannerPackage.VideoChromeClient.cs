/*
 * Binds two Java chrome-client classes nested in BannerPackage. VideoChromeClient derives from the
 * platform WebChromeClient and exposes closeVideo. VideoChromeClientImpl extends it and also
 * serves as the media player's completion and error listener. Each bound method works in two
 * directions: the public method calls into Java, and a static n_ method, reached through a cached
 * delegate from its handler getter, carries a call from Java into a managed override. Each class
 * keeps its own class reference and method IDs, resolves them lazily on first use, and uses its
 * threshold type to choose between a virtual and a nonvirtual Java call.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal
{
	public partial class BannerPackage : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoChromeClient']"
		[global::Android.Runtime.Register("com/ralvato/soma/internal/BannerPackage$VideoChromeClient", DoNotGenerateAcw=true)]
		public class VideoChromeClient : global::Android.Webkit.WebChromeClient {
			/// <summary>
			/// Filled by FindClass on the first access to class_ref and reused afterwards. It hides
			/// the base type's field of the same name.
			/// </summary>
			internal new static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/BannerPackage$VideoChromeClient", ref java_class_handle);
				}
			}

			/// <summary>
			/// The Java class this wrapper binds. It is the target of nonvirtual calls when the
			/// object is a managed subclass.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (BannerPackage.VideoChromeClient); }
			}

			/// <summary>
			/// Called by the runtime to wrap an existing Java object. No constructor in this class
			/// creates a new Java object.
			/// </summary>
			protected VideoChromeClient (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static Delegate cb_closeVideo;
#pragma warning disable 0169
			/// <summary>
			/// Named in the Register attribute on CloseVideo. The runtime calls it when a managed
			/// subclass registers its native methods, and the delegate is built only once.
			/// </summary>
			static Delegate GetCloseVideoHandler ()
			{
				if (cb_closeVideo == null)
					cb_closeVideo = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CloseVideo);
				return cb_closeVideo;
			}

			/// <summary>
			/// Entry point for Java's closeVideo on a managed subclass. It finds the managed
			/// wrapper for the Java this reference and calls that wrapper's CloseVideo override.
			/// </summary>
			static void n_CloseVideo (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClient __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClient> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.CloseVideo ();
			}
#pragma warning restore 0169

			static IntPtr id_closeVideo;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoChromeClient']/method[@name='closeVideo' and count(parameter)=0]"
			[Register ("closeVideo", "()V", "GetCloseVideoHandler")]
			public virtual unsafe void CloseVideo ()
			{
				if (id_closeVideo == IntPtr.Zero)
					id_closeVideo = JNIEnv.GetMethodID (class_ref, "closeVideo", "()V");

				// An exact VideoChromeClient calls Java virtually. A managed subclass calls this
				// class's Java method nonvirtually, so a base call from inside an override does
				// not loop back to the override.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_closeVideo);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_closeVideo);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoChromeClientImpl']"
		[global::Android.Runtime.Register("com/ralvato/soma/internal/BannerPackage$VideoChromeClientImpl", DoNotGenerateAcw=true)]
		public class VideoChromeClientImpl : global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClient, global::Android.Media.MediaPlayer.IOnCompletionListener, global::Android.Media.MediaPlayer.IOnErrorListener {
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// Hides the base class_ref so that this type's method IDs are looked up on the Impl
			/// class.
			/// </summary>
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/BannerPackage$VideoChromeClientImpl", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (BannerPackage.VideoChromeClientImpl); }
			}

			protected VideoChromeClientImpl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static Delegate cb_closeVideo;
#pragma warning disable 0169
			static Delegate GetCloseVideoHandler ()
			{
				if (cb_closeVideo == null)
					cb_closeVideo = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CloseVideo);
				return cb_closeVideo;
			}

			static void n_CloseVideo (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClientImpl __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClientImpl> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.CloseVideo ();
			}
#pragma warning restore 0169

			/// <summary>
			/// Kept separate from the base class's id_closeVideo because it is resolved against the
			/// Impl class.
			/// </summary>
			static IntPtr id_closeVideo;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoChromeClientImpl']/method[@name='closeVideo' and count(parameter)=0]"
			[Register ("closeVideo", "()V", "GetCloseVideoHandler")]
			public override unsafe void CloseVideo ()
			{
				if (id_closeVideo == IntPtr.Zero)
					id_closeVideo = JNIEnv.GetMethodID (class_ref, "closeVideo", "()V");

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_closeVideo);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_closeVideo);
			}

			static Delegate cb_onCompletion_Landroid_media_MediaPlayer_;
#pragma warning disable 0169
			static Delegate GetOnCompletion_Landroid_media_MediaPlayer_Handler ()
			{
				if (cb_onCompletion_Landroid_media_MediaPlayer_ == null)
					cb_onCompletion_Landroid_media_MediaPlayer_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnCompletion_Landroid_media_MediaPlayer_);
				return cb_onCompletion_Landroid_media_MediaPlayer_;
			}

			static void n_OnCompletion_Landroid_media_MediaPlayer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClientImpl __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClientImpl> (native__this, JniHandleOwnership.DoNotTransfer);
				// The MediaPlayer arrives as a reference owned by the calling Java frame, so its
				// wrapper is created without taking ownership.
				global::Android.Media.MediaPlayer p0 = global::Java.Lang.Object.GetObject<global::Android.Media.MediaPlayer> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnCompletion (p0);
			}
#pragma warning restore 0169

			static IntPtr id_onCompletion_Landroid_media_MediaPlayer_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoChromeClientImpl']/method[@name='onCompletion' and count(parameter)=1 and parameter[1][@type='android.media.MediaPlayer']]"
			[Register ("onCompletion", "(Landroid/media/MediaPlayer;)V", "GetOnCompletion_Landroid_media_MediaPlayer_Handler")]
			public virtual unsafe void OnCompletion (global::Android.Media.MediaPlayer p0)
			{
				// Resolved once against the Impl class. Later calls reuse the cached ID.
				if (id_onCompletion_Landroid_media_MediaPlayer_ == IntPtr.Zero)
					id_onCompletion_Landroid_media_MediaPlayer_ = JNIEnv.GetMethodID (class_ref, "onCompletion", "(Landroid/media/MediaPlayer;)V");

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onCompletion_Landroid_media_MediaPlayer_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onCompletion_Landroid_media_MediaPlayer_, new JValue (p0));
			}

			static Delegate cb_onError_Landroid_media_MediaPlayer_II;
#pragma warning disable 0169
			static Delegate GetOnError_Landroid_media_MediaPlayer_IIHandler ()
			{
				if (cb_onError_Landroid_media_MediaPlayer_II == null)
					cb_onError_Landroid_media_MediaPlayer_II = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, int, bool>) n_OnError_Landroid_media_MediaPlayer_II);
				return cb_onError_Landroid_media_MediaPlayer_II;
			}

			static bool n_OnError_Landroid_media_MediaPlayer_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1, int p2)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClientImpl __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoChromeClientImpl> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Media.MediaPlayer p0 = global::Java.Lang.Object.GetObject<global::Android.Media.MediaPlayer> (native_p0, JniHandleOwnership.DoNotTransfer);
				// The Java int error code is cast straight to MediaError. The extra int p2 is
				// passed through unchanged.
				global::Android.Media.MediaError p1 = (global::Android.Media.MediaError) native_p1;
				// The override's bool result goes back to Java unchanged as the return value of
				// onError.
				bool __ret = __this.OnError (p0, p1, p2);
				return __ret;
			}
#pragma warning restore 0169

			static IntPtr id_onError_Landroid_media_MediaPlayer_II;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoChromeClientImpl']/method[@name='onError' and count(parameter)=3 and parameter[1][@type='android.media.MediaPlayer'] and parameter[2][@type='android.media.MediaError'] and parameter[3][@type='int']]"
			[Register ("onError", "(Landroid/media/MediaPlayer;II)Z", "GetOnError_Landroid_media_MediaPlayer_IIHandler")]
			public virtual unsafe bool OnError (global::Android.Media.MediaPlayer p0, global::Android.Media.MediaError p1, int p2)
			{
				if (id_onError_Landroid_media_MediaPlayer_II == IntPtr.Zero)
					id_onError_Landroid_media_MediaPlayer_II = JNIEnv.GetMethodID (class_ref, "onError", "(Landroid/media/MediaPlayer;II)Z");
				bool __ret;
				// Makes the same virtual or nonvirtual choice as CloseVideo. The MediaError value
				// is turned back into an int so the arguments match the
				// (Landroid/media/MediaPlayer;II)Z signature.
				if (GetType () == ThresholdType)
					__ret = JNIEnv.CallBooleanMethod  (Handle, id_onError_Landroid_media_MediaPlayer_II, new JValue (p0), new JValue ((int) p1), new JValue (p2));
				else
					__ret = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_onError_Landroid_media_MediaPlayer_II, new JValue (p0), new JValue ((int) p1), new JValue (p2));
				return __ret;
			}
		}
	}
}
