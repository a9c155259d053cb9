/*
 * Shows Ralvato banner ads in the game activity's StackLayout. InitKnownAdUnits registers a single
 * 320x50 unit. CreateAd then builds a transparent BannerView configured from the manager's
 * CurrentAdUnit, attaches a listener that reports failed downloads back here, adds the view and
 * starts an asynchronous banner load. Refresh loads only while a view exists.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Com.Ralvato.Soma;
using Microsoft.Xna.Framework;
using Taptitude.Advertising;

namespace TaptitudeAndroidHost.Ralvato
{
    /// <summary>
    /// Represents a provider for Ralvato advertising
    /// </summary>
    public class RalvatoAdProvider : CommonAdProvider
    {
        private BannerView _adView;
        private RalvatoAdListener _listener;

        /// <summary>
        /// Creates a new <see cref="RalvatoAdProvider"/>
        /// </summary>
        public RalvatoAdProvider(AndroidAdManager adManager)
            : base(adManager)
        {
        }

        /// <summary>
        /// Gets the ad type supported by this provider
        /// </summary>
        public override CommonAdManager.AdUnitType SupportedType
        {
            get { return CommonAdManager.AdUnitType.Ralvato; }
        }

        /// <summary>
        /// Refreshes the ad
        /// </summary>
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

        /// <summary>
        /// Creates an ad
        /// </summary>
        public override void CreateAd()
        {
            try
            {
                // One listener is kept for the provider's lifetime and reused if CreateAd runs
                // again.
                if (_listener == null)
                    _listener = new RalvatoAdListener(this);

                var g = Game.Activity as TaptitudeGameActivity;
                _adView = new BannerView(g);

                _adView.SetBackgroundColor(Android.Graphics.Color.Transparent);

                _adView.AddAdListener(_listener);

                _adView.AdSettings.PublisherId = 0;
                // The unit id must be numeric text, because int.Parse throws otherwise. The outer
                // catch absorbs that, and no view is added. The registered unit uses "0".
                _adView.AdSettings.AdspaceId = int.Parse(AdManager.CurrentAdUnit.AdUnitId);

                try
                {
                    // SetLayerType exists only from Honeycomb (API 11) onward. A failure here is
                    // caught locally, so the view is still added.
                    if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Honeycomb)
                    {
                        _adView.SetLayerType(LayerType.Software, null);
                    }
                }
                catch (Exception)
                {
                }

                // The view fills the parent's width, and its height is the unit's Height passed
                // through NormalizeSizeMetric (50 before normalizing for the registered unit).
                g.StackLayout.AddView(_adView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, AdManager.NormalizeSizeMetric(AdManager.CurrentAdUnit.Height)));
                LoadAd();
            }
            catch
            {
            }
        }

        public void FixTextures()
        {
        }

        private void LoadAd()
        {
            // The load is asynchronous, and its outcome arrives in RalvatoAdListener.OnReceiveAd.
            _adView.AsyncLoadNewBanner();
        }

        /// <summary>
        /// Removes the ad from the game
        /// </summary>
        public override void RemoveAd()
        {
            if (_adView != null)
            {
                var g = Game.Activity as TaptitudeGameActivity;
                g.StackLayout.RemoveView(_adView);
                // Clearing the field makes later Refresh calls and repeated RemoveAd calls do
                // nothing.
                _adView = null;
            }
        }

        protected override void InitKnownAdUnits()
        {
            var adUnits = new List<CommonAdManager.AdUnit>
                              {
                                  new CommonAdManager.AdUnit
                                      {
                                          AdUnitType = CommonAdManager.AdUnitType.Ralvato,
                                          Weight = 1.0f,
                                          Width = 320,
                                          Height = 50,
                                          AdUnitId = "0",
                                      },
                              }
                             ;

            // The unit is appended to the manager's shared list, next to units that other
            // providers registered.
            AdManager.AdUnits.AddRange(adUnits);
        }
    }
}
