/*
 * Wraps a Java billing helper class through JNI. Each public method looks up its Java method ID on
 * first use, turns strings and lists into local JNI references, calls the Java method on this
 * object's handle and then releases those references. Results arrive later through the nested
 * listener interfaces. The calls need an order: construct the helper, call StartSetup and wait for
 * its listener, then query, purchase or consume, and route activity results to
 * HandleActivityResult. When the handle is zero, StartSetup reports billing as unavailable on a
 * pool thread, and query, purchase and consume throw IllegalStateException before any JNI call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Com.Android.Iabhelper
{
    /// <summary>
    /// In-app billing helper: binds the billing service, queries the inventory, runs purchase flows
    /// and consumes purchases. Results come back through the nested listener interfaces.
    /// </summary>
    [global::Android.Runtime.RegisterAttribute("com/android/iabhelper/IabHelper", DoNotGenerateAcw = true)]
    public class IabHelper : global::Java.Lang.Object
    {
        /// <summary>
        /// BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE: the device offers no billing service.
        /// </summary>
        public const int BillingResponseResultBillingUnavailable = 3;

        /// <summary>
        /// Global reference to the Java class, filled on first use of class_ref.
        /// </summary>
        internal static IntPtr java_class_handle;
        /// <summary>
        /// Method IDs are looked up on first call and cached for all instances; zero means not
        /// looked up yet.
        /// </summary>
        static IntPtr id_ctor_Landroid_content_Context_Ljava_lang_String_;
        static IntPtr id_startSetup;
        static IntPtr id_queryInventoryAsync;
        static IntPtr id_launchPurchaseFlow;
        static IntPtr id_consumeAsync;
        static IntPtr id_handleActivityResult;

        internal static IntPtr class_ref
        {
            // FindClass stores the class handle in java_class_handle by ref, so later reads reuse
            // it.
            get { return JNIEnv.FindClass("com/android/iabhelper/IabHelper", ref java_class_handle); }
        }

        /// <summary>
        /// Tells the binding base class which Java class and managed type this wrapper stands for;
        /// both point to this exact class, not to a subclass.
        /// </summary>
        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override Type ThresholdType
        {
            get { return typeof(IabHelper); }
        }

        /// <summary>
        /// Wraps an existing Java object; transfer says whether this wrapper takes over that
        /// reference.
        /// </summary>
        protected IabHelper(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// p1 is the app's base64 public key, used to verify purchase signatures.
        /// </summary>
        [Register(".ctor", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
        public IabHelper(Context p0, string p1)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A handle that is already set means the Java object exists, so no second one is
            // created.
            if (Handle != IntPtr.Zero)
                return;

            // The key becomes a Java string for the call, and its local reference is freed at the
            // end.
            IntPtr nativeP1 = JNIEnv.NewString(p1);
            JValue[] args = new JValue[2];
            args[0] = new JValue(p0);
            args[1] = new JValue(nativeP1);
            // A managed subclass needs its own Java counterpart, so CreateInstance builds the Java
            // type mapped to GetType(); the exact class uses the cached constructor ID with
            // NewObject.
            if (GetType() != typeof(IabHelper))
            {
                SetHandle(JNIEnv.CreateInstance(GetType(), "(Landroid/content/Context;Ljava/lang/String;)V", args), JniHandleOwnership.TransferLocalRef);
            }
            else
            {
                if (id_ctor_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
                    id_ctor_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "<init>", "(Landroid/content/Context;Ljava/lang/String;)V");
                // The local reference from NewObject is handed to SetHandle, which takes it over.
                SetHandle(JNIEnv.NewObject(class_ref, id_ctor_Landroid_content_Context_Ljava_lang_String_, args), JniHandleOwnership.TransferLocalRef);
            }
            JNIEnv.DeleteLocalRef(nativeP1);
        }

        /// <summary>
        /// Binds the billing service; p0 hears whether billing is available.
        /// </summary>
        [Register("startSetup", "(Lcom/android/iabhelper/IabHelper$OnIabSetupFinishedListener;)V", "")]
        public virtual void StartSetup(IOnIabSetupFinishedListener p0)
        {
            // The lookup through class_ref happens only on the first call.
            if (id_startSetup == IntPtr.Zero)
                id_startSetup = JNIEnv.GetMethodID(class_ref, "startSetup", "(Lcom/android/iabhelper/IabHelper$OnIabSetupFinishedListener;)V");
            JNIEnv.CallVoidMethod(Handle, id_startSetup, new JValue(p0));

            // No Java helper stands behind a zero handle (no Java VM here), so no billing service
            // gets bound and nothing calls p0 back: answer as the Java helper does on a device
            // without the service, off the caller's thread.
            if (Handle == IntPtr.Zero && p0 != null)
                ThreadPool.QueueUserWorkItem(_ => p0.OnIabSetupFinished(new IabResult(BillingResponseResultBillingUnavailable, "Billing service unavailable on device.")));
        }

        /// <summary>
        /// Setup never completes without a Java helper, so the operations that need it fail as the
        /// Java helper's checkSetupDone makes them fail.
        /// </summary>
        void CheckSetupDone(string operation)
        {
            // This runs before any ID lookup, so with a zero handle, query, purchase and consume
            // throw IllegalStateException without a JNI call; HandleActivityResult does not go
            // through this check.
            if (Handle == IntPtr.Zero)
                throw new global::Java.Lang.IllegalStateException("IAB helper is not set up. Can't perform operation: " + operation);
        }

        /// <summary>
        /// p0 asks for listings as well as purchases; p1 names the SKUs to list.
        /// </summary>
        [Register("queryInventoryAsync", "(ZLjava/util/List;Lcom/android/iabhelper/IabHelper$QueryInventoryFinishedListener;)V", "")]
        public virtual void QueryInventoryAsync(bool p0, IList<string> p1, IQueryInventoryFinishedListener p2)
        {
            // The operation name follows the wording of the Java helper's message.
            CheckSetupDone("queryInventory");
            if (id_queryInventoryAsync == IntPtr.Zero)
                id_queryInventoryAsync = JNIEnv.GetMethodID(class_ref, "queryInventoryAsync", "(ZLjava/util/List;Lcom/android/iabhelper/IabHelper$QueryInventoryFinishedListener;)V");
            // The SKU list is copied into a local reference to a Java list, which is released
            // after the call.
            IntPtr nativeP1 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle(p1);
            JNIEnv.CallVoidMethod(Handle, id_queryInventoryAsync, new JValue(p0), new JValue(nativeP1), new JValue(p2));
            JNIEnv.DeleteLocalRef(nativeP1);
        }

        /// <summary>
        /// Starts the store's purchase activity for SKU p1; its result must be passed on to
        /// HandleActivityResult with request code p2.
        /// </summary>
        [Register("launchPurchaseFlow", "(Landroid/app/Activity;Ljava/lang/String;ILcom/android/iabhelper/IabHelper$OnIabPurchaseFinishedListener;)V", "")]
        public virtual void LaunchPurchaseFlow(Activity p0, string p1, int p2, IOnIabPurchaseFinishedListener p3)
        {
            // Useful only after StartSetup's listener has reported success; p3 hears the outcome
            // once the activity result has been routed through HandleActivityResult.
            CheckSetupDone("launchPurchaseFlow");
            if (id_launchPurchaseFlow == IntPtr.Zero)
                id_launchPurchaseFlow = JNIEnv.GetMethodID(class_ref, "launchPurchaseFlow", "(Landroid/app/Activity;Ljava/lang/String;ILcom/android/iabhelper/IabHelper$OnIabPurchaseFinishedListener;)V");
            // The SKU is passed as a Java string and freed after the call.
            IntPtr nativeP1 = JNIEnv.NewString(p1);
            JNIEnv.CallVoidMethod(Handle, id_launchPurchaseFlow, new JValue(p0), new JValue(nativeP1), new JValue(p2), new JValue(p3));
            JNIEnv.DeleteLocalRef(nativeP1);
        }

        /// <summary>
        /// Consumes a purchased item; p1 receives the purchase and then the result, the reverse of
        /// the purchase listener's order.
        /// </summary>
        [Register("consumeAsync", "(Lcom/android/iabhelper/Purchase;Lcom/android/iabhelper/IabHelper$OnConsumeFinishedListener;)V", "")]
        public virtual void ConsumeAsync(Purchase p0, IOnConsumeFinishedListener p1)
        {
            CheckSetupDone("consume");
            if (id_consumeAsync == IntPtr.Zero)
                id_consumeAsync = JNIEnv.GetMethodID(class_ref, "consumeAsync", "(Lcom/android/iabhelper/Purchase;Lcom/android/iabhelper/IabHelper$OnConsumeFinishedListener;)V");
            JNIEnv.CallVoidMethod(Handle, id_consumeAsync, new JValue(p0), new JValue(p1));
        }

        /// <summary>
        /// True when the result belongs to the running purchase flow and was handled.
        /// </summary>
        [Register("handleActivityResult", "(IILandroid/content/Intent;)Z", "")]
        public virtual bool HandleActivityResult(int p0, int p1, Intent p2)
        {
            // Returns the Java helper's boolean; the host's activity-result handler should call
            // this first and handle the result itself only when it is false.
            if (id_handleActivityResult == IntPtr.Zero)
                id_handleActivityResult = JNIEnv.GetMethodID(class_ref, "handleActivityResult", "(IILandroid/content/Intent;)Z");
            return JNIEnv.CallBooleanMethod(Handle, id_handleActivityResult, new JValue(p0), new JValue(p1), new JValue(p2));
        }

        /// <summary>
        /// Each listener's Register names the Java interface and the invoker type that wraps
        /// Java-side implementations; the method's third Register value names the connector handler
        /// and its assembly.
        /// </summary>
        [Register("com/android/iabhelper/IabHelper$OnIabSetupFinishedListener", "", "Com.Android.Iabhelper.IabHelper/IOnIabSetupFinishedListenerInvoker")]
        public interface IOnIabSetupFinishedListener : IJavaObject
        {
            /// <summary>
            /// With a zero handle, StartSetup calls this from a thread-pool thread, so
            /// implementations cannot assume the UI or game thread.
            /// </summary>
            [Register("onIabSetupFinished", "(Lcom/android/iabhelper/IabResult;)V", "GetOnIabSetupFinished_Lcom_android_iabhelper_IabResult_Handler:Com.Android.Iabhelper.IabHelper/IOnIabSetupFinishedListenerInvoker, GooglePlayIABBinding")]
            void OnIabSetupFinished(IabResult p0);
        }

        [Register("com/android/iabhelper/IabHelper$QueryInventoryFinishedListener", "", "Com.Android.Iabhelper.IabHelper/IQueryInventoryFinishedListenerInvoker")]
        public interface IQueryInventoryFinishedListener : IJavaObject
        {
            /// <summary>
            /// p1 holds the owned purchases and, when p0 asked for them, the listings.
            /// </summary>
            [Register("onQueryInventoryFinished", "(Lcom/android/iabhelper/IabResult;Lcom/android/iabhelper/Inventory;)V", "GetOnQueryInventoryFinished_Lcom_android_iabhelper_IabResult_Lcom_android_iabhelper_Inventory_Handler:Com.Android.Iabhelper.IabHelper/IQueryInventoryFinishedListenerInvoker, GooglePlayIABBinding")]
            void OnQueryInventoryFinished(IabResult p0, Inventory p1);
        }

        [Register("com/android/iabhelper/IabHelper$OnIabPurchaseFinishedListener", "", "Com.Android.Iabhelper.IabHelper/IOnIabPurchaseFinishedListenerInvoker")]
        public interface IOnIabPurchaseFinishedListener : IJavaObject
        {
            /// <summary>
            /// Receives the result and the purchase of one flow started by LaunchPurchaseFlow.
            /// </summary>
            [Register("onIabPurchaseFinished", "(Lcom/android/iabhelper/IabResult;Lcom/android/iabhelper/Purchase;)V", "GetOnIabPurchaseFinished_Lcom_android_iabhelper_IabResult_Lcom_android_iabhelper_Purchase_Handler:Com.Android.Iabhelper.IabHelper/IOnIabPurchaseFinishedListenerInvoker, GooglePlayIABBinding")]
            void OnIabPurchaseFinished(IabResult p0, Purchase p1);
        }

        [Register("com/android/iabhelper/IabHelper$OnConsumeFinishedListener", "", "Com.Android.Iabhelper.IabHelper/IOnConsumeFinishedListenerInvoker")]
        public interface IOnConsumeFinishedListener : IJavaObject
        {
            /// <summary>
            /// The parameters come as purchase then result, reversed from OnIabPurchaseFinished.
            /// </summary>
            [Register("onConsumeFinished", "(Lcom/android/iabhelper/Purchase;Lcom/android/iabhelper/IabResult;)V", "GetOnConsumeFinished_Lcom_android_iabhelper_Purchase_Lcom_android_iabhelper_IabResult_Handler:Com.Android.Iabhelper.IabHelper/IOnConsumeFinishedListenerInvoker, GooglePlayIABBinding")]
            void OnConsumeFinished(Purchase p0, IabResult p1);
        }
    }
}
