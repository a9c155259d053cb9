/*
 * Renders House units by building a HouseBannerAd from the current unit's Tag JSON and sizing and
 * placing it from the manager's current unit and space. Taps, updates and draws are forwarded to
 * the banner; Refresh does nothing and RemoveAd just drops the banner.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using MiveNix.Core;
using MiveNix.Graphics;

namespace Taptitude.Advertising
{
    public class HouseAdProvider : CommonAdProvider
    {
        private HouseBannerAd _bannerAd;

        public HouseAdProvider(CommonAdManager adManager)
            : base(adManager)
        {
        }

        public override CommonAdManager.AdUnitType SupportedType
        {
            get { return CommonAdManager.AdUnitType.House; }
        }

        public override void Refresh() { }

        public override void CreateAd()
        {
            // Exceptions from a missing or malformed Tag are swallowed here, so OnAdError is not
            // invoked for them.
            try
            {
                _bannerAd = new HouseBannerAd(AdManager.Game.SpacialManager);
                _bannerAd.LoadAd(AdManager.CurrentAdUnit.Tag);
            }
            catch { }
        }

        public override void PositionAd()
        {
            try
            {
                // The scale is the normalization ratio: if NormalizeSizeMetric(1000) returns 1500,
                // the banner draws at 1.5x; with the identity it draws at 1.
                _bannerAd.ScaleFactor = (float)AdManager.NormalizeSizeMetric(1000) / 1000f;
                _bannerAd.Size = new Vector2(AdManager.CurrentAdUnit.Width, AdManager.CurrentAdUnit.Height);
                // Space is set last because the banner recomputes its centered position on Space
                // or scale changes but not on Size, so this places it with the final size and
                // scale.
                _bannerAd.Space = AdManager.CurrentSpace;
            }
            catch { }
        }

        public override void RemoveAd()
        {
            _bannerAd = null;
        }

        public override void OnTap(Vector2 position)
        {
            if (_bannerAd != null)
                _bannerAd.OnTap(position);
        }

        public override void Update(GameEngineTime time)
        {
            if (_bannerAd != null)
                _bannerAd.Update(time);
        }

        public override void Draw(GameEngineTime time)
        {
            if (_bannerAd != null)
                _bannerAd.Draw(time);
        }

        protected override void InitKnownAdUnits()
        {
            // no-op
        }
    }
}
