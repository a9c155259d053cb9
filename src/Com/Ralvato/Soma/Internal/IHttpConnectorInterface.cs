/*
 * Declares a Java connector interface for banner loading: LoadNewBanner takes a string and returns
 * an IReceivedBannerInterface directly, while AsyncLoadNewBanner takes a string and returns void.
 * SetConnectionListener registers an IConnectionListenerInterface, whose callback receives the
 * same banner type. AsyncLoadBeacons takes nothing and returns void.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma.Internal {

	[global::Android.Runtime.Register("com/ralvato/soma/internal/HttpConnectorInterface", "", "Com.Ralvato.Soma.Internal.IHttpConnectorInterfaceInvoker")]
	public interface IHttpConnectorInterface : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		[global::Android.Runtime.Register("asyncLoadBeacons", "()V", "GetAsyncLoadBeaconsHandler:Com.Ralvato.Soma.Internal.IHttpConnectorInterfaceInvoker, RalvatoAndroidBinding")]
		void AsyncLoadBeacons ();

		/// <summary>
		/// The managed string is passed as a java.lang.String, as the signature requires; because
		/// the return is void, any result has to arrive some other way than through this call.
		/// </summary>
		[global::Android.Runtime.Register("asyncLoadNewBanner", "(Ljava/lang/String;)V", "GetAsyncLoadNewBanner_Ljava_lang_String_Handler:Com.Ralvato.Soma.Internal.IHttpConnectorInterfaceInvoker, RalvatoAndroidBinding")]
		void AsyncLoadNewBanner (string p0);

		[global::Android.Runtime.Register("loadNewBanner", "(Ljava/lang/String;)Lcom/ralvato/soma/ReceivedBannerInterface;", "GetLoadNewBanner_Ljava_lang_String_Handler:Com.Ralvato.Soma.Internal.IHttpConnectorInterfaceInvoker, RalvatoAndroidBinding")]
		global::Com.Ralvato.Soma.IReceivedBannerInterface LoadNewBanner (string p0);

		[global::Android.Runtime.Register("setConnectionListener", "(Lcom/ralvato/soma/internal/ConnectionListenerInterface;)V", "GetSetConnectionListener_Lcom_ralvato_soma_internal_ConnectionListenerInterface_Handler:Com.Ralvato.Soma.Internal.IHttpConnectorInterfaceInvoker, RalvatoAndroidBinding")]
		void SetConnectionListener (global::Com.Ralvato.Soma.Internal.IConnectionListenerInterface p0);

	}
}
