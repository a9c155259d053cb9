/*
 * Declares the managed face of a Java ad-loading interface: ad and user settings, auto-reload and
 * location switches, two no-argument load calls, and add/remove methods for IAdListenerInterface
 * objects. Each accessor and method carries a Register attribute that pairs the Java member name
 * with its JNI signature, so a call on an implementing object reaches that Java method. The
 * listener type's OnReceiveAd takes this interface back as its first argument.
 */
using System;
using Android.Runtime;

namespace Com.Ralvato.Soma {
	/// <summary>
	/// Java interface binding. The invoker wraps Java objects that implement it, and the handler
	/// strings name the connector methods in the invoker type of the RalvatoAndroidBinding assembly.
	/// </summary>
	[global::Android.Runtime.Register("com/ralvato/soma/AdDownloaderInterface", "", "Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker")]
	public partial interface IAdDownloaderInterface : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		/// <summary>
		/// Readable and writable: the getter and setter map separately to getAdSettings and
		/// setAdSettings, and their signatures name the Java AdSettings class as return and
		/// parameter type.
		/// </summary>
		global::Com.Ralvato.Soma.AdSettings AdSettings {
			[global::Android.Runtime.Register("getAdSettings", "()Lcom/ralvato/soma/AdSettings;", "GetGetAdSettingsHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] get;
[global::Android.Runtime.Register("setAdSettings", "(Lcom/ralvato/soma/AdSettings;)V", "GetSetAdSettings_Lcom_ralvato_soma_AdSettings_Handler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] set;
		}

		bool AutoReloadEnabled {
			[global::Android.Runtime.Register("getAutoReloadEnabled", "()Z", "GetGetAutoReloadEnabledHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] get;
[global::Android.Runtime.Register("setAutoReloadEnabled", "(Z)V", "GetSetAutoReloadEnabled_ZHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] set;
		}

		int AutoReloadFrequency {
			[global::Android.Runtime.Register("getAutoReloadFrequency", "()I", "GetGetAutoReloadFrequencyHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] get;
[global::Android.Runtime.Register("setAutoReloadFrequency", "(I)V", "GetSetAutoReloadFrequency_IHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] set;
		}

		/// <summary>
		/// Unlike AutoReloadEnabled, the getter maps to the Java method isLocationUpdateEnabled
		/// rather than a get-prefixed name; renaming the managed property leaves that mapping
		/// unchanged.
		/// </summary>
		bool LocationUpdateEnabled {
			[global::Android.Runtime.Register("isLocationUpdateEnabled", "()Z", "GetIsLocationUpdateEnabledHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] get;
[global::Android.Runtime.Register("setLocationUpdateEnabled", "(Z)V", "GetSetLocationUpdateEnabled_ZHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] set;
		}

		/// <summary>
		/// Only a getter is registered, so user settings can be read but not replaced through this
		/// interface.
		/// </summary>
		global::Com.Ralvato.Soma.UserSettings UserSettings {
			[global::Android.Runtime.Register("getUserSettings", "()Lcom/ralvato/soma/UserSettings;", "GetGetUserSettingsHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		[global::Android.Runtime.Register("addAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V", "GetAddAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")]
		void AddAdListener (global::Com.Ralvato.Soma.IAdListenerInterface p0);

		/// <summary>
		/// Both load methods take no arguments and return void (signature ()V), so no result comes
		/// back through the call itself.
		/// </summary>
		[global::Android.Runtime.Register("asyncLoadBeacons", "()V", "GetAsyncLoadBeaconsHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")]
		void AsyncLoadBeacons ();

		[global::Android.Runtime.Register("asyncLoadNewBanner", "()V", "GetAsyncLoadNewBannerHandler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")]
		void AsyncLoadNewBanner ();

		[global::Android.Runtime.Register("removeAdListener", "(Lcom/ralvato/soma/AdListenerInterface;)V", "GetRemoveAdListener_Lcom_ralvato_soma_AdListenerInterface_Handler:Com.Ralvato.Soma.IAdDownloaderInterfaceInvoker, RalvatoAndroidBinding")]
		void RemoveAdListener (global::Com.Ralvato.Soma.IAdListenerInterface p0);

	}
}
