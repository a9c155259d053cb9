/*
 * Bridges a Java-side banner state listener to C# event handlers. The constructor creates the
 * registered Java peer and stores a sender. Each callback reads its handler field once and, if one
 * is set, raises it with that sender and the banner wrapped in event args.
 */
using System;

namespace Com.Ralvato.Soma {
	[global::Android.Runtime.Register ("mono/com/ralvato/soma/BannerStateListenerImplementor")]
	internal sealed class IBannerStateListenerImplementor : Java.Lang.Object, IBannerStateListener {
		public System.EventHandler<WillCloseLandingPageEventArgs> OnWillCloseLandingPageHandler;
		public System.EventHandler<WillOpenLandingPageEventArgs> OnWillOpenLandingPageHandler;

		private object sender;

		/// <summary>
		/// Builds the Java peer through its no-argument constructor and hands the returned local
		/// reference to this object to own.
		/// </summary>
		public IBannerStateListenerImplementor (object sender) : base (global::Android.Runtime.JNIEnv.CreateInstance ("mono/com/ralvato/soma/BannerStateListenerImplementor", "()V", new global::Android.Runtime.JValue[0]), global::Android.Runtime.JniHandleOwnership.TransferLocalRef)
		{
			this.sender = sender;
		}

		public void OnWillCloseLandingPage (BannerView p0) {
			// Copying the field before the null check keeps a handler removed concurrently from
			// causing a null invocation.
			var __h = OnWillCloseLandingPageHandler;
			if (__h != null)
				__h (this.sender, new WillCloseLandingPageEventArgs (p0));
		}

		public void OnWillOpenLandingPage (BannerView p0) {
			var __h = OnWillOpenLandingPageHandler;
			if (__h != null)
				__h (this.sender, new WillOpenLandingPageEventArgs (p0));
		}

		/// <summary>
		/// True only when neither handler is attached; a null value throws.
		/// </summary>
		internal static bool __IsEmpty (IBannerStateListenerImplementor value)
		{
			return value.OnWillCloseLandingPageHandler == null  && value.OnWillOpenLandingPageHandler == null ;
		}
	}
}
