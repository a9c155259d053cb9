/*
 * Exposes the Java enum com/ralvato/soma/AdType to .NET through JNI, with five static constant
 * properties plus static wrappers for its lookup methods. Every member first resolves a JNI field
 * or method ID against class_ref and caches it in a static IntPtr, with zero meaning "not yet
 * looked up", so the lookup runs once per member. It then calls through JNIEnv and wraps any
 * returned Java reference as an AdType or string. Local references the code creates itself are
 * deleted after the call, while returned ones are handed to the wrapper via TransferLocalRef.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/AdType", DoNotGenerateAcw=true)]
	public sealed partial class AdType : global::Java.Lang.Enum {
		/// <summary>
		/// Cached JNI field ID for the static Java field ALL. The getter and setter share it, so
		/// whichever runs first fills it.
		/// </summary>
		static IntPtr ALL_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("ALL")]
		public static global::Com.Ralvato.Soma.AdType All {
			get {
				if (ALL_jfieldId == IntPtr.Zero)
					ALL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ALL", "Lcom/ralvato/soma/AdType;");
				// GetStaticObjectField returns a new local reference. TransferLocalRef gives it to
				// GetObject, which takes it over, so this getter deletes nothing itself.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ALL_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (ALL_jfieldId == IntPtr.Zero)
					ALL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ALL", "Lcom/ralvato/soma/AdType;");
			// ToLocalJniHandle makes a local reference to the wrapper's Java object. Once
			// SetStaticField has stored it, the field keeps the object alive, so the local
			// reference is freed straight away to keep the JNI local table from filling up.
			IntPtr local_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, ALL_jfieldId, local_value);
				JNIEnv.DeleteLocalRef (local_value);
			}
		}

		/// <summary>
		/// Cached field ID for IMAGE, filled lazily as for ALL.
		/// </summary>
		static IntPtr IMAGE_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("IMAGE")]
		public static global::Com.Ralvato.Soma.AdType Image {
			get {
				if (IMAGE_jfieldId == IntPtr.Zero)
					IMAGE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "IMAGE", "Lcom/ralvato/soma/AdType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, IMAGE_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (IMAGE_jfieldId == IntPtr.Zero)
					IMAGE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "IMAGE", "Lcom/ralvato/soma/AdType;");
			IntPtr local_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, IMAGE_jfieldId, local_value);
				JNIEnv.DeleteLocalRef (local_value);
			}
		}

		/// <summary>
		/// Cached field ID for RICHMEDIA, filled lazily as for ALL.
		/// </summary>
		static IntPtr RICHMEDIA_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("RICHMEDIA")]
		public static global::Com.Ralvato.Soma.AdType Richmedia {
			get {
				if (RICHMEDIA_jfieldId == IntPtr.Zero)
					RICHMEDIA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RICHMEDIA", "Lcom/ralvato/soma/AdType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, RICHMEDIA_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (RICHMEDIA_jfieldId == IntPtr.Zero)
					RICHMEDIA_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "RICHMEDIA", "Lcom/ralvato/soma/AdType;");
			IntPtr local_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, RICHMEDIA_jfieldId, local_value);
				JNIEnv.DeleteLocalRef (local_value);
			}
		}

		/// <summary>
		/// Cached field ID for TEXT, filled lazily as for ALL.
		/// </summary>
		static IntPtr TEXT_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("TEXT")]
		public static global::Com.Ralvato.Soma.AdType Text {
			get {
				if (TEXT_jfieldId == IntPtr.Zero)
					TEXT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TEXT", "Lcom/ralvato/soma/AdType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TEXT_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (TEXT_jfieldId == IntPtr.Zero)
					TEXT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TEXT", "Lcom/ralvato/soma/AdType;");
			IntPtr local_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, TEXT_jfieldId, local_value);
				JNIEnv.DeleteLocalRef (local_value);
			}
		}

		/// <summary>
		/// Cached field ID for VIDEO, filled lazily as for ALL.
		/// </summary>
		static IntPtr VIDEO_jfieldId;

		[global::Android.Runtime.RegisterAttribute ("VIDEO")]
		public static global::Com.Ralvato.Soma.AdType Video {
			get {
				if (VIDEO_jfieldId == IntPtr.Zero)
					VIDEO_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "VIDEO", "Lcom/ralvato/soma/AdType;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, VIDEO_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (VIDEO_jfieldId == IntPtr.Zero)
					VIDEO_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "VIDEO", "Lcom/ralvato/soma/AdType;");
			IntPtr local_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetStaticField (class_ref, VIDEO_jfieldId, local_value);
				JNIEnv.DeleteLocalRef (local_value);
			}
		}

		/// <summary>
		/// JNI class reference that FindClass fills through the ref argument, so later reads of
		/// class_ref reuse it.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/AdType", ref java_class_handle);
			}
		}

		/// <summary>
		/// Gives the binding runtime the Java class this wrapper type matches, for member lookup
		/// and dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdType); }
		}

		/// <summary>
		/// Internal, so instances come only from GetObject or GetArray wrapping an existing Java
		/// handle with the stated ownership.
		/// </summary>
		internal AdType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_getStringForValue_Lcom_ralvato_soma_AdType_;

		[global::Android.Runtime.RegisterAttribute ("getStringForValue", "(Lcom/ralvato/soma/AdType;)Ljava/lang/String;", "")]
		public static string GetStringForValue (global::Com.Ralvato.Soma.AdType p0)
		{
			if (id_getStringForValue_Lcom_ralvato_soma_AdType_ == IntPtr.Zero)
				id_getStringForValue_Lcom_ralvato_soma_AdType_ = JNIEnv.GetStaticMethodID (class_ref, "getStringForValue", "(Lcom/ralvato/soma/AdType;)Ljava/lang/String;");
			// JValue(p0) passes p0's Java handle unchanged. GetString turns the returned
			// java.lang.String local reference into a .NET string and frees that reference because
			// of TransferLocalRef.
			string __ret = JNIEnv.GetString (JNIEnv.CallStaticObjectMethod  (class_ref, id_getStringForValue_Lcom_ralvato_soma_AdType_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		static IntPtr id_getValueForString_Ljava_lang_String_;

		[global::Android.Runtime.RegisterAttribute ("getValueForString", "(Ljava/lang/String;)Lcom/ralvato/soma/AdType;", "")]
		public static global::Com.Ralvato.Soma.AdType GetValueForString (string p0)
		{
			if (id_getValueForString_Ljava_lang_String_ == IntPtr.Zero)
				id_getValueForString_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getValueForString", "(Ljava/lang/String;)Lcom/ralvato/soma/AdType;");
			// NewString makes a Java string as a local reference owned by this method. It is
			// deleted once the call has returned, because the call only reads it.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.AdType __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getValueForString_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_valueOf_Ljava_lang_String_;

		[global::Android.Runtime.RegisterAttribute ("valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/AdType;", "")]
		public static global::Com.Ralvato.Soma.AdType ValueOf (string p0)
		{
			if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
				id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/ralvato/soma/AdType;");
			// Follows the same steps as GetValueForString, but calls the enum's own valueOf lookup
			// by constant name.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Ralvato.Soma.AdType __ret = global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.AdType> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_values;

		[global::Android.Runtime.RegisterAttribute ("values", "()[Lcom/ralvato/soma/AdType;", "")]
		public static global::Com.Ralvato.Soma.AdType[] Values ()
		{
			if (id_values == IntPtr.Zero)
				id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/ralvato/soma/AdType;");
			// GetArray copies the returned Java array into a new .NET array and wraps each element
			// as AdType. The array's local reference is released because of TransferLocalRef.
			return (global::Com.Ralvato.Soma.AdType[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Ralvato.Soma.AdType));
		}

	}
}
