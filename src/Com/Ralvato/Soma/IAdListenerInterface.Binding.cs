/*
 * Declares a Java callback interface with one method, OnReceiveAd, which receives an
 * IAdDownloaderInterface and an IReceivedBannerInterface; objects of this type are what
 * IAdDownloaderInterface.AddAdListener and RemoveAdListener accept.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {

	[global::Android.Runtime.Register("com/ralvato/soma/AdListenerInterface", "", "Com.Ralvato.Soma.IAdListenerInterfaceInvoker")]
	public partial interface IAdListenerInterface : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		[global::Android.Runtime.Register("onReceiveAd", "(Lcom/ralvato/soma/AdDownloaderInterface;Lcom/ralvato/soma/ReceivedBannerInterface;)V", "GetOnReceiveAd_Lcom_ralvato_soma_AdDownloaderInterface_Lcom_ralvato_soma_ReceivedBannerInterface_Handler:Com.Ralvato.Soma.IAdListenerInterfaceInvoker, RalvatoAndroidBinding")]
		void OnReceiveAd (global::Com.Ralvato.Soma.IAdDownloaderInterface p0, global::Com.Ralvato.Soma.IReceivedBannerInterface p1);

	}
}
