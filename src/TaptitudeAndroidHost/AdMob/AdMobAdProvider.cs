/*
 * Shows AdMob banner ads in the game activity's StackLayout. InitKnownAdUnits registers the unit
 * sizes this provider offers. CreateAd then builds an AdView sized from the manager's
 * CurrentAdUnit, attaches a listener that reports failed loads back here, adds the view and
 * requests an ad. Refresh reloads only while a view exists, so it does nothing before CreateAd or
 * after RemoveAd.
 */
using System.Collections.Generic;
using Android.Views;
using Com.Google.Ads;
using Microsoft.Xna.Framework;
using Taptitude.Advertising;

namespace TaptitudeAndroidHost.AdMob
{
    public class AdMobAdProvider : CommonAdProvider
    {
        private AdView _adView;
        private AdMobListener _listener;

        public AdMobAdProvider(AndroidAdManager adManager)
            : base(adManager)
        {
        }

        public override CommonAdManager.AdUnitType SupportedType
        {
            get { return CommonAdManager.AdUnitType.AdMob; }
        }

        public override void Refresh()
        {
            try
            {
                if (_adView != null)
                {
                    LoadAd();
                }
            }
            catch
            {
            }
        }

        public override void CreateAd()
        {
            try
            {
                var g = Game.Activity as TaptitudeGameActivity;
                // Banner is the fallback size for any AdUnitId other than the three IAB names,
                // including the "BANNER" unit registered below.
                var size = AdSize.Banner;

                if (AdManager.CurrentAdUnit.AdUnitId == "IAB_MRECT")
                {
                    size = AdSize.IabMrect;
                }
                else if (AdManager.CurrentAdUnit.AdUnitId == "IAB_BANNER")
                {
                    size = AdSize.IabBanner;
                }
                else if (AdManager.CurrentAdUnit.AdUnitId == "IAB_LEADERBOARD")
                {
                    size = AdSize.IabLeaderboard;
                }

                // The listener is made once and reused across CreateAd calls, since it only holds
                // a reference back to this provider.
                if (_listener == null)
                    _listener = new AdMobListener(this);

                _adView = new AdView(g, size, "ADMOB_PUBLISHER_ID");
                _adView.SetAdListener(_listener);

                // Wrap-content sizing lets the view take the size of the chosen AdSize rather than
                // the unit's Width and Height.
                g.StackLayout.AddView(_adView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
                LoadAd();

            }
            catch
            {
            }
        }

        private void LoadAd()
        {
            // Initiate a generic request to load it with an ad
            var adRequest = new AdRequest();
            _adView.LoadAd(adRequest);
        }

        public override void RemoveAd()
        {
            if (_adView != null)
            {
                var g = Game.Activity as TaptitudeGameActivity;
                g.StackLayout.RemoveView(_adView);
                // The view is taken out of the layout before Destroy, and the field is then
                // cleared so a later Refresh or second RemoveAd skips it.
                _adView.Destroy();
                _adView = null;
            }
        }

        protected override void InitKnownAdUnits()
        {
            var adUnits = new List<CommonAdManager.AdUnit>
                               {
                                   new CommonAdManager.AdUnit
                                       {
                                           AdUnitType = CommonAdManager.AdUnitType.AdMob,
                                           Weight = 1.0f,
                                           Width = 320,
                                           Height = 50,
                                           AdUnitId = "BANNER",
                                       },
                               };

            // On large screens the 468x60 IAB_BANNER unit is offered alongside the 320x50 BANNER
            // unit, with an equal weight of 1.0.
            if ((AdManager as AndroidAdManager).ScreenSize == Android.Content.Res.ScreenLayout.SizeLarge)
            {
                adUnits.Add(new CommonAdManager.AdUnit
                    {
                        AdUnitType = CommonAdManager.AdUnitType.AdMob,
                        Weight = 1.0f,
                        Width = 468,
                        Height = 60,
                        AdUnitId = "IAB_BANNER",
                    });
            }

            // The units are appended to the manager's shared list, so units that other providers
            // registered stay in it.
            AdManager.AdUnits.AddRange(adUnits);
        }
    }
}
