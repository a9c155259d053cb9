/*
 * Passes AdMob load failures to the owning AdMobAdProvider's OnAdError and accepts every other ad
 * event without acting on it.
 */
using Com.Google.Ads;
using Taptitude.Advertising;

namespace TaptitudeAndroidHost.AdMob
{
    public class AdMobListener : Java.Lang.Object, IAdListener
    {
        private AdMobAdProvider _provider;

        public AdMobListener(AdMobAdProvider provider)
        {
            _provider = provider;
        }

        public void OnDismissScreen(IAd p0)
        {
        }

        /// <summary>
        /// Every error code leads to the same OnAdError call, and the code itself is not passed on.
        /// </summary>
        public void OnFailedToReceiveAd(IAd p0, AdRequest.ErrorCode p1)
        {
            _provider.OnAdError();
        }

        public void OnLeaveApplication(IAd p0)
        {
        }

        public void OnPresentScreen(IAd p0)
        {
        }

        public void OnReceiveAd(IAd p0)
        {
        }
    }
}
