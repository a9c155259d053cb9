/*
 * Adds banner-only callbacks to ICustomEventListener, so an implementer must also provide the four
 * callbacks inherited from it.
 */
using Android.Runtime;
using Java.Interop;
using Android.Views;

namespace Com.Google.Ads.Mediation.Customevent {
	[Register ("com/google/ads/mediation/customevent/CustomEventBannerListener", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventBannerListenerInvoker")]
	public partial interface ICustomEventBannerListener : ICustomEventListener
	{

		[Register ("onClick", "()V", "GetOnClickHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventBannerListenerInvoker, AdMobAndroidBinding")]
		void OnClick ();

		/// <summary>
		/// Unlike the interstitial listener's parameterless onReceivedAd, this one passes an
		/// Android View, as its (Landroid/view/View;)V signature shows.
		/// </summary>
		[Register ("onReceivedAd", "(Landroid/view/View;)V", "GetOnReceivedAd_Landroid_view_View_Handler:Com.Google.Ads.Mediation.Customevent.ICustomEventBannerListenerInvoker, AdMobAndroidBinding")]
		void OnReceivedAd (View p0);
	}

}
