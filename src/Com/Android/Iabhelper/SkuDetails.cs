/*
 * Managed peer of the Java SkuDetails, read-only here. Price and Sku each call a Java getter
 * through a cached method ID and turn the returned Java string into a .NET string.
 */
using System;
using Android.Runtime;

namespace Com.Android.Iabhelper
{
    /// <summary>
    /// Store listing of one product: its SKU and formatted price.
    /// </summary>
    [global::Android.Runtime.RegisterAttribute("com/android/iabhelper/SkuDetails", DoNotGenerateAcw = true)]
    public class SkuDetails : global::Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        static IntPtr id_getPrice;
        static IntPtr id_getSku;

        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("com/android/iabhelper/SkuDetails", ref java_class_handle); }
        }

        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(SkuDetails); }
        }

        /// <summary>
        /// Instances come from Java, for example through Inventory.GetSkuDetails, whose GetObject
        /// call wraps the returned reference with this constructor.
        /// </summary>
        protected SkuDetails(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual string Price
        {
            [Register("getPrice", "()Ljava/lang/String;", "")]
            get
            {
                if (id_getPrice == IntPtr.Zero)
                    id_getPrice = JNIEnv.GetMethodID(class_ref, "getPrice", "()Ljava/lang/String;");
                // GetString takes over the returned local reference and releases it after copying
                // the text.
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getPrice), JniHandleOwnership.TransferLocalRef);
                // A managed subclass gets this class's Java getter, called nonvirtually, so an
                // override of getPrice is bypassed.
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getPrice), JniHandleOwnership.TransferLocalRef);
            }
        }

        public virtual string Sku
        {
            [Register("getSku", "()Ljava/lang/String;", "")]
            get
            {
                if (id_getSku == IntPtr.Zero)
                    id_getSku = JNIEnv.GetMethodID(class_ref, "getSku", "()Ljava/lang/String;");
                // Same virtual or nonvirtual dispatch as Price, with its own cached method ID.
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getSku), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getSku), JniHandleOwnership.TransferLocalRef);
            }
        }
    }
}
