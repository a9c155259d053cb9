/*
 * Picks which banner ad unit to show and where, and drives the provider that renders it. Init
 * requests a remote ad strategy whose AdUnits and FallbackUnits arrays add to the override unit
 * lists. A result is applied only once the store service has loaded or a startup timer has
 * completed, and any earlier result is held until then; when HasTaptitudeGold is true, ads are
 * disabled instead. Each CreateAd call walks four unit lists in priority order and keeps units
 * that have a registered provider and fit a non-game space, then picks one by weight. The provider
 * is swapped only when the unit changes, and providers report failures through RequestAdOnError.
 */
using System.Collections.Generic;
using Taptitude.Store;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework;

namespace Taptitude.Advertising
{
    public abstract class CommonAdManager : AdManager
    {
        /// <summary>
        /// The unit now on screen. CreateAd compares it by reference to decide whether the provider
        /// must be recreated, and RemoveAd clears it.
        /// </summary>
        public AdUnit CurrentAdUnit = null;
        /// <summary>
        /// GetAdUnit searches AdUnitOverrides, AdUnitOverrideFallbacks, AdUnits, then
        /// AdUnitFallbacks. The override lists are filled from the strategy; all four are only
        /// created empty here and have protected setters.
        /// </summary>
        public List<AdUnit> AdUnits { get; protected set; }
        public List<AdUnit> AdUnitFallbacks { get; protected set; }
        public List<AdUnit> AdUnitOverrides { get; protected set; }
        public List<AdUnit> AdUnitOverrideFallbacks { get; protected set; }
        public bool Disabled = false;
        /// <summary>
        /// Number of remaining CreateAd calls on which the current unit and space are reused
        /// without a new weighted pick. It is set to 5 on a unit change and to 0 when an error is
        /// reported.
        /// </summary>
        private int _preferCurrentUnitCount = 0;
        /// <summary>
        /// Strategy result held because it arrived before the store service loaded and before the
        /// startup timer completed; the timer handler replays it.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject _adUnitOverrides = null;
        /// <summary>
        /// Set once a result, or the timer's null result, has been applied. Until then, client size
        /// changes record spaces but create no ad.
        /// </summary>
        private bool _fAdStrategyReceived = false;
        /// <summary>
        /// Set when the startup timer completes; after that, results are applied without waiting
        /// for the store service.
        /// </summary>
        private bool _fPingTimeoutHit = false;
        /// <summary>
        /// True only while the delayed error retry runs CreateAd, so that pass leaves DisableCount
        /// untouched.
        /// </summary>
        private bool _fInErrorHandler = false;

        public CommonAdManager(PlatformServices services, TaptitudeGame game)
            : base(game)
        {
            this.TaptitudeGame = game;
            PlatformServices = services;
            AdUnits = new List<AdUnit>();
            AdUnitFallbacks = new List<AdUnit>();
            AdUnitOverrides = new List<AdUnit>();
            AdUnitOverrideFallbacks = new List<AdUnit>();
            KnownAdProviders = new List<CommonAdProvider>();

            // Startup timer. On completion it applies a held result, or, if nothing has been
            // applied yet, applies null so ads start from the base lists with no overrides.
            var timeout = new Timer(this.TaptitudeGame.ClockManager);
            timeout.Duration = 5;
            timeout.RepeatCount = 0;
            timeout.Start();
            timeout.Complete += (s, e) =>
            {
                _fPingTimeoutHit = true;
                // _fPingTimeoutHit is already true here, so OnAdStrategyReceived applies the held
                // result instead of holding it again.
                if (_adUnitOverrides != null)
                {
                    OnAdStrategyReceived(_adUnitOverrides);
                    _adUnitOverrides = null;
                }
                else if (!_fAdStrategyReceived)
                {
                    OnAdStrategyReceived(null);
                }
            };
        }

        /// <summary>
        /// Subclasses fetch the strategy through the service and hand the JSON to resultHandler. A
        /// null result is accepted and means no overrides.
        /// </summary>
        protected abstract void RequestAdStrategy(ServiceBus.AdStrategyService service, System.Action<Newtonsoft.Json.Linq.JObject> resultHandler);

        /// <summary>
        /// Nothing is requested until Init is called. No ad is created before a result arrives or
        /// the startup timer completes.
        /// </summary>
        public void Init()
        {
            var adStrategyService = this.TaptitudeGame.ServiceBus.Get<ServiceBus.AdStrategyService>();
            RequestAdStrategy(adStrategyService, r => OnAdStrategyReceived(r));
        }

        /// <summary>
        /// Every caller of CreateAd in this class checks Disabled, so no further ad is created
        /// after this.
        /// </summary>
        public override void DisableAds()
        {
            MinimumAdSpace = Rectangle.Empty;
            Disabled = true;
            RemoveAd();
        }

        /// <summary>
        /// Results are applied only when the store service reports IsLoaded or the startup timer
        /// has completed. Otherwise the result replaces any held one and waits for the timer.
        /// </summary>
        public override void OnAdStrategyReceived(Newtonsoft.Json.Linq.JObject result)
        {
            var storeService = ServiceCache<StoreService>.Get(TaptitudeGame);
            if (storeService.IsLoaded  || _fPingTimeoutHit)
            {
                _fAdStrategyReceived = true;
                if (TaptitudeGame.HasTaptitudeGold())
                    DisableAds();
                else
                    OnAdStrategyReceivedCore(result);
            }
            else
                _adUnitOverrides = result;
        }

        /// <summary>
        /// Parses both arrays and then creates an ad even when the result is null or parsing
        /// failed, so the base lists are still used.
        /// </summary>
        protected void OnAdStrategyReceivedCore(Newtonsoft.Json.Linq.JObject result)
        {
            if (!Disabled)
            {
                try
                {
                    if (result != null)
                    {
                        var adUnits = result["AdUnits"];
                        if (adUnits != null)
                            BuildAdUnitOverrides((Newtonsoft.Json.Linq.JArray)adUnits, AdUnitOverrides);

                        var fallbackUnits = result["FallbackUnits"];
                        if (fallbackUnits != null)
                            BuildAdUnitOverrides((Newtonsoft.Json.Linq.JArray)fallbackUnits, AdUnitOverrideFallbacks);
                    }
                }
                catch { }

                CreateAd();
            }
        }

        /// <summary>
        /// Entries missing AdUnitType, AdUnitId, Width, Height or Weight are skipped, and a missing
        /// Tag becomes null. For example,
        /// {"AdUnitType":"House","AdUnitId":"h","Width":320,"Height":50,"Weight":1} yields a House
        /// unit with no Tag.
        /// </summary>
        private void BuildAdUnitOverrides(Newtonsoft.Json.Linq.JArray adUnits, List<AdUnit> overrides)
        {
            foreach (var unit in adUnits)
            {
                var adUnitType = unit["AdUnitType"];
                if (adUnitType != null)
                {
                    var adUnitId = unit["AdUnitId"];
                    if (adUnitId != null)
                    {
                        var width = unit["Width"];
                        if (width != null)
                        {
                            var height = unit["Height"];
                            if (height != null)
                            {
                                var weight = unit["Weight"];
                                if (weight != null)
                                {
                                    var tag = unit["Tag"];
                                    overrides.Add(
                                        new AdUnit
                                        {
                                            AdUnitType = GetAdUnitTypeFromName((string)adUnitType),
                                            AdUnitId = (string)adUnitId,
                                            Width = (int)width,
                                            Height = (int)height,
                                            Weight = (float)weight,
                                            Tag = tag != null ? (Newtonsoft.Json.Linq.JObject)tag : null
                                        });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Names match case-sensitively. "IAds" maps to Iads, and any other name, including null,
        /// gives Unknown.
        /// </summary>
        private AdUnitType GetAdUnitTypeFromName(string name)
        {
            var type = AdUnitType.Unknown;

            switch (name)
            {
                case "PubCenter": type = AdUnitType.PubCenter; break;
                case "AdMob": type = AdUnitType.AdMob; break;
                case "Ralvato": type = AdUnitType.Ralvato; break;
                case "IAds": type = AdUnitType.Iads; break;
                case "House": type = AdUnitType.House; break;
            }

            return type;
        }

        /// <summary>
        /// Converts a unit size into the units of the available spaces. It is the identity here and
        /// can be overridden; BuildCandidates compares normalized sizes, and HouseAdProvider
        /// derives its scale from NormalizeSizeMetric(1000).
        /// </summary>
        public virtual int NormalizeSizeMetric(int size)
        {
            return size;
        }

        /// <summary>
        /// Empty means no ad is placed, and GetAdUnit then refuses to reuse the current unit.
        /// </summary>
        public Rectangle CurrentSpace = Rectangle.Empty;

        /// <summary>
        /// Non-game spaces from the last client size change. The list is empty until the first
        /// change, so until then no unit fits.
        /// </summary>
        private List<Rectangle> _availableSpaces = new List<Rectangle>();
        /// <summary>
        /// Spaces change with the client size, so the current space is dropped and, once a strategy
        /// has been applied, a fresh placement is chosen.
        /// </summary>
        public override void OnClientSizeChanged(SpacialManager spacialManager)
        {
            base.OnClientSizeChanged(spacialManager);

            CurrentSpace = Rectangle.Empty;

            if (!Disabled)
            {
                _availableSpaces = spacialManager.NonGameSpaces;
                if (_fAdStrategyReceived)
                    CreateAd();
            }
        }

        /// <summary>
        /// If no unit fits, the ad is removed entirely. If the chosen unit is the current one by
        /// reference, the existing provider is only repositioned.
        /// </summary>
        protected void CreateAd()
        {
            AdUnit unit = null;
            Rectangle space = Rectangle.Empty;
            GetAdUnit(out unit, out space);

            if (unit != null && space != Rectangle.Empty)
            {
                if (CurrentAdUnit == null || unit != CurrentAdUnit)
                {
                    // remove existing unit provider (it has changed)
                    RemoveAd();

                    // This is set after RemoveAd, which clears CurrentAdUnit, and before the
                    // provider's CreateAd, which reads it (HouseAdProvider reads its Tag).
                    CurrentAdUnit = unit;
                    CurrentAdProvider = GetProviderForType(unit.AdUnitType);

                    // give the new unit 5 turns before checking again
                    _preferCurrentUnitCount = 5;

                    // create new unit provider
                    CurrentAdProvider.CreateAd();
                }

                // Assigned before PositionAd because providers read CurrentSpace while
                // positioning.
                CurrentSpace = space;
                if (CurrentAdProvider != null)
                    CurrentAdProvider.PositionAd();
            }
            else
            {
                RemoveAd();
            }
        }

        /// <summary>
        /// Leaves no unit, provider or space, so the next GetAdUnit makes a fresh weighted pick.
        /// </summary>
        protected void RemoveAd()
        {
            if (CurrentAdProvider != null)
            {
                CurrentAdProvider.RemoveAd();
                CurrentAdProvider = null;
            }
            CurrentAdUnit = null;
            CurrentSpace = Rectangle.Empty;
        }

        /// <summary>
        /// Outputs null and Rectangle.Empty when no list has a fitting unit.
        /// </summary>
        private void GetAdUnit(out AdUnit adUnit, out Rectangle space)
        {
            // first, see if current ad can work
            if (_preferCurrentUnitCount > 0 && CurrentAdUnit != null && CurrentAdUnit.DisableCount <= 0 && CurrentSpace != Rectangle.Empty)
            {
                // Each reuse spends one turn: with 5 turns the unit is reused for five calls. A
                // resize empties CurrentSpace, and a positive DisableCount also forces a new pick
                // early.
                _preferCurrentUnitCount--;
                adUnit = CurrentAdUnit;
                space = CurrentSpace;
            }
            else
            {
                // build list of ad units with valid spaces
                var candidates = new List<AdUnit>();
                var unitToSpaces = new Dictionary<AdUnit, List<Rectangle>>();

                // A lower-priority list is searched only when every higher one yields no
                // candidate.
                BuildCandidates(AdUnitOverrides, candidates, unitToSpaces);
                if (candidates.Count <= 0)
                    BuildCandidates(AdUnitOverrideFallbacks, candidates, unitToSpaces);
                if (candidates.Count <= 0)
                    BuildCandidates(AdUnits, candidates, unitToSpaces);
                if (candidates.Count <= 0)
                    BuildCandidates(AdUnitFallbacks, candidates, unitToSpaces);
                
                space = Rectangle.Empty;
                adUnit = ChooseAdUnitFromCandidates(candidates);
                if (adUnit != null)
                {
                    // Every candidate has an entry with at least one space, so this lookup cannot
                    // miss.
                    var spaces = unitToSpaces[adUnit];
                    // If the current space still fits the chosen unit, it is kept on a draw of 0.5
                    // or more; otherwise a random fitting space is taken.
                    if (CurrentSpace != Rectangle.Empty
                            && spaces.Contains(CurrentSpace)
                            && MathUtil.RandomFloat(0, 1) >= 0.5f)
                    {
                        space = CurrentSpace;
                    }
                    else
                    {
                        space = spaces[MathUtil.RandomInt(0, spaces.Count)];
                    }
                }
            }
        }

        /// <summary>
        /// Records every unit that has a provider and no penalty, together with all spaces it fits.
        /// For example, a 320x50 unit against spaces of 480x80 and 300x250 fits only the first.
        /// Penalized units are skipped and counted down instead.
        /// </summary>
        private void BuildCandidates(List<AdUnit> source, List<AdUnit> candidates, Dictionary<AdUnit, List<Rectangle>> unitToSpaces)
        {
            foreach (var unit in source)
            {
                if (GetProviderForType(unit.AdUnitType) != null)
                {
                    if (unit.DisableCount <= 0)
                    {
                        bool bAdded = false;
                        foreach (var space in _availableSpaces)
                        {
                            if (NormalizeSizeMetric(unit.Width) <= (int)space.Width
                                    && NormalizeSizeMetric(unit.Height) <= (int)space.Height)
                            {
                                bAdded = true;
                                if (!unitToSpaces.ContainsKey(unit))
                                    unitToSpaces.Add(unit, new List<Rectangle>());
                                unitToSpaces[unit].Add(space);
                            }
                        }
                        if (bAdded)
                            candidates.Add(unit);
                    }
                    else if (!_fInErrorHandler)
                    {
                        // The countdown is skipped during the error retry, so the penalty
                        // OnAdError just set is not reduced by that same retry; only lists
                        // actually searched count down.
                        unit.DisableCount--;
                    }
                }
            }
        }

        /// <summary>
        /// The first provider whose SupportedType matches wins. A null result keeps the unit out of
        /// the candidates.
        /// </summary>
        private CommonAdProvider GetProviderForType(AdUnitType type)
        {
            foreach (var provider in KnownAdProviders)
            {
                if (provider.SupportedType == type)
                    return provider;
            }
            return null;
        }

        /// <summary>
        /// Weighted pick. With weights 1 and 3 the total is 4: a draw of 0.5 falls under the
        /// running total 1 and picks the first unit, while a draw of 2.0 passes 1 and falls under
        /// 4, picking the second. An empty list returns null.
        /// </summary>
        private AdUnit ChooseAdUnitFromCandidates(List<AdUnit> candidates)
        {
            AdUnit unit = null;

            float totalWeight = 0;
            foreach (var candidate in candidates)
                totalWeight += candidate.Weight;

            float rand = MathUtil.RandomFloat(0, totalWeight);
            float total = 0;
            foreach (var candidate in candidates)
            {
                total += candidate.Weight;
                if (rand < total)
                {
                    unit = candidate;
                    break;
                }
            }
            return unit;
        }

        /// <summary>
        /// The unit is captured before CreateAd. If the same unit is kept, its provider is told to
        /// Refresh; a new unit already received CreateAd from its new provider.
        /// </summary>
        public override void OnAdTimerRefreshed(object sender, System.EventArgs e)
        {
            TaptitudeGame.FlushTelemetry();

            if (!Disabled)
            {
                // be sure to check CurrentAdUnit, because if an error has happened,
                // it is possible for it to be null
                var unit = CurrentAdUnit;
                CreateAd();
                if (CurrentAdUnit != null && unit == CurrentAdUnit)
                {
                    if (CurrentAdProvider != null)
                        CurrentAdProvider.Refresh();
                }
            }
        }

        public override void OnTap(Vector2 position)
        {
            if (CurrentAdProvider != null)
                CurrentAdProvider.OnTap(position);
        }

        public override void Update(GameEngineTime elapsedTime)
        {
            if (CurrentAdProvider != null)
                CurrentAdProvider.Update(elapsedTime);
        }

        public override void Draw(GameEngineTime elapsedTime)
        {
            if (CurrentAdProvider != null)
                CurrentAdProvider.Draw(elapsedTime);
        }

        /// <summary>
        /// Clears the reuse turns so the retry makes a new weighted pick. CreateAd then runs inside
        /// a Timer callback, with _fInErrorHandler set around it.
        /// </summary>
        public void RequestAdOnError()
        {
            _preferCurrentUnitCount = 0;
            new Timer(Game.ClockManager, 1, true, (s, e) =>
            {
                _fInErrorHandler = true;
                if (!Disabled)
                {
                    CreateAd();
                }
                _fInErrorHandler = false;
            });
        }

        public PlatformServices PlatformServices { get; private set; }
        public TaptitudeGame TaptitudeGame { get; private set; }
        protected CommonAdProvider CurrentAdProvider { get; set; }
        protected List<CommonAdProvider> KnownAdProviders { get; private set; }

        /// <summary>
        /// One configured placement. Weight is relative among the candidates, Width and Height are
        /// compared after NormalizeSizeMetric, and Tag carries provider-specific JSON.
        /// </summary>
        public class AdUnit
        {
            public AdUnitType AdUnitType;
            public Newtonsoft.Json.Linq.JObject Tag;
            public float Weight;
            public int Width;
            public int Height;
            public string AdUnitId;
            /// <summary>
            /// Number of selection passes to skip. OnAdError sets it to 3, and BuildCandidates
            /// decrements it on each pass that examines the unit outside the error retry.
            /// </summary>
            public int DisableCount = 0;
        }

        public enum AdUnitType
        {
            PubCenter,
            AdMob,
            Ralvato,
            Iads,
            House,
            Unknown
        }
    }
}
