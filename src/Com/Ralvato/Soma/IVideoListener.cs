/*
 * Declares a Java listener interface with two callbacks, OnVideoPrepared and OnVideoFinished, each
 * given the IVideoInterface concerned; VideoBannerView accepts one through SetVideoListener and
 * builds its VideoPrepared and VideoFinished events on an implementor of this interface.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {

	[global::Android.Runtime.Register("com/ralvato/soma/VideoListener", "", "Com.Ralvato.Soma.IVideoListenerInvoker")]
	public interface IVideoListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		[global::Android.Runtime.Register("onVideoFinished", "(Lcom/ralvato/soma/VideoInterface;)V", "GetOnVideoFinished_Lcom_ralvato_soma_VideoInterface_Handler:Com.Ralvato.Soma.IVideoListenerInvoker, RalvatoAndroidBinding")]
		void OnVideoFinished (global::Com.Ralvato.Soma.IVideoInterface p0);

		[global::Android.Runtime.Register("onVideoPrepared", "(Lcom/ralvato/soma/VideoInterface;)V", "GetOnVideoPrepared_Lcom_ralvato_soma_VideoInterface_Handler:Com.Ralvato.Soma.IVideoListenerInvoker, RalvatoAndroidBinding")]
		void OnVideoPrepared (global::Com.Ralvato.Soma.IVideoInterface p0);

	}
}
