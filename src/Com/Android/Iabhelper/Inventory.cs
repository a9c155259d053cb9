/*
 * Managed peer of the Java Inventory. Each lookup turns the SKU into a Java string and calls the
 * Java method through its cached method ID. It then wraps the returned reference as a Purchase or
 * SkuDetails peer and frees the string. Both lookups follow this pattern and share the class
 * handle held in java_class_handle.
 */
using System;
using Android.Runtime;

namespace Com.Android.Iabhelper
{
    /// <summary>
    /// What an inventory query found: the owned purchases and the listings, each by SKU. A SKU
    /// with nothing owned or listed gives null.
    /// </summary>
    [global::Android.Runtime.RegisterAttribute("com/android/iabhelper/Inventory", DoNotGenerateAcw = true)]
    public class Inventory : global::Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        static IntPtr id_getPurchase_Ljava_lang_String_;
        static IntPtr id_getSkuDetails_Ljava_lang_String_;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("com/android/iabhelper/Inventory", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(Inventory); }
        }

        /// <summary>
        /// Wraps a Java Inventory that already exists; this class has no public constructor, so
        /// instances come from Java references.
        /// </summary>
        protected Inventory(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register("getPurchase", "(Ljava/lang/String;)Lcom/android/iabhelper/Purchase;", "")]
        public virtual Purchase GetPurchase(string p0)
        {
            // Zero means the method ID has not been looked up yet; once found it stays valid for
            // the class and every instance reuses it.
            if (id_getPurchase_Ljava_lang_String_ == IntPtr.Zero)
                id_getPurchase_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "getPurchase", "(Ljava/lang/String;)Lcom/android/iabhelper/Purchase;");
            IntPtr nativeP0 = JNIEnv.NewString(p0);
            Purchase result;
            // GetObject takes over the returned local reference and gives the managed peer; a null
            // Java result comes back as null.
            if (GetType() == ThresholdType)
                result = global::Java.Lang.Object.GetObject<Purchase>(JNIEnv.CallObjectMethod(Handle, id_getPurchase_Ljava_lang_String_, new JValue(nativeP0)), JniHandleOwnership.TransferLocalRef);
            else
                result = global::Java.Lang.Object.GetObject<Purchase>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getPurchase_Ljava_lang_String_, new JValue(nativeP0)), JniHandleOwnership.TransferLocalRef);
            // The SKU string's local reference is released once the Java call has returned; the
            // result holds its own reference.
            JNIEnv.DeleteLocalRef(nativeP0);
            return result;
        }

        [Register("getSkuDetails", "(Ljava/lang/String;)Lcom/android/iabhelper/SkuDetails;", "")]
        public virtual SkuDetails GetSkuDetails(string p0)
        {
            if (id_getSkuDetails_Ljava_lang_String_ == IntPtr.Zero)
                id_getSkuDetails_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "getSkuDetails", "(Ljava/lang/String;)Lcom/android/iabhelper/SkuDetails;");
            IntPtr nativeP0 = JNIEnv.NewString(p0);
            SkuDetails result;
            // Same dispatch as in GetPurchase: virtual for a plain Inventory, nonvirtual on this
            // class for a managed subclass.
            if (GetType() == ThresholdType)
                result = global::Java.Lang.Object.GetObject<SkuDetails>(JNIEnv.CallObjectMethod(Handle, id_getSkuDetails_Ljava_lang_String_, new JValue(nativeP0)), JniHandleOwnership.TransferLocalRef);
            else
                result = global::Java.Lang.Object.GetObject<SkuDetails>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getSkuDetails_Ljava_lang_String_, new JValue(nativeP0)), JniHandleOwnership.TransferLocalRef);
            JNIEnv.DeleteLocalRef(nativeP0);
            return result;
        }
    }
}
