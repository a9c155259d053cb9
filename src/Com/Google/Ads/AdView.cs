/*
 * Managed peer of the Java AdView. The constructor creates the Java view from an activity, an
 * AdSize and a string. Every other member forwards to one Java method on this view's handle. Each
 * method ID is looked up on first use and kept in a static field, so all views share it. As a
 * RelativeLayout subclass, the peer can be placed in an Android layout like any view.
 */
using System;
using Android.Runtime;
using Android.App;

namespace Com.Google.Ads {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']/class[@name='AdView']"
	/// <summary>
	/// The banner view: a RelativeLayout that loads and shows ads of one size for one publisher.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/ads/AdView", DoNotGenerateAcw=true)]
	public class AdView : global::Android.Widget.RelativeLayout, global::Com.Google.Ads.IAd {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/ads/AdView", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdView); }
		}

		protected AdView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Landroid_app_Activity_Lcom_google_ads_AdSize_Ljava_lang_String_;
		[Register (".ctor", "(Landroid/app/Activity;Lcom/google/ads/AdSize;Ljava/lang/String;)V", "")]
		public unsafe AdView (Activity p0, global::Com.Google.Ads.AdSize p1, string p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If the handle is already set, a Java object already backs this view and no other is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			// The string is the only argument that needs its own JNI reference; the activity and
			// size peers are passed by their existing handles.
			IntPtr native_p2 = JNIEnv.NewString (p2);
			try {
				// A managed subclass of AdView has its own Java type, which CreateInstance finds
				// from GetType and builds with the same constructor signature.
				if (GetType () != typeof (AdView)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.CreateInstance (GetType (), "(Landroid/app/Activity;Lcom/google/ads/AdSize;Ljava/lang/String;)V", new JValue (p0), new JValue (p1), new JValue (native_p2)),
							JniHandleOwnership.TransferLocalRef);
					// Returning here still runs the finally block, so the string reference is
					// freed on both paths.
					return;
				}

				if (id_ctor_Landroid_app_Activity_Lcom_google_ads_AdSize_Ljava_lang_String_ == IntPtr.Zero)
					id_ctor_Landroid_app_Activity_Lcom_google_ads_AdSize_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/app/Activity;Lcom/google/ads/AdSize;Ljava/lang/String;)V");
				SetHandle (
						global::Android.Runtime.JNIEnv.NewObject (class_ref, id_ctor_Landroid_app_Activity_Lcom_google_ads_AdSize_Ljava_lang_String_, new JValue (p0), new JValue (p1), new JValue (native_p2)),
						JniHandleOwnership.TransferLocalRef);
			} finally {
				// Runs even if creating the view throws, so the local string reference never
				// outlives the constructor.
				JNIEnv.DeleteLocalRef (native_p2);
			}
		}

		static IntPtr id_isReady;
		public unsafe bool IsReady {
			[Register ("isReady", "()Z", "")]
			get {
				if (id_isReady == IntPtr.Zero)
					id_isReady = JNIEnv.GetMethodID (class_ref, "isReady", "()Z");
				// Called virtually on the handle, so a Java override of isReady is the one that
				// answers.
				return JNIEnv.CallBooleanMethod (Handle, id_isReady);
			}
		}

		static IntPtr id_destroy;
		/// <summary>
		/// Frees the view's ad resources; call it once the view is taken out of its layout.
		/// </summary>
		[Register ("destroy", "()V", "")]
		public unsafe void Destroy ()
		{
			if (id_destroy == IntPtr.Zero)
				id_destroy = JNIEnv.GetMethodID (class_ref, "destroy", "()V");
			JNIEnv.CallVoidMethod (Handle, id_destroy);
		}

		static IntPtr id_loadAd_Lcom_google_ads_AdRequest_;
		[Register ("loadAd", "(Lcom/google/ads/AdRequest;)V", "")]
		public unsafe void LoadAd (global::Com.Google.Ads.AdRequest p0)
		{
			if (id_loadAd_Lcom_google_ads_AdRequest_ == IntPtr.Zero)
				id_loadAd_Lcom_google_ads_AdRequest_ = JNIEnv.GetMethodID (class_ref, "loadAd", "(Lcom/google/ads/AdRequest;)V");
			JNIEnv.CallVoidMethod (Handle, id_loadAd_Lcom_google_ads_AdRequest_, new JValue (p0));
		}

		static IntPtr id_setAdListener_Lcom_google_ads_AdListener_;
		[Register ("setAdListener", "(Lcom/google/ads/AdListener;)V", "")]
		public unsafe void SetAdListener (global::Com.Google.Ads.IAdListener p0)
		{
			if (id_setAdListener_Lcom_google_ads_AdListener_ == IntPtr.Zero)
				id_setAdListener_Lcom_google_ads_AdListener_ = JNIEnv.GetMethodID (class_ref, "setAdListener", "(Lcom/google/ads/AdListener;)V");
			// The listener reaches Java as a JNI reference through JValue, so the Java view can
			// call back into it.
			JNIEnv.CallVoidMethod (Handle, id_setAdListener_Lcom_google_ads_AdListener_, new JValue (p0));
		}

		static IntPtr id_stopLoading;
		[Register ("stopLoading", "()V", "")]
		public unsafe void StopLoading ()
		{
			if (id_stopLoading == IntPtr.Zero)
				id_stopLoading = JNIEnv.GetMethodID (class_ref, "stopLoading", "()V");
			JNIEnv.CallVoidMethod (Handle, id_stopLoading);
		}
	}
}
