/*
 * Declares a Java video-control interface with Start, Pause and Stop, all taking no arguments and
 * returning void, plus a read-only State property.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {

	[global::Android.Runtime.Register("com/ralvato/soma/VideoInterface", "", "Com.Ralvato.Soma.IVideoInterfaceInvoker")]
	public interface IVideoInterface : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		/// <summary>
		/// The return type is the Java nested class VideoInterface$VideoState; its managed name,
		/// VideoInterfaceVideoState, is the one listed in the package mappings in
		/// __TypeRegistrations.
		/// </summary>
		global::Com.Ralvato.Soma.VideoInterfaceVideoState State {
			[global::Android.Runtime.Register("getState", "()Lcom/ralvato/soma/VideoInterface$VideoState;", "GetGetStateHandler:Com.Ralvato.Soma.IVideoInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		[global::Android.Runtime.Register("pause", "()V", "GetPauseHandler:Com.Ralvato.Soma.IVideoInterfaceInvoker, RalvatoAndroidBinding")]
		void Pause ();

		[global::Android.Runtime.Register("start", "()V", "GetStartHandler:Com.Ralvato.Soma.IVideoInterfaceInvoker, RalvatoAndroidBinding")]
		void Start ();

		[global::Android.Runtime.Register("stop", "()V", "GetStopHandler:Com.Ralvato.Soma.IVideoInterfaceInvoker, RalvatoAndroidBinding")]
		void Stop ();

	}
}
