/*
 * Wraps a Java object of class com/android/iabhelper/Purchase so that managed code can read its
 * values through properties, and lets Java call back into managed overrides of those properties.
 * Each property getter looks up a JNI method ID on first use and caches it in a static field. It
 * then calls the Java getter on Handle and converts the returned Java string, int or long into a
 * managed value. Each n_ method runs the other way: Java calls it with the object's pointer, and
 * it finds the managed wrapper and returns that wrapper's property value, turning strings into new
 * Java strings. All static fields are shared by every instance, and class_ref must resolve before
 * any method ID can be looked up.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.OS;
namespace Com.Android.Iabhelper
{
    /// <summary>
    /// Represents an in-app billing purchase.
    /// </summary>
    [global::Android.Runtime.RegisterAttribute("com/android/iabhelper/Purchase", DoNotGenerateAcw = true)]
    public class Purchase : global::Java.Lang.Object
    {
        /// <summary>
        /// Holds the cached JNI class reference. FindClass fills it through its ref argument the
        /// first time class_ref is read, and later reads reuse it.
        /// </summary>
        internal static IntPtr java_class_handle;
        /// <summary>
        /// The JNI method IDs start at zero, which each member reads as "not looked up yet". They
        /// are static because a method ID depends only on the class, not on the instance.
        /// </summary>
        static IntPtr id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
        /// <summary>
        /// The cb_ fields hold the delegates handed to Java for the getter callbacks. Keeping them
        /// in statics means each delegate is built once and stays reachable for as long as Java may
        /// call it.
        /// </summary>
        static Delegate cb_getDeveloperPayload;
        static IntPtr id_getDeveloperPayload;
        static Delegate cb_getItemType;
        static IntPtr id_getItemType;
        static Delegate cb_getOrderId;
        static IntPtr id_getOrderId;
        static Delegate cb_getOriginalJson;
        static IntPtr id_getOriginalJson;
        static Delegate cb_getPackageName;
        static IntPtr id_getPackageName;
        static Delegate cb_getPurchaseState;
        static IntPtr id_getPurchaseState;
        static Delegate cb_getPurchaseTime;
        static IntPtr id_getPurchaseTime;
        static Delegate cb_getSignature;
        static IntPtr id_getSignature;
        static Delegate cb_getSku;
        static IntPtr id_getSku;
        static Delegate cb_getToken;
        static IntPtr id_getToken;

        /// <summary>
        /// Every method ID lookup and every nonvirtual call goes through this property, so the Java
        /// class is resolved lazily the first time any member needs it.
        /// </summary>
        internal static IntPtr class_ref
        {
            get { return JNIEnv.FindClass("com/android/iabhelper/Purchase", ref java_class_handle); }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType mark Purchase as the level at which the getters switch
        /// from virtual to nonvirtual Java calls. A subclass must not change them if its getters
        /// are to keep reaching the Purchase implementation.
        /// </summary>
        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(Purchase); }
        }

        /// <summary>
        /// Used when a wrapper is made for a Java object that already exists. transfer says whether
        /// this wrapper takes over the reference, and no Java constructor runs.
        /// </summary>
        protected Purchase(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
        public Purchase(string p0, string p1, string p2)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A handle can already be set when this managed object is being attached to a Java
            // object that was created first. In that case no second Java object is made.
            if (Handle != IntPtr.Zero)
                return;

            // Each argument becomes a JNI local reference. These references must stay alive until
            // the Java constructor has run, because args points at them.
            IntPtr nativeP0 = JNIEnv.NewString(p0);
            IntPtr nativeP1 = JNIEnv.NewString(p1);
            IntPtr nativeP2 = JNIEnv.NewString(p2);
            JValue[] args = new JValue[3];
            args[0] = new JValue(nativeP0);
            args[1] = new JValue(nativeP1);
            args[2] = new JValue(nativeP2);
            // A managed subclass needs a Java object of its own Java type so that Java-side calls
            // reach its overrides, and CreateInstance builds that. The exact Purchase type instead
            // uses the cached "<init>" method ID with NewObject.
            if (GetType() != typeof(Purchase))
            {
                SetHandle(JNIEnv.CreateInstance(GetType(), "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", args), JniHandleOwnership.TransferLocalRef);
            }
            else
            {
                if (id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
                    id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "<init>", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
                // TransferLocalRef hands the new object's local reference to this wrapper, so the
                // wrapper, not this constructor, is responsible for it from here on.
                SetHandle(JNIEnv.NewObject(class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_, args), JniHandleOwnership.TransferLocalRef);
            }
            // The string references are no longer needed once the constructor has returned.
            // Deleting them stops repeated constructions on one thread from filling its local
            // reference table.
            JNIEnv.DeleteLocalRef(nativeP0);
            JNIEnv.DeleteLocalRef(nativeP1);
            JNIEnv.DeleteLocalRef(nativeP2);
        }

        /// <summary>
        /// Returns the delegate named in the DeveloperPayload getter's Register attribute, which is
        /// how Java reaches n_GetDeveloperPayload. It is created on the first request and reused
        /// afterwards, and each Get...Handler method below follows the same pattern.
        /// </summary>
        static Delegate GetGetDeveloperPayloadHandler()
        {
            if (cb_getDeveloperPayload == null)
                cb_getDeveloperPayload = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetDeveloperPayload));
            return cb_getDeveloperPayload;
        }

        /// <summary>
        /// Entry point for Java calls to getDeveloperPayload. native__this is wrapped with
        /// DoNotTransfer because the caller still owns that reference. The managed property is then
        /// read, which may run a subclass override, and its value is returned as a new Java string
        /// local reference.
        /// </summary>
        static IntPtr n_GetDeveloperPayload(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.DeveloperPayload);
        }

        public virtual string DeveloperPayload
        {
            [Register("getDeveloperPayload", "()Ljava/lang/String;", "GetGetDeveloperPayloadHandler")]
            get
            {
                // The method ID is looked up on the first call only, and every instance reuses it
                // after that.
                if (id_getDeveloperPayload == IntPtr.Zero)
                    id_getDeveloperPayload = JNIEnv.GetMethodID(class_ref, "getDeveloperPayload", "()Ljava/lang/String;");
                // When the runtime type is exactly Purchase, a normal virtual Java call is used.
                // For a managed subclass, a virtual call could reach the subclass's Java override,
                // which leads back into the managed override, and if that override calls base this
                // would recurse without end. The nonvirtual call against ThresholdClass therefore
                // runs the Purchase implementation directly.
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getDeveloperPayload), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getDeveloperPayload), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Same caching pattern as GetGetDeveloperPayloadHandler, here for n_GetItemType.
        /// </summary>
        static Delegate GetGetItemTypeHandler()
        {
            if (cb_getItemType == null)
                cb_getItemType = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetItemType));
            return cb_getItemType;
        }

        static IntPtr n_GetItemType(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.ItemType);
        }

        public virtual string ItemType
        {
            [Register("getItemType", "()Ljava/lang/String;", "GetGetItemTypeHandler")]
            get
            {
                // ItemType and the other string getters below repeat the DeveloperPayload scheme:
                // a lazily cached method ID, then a virtual call for an exact Purchase and a
                // nonvirtual call for subclasses.
                if (id_getItemType == IntPtr.Zero)
                    id_getItemType = JNIEnv.GetMethodID(class_ref, "getItemType", "()Ljava/lang/String;");
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getItemType), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getItemType), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetOrderIdHandler()
        {
            if (cb_getOrderId == null)
                cb_getOrderId = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetOrderId));
            return cb_getOrderId;
        }

        /// <summary>
        /// Mirrors n_GetDeveloperPayload. Java keeps ownership of native__this, and the managed
        /// OrderId value goes back as a new Java string.
        /// </summary>
        static IntPtr n_GetOrderId(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.OrderId);
        }

        public virtual string OrderId
        {
            [Register("getOrderId", "()Ljava/lang/String;", "GetGetOrderIdHandler")]
            get
            {
                if (id_getOrderId == IntPtr.Zero)
                    id_getOrderId = JNIEnv.GetMethodID(class_ref, "getOrderId", "()Ljava/lang/String;");
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getOrderId), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getOrderId), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetOriginalJsonHandler()
        {
            if (cb_getOriginalJson == null)
                cb_getOriginalJson = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetOriginalJson));
            return cb_getOriginalJson;
        }

        /// <summary>
        /// Same callback shape as the other string callbacks. The returned value comes from the
        /// managed OriginalJson property, so a subclass override decides what Java receives.
        /// </summary>
        static IntPtr n_GetOriginalJson(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.OriginalJson);
        }

        public virtual string OriginalJson
        {
            [Register("getOriginalJson", "()Ljava/lang/String;", "GetGetOriginalJsonHandler")]
            get
            {
                if (id_getOriginalJson == IntPtr.Zero)
                    id_getOriginalJson = JNIEnv.GetMethodID(class_ref, "getOriginalJson", "()Ljava/lang/String;");
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getOriginalJson), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getOriginalJson), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetPackageNameHandler()
        {
            if (cb_getPackageName == null)
                cb_getPackageName = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetPackageName));
            return cb_getPackageName;
        }

        static IntPtr n_GetPackageName(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.PackageName);
        }

        public virtual string PackageName
        {
            [Register("getPackageName", "()Ljava/lang/String;", "GetGetPackageNameHandler")]
            get
            {
                if (id_getPackageName == IntPtr.Zero)
                    id_getPackageName = JNIEnv.GetMethodID(class_ref, "getPackageName", "()Ljava/lang/String;");
                // The exact-type check compares against ThresholdType, so any subclass, even one
                // that does not override PackageName, takes the nonvirtual path.
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getPackageName), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getPackageName), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetPurchaseStateHandler()
        {
            if (cb_getPurchaseState == null)
                cb_getPurchaseState = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, int>(n_GetPurchaseState));
            return cb_getPurchaseState;
        }

        /// <summary>
        /// Returns the int to Java by value. No Java object is created, so, unlike the string
        /// callbacks, there is no reference for Java to manage.
        /// </summary>
        static int n_GetPurchaseState(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return purchase.PurchaseState;
        }

        public virtual int PurchaseState
        {
            [Register("getPurchaseState", "()I", "GetGetPurchaseStateHandler")]
            get
            {
                if (id_getPurchaseState == IntPtr.Zero)
                    id_getPurchaseState = JNIEnv.GetMethodID(class_ref, "getPurchaseState", "()I");
                // CallIntMethod returns a plain int, so there is no local reference to release
                // here, unlike in the string getters.
                if (GetType() == ThresholdType)
                    return JNIEnv.CallIntMethod(Handle, id_getPurchaseState);
                return JNIEnv.CallNonvirtualIntMethod(Handle, ThresholdClass, id_getPurchaseState);
            }
        }

        static Delegate GetGetPurchaseTimeHandler()
        {
            if (cb_getPurchaseTime == null)
                cb_getPurchaseTime = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, long>(n_GetPurchaseTime));
            return cb_getPurchaseTime;
        }

        static long n_GetPurchaseTime(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return purchase.PurchaseTime;
        }

        /// <summary>
        /// The JNI signature ()J is a Java long. It is matched by CallLongMethod and the 64-bit C#
        /// long, and the value is returned without conversion.
        /// </summary>
        public virtual long PurchaseTime
        {
            [Register("getPurchaseTime", "()J", "GetGetPurchaseTimeHandler")]
            get
            {
                if (id_getPurchaseTime == IntPtr.Zero)
                    id_getPurchaseTime = JNIEnv.GetMethodID(class_ref, "getPurchaseTime", "()J");
                if (GetType() == ThresholdType)
                    return JNIEnv.CallLongMethod(Handle, id_getPurchaseTime);
                return JNIEnv.CallNonvirtualLongMethod(Handle, ThresholdClass, id_getPurchaseTime);
            }
        }

        static Delegate GetGetSignatureHandler()
        {
            if (cb_getSignature == null)
                cb_getSignature = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetSignature));
            return cb_getSignature;
        }

        /// <summary>
        /// Same callback pattern as n_GetDeveloperPayload, returning the managed Signature value as
        /// a new Java string.
        /// </summary>
        static IntPtr n_GetSignature(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.Signature);
        }

        public virtual string Signature
        {
            [Register("getSignature", "()Ljava/lang/String;", "GetGetSignatureHandler")]
            get
            {
                if (id_getSignature == IntPtr.Zero)
                    id_getSignature = JNIEnv.GetMethodID(class_ref, "getSignature", "()Ljava/lang/String;");
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getSignature), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getSignature), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetSkuHandler()
        {
            if (cb_getSku == null)
                cb_getSku = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetSku));
            return cb_getSku;
        }

        static IntPtr n_GetSku(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.Sku);
        }

        public virtual string Sku
        {
            [Register("getSku", "()Ljava/lang/String;", "GetGetSkuHandler")]
            get
            {
                // The method ID is cached in id_getSku on first use, and both dispatch paths below
                // use that same ID.
                if (id_getSku == IntPtr.Zero)
                    id_getSku = JNIEnv.GetMethodID(class_ref, "getSku", "()Ljava/lang/String;");
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getSku), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getSku), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetTokenHandler()
        {
            if (cb_getToken == null)
                cb_getToken = JNINativeWrapper.CreateDelegate(new Func<IntPtr, IntPtr, IntPtr>(n_GetToken));
            return cb_getToken;
        }

        /// <summary>
        /// Same callback pattern, returning the managed Token value as a new Java string.
        /// </summary>
        static IntPtr n_GetToken(IntPtr jnienv, IntPtr native__this)
        {
            Purchase purchase = global::Java.Lang.Object.GetObject<Purchase>(native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(purchase.Token);
        }

        public virtual string Token
        {
            [Register("getToken", "()Ljava/lang/String;", "GetGetTokenHandler")]
            get
            {
                if (id_getToken == IntPtr.Zero)
                    id_getToken = JNIEnv.GetMethodID(class_ref, "getToken", "()Ljava/lang/String;");
                // Same virtual versus nonvirtual choice as the other getters, here for getToken.
                if (GetType() == ThresholdType)
                    return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getToken), JniHandleOwnership.TransferLocalRef);
                return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, id_getToken), JniHandleOwnership.TransferLocalRef);
            }
        }
    }
}
