/*
 * Binds the Java enum com/ralvato/soma/BannerStatus for .NET, giving its two constants, ERROR and
 * SUCCESS, as static properties along with static wrappers for its lookup methods. Each member
 * caches its JNI field or method ID in a static IntPtr on first use, looking it up against
 * class_ref. It then calls through JNIEnv and wraps the result as a BannerStatus or string.
 * Argument strings created here are deleted after the call, and returned references pass to the
 * wrapper via TransferLocalRef.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/BannerStatus", DoNotGenerateAcw=true)]
	public sealed class BannerStatus : global::Java.Lang.Enum {
		/// <summary>
		/// Cached field ID for the static Java field ERROR. It stays zero until either accessor
		/// first looks it up.
		/// </summary>
		static IntPtr ERROR_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("ERROR")]
		public static global::Com.Ralvato.Soma.BannerStatus Error {
			get {
				if (ERROR_jfieldId == IntPtr.Zero)
					ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ERROR", "Lcom/ralvato/soma/BannerStatus;");
				// The returned local reference passes to GetObject through TransferLocalRef, so no
				// explicit delete follows.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ERROR_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerStatus> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (ERROR_jfieldId == IntPtr.Zero)
					ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ERROR", "Lcom/ralvato/soma/BannerStatus;");
				// This local reference is needed only for the SetStaticField call. The Java field
				// then holds the object, so the reference is deleted at once.
				IntPtr local_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, ERROR_jfieldId, local_value);
				JNIEnv.DeleteLocalRef (local_value);
			}
		}

		/// <summary>
		/// Cached field ID for SUCCESS, shared by both of its accessors.
		/// </summary>
		static IntPtr SUCCESS_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("SUCCESS")]
		public static global::Com.Ralvato.Soma.BannerStatus Success {
			get {
				if (SUCCESS_jfieldId == IntPtr.Zero)
					SUCCESS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUCCESS", "Lcom/ralvato/soma/BannerStatus;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SUCCESS_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerStatus> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (SUCCESS_jfieldId == IntPtr.Zero)
					SUCCESS_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SUCCESS", "Lcom/ralvato/soma/BannerStatus;");
				IntPtr local_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, SUCCESS_jfieldId, local_value);
				JNIEnv.DeleteLocalRef (local_value);
			}
		}

		/// <summary>
		/// Filled by FindClass through the ref argument on first use of class_ref and reused
		/// afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/BannerStatus", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java class and .NET type that the runtime pairs for this wrapper.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BannerStatus); }
		}

		/// <summary>
		/// Used by GetObject and GetArray to wrap an existing Java handle. Code outside the
		/// assembly cannot create instances.
		/// </summary>
		internal BannerStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_getStringForValue_Lcom_ralvato_soma_BannerStatus_;

		[global::Android.Runtime.RegisterAttribute ("getStringForValue", "(Lcom/ralvato/soma/BannerStatus;)Ljava/lang/String;", "")]
		public static string GetStringForValue (global::Com.Ralvato.Soma.BannerStatus p0)
		{
			if (id_getStringForValue_Lcom_ralvato_soma_BannerStatus_ == IntPtr.Zero) {
				id_getStringForValue_Lcom_ralvato_soma_BannerStatus_ = JNIEnv.GetStaticMethodID (class_ref, "getStringForValue", "(Lcom/ralvato/soma/BannerStatus;)Ljava/lang/String;");
			}
			// GetString converts the returned Java string to a .NET string and releases its local
			// reference.
			string __ret = JNIEnv.GetString (JNIEnv.CallStaticObjectMethod  (class_ref, id_getStringForValue_Lcom_ralvato_soma_BannerStatus_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		static IntPtr id_getValueForString_Ljava_lang_String_;

		[global::Android.Runtime.RegisterAttribute ("getValueForString", "(Ljava/lang/String;)Lcom/ralvato/soma/BannerStatus;", "")]
		public static global::Com.Ralvato.Soma.BannerStatus GetValueForString (string p0)
		{
			if (id_getValueForString_Ljava_lang_String_ == IntPtr.Zero) {
				id_getValueForString_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getValueForString", "(Ljava/lang/String;)Lcom/ralvato/soma/BannerStatus;");
			}
			// The Java copy of p0 belongs to this method, so it is deleted after the call returns
			// its result.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.BannerStatus __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerStatus> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getValueForString_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_valueOf_Ljava_lang_String_;

		[global::Android.Runtime.RegisterAttribute ("valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/BannerStatus;", "")]
		public static global::Com.Ralvato.Soma.BannerStatus ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero) {
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/BannerStatus;");
			}
			// Same pattern as GetValueForString, but it calls the enum's valueOf lookup by
			// constant name.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.BannerStatus __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.BannerStatus> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_values;

		[global::Android.Runtime.RegisterAttribute ("values", "()[Lcom/ralvato/soma/BannerStatus;", "")]
		public static global::Com.Ralvato.Soma.BannerStatus[] Values ()
		{
			if (id_values == IntPtr.Zero) {
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/ralvato/soma/BannerStatus;");
			}
			// Converts the Java array of constants into a new .NET BannerStatus array, releasing
			// the Java array's local reference.
			return (global::Com.Ralvato.Soma.BannerStatus[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Ralvato.Soma.BannerStatus));
		}
	}
}
