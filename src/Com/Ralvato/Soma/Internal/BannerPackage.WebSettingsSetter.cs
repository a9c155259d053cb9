/*
 * Lets managed code call applyWebSettings on any Java object that implements the settings-setter
 * interface, even when no managed class is bound to that object's Java type. The interface's
 * Register attribute names IWebSettingsSetterInvoker as the fallback wrapper. The invoker checks
 * the handle, keeps a global reference to the object's own class, and calls the method through a
 * method ID looked up on that class.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal
{
	public partial class BannerPackage : global::Java.Lang.Object {
		[Register ("com/ralvato/soma/internal/BannerPackage$WebSettingsSetter", DoNotGenerateAcw=true)]
		internal class IWebSettingsSetterInvoker : global::Java.Lang.Object, IWebSettingsSetter {
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed wrapper for the handle through the runtime's object lookup,
			/// typed as the interface.
			/// </summary>
			public static global::Com.Ralvato.Soma.Internal.BannerPackage.IWebSettingsSetter GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.IWebSettingsSetter> (handle, transfer);
			}

			/// <summary>
			/// Runs as the base constructor's argument, so a handle whose object does not implement
			/// the interface is rejected with InvalidCastException before the wrapper is set up.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", JNIEnv.GetClassNameFromInstance (handle), "com.ralvato.soma.internal.BannerPackage.WebSettingsSetter"));
				return handle;
			}

			/// <summary>
			/// Releases the global class reference before base disposal and zeroes it, so a second
			/// Dispose does not delete it again.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (class_ref);
				class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IWebSettingsSetterInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// Uses the object's own runtime class rather than the interface, so method IDs
				// come from the concrete implementation. The local reference is promoted to a
				// global one so it outlives the current JNI frame, and then the local one is
				// dropped.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// The interface class. Validate uses it only to check each handle's instance type.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/ralvato/soma/internal/BannerPackage$WebSettingsSetter");

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IWebSettingsSetterInvoker); }
			}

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
				global::Com.Ralvato.Soma.Internal.BannerPackage.IWebSettingsSetter __this = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.Internal.BannerPackage.IWebSettingsSetter> (native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Webkit.WebSettings p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebSettings> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.ApplyWebSettings (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Kept per instance rather than static, because each invoker may wrap a different
			/// concrete class and a method ID is tied to the class it was looked up on.
			/// </summary>
			IntPtr id_applyWebSettings_Landroid_webkit_WebSettings_;
			public unsafe void ApplyWebSettings (global::Android.Webkit.WebSettings p0)
			{
				if (id_applyWebSettings_Landroid_webkit_WebSettings_ == IntPtr.Zero)
					id_applyWebSettings_Landroid_webkit_WebSettings_ = JNIEnv.GetMethodID (class_ref, "applyWebSettings", "(Landroid/webkit/WebSettings;)V");
				// Always a virtual call, since there is no managed subclass of the invoker to
				// guard against.
				JNIEnv.CallVoidMethod  (Handle, id_applyWebSettings_Landroid_webkit_WebSettings_, new JValue (p0));
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='BannerPackage.WebSettingsSetter']"
		[Register ("com/ralvato/soma/internal/BannerPackage$WebSettingsSetter", "", "Com.Ralvato.Soma.Internal.BannerPackage/IWebSettingsSetterInvoker")]
		public partial interface IWebSettingsSetter : IJavaObject, IDisposable {

			/// <summary>
			/// The handler string points at the invoker type, so a managed implementation of the
			/// interface gets its Java-to-managed entry from IWebSettingsSetterInvoker.
			/// </summary>
			[Register ("applyWebSettings", "(Landroid/webkit/WebSettings;)V", "GetApplyWebSettings_Landroid_webkit_WebSettings_Handler:Com.Ralvato.Soma.Internal.BannerPackage/IWebSettingsSetterInvoker, RalvatoAndroidBinding")]
			void ApplyWebSettings (global::Android.Webkit.WebSettings p0);
		}
	}
}
