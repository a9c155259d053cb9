/*
 * Wraps the Java class com/android/iabhelper/Security so that managed code can call its three
 * static methods through JNI. Each static wrapper resolves class_ref and its own method ID on
 * first use, turns its string arguments into Java string local references, makes the call, and
 * deletes those references before returning. The instance constructor only creates a Java Security
 * object, and no instance methods are exposed.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Java.Security;
using Android.OS;
namespace Com.Android.Iabhelper
{
    [global::Android.Runtime.RegisterAttribute("com/android/iabhelper/Security", DoNotGenerateAcw = true)]
    public class Security : global::Java.Lang.Object
    {
        /// <summary>
        /// Filled by FindClass the first time class_ref is read, then reused by every static call
        /// and by the constructor.
        /// </summary>
        internal static IntPtr java_class_handle;
        static IntPtr id_ctor;
        static IntPtr id_generatePublicKey_Ljava_lang_String_;
        static IntPtr id_verify_Ljava_security_PublicKey_Ljava_lang_String_Ljava_lang_String_;
        static IntPtr id_verifyPurchase_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("com/android/iabhelper/Security", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(Security); }
        }

        protected Security(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "()V", "")]
        public Security()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            // A managed subclass needs a Java object of its own Java type, so CreateInstance
            // builds it. The early return stops the code from also creating a plain Security
            // object.
            if (GetType() != typeof(Security))
            {
                SetHandle(JNIEnv.CreateInstance(GetType(), "()V", new JValue[0]), JniHandleOwnership.TransferLocalRef);
                return;
            }
            if (id_ctor == IntPtr.Zero)
                id_ctor = JNIEnv.GetMethodID(class_ref, "<init>", "()V");
            SetHandle(JNIEnv.NewObject(class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
        }

        [Register("generatePublicKey", "(Ljava/lang/String;)Ljava/security/PublicKey;", "")]
        public static IPublicKey GeneratePublicKey(string p0)
        {
            // The static method ID is looked up once with GetStaticMethodID and shared by all
            // later calls.
            if (id_generatePublicKey_Ljava_lang_String_ == IntPtr.Zero)
                id_generatePublicKey_Ljava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "generatePublicKey", "(Ljava/lang/String;)Ljava/security/PublicKey;");
            IntPtr nativeP0 = JNIEnv.NewString(p0);
            JValue[] args = new JValue[1];
            args[0] = new JValue(nativeP0);
            // GetObject wraps the returned Java object as an IPublicKey and, through
            // TransferLocalRef, takes over its local reference. The string reference is deleted
            // only after the call, because args still points to it.
            IPublicKey result = global::Java.Lang.Object.GetObject<IPublicKey>(JNIEnv.CallStaticObjectMethod(class_ref, id_generatePublicKey_Ljava_lang_String_, args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.DeleteLocalRef(nativeP0);
            return result;
        }

        [Register("verify", "(Ljava/security/PublicKey;Ljava/lang/String;Ljava/lang/String;)Z", "")]
        public static bool Verify(IPublicKey p0, string p1, string p2)
        {
            if (id_verify_Ljava_security_PublicKey_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
                id_verify_Ljava_security_PublicKey_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "verify", "(Ljava/security/PublicKey;Ljava/lang/String;Ljava/lang/String;)Z");
            IntPtr nativeP1 = JNIEnv.NewString(p1);
            IntPtr nativeP2 = JNIEnv.NewString(p2);
            JValue[] args = new JValue[3];
            // p0 is already a Java object owned by the caller, so it is passed as it is and,
            // unlike the two strings, is not deleted here.
            args[0] = new JValue(p0);
            args[1] = new JValue(nativeP1);
            args[2] = new JValue(nativeP2);
            // The boolean comes back by value, so there is no returned reference to release, only
            // the two argument strings.
            bool result = JNIEnv.CallStaticBooleanMethod(class_ref, id_verify_Ljava_security_PublicKey_Ljava_lang_String_Ljava_lang_String_, args);
            JNIEnv.DeleteLocalRef(nativeP1);
            JNIEnv.DeleteLocalRef(nativeP2);
            return result;
        }

        [Register("verifyPurchase", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Z", "")]
        public static bool VerifyPurchase(string p0, string p1, string p2)
        {
            if (id_verifyPurchase_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
                id_verifyPurchase_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetStaticMethodID(class_ref, "verifyPurchase", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Z");
            IntPtr nativeP0 = JNIEnv.NewString(p0);
            IntPtr nativeP1 = JNIEnv.NewString(p1);
            IntPtr nativeP2 = JNIEnv.NewString(p2);
            JValue[] args = new JValue[3];
            args[0] = new JValue(nativeP0);
            args[1] = new JValue(nativeP1);
            args[2] = new JValue(nativeP2);
            // As in Verify, all three strings are passed as local references and stay alive until
            // this call returns. They are then deleted in the lines that follow.
            bool result = JNIEnv.CallStaticBooleanMethod(class_ref, id_verifyPurchase_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_, args);
            JNIEnv.DeleteLocalRef(nativeP0);
            JNIEnv.DeleteLocalRef(nativeP1);
            JNIEnv.DeleteLocalRef(nativeP2);
            return result;
        }
    }
}
