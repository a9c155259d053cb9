/*
 * Declares a Java listener interface with two void callbacks, OnWillOpenLandingPage and
 * OnWillCloseLandingPage, each taking the BannerView concerned; VideoBannerView derives from
 * BannerView, so it can be passed here too.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {

	[global::Android.Runtime.Register("com/ralvato/soma/BannerStateListener", "", "Com.Ralvato.Soma.IBannerStateListenerInvoker")]
	public interface IBannerStateListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		[global::Android.Runtime.Register("onWillCloseLandingPage", "(Lcom/ralvato/soma/BannerView;)V", "GetOnWillCloseLandingPage_Lcom_ralvato_soma_BannerView_Handler:Com.Ralvato.Soma.IBannerStateListenerInvoker, RalvatoAndroidBinding")]
		void OnWillCloseLandingPage (global::Com.Ralvato.Soma.BannerView p0);

		[global::Android.Runtime.Register("onWillOpenLandingPage", "(Lcom/ralvato/soma/BannerView;)V", "GetOnWillOpenLandingPage_Lcom_ralvato_soma_BannerView_Handler:Com.Ralvato.Soma.IBannerStateListenerInvoker, RalvatoAndroidBinding")]
		void OnWillOpenLandingPage (global::Com.Ralvato.Soma.BannerView p0);

	}
}
