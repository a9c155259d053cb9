/*
 * Managed wrapper for a Java enum value. Instances are only built around existing Java references,
 * and ThresholdClass and ThresholdType give the Java.Lang.Object base the JNI class and managed
 * type it binds to.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	/// <summary>
	/// Managed view of the nested Java enum com.ralvato.soma.VideoInterface$VideoState, the state
	/// IVideoInterface.State reports.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("com/ralvato/soma/VideoInterface$VideoState", DoNotGenerateAcw=true)]
	public sealed class VideoInterfaceVideoState : global::Java.Lang.Enum {

		internal static IntPtr java_class_handle;
		/// <summary>
		/// The class is looked up by name on first use; the handle is then kept in
		/// java_class_handle for later calls.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/ralvato/soma/VideoInterface$VideoState", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (VideoInterfaceVideoState); }
		}

		internal VideoInterfaceVideoState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
