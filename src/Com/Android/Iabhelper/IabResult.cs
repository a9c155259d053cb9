/*
 * Managed peer of the Java IabResult. The public constructor builds a new Java object through JNI
 * from a response code and a message. The protected constructor wraps a Java reference that
 * already exists, and IsSuccess forwards to the Java method. The class handle and the method IDs
 * are looked up on first use and kept in static fields that all instances share.
 */
using System;
using Android.Runtime;

namespace Com.Android.Iabhelper
{
    /// <summary>
    /// Outcome of an IabHelper operation: a billing response code and a message.
    /// </summary>
    [global::Android.Runtime.RegisterAttribute("com/android/iabhelper/IabResult", DoNotGenerateAcw = true)]
    public class IabResult : global::Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        static IntPtr id_ctor_ILjava_lang_String_;
        static IntPtr id_isSuccess;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("com/android/iabhelper/IabResult", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(IabResult); }
        }

        protected IabResult(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "(ILjava/lang/String;)V", "")]
        public IabResult(int p0, string p1)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A handle that is already set means a Java object backs this instance, so no second
            // one is created.
            if (Handle != IntPtr.Zero)
                return;

            IntPtr nativeP1 = JNIEnv.NewString(p1);
            JValue[] args = new JValue[2];
            args[0] = new JValue(p0);
            args[1] = new JValue(nativeP1);
            // A managed subclass must instantiate its own Java type, found from GetType, rather
            // than use the IabResult constructor ID.
            if (GetType() != typeof(IabResult))
            {
                SetHandle(JNIEnv.CreateInstance(GetType(), "(ILjava/lang/String;)V", args), JniHandleOwnership.TransferLocalRef);
            }
            else
            {
                if (id_ctor_ILjava_lang_String_ == IntPtr.Zero)
                    id_ctor_ILjava_lang_String_ = JNIEnv.GetMethodID(class_ref, "<init>", "(ILjava/lang/String;)V");
                SetHandle(JNIEnv.NewObject(class_ref, id_ctor_ILjava_lang_String_, args), JniHandleOwnership.TransferLocalRef);
            }
            // The message string is needed only by the constructor call, so its local reference is
            // freed once the object exists.
            JNIEnv.DeleteLocalRef(nativeP1);
        }

        /// <summary>
        /// True only for the response BILLING_RESPONSE_RESULT_OK.
        /// </summary>
        public virtual bool IsSuccess
        {
            [Register("isSuccess", "()Z", "")]
            get
            {
                if (id_isSuccess == IntPtr.Zero)
                    id_isSuccess = JNIEnv.GetMethodID(class_ref, "isSuccess", "()Z");
                // A plain IabResult is called virtually. A managed subclass is called nonvirtually
                // on this class, so the Java isSuccess runs instead of a subclass override.
                if (GetType() == ThresholdType)
                    return JNIEnv.CallBooleanMethod(Handle, id_isSuccess);
                return JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, id_isSuccess);
            }
        }
    }
}
