/*
 * Wraps a Java exception that carries an ErrorCode object alongside its message, and exposes that
 * code as a read-write property backed by a Java field. The constructor turns the message into a
 * Java string and builds the Java exception, while the Code accessors read or write the field
 * through a cached field ID, all resolved against the class that class_ref finds.
 */
using System;
using Java.Interop;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ParserException']"
	[global::Android.Runtime.Register ("com/ralvato/soma/internal/ParserException", DoNotGenerateAcw=true)]
	public class ParserException : global::Java.Lang.Exception {


		/// <summary>
		/// Field ID for code, looked up on first access by either accessor and then reused by both.
		/// </summary>
		static IntPtr code_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ParserException']/field[@name='code']"
		[Register ("code")]
		public global::Com.Ralvato.Soma.ErrorCode Code {
			get {
				if (code_jfieldId == IntPtr.Zero)
					code_jfieldId = JNIEnv.GetFieldID (class_ref, "code", "Lcom/ralvato/soma/ErrorCode;");
				// GetObjectField returns a local reference, which GetObject takes over through
				// TransferLocalRef.
				IntPtr __ret = JNIEnv.GetObjectField (Handle, code_jfieldId);
				return global::Java.Lang.Object.GetObject<global::Com.Ralvato.Soma.ErrorCode> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (code_jfieldId == IntPtr.Zero)
					code_jfieldId = JNIEnv.GetFieldID (class_ref, "code", "Lcom/ralvato/soma/ErrorCode;");
				// ToLocalJniHandle makes a temporary local reference for SetField. It is deleted
				// straight after, because the field keeps the object and repeated sets would
				// otherwise fill the JNI local reference table.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetField (Handle, code_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		internal static IntPtr java_class_handle;

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ParserException); }
		}

		protected ParserException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/internal/ParserException", ref java_class_handle);
			}
		}

		static IntPtr id_ctor_Ljava_lang_String_Lcom_ralvato_soma_ErrorCode_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.ralvato.soma.internal']/class[@name='ParserException']/constructor[@name='ParserException' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.ralvato.soma.ErrorCode']]"
		[Register (".ctor", "(Ljava/lang/String;Lcom/ralvato/soma/ErrorCode;)V", "")]
		public unsafe ParserException (string p0, global::Com.Ralvato.Soma.ErrorCode p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The message becomes a Java string local reference, and both construction paths
			// delete it once the Java exception exists.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// A managed subclass needs a Java object of its own Java type, so CreateInstance picks
			// the constructor on that type by signature.
			if (GetType () != typeof (ParserException)) {
				SetHandle (
						JNIEnv.CreateInstance (GetType (), "(Ljava/lang/String;Lcom/ralvato/soma/ErrorCode;)V", new JValue (native_p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p0);
				return;
			}

			if (id_ctor_Ljava_lang_String_Lcom_ralvato_soma_ErrorCode_ == IntPtr.Zero)
				id_ctor_Ljava_lang_String_Lcom_ralvato_soma_ErrorCode_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Lcom/ralvato/soma/ErrorCode;)V");
			SetHandle (
					JNIEnv.NewObject (class_ref, id_ctor_Ljava_lang_String_Lcom_ralvato_soma_ErrorCode_, new JValue (native_p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
		}

	}
}
