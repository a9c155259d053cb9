/*
 * Binds a Java class nested in BannerPackage that listens for media-player completion and errors
 * and exposes closeVideo and startVideo. Every method has two paths. The outgoing path is a public
 * virtual method that calls Java through a lazily cached method ID. The incoming path is a static
 * n_ method that Java reaches through a cached delegate when a managed subclass overrides the
 * method. The class reference and all IDs are static, so every instance shares them, and the first
 * use of each resolves it.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal
{
	public partial class BannerPackage : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoSubView']"
		[global::Android.Runtime.Register("com/ralvato/soma/internal/BannerPackage$VideoSubView", DoNotGenerateAcw=true)]
		public class VideoSubView : global::Java.Lang.Object, global::Android.Media.MediaPlayer.IOnCompletionListener, global::Android.Media.MediaPlayer.IOnErrorListener {
			/// <summary>
			/// Set by FindClass on the first access to class_ref. It hides the field of the same
			/// name in Java.Lang.Object.
			/// </summary>
			internal new static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/BannerPackage$VideoSubView", ref java_class_handle);
				}
			}

			/// <summary>
			/// Together with ThresholdType, this decides dispatch: when GetType() equals
			/// ThresholdType the call is virtual, otherwise it is made nonvirtually on this class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (BannerPackage.VideoSubView); }
			}

			/// <summary>
			/// Wraps an existing Java object for the runtime. There is no constructor here that
			/// creates a Java instance.
			/// </summary>
			protected VideoSubView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static Delegate cb_closeVideo;
#pragma warning disable 0169
			/// <summary>
			/// Returned to the runtime for the closeVideo registration. Building the delegate once
			/// keeps a single instance alive for Java to call.
			/// </summary>
			static Delegate GetCloseVideoHandler ()
			{
				if (cb_closeVideo == null)
					cb_closeVideo = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CloseVideo);
				return cb_closeVideo;
			}

			static void n_CloseVideo (IntPtr jnienv, IntPtr native__this)
			{
				// The this reference belongs to the Java caller, so the managed wrapper is looked
				// up without taking ownership of it.
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.CloseVideo ();
			}
#pragma warning restore 0169

			static IntPtr id_closeVideo;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoSubView']/method[@name='closeVideo' and count(parameter)=0]"
			[Register ("closeVideo", "()V", "GetCloseVideoHandler")]
			public virtual unsafe void CloseVideo ()
			{
				if (id_closeVideo == IntPtr.Zero)
					id_closeVideo = JNIEnv.GetMethodID (class_ref, "closeVideo", "()V");

				// For a managed subclass the call is nonvirtual, so a base call from an override
				// reaches this Java class's method instead of recursing.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_closeVideo);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_closeVideo);
			}

			static Delegate cb_onCompletion_Landroid_media_MediaPlayer_;
#pragma warning disable 0169
			static Delegate GetOnCompletion_Landroid_media_MediaPlayer_Handler ()
			{
				// Created on first request only. Later registrations get the same cached delegate.
				if (cb_onCompletion_Landroid_media_MediaPlayer_ == null)
					cb_onCompletion_Landroid_media_MediaPlayer_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnCompletion_Landroid_media_MediaPlayer_);
				return cb_onCompletion_Landroid_media_MediaPlayer_;
			}

			static void n_OnCompletion_Landroid_media_MediaPlayer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Media.MediaPlayer p0 = global::Java.Lang.Object.GetObject<global::Android.Media.MediaPlayer> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.OnCompletion (p0);
			}
#pragma warning restore 0169

			static IntPtr id_onCompletion_Landroid_media_MediaPlayer_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoSubView']/method[@name='onCompletion' and count(parameter)=1 and parameter[1][@type='android.media.MediaPlayer']]"
			[Register ("onCompletion", "(Landroid/media/MediaPlayer;)V", "GetOnCompletion_Landroid_media_MediaPlayer_Handler")]
			public virtual unsafe void OnCompletion (global::Android.Media.MediaPlayer p0)
			{
				// A zero ID means the method has not been looked up yet. After the first call the
				// ID is reused.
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

			/// <summary>
			/// Entry from Java's onError. The int error code is cast to MediaError, the extra int
			/// is passed as is, and the managed result is returned to Java.
			/// </summary>
			static bool n_OnError_Landroid_media_MediaPlayer_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1, int p2)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Media.MediaPlayer p0 = global::Java.Lang.Object.GetObject<global::Android.Media.MediaPlayer> (native_p0, JniHandleOwnership.DoNotTransfer);
				global::Android.Media.MediaError p1 = (global::Android.Media.MediaError) native_p1;
				bool __ret = __this.OnError (p0, p1, p2);
				return __ret;
			}
#pragma warning restore 0169

			static IntPtr id_onError_Landroid_media_MediaPlayer_II;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoSubView']/method[@name='onError' and count(parameter)=3 and parameter[1][@type='android.media.MediaPlayer'] and parameter[2][@type='android.media.MediaError'] and parameter[3][@type='int']]"
			[Register ("onError", "(Landroid/media/MediaPlayer;II)Z", "GetOnError_Landroid_media_MediaPlayer_IIHandler")]
			public virtual unsafe bool OnError (global::Android.Media.MediaPlayer p0, global::Android.Media.MediaError p1, int p2)
			{
				if (id_onError_Landroid_media_MediaPlayer_II == IntPtr.Zero)
					id_onError_Landroid_media_MediaPlayer_II = JNIEnv.GetMethodID (class_ref, "onError", "(Landroid/media/MediaPlayer;II)Z");
				bool __ret;
				// The MediaError is converted back to an int before the call so the JNI arguments
				// match the two-int signature.
				if (GetType () == ThresholdType)
					__ret = JNIEnv.CallBooleanMethod  (Handle, id_onError_Landroid_media_MediaPlayer_II, new JValue (p0), new JValue ((int) p1), new JValue (p2));
				else
					__ret = JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_onError_Landroid_media_MediaPlayer_II, new JValue (p0), new JValue ((int) p1), new JValue (p2));
				return __ret;
			}

			static Delegate cb_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
			/// <summary>
			/// Named in StartVideo's Register attribute. The delegate takes five pointers: the JNI
			/// environment, this, and the three arguments.
			/// </summary>
			static Delegate GetStartVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_Handler ()
			{
				if (cb_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_ == null)
					cb_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_StartVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_);
				return cb_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_;
			}

			/// <summary>
			/// Entry from Java's startVideo. The View becomes a managed wrapper and both Java
			/// strings are copied into managed strings, all without taking ownership of the
			/// caller's references.
			/// </summary>
			static void n_StartVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.VideoSubView> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
				// GetString copies the Java string's characters. DoNotTransfer leaves the caller's
				// local reference untouched.
				string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
				string p2 = JNIEnv.GetString (native_p2, JniHandleOwnership.DoNotTransfer);
				__this.StartVideo (p0, p1, p2);
			}
#pragma warning restore 0169

			static IntPtr id_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.VideoSubView']/method[@name='startVideo' and count(parameter)=3 and parameter[1][@type='android.view.View'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
			[Register ("startVideo", "(Landroid/view/View;Ljava/lang/String;Ljava/lang/String;)V", "GetStartVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_Handler")]
			public virtual unsafe void StartVideo (global::Android.Views.View p0, string p1, string p2)
			{
				if (id_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
					id_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "startVideo", "(Landroid/view/View;Ljava/lang/String;Ljava/lang/String;)V");
				// Each managed string is copied into a new Java string held as a local reference,
				// because JNI calls take object references rather than managed strings.
				IntPtr native_p1 = JNIEnv.NewString (p1);
				IntPtr native_p2 = JNIEnv.NewString (p2);
				// The View is passed by its existing handle, while the two strings go in as the
				// new local references made above.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_, new JValue (p0), new JValue (native_p1), new JValue (native_p2));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_startVideo_Landroid_view_View_Ljava_lang_String_Ljava_lang_String_, new JValue (p0), new JValue (native_p1), new JValue (native_p2));
				// The two local references made above are released once the call returns, so they
				// do not build up in the current JNI frame. The View needs no release because no
				// new reference was made for it.
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
			}

		}
	}
}
