/*
 * Declares a Java callback with one method, BannerDownloadComplete, taking an
 * IReceivedBannerInterface; IHttpConnectorInterface.SetConnectionListener accepts objects of this
 * type.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal {

	[global::Android.Runtime.Register("com/ralvato/soma/internal/ConnectionListenerInterface", "", "Com.Ralvato.Soma.Internal.IConnectionListenerInterfaceInvoker")]
	public interface IConnectionListenerInterface : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		[global::Android.Runtime.Register("bannerDownloadComplete", "(Lcom/ralvato/soma/ReceivedBannerInterface;)V", "GetBannerDownloadComplete_Lcom_ralvato_soma_ReceivedBannerInterface_Handler:Com.Ralvato.Soma.Internal.IConnectionListenerInterfaceInvoker, RalvatoAndroidBinding")]
		void BannerDownloadComplete (global::Com.Ralvato.Soma.IReceivedBannerInterface p0);

	}
}
