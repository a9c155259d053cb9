/*
 * Binds the Java subclass of the SDK7 setter and overrides ApplyWebSettings with the same two
 * paths: a managed call into Java, and a Java call into a managed override through the cached
 * handler and n_ApplyWebSettings. Its class reference, method ID and delegate are separate statics
 * from the base type's. Each type therefore resolves applyWebSettings against its own Java class.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal
{
	public partial class BannerPackage : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.SDK8PlusSetter']"
		[global::Android.Runtime.Register("com/ralvato/soma/internal/BannerPackage$SDK8PlusSetter", DoNotGenerateAcw=true)]
		public class SDK8PlusSetter : global::Com.Ralvato.Soma.Internal.BannerPackage.SDK7PlusSetter, global::Com.Ralvato.Soma.Internal.BannerPackage.IWebSettingsSetter {
			internal new static IntPtr java_class_handle;
			/// <summary>
			/// Hides the base class_ref so that lookups made in this type resolve against the SDK8
			/// Java class rather than the SDK7 one.
			/// </summary>
			internal new static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/BannerPackage$SDK8PlusSetter", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			/// <summary>
			/// Overriding both thresholds means an exact SDK8PlusSetter calls Java virtually, while
			/// a managed subclass of it gets a nonvirtual call to this class's Java method.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return typeof (BannerPackage.SDK8PlusSetter); }
			}

			/// <summary>
			/// Used by the runtime to wrap an existing Java instance. The ownership value decides
			/// whether the wrapper takes over the given reference.
			/// </summary>
			protected SDK8PlusSetter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static Delegate cb_applyWebSettings_Landroid_webkit_WebSettings_;
#pragma warning disable 0169
			static Delegate GetApplyWebSettings_Landroid_webkit_WebSettings_Handler ()
			{
				if (cb_applyWebSettings_Landroid_webkit_WebSettings_ == null)
					cb_applyWebSettings_Landroid_webkit_WebSettings_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ApplyWebSettings_Landroid_webkit_WebSettings_);
				return cb_applyWebSettings_Landroid_webkit_WebSettings_;
			}

			static void n_ApplyWebSettings_Landroid_webkit_WebSettings_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Ralvato.Soma.Internal.BannerPackage.SDK8PlusSetter __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.SDK8PlusSetter> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Webkit.WebSettings p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.ApplyWebSettings (p0);
			}
#pragma warning restore 0169

			static IntPtr id_applyWebSettings_Landroid_webkit_WebSettings_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.SDK8PlusSetter']/method[@name='applyWebSettings' and count(parameter)=1 and parameter[1][@type='android.webkit.WebSettings']]"
			[Register ("applyWebSettings", "(Landroid/webkit/WebSettings;)V", "GetApplyWebSettings_Landroid_webkit_WebSettings_Handler")]
			public override unsafe void ApplyWebSettings (global::Android.Webkit.WebSettings p0)
			{
				// Looked up against this class, so the ID refers to the SDK8 method rather than
				// the inherited SDK7 one.
				if (id_applyWebSettings_Landroid_webkit_WebSettings_ == IntPtr.Zero)
					id_applyWebSettings_Landroid_webkit_WebSettings_ = JNIEnv.GetMethodID (class_ref, "applyWebSettings", "(Landroid/webkit/WebSettings;)V");

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_applyWebSettings_Landroid_webkit_WebSettings_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_applyWebSettings_Landroid_webkit_WebSettings_, new JValue (p0));
			}

		}
	}
}
