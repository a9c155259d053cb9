/*
 * Binds a Java settings-setter class so managed code can call its applyWebSettings, and so a
 * managed subclass can override it. A call from managed code goes through ApplyWebSettings into
 * Java. A call from Java into an overriding subclass enters through the cached handler delegate
 * and n_ApplyWebSettings. Both paths share the cached class reference and the cached method ID.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal
{
	public partial class BannerPackage : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.SDK7PlusSetter']"
		[global::Android.Runtime.Register("com/ralvato/soma/internal/BannerPackage$SDK7PlusSetter", DoNotGenerateAcw=true)]
		public class SDK7PlusSetter : global::Java.Lang.Object, global::Com.Ralvato.Soma.Internal.BannerPackage.IWebSettingsSetter {
			/// <summary>
			/// Holds the Java class reference after FindClass has resolved it once. It hides the
			/// base type's field of the same name.
			/// </summary>
			internal new static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/ralvato/soma/internal/BannerPackage$SDK7PlusSetter", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (BannerPackage.SDK7PlusSetter); }
			}

			protected SDK7PlusSetter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Built once and kept in this static, so the runtime always gets the same delegate and
			/// that delegate stays reachable while Java can call it.
			/// </summary>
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
				// Uses DoNotTransfer because both JNI references belong to the calling Java frame,
				// so the wrappers must not release them.
				global::Com.Ralvato.Soma.Internal.BannerPackage.SDK7PlusSetter __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.SDK7PlusSetter> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Webkit.WebSettings p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.ApplyWebSettings (p0);
			}
#pragma warning restore 0169

			static IntPtr id_applyWebSettings_Landroid_webkit_WebSettings_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.SDK7PlusSetter']/method[@name='applyWebSettings' and count(parameter)=1 and parameter[1][@type='android.webkit.WebSettings']]"
			[Register ("applyWebSettings", "(Landroid/webkit/WebSettings;)V", "GetApplyWebSettings_Landroid_webkit_WebSettings_Handler")]
			public virtual unsafe void ApplyWebSettings (global::Android.Webkit.WebSettings p0)
			{
				// Zero means the method ID has not been looked up yet. The lookup runs once and
				// every later call reuses it.
				if (id_applyWebSettings_Landroid_webkit_WebSettings_ == IntPtr.Zero)
					id_applyWebSettings_Landroid_webkit_WebSettings_ = JNIEnv.GetMethodID (class_ref, "applyWebSettings", "(Landroid/webkit/WebSettings;)V");

				// An exact SDK7PlusSetter makes a normal virtual call. A managed subclass instead
				// calls this Java class's method nonvirtually, because virtual dispatch would come
				// back into the subclass override and recurse.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_applyWebSettings_Landroid_webkit_WebSettings_, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_applyWebSettings_Landroid_webkit_WebSettings_, new JValue (p0));
			}

		}
	}
}
