/*
 * Exposes four of the Java AdSize static fields as managed properties. Each property goes through
 * GetSize with its own cached field ID, and all of them share the class handle in
 * java_class_handle.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']/class[@name='AdSize']"
	[global::Android.Runtime.Register ("com/google/ads/AdSize", DoNotGenerateAcw=true)]
	public class AdSize : global::Java.Lang.Object {

		/// <summary>
		/// Each size is a Java static field, read through JNI on every access.
		/// </summary>
		static global::Com.Google.Ads.AdSize GetSize (string name, ref IntPtr jfieldId)
		{
			// The field ID is looked up once per name and written back through the ref parameter
			// into that property's static field.
			if (jfieldId == IntPtr.Zero)
				jfieldId = JNIEnv.GetStaticFieldID (class_ref, name, "Lcom/google/ads/AdSize;");
			IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, jfieldId);
			// A null field value comes back as null; otherwise a peer for the Java object is
			// returned.
			return global::Java.Lang.Object.GetObject<global::Com.Google.Ads.AdSize> (__ret, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Zero until Banner is first read.
		/// </summary>
		static IntPtr BANNER_jfieldId;
		[Register ("BANNER")]
		public static global::Com.Google.Ads.AdSize Banner {
			get { return GetSize ("BANNER", ref BANNER_jfieldId); }
		}

		static IntPtr IAB_BANNER_jfieldId;
		[Register ("IAB_BANNER")]
		public static global::Com.Google.Ads.AdSize IabBanner {
			get { return GetSize ("IAB_BANNER", ref IAB_BANNER_jfieldId); }
		}

		static IntPtr IAB_LEADERBOARD_jfieldId;
		[Register ("IAB_LEADERBOARD")]
		public static global::Com.Google.Ads.AdSize IabLeaderboard {
			get { return GetSize ("IAB_LEADERBOARD", ref IAB_LEADERBOARD_jfieldId); }
		}

		static IntPtr IAB_MRECT_jfieldId;
		[Register ("IAB_MRECT")]
		public static global::Com.Google.Ads.AdSize IabMrect {
			get { return GetSize ("IAB_MRECT", ref IAB_MRECT_jfieldId); }
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/ads/AdSize", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdSize); }
		}

		/// <summary>
		/// Used by GetObject to wrap the AdSize objects read from the static fields.
		/// </summary>
		protected AdSize (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
