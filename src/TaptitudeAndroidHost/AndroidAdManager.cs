using System;
using Android.Content.Res;
using MiveNix.Core;
using Newtonsoft.Json.Linq;
using ServiceBus;
using Taptitude;
using Taptitude.Advertising;
using TaptitudeAndroidHost.AdMob;
using TaptitudeAndroidHost.Ralvato;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// The ad manager on Android: AdMob and Ralvato ad views in the activity's layout, and house ads
    /// drawn by the game. Ad sizes are in density independent pixels (dp).
    /// </summary>
    public class AndroidAdManager : CommonAdManager
    {
        // Phone screens are 320dp wide in portrait
        private const float PhoneWidthDp = 320f;

        private readonly float _density;

        /// <summary>
        /// Creates a new <see cref="AndroidAdManager"/>
        /// </summary>
        public AndroidAdManager(PlatformServices services, TaptitudeGame game)
            : base(services, game)
        {
            var pp = game.GraphicsDevice.PresentationParameters;
            int shortSide = Math.Min(pp.BackBufferWidth, pp.BackBufferHeight);
            int longSide = Math.Max(pp.BackBufferWidth, pp.BackBufferHeight);

            _density = Math.Max(1f, shortSide / PhoneWidthDp);
            ScreenSize = GetScreenSize(shortSide / _density, longSide / _density);

            KnownAdProviders.Add(new AdMobAdProvider(this));
            KnownAdProviders.Add(new RalvatoAdProvider(this));
            KnownAdProviders.Add(new HouseAdProvider(this));
        }

        /// <summary>
        /// Gets the screen size class of the device
        /// </summary>
        public ScreenLayout ScreenSize { get; private set; }

        /// <summary>
        /// Android's screen size classes, from the screen's sides in dp
        /// </summary>
        private static ScreenLayout GetScreenSize(float shortSideDp, float longSideDp)
        {
            if (longSideDp >= 960 && shortSideDp >= 720)
                return ScreenLayout.SizeXlarge;
            if (longSideDp >= 640 && shortSideDp >= 480)
                return ScreenLayout.SizeLarge;
            if (longSideDp >= 470 && shortSideDp >= 320)
                return ScreenLayout.SizeNormal;
            return ScreenLayout.SizeSmall;
        }

        /// <summary>
        /// Converts a size in dp to screen pixels
        /// </summary>
        public override int NormalizeSizeMetric(int size)
        {
            return (int)(size * _density + 0.5f);
        }

        protected override void RequestAdStrategy(AdStrategyService service, Action<JObject> resultHandler)
        {
            service.GetAdUnitsAndroid(resultHandler);
        }
    }
}
