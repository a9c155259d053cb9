/*
 * Declares a read-only view of a received ad result: text, type, click and image URLs, media file,
 * rich-media data, beacon list, status, and error code and message, plus one action,
 * OpenLandingPage. Every property has only a getter, each mapped to a Java get-method by name and
 * JNI signature. Objects of this type are returned by IHttpConnectorInterface.LoadNewBanner and
 * IXmlParserInterface.DoParsing and passed to callbacks such as OnReceiveAd and
 * BannerDownloadComplete.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Ralvato.Soma {

	[global::Android.Runtime.Register("com/ralvato/soma/ReceivedBannerInterface", "", "Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker")]
	public interface IReceivedBannerInterface : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		string AdText {
			[global::Android.Runtime.Register("getAdText", "()Ljava/lang/String;", "GetGetAdTextHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		global::Com.Ralvato.Soma.AdType AdType {
			[global::Android.Runtime.Register("getAdType", "()Lcom/ralvato/soma/AdType;", "GetGetAdTypeHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		/// <summary>
		/// The Java method returns a raw java.util.List; the binding exposes it as
		/// IList&lt;String&gt;, so the element type comes from the managed declaration and is not
		/// checked by the Java signature.
		/// </summary>
		global::System.Collections.Generic.IList<String> Beacons {
			[global::Android.Runtime.Register("getBeacons", "()Ljava/util/List;", "GetGetBeaconsHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		string ClickUrl {
			[global::Android.Runtime.Register("getClickUrl", "()Ljava/lang/String;", "GetGetClickUrlHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		/// <summary>
		/// Error code, ad type and status are Java class types (L...; in their signatures), not
		/// primitive ints, so they arrive as wrapped Java objects.
		/// </summary>
		global::Com.Ralvato.Soma.ErrorCode ErrorCode {
			[global::Android.Runtime.Register("getErrorCode", "()Lcom/ralvato/soma/ErrorCode;", "GetGetErrorCodeHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		string ErrorMessage {
			[global::Android.Runtime.Register("getErrorMessage", "()Ljava/lang/String;", "GetGetErrorMessageHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		string ImageUrl {
			[global::Android.Runtime.Register("getImageUrl", "()Ljava/lang/String;", "GetGetImageUrlHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		string MediaFile {
			[global::Android.Runtime.Register("getMediaFile", "()Ljava/lang/String;", "GetGetMediaFileHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		string RichMediaData {
			[global::Android.Runtime.Register("getRichMediaData", "()Ljava/lang/String;", "GetGetRichMediaDataHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		global::Com.Ralvato.Soma.BannerStatus Status {
			[global::Android.Runtime.Register("getStatus", "()Lcom/ralvato/soma/BannerStatus;", "GetGetStatusHandler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")] get;
		}

		/// <summary>
		/// The only member here that takes an argument; the caller must supply an Android Context.
		/// </summary>
		[global::Android.Runtime.Register("openLandingPage", "(Landroid/content/Context;)V", "GetOpenLandingPage_Landroid_content_Context_Handler:Com.Ralvato.Soma.IReceivedBannerInterfaceInvoker, RalvatoAndroidBinding")]
		void OpenLandingPage (global::Android.Content.Context p0);

	}
}
