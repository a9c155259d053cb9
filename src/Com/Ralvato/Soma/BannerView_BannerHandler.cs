/*
 * Binds the Java nested class BannerView$BannerHandler, an Android Handler subclass, to managed
 * code through JNI. The class handle from class_ref is looked up lazily and used both to resolve
 * the mParentRef field ID and to resolve the constructor ID. MParentRef reads and writes that Java
 * field directly on the peer named by Handle. The public constructor creates a new Java peer,
 * while BannerHandlerInvoker gives the abstract type a concrete class for wrapping Java instances
 * that already exist.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma
{
	public partial class BannerView
	{
		[Register ("com/ralvato/soma/BannerView$BannerHandler", DoNotGenerateAcw = true)]
		public abstract class BannerHandler : global::Android.OS.Handler
		{
			/// <summary>
			/// Zero until MParentRef is first read or written; after that, the looked-up field ID
			/// is reused.
			/// </summary>
			static IntPtr mParentRef_jfieldId;

			[Register ("mParentRef")]
			protected Java.Lang.Ref.WeakReference MParentRef {
				get {
					if (mParentRef_jfieldId == IntPtr.Zero)
						mParentRef_jfieldId = JNIEnv.GetFieldID (class_ref, "mParentRef", "Ljava/lang/ref/WeakReference;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, mParentRef_jfieldId);
					// TransferLocalRef gives the wrapper ownership of the local reference returned
					// by GetObjectField.
					return Java.Lang.Object.GetObject<Java.Lang.Ref.WeakReference> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (mParentRef_jfieldId == IntPtr.Zero)
						mParentRef_jfieldId = JNIEnv.GetFieldID (class_ref, "mParentRef", "Ljava/lang/ref/WeakReference;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					try {
						JNIEnv.SetField (Handle, mParentRef_jfieldId, native_value);
					} finally {
						// Runs even if SetField throws, so the temporary local handle made from
						// value is never leaked.
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

			internal static new IntPtr java_class_handle;
			internal static new IntPtr class_ref {
				// FindClass fills java_class_handle through ref, which caches the class lookup
				// across calls.
				get { return JNIEnv.FindClass ("com/ralvato/soma/BannerView$BannerHandler", ref java_class_handle); }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (BannerHandler); }
			}

			/// <summary>
			/// Wraps an existing Java object and creates no new Java instance.
			/// </summary>
			protected BannerHandler (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
			{
			}

			static IntPtr id_ctor_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_BannerView_;
			[Register (".ctor", "(Lcom/ralvato/soma/BannerView;Lcom/ralvato/soma/BannerView;)V", "")]
			public BannerHandler (BannerView __self, BannerView p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero handle means a peer is already attached, so creating a second Java
				// object would orphan it.
				if (Handle != IntPtr.Zero)
					return;
				JValue[] __args = new JValue[] { new JValue (__self), new JValue (p1) };
				// The exact type uses the cached constructor ID below, while managed subclasses go
				// through CreateInstance so that the Java object matches the subclass.
				if (GetType () != typeof (BannerHandler)) {
					// A managed subclass's peer takes its enclosing type's JNI name as the first
					// parameter. For example, a subclass nested in a BannerView subclass named Foo
					// produces "(LFoo's JNI name;Lcom/ralvato/soma/BannerView;)V".
					string signature = "(L" + JNIEnv.GetJniName (GetType ().DeclaringType) + ";Lcom/ralvato/soma/BannerView;)V";
					SetHandle (JNIEnv.CreateInstance (GetType (), signature, __args), JniHandleOwnership.TransferLocalRef);
					return;
				}
				// The method ID is looked up once, on the first direct construction.
				if (id_ctor_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_BannerView_ == IntPtr.Zero)
					id_ctor_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_BannerView_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/ralvato/soma/BannerView;Lcom/ralvato/soma/BannerView;)V");
				SetHandle (JNIEnv.NewObject (class_ref, id_ctor_Lcom_ralvato_soma_BannerView_Lcom_ralvato_soma_BannerView_, __args), JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("com/ralvato/soma/BannerView$BannerHandler", DoNotGenerateAcw = true)]
		internal class BannerHandlerInvoker : BannerHandler
		{
			/// <summary>
			/// Only this constructor exists, so the invoker can only wrap existing handles.
			/// </summary>
			public BannerHandlerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
			{
			}

			protected override Type ThresholdType {
				get { return typeof (BannerHandlerInvoker); }
			}
		}
	}
}
