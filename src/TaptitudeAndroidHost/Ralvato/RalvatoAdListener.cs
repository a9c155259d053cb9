/*
 * Passes banner download results from the Ralvato SDK to the owning RalvatoAdProvider.
 */
using Com.Ralvato.Soma;
using Taptitude.Advertising;

namespace TaptitudeAndroidHost.Ralvato
{
    public class RalvatoAdListener : Java.Lang.Object, IAdListenerInterface
    {
        private RalvatoAdProvider _provider;

        public RalvatoAdListener(RalvatoAdProvider provider)
        {
            _provider = provider;
        }

        public void OnReceiveAd(IAdDownloaderInterface downloader, IReceivedBannerInterface receipt)
        {
            // A null receipt is not treated as an error. Only an error code other than NoError
            // calls OnAdError, and FixTextures runs after every download.
            if (receipt != null && receipt.ErrorCode != ErrorCode.NoError)
            {
                _provider.OnAdError();
            }

            _provider.FixTextures();
        }
    }
}
