/*
 * Keeps the game's store state: premium credits, owned durable items and the platform store
 * connection. Credits and the list of active durables are saved as XML through a cloud storage
 * system, and every storage change reloads them. After each load, saved durables are re-announced,
 * store setup runs, and license information is fetched so any pending purchases are fulfilled.
 * Startup, restores and new purchases all go through FulfillPurchases, which looks up each
 * licensed product in the store inventory to find its rewards. Changing the credit total marks
 * storage dirty and flushes it, but flushes are skipped until a load has finished.
 */
using ApolloLauncher;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Taptitude.Layout;
using Taptitude.Storage;
using MiveNix.Core;
using MiveNix.Util;
using TalreRia;

namespace Taptitude.Store
{
    /// <summary>
    /// The instance is passed as the data context to the storage system's LoadAsync, FlushAsync and
    /// Update calls, and Save/Load define the XML it reads and writes.
    /// </summary>
    public class StoreService : GameEngineComponent, IDataContext
    {
        public StoreService(TaptitudeGame game) : base(game)
        {
            _game = game;
            _storeStorage = ServiceCache<CloudStorageManager>.Get(game).GetStorageSystem(CloudStorageManager.StoreStorageName);
            ActiveDurables = new List<string>();
            IsStoreAvailable = false;
            Enabled = true;

            // A store interface is only requested when the platform service exists and reports the
            // Store feature. Any exception leaves _store null and IsStoreAvailable false, and the
            // rest of the class works with credits alone.
            try
            {
                var platformService = ServiceCache<PlatformServices>.Get(_game);
                if (platformService != null && platformService.IsFeatureEnabled(PlatformFeatures.Store))
                {
                    _store = ApolloLauncher.ApolloLauncher.GetStoreInterface(platformService.StoreWrapperClass, _game.SynchronizationContext);
                }

                if (_store != null)
                {
                    IsStoreAvailable = true;
                }
            }
            catch (Exception e)
            {
                _store = null;
                LogInitError(e);
            }

            // TryLoad runs after _store is resolved, so the post-load setup in its callback can
            // reach the store.
            TryLoad();

            // Any storage change triggers a full reload, which resets credits and durables before
            // reading the saved data again.
            ServiceCache<CloudStorageManager>.Get(game).StorageChanged += (s, e) =>
            {
                TryLoad();
            };
        }

        private void TryLoad()
        {
            try
            {
                // Clearing before LoadAsync matters because Load appends IDs without checking for
                // duplicates, so each reload would otherwise add every saved durable again.
                // IsLoaded stays false until the load callback, which makes FlushStorage a no-op
                // in the meantime.
                IsLoaded = false;
                _credits = 0;
                ActiveDurables.Clear();

                _storeStorage.LoadAsync(this, () =>
                {
                    IsLoaded = true;

                    try
                    {
                        // Every ID is already in the list, so ActivateDurable's Contains check
                        // stops it from adding and the enumeration is not disturbed. Each call
                        // only raises DurableActivated again.
                        foreach (var itemId in ActiveDurables)
                        {
                            ActivateDurable(itemId, false);
                        }

                        if (Enabled && _store != null)
                        {
                            var enabledAsync = _store.InitializeSetup();
                            enabledAsync.Completed = (async0, status0) =>
                            {
                                // Setup counts as successful only when the operation completes and
                                // returns true. Any other outcome drops the store for this
                                // session.
                                if (status0 == ApolloAsyncStatus.Completed && enabledAsync.GetResults())
                                {
                                    // Get the purchase receipt data (if any)
                                    var licenceAsync = _store.GetLicenseInformation();
                                    licenceAsync.Completed = (async, status) =>
                                    {
                                        if (status == ApolloAsyncStatus.Completed)
                                        {
                                            var licenseInfo = licenceAsync.GetResults();
                                            // Purchases found at startup are fulfilled silently,
                                            // and their success flag is ignored.
                                            FulfillPurchases(licenseInfo, (success) => { });
                                        }
                                    };
                                }
                                else
                                {
                                    IsStoreAvailable = false;
                                    _store = null;
                                }
                            };
                        }
                    }
                    catch (Exception e)
                    {
                        IsStoreAvailable = false;
                        _store = null;
                        LogLoadError(e);
                    }
                });
            }
            catch (Exception e)
            {
                // If LoadAsync throws synchronously, IsLoaded is still set to true so that later
                // flushes are not blocked forever.
                IsStoreAvailable = false;
                IsLoaded = true;
                _store = null;
                LogLoadError(e);
            }
        }

        /// <summary>
        /// The ID is added at most once, but DurableActivated fires on every call, with a null
        /// sender. With flush set, storage is marked dirty before FlushStorage, which writes only
        /// once loading has completed.
        /// </summary>
        public void ActivateDurable(string id, bool flush)
        {
            if (!ActiveDurables.Contains(id))
            {
                ActiveDurables.Add(id);
            }

            if (DurableActivated != null)
            {
                DurableActivated(null, EventArgs.Empty);
            }

            if (flush)
            {
                _storeStorage.IsDirty = true;
                FlushStorage();
            }
        }

        public event EventHandler DurableActivated;

        public bool Enabled { get; set; }
        public bool IsStoreAvailable { get; set; }
        public bool IsLoaded { get; private set; }
        public List<string> ActiveDurables { get; private set; }

        #region Save/Load

        /// <summary>
        /// When Credits is null, SetAttributeValue removes the Credits attribute. Load then reads
        /// the missing attribute back as null.
        /// </summary>
        public void Save(XElement root)
        {
            root.SetAttributeValue("Credits", Credits);

            var activeDurablesElement = new XElement("ActiveDurables");
            for (var i = 0; i < ActiveDurables.Count; ++i)
            {
                var durableElement = new XElement("ActiveDurable");
                durableElement.SetAttributeValue("ID", ActiveDurables[i]);

                activeDurablesElement.Add(durableElement);
            }
            root.Add(activeDurablesElement);
        }

        public void Load(XElement root)
        {
            // This goes through the Credits setter. A saved value that differs from the 0 set by
            // TryLoad marks storage dirty and calls FlushStorage, which does nothing while
            // IsLoaded is false.
            Credits = (long?)root.Attribute("Credits");

            var activeDurablesElement = root.Element("ActiveDurables");
            if (activeDurablesElement != null)
            {
                var activeDurableElements = activeDurablesElement.Elements("ActiveDurable");
                foreach (var durableElement in activeDurableElements)
                {
                    // An ActiveDurable element without an ID attribute makes .Value throw here.
                    ActiveDurables.Add(durableElement.Attribute("ID").Value);
                }
            }
        }

        /// <summary>
        /// Writes are skipped until a load has completed, so storage written while a load is in
        /// progress cannot overwrite the saved data.
        /// </summary>
        public void FlushStorage()
        {
            if (IsLoaded)
            {
                _storeStorage.FlushAsync(this);
            }
        }

        #endregion

        #region Logging

        private void LogInitError(Exception e)
        {
            _game.TalreRia.QueueTelemetry("store_init_error", e.Message + "::" + e.StackTrace);
        }

        private void LogLoadError(Exception e)
        {
            _game.TalreRia.QueueTelemetry("store_load_error", e.Message + "::" + e.StackTrace);
        }

        private void LogError(Exception e)
        {
            _game.TalreRia.QueueTelemetry("iap_purchase_error", e.Message + "::" + e.StackTrace);
        }

        #endregion

        public StoreBase Store
        {
            get
            {
                return _store;
            }
        }

        public long? Credits
        {
            get
            {
                return _credits;
            }
            // Storage is marked dirty and flushed only when the value actually changes. Setting
            // the same amount, or null to null, writes nothing.
            private set
            {
                var previousCredits = _credits;
                _credits = value;
                if (previousCredits != value)
                {
                    _storeStorage.IsDirty = true;
                    FlushStorage();

                    _lastRefreshTime = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// The callback runs only from the restore completion. If the store is null, the service is
        /// disabled, or a synchronous exception is swallowed, it is never called.
        /// </summary>
        public void RestorePurchases(Action callback)
        {
            try
            {
                if (_store != null && Enabled)
                {
                    _store.RestorePurchases(() =>
                    {
                        var licenceAsync = _store.GetLicenseInformation();
                        licenceAsync.Completed = (async2, status2) =>
                        {
                            if (status2 == ApolloAsyncStatus.Completed)
                            {
                                var licenseInfo = licenceAsync.GetResults();
                                FulfillPurchases(licenseInfo, (success) =>
                                    {
                                        callback();
                                    });
                            }
                            else
                            {
                                callback();
                            }
                        };
                    });
                }
            }
            catch { }
        }

        /// <summary>
        /// The cache is filled only after a listing arrives that is not null. From then on, every
        /// call returns the same list immediately without contacting the store.
        /// </summary>
        private List<StoreItem> _cachedItems;
        public void GetInventory(string filter, Action<Exception, List<StoreItem>> callback)
        {
            if (_cachedItems != null)
            {
                var listingInfo = _cachedItems;

                callback(null, listingInfo);
                return;
            }

            var async = _store.LoadListingInformationAsync();
            async.Completed = (asyncResult, status) =>
            {
                var storeItems = new List<StoreItem>();
                try
                {
                    var listingInformation = asyncResult.GetResults();

                    // The metadata step is given a fetcher that pulls listing JSON from the IAP
                    // catalog service, and it hands back the listing that is actually used below.
                    _store.InitializeListingMetadata(listingInformation,
                        (Action<JArray> cb) => { this._game.ServiceBus.Get<ServiceBus.IAPCatalogService>().GetListings(cb); },
                        (ListingInformationBase l) =>
                    {
                        listingInformation = l;

                        StoreItem storeItem;
                        if (listingInformation != null)
                        {
                            if (listingInformation.ProductListings != null)
                            {
                                foreach (ProductListingBase product in listingInformation.ProductListings.Values)
                                {
                                    // Only products with a non-empty Tag become store items,
                                    // because the tag carries their order and rewards.
                                    if (product.Tag != null && product.Tag != string.Empty)
                                    {
                                        storeItem = new StoreItem
                                        {
                                            Id = product.ProductId,
                                            Title = product.Name,
                                            Description = product.Description,
                                            Cost = TaptitudeZoomUIBuilder.SanitizeText(product.FormattedPrice, -1, this._game.ZoomUIFont),
                                            Icon = GetStoreItemIcon(product.ProductId),
                                            Keywords = (product.Keywords == null) ? string.Empty : product.Keywords.Aggregate(string.Empty, (a, b) => a + ";" + b),
                                        };

                                        if (ActiveDurables.Contains(storeItem.Id))
                                        {
                                            storeItem.Owned = true;
                                        }

                                        ParseTag(product.Tag, storeItem);
                                        storeItems.Add(storeItem);
                                    }
                                }
                            }
                            // Items are sorted by ascending Order, which ParseTag reads from the
                            // tag.
                            _cachedItems = storeItems.OrderBy((i) => { return i.Order; }).ToList();
                        }

                        // If the listing came back null, _cachedItems may still be null, and the
                        // callback receives a null list with no error.
                        var cachedListings = _cachedItems;

                        callback(null, cachedListings);
                    });
                }
                catch (Exception e)
                {
                    LogError(e);
                    callback(e, null);
                }
            };
        }

        private void ParseTag(string tag, StoreItem storeItem)
        {
            if (string.IsNullOrEmpty(tag))
            {
                tag = "{ Order: 1, Rewards: [ { Name: 'Credits', Quantity: 100 }, { Name: 'Coins', Quantity: 10000 } ] }";
            }

            try
            {
                // Rewards is reset before parsing, so an item whose tag fails to parse still has
                // an empty reward list. Any fields or rewards set before the failure are kept.
                storeItem.Rewards = new List<RedeemAsset>();

                var deserialized = JObject.Parse(tag);
                if (deserialized != null)
                {
                    var order = deserialized["Order"];
                    if (order != null)
                    {
                        storeItem.Order = (int)order;
                    }

                    var isFree = deserialized["IsFree"];
                    if (isFree != null)
                    {
                        // For example, the tag { Order: 3, IsFree: true } gives Order 3 and a Cost
                        // of "FREE". IsFree false keeps the formatted price.
                        storeItem.Cost = (bool)isFree ? "FREE" : storeItem.Cost;
                    }

                    var onSale = deserialized["OnSale"];
                    if (onSale != null)
                    {
                        storeItem.OnSale = (bool)onSale;
                    }

                    var minVersion = deserialized["MinVersion"];
                    if (minVersion != null)
                    {
                        storeItem.MinVersion = (float)minVersion;
                    }

                    var rewards = deserialized["Rewards"] as JArray;
                    if (rewards != null)
                    {
                        foreach (var reward in rewards)
                        {
                            var name = (string)reward["Name"];
                            var quantity = (int)reward["Quantity"];

                            storeItem.Rewards.Add(new RedeemAsset { Name = name, Quantity = quantity });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }

        /// <summary>
        /// Two product IDs get their own icons, and every other product falls back to the credit
        /// icon.
        /// </summary>
        private string GetStoreItemIcon(string id)
        {
            switch (id)
            {
                case "starter_pack":
                    return "Icons\\rate";

                case "taptitude_gold":
                    return "Icons\\badge_gold";

            }
            return "Icons\\credit";
        }

        /// <summary>
        /// The result callback fires once on each path: false if no async operation is returned, if
        /// the status is not Completed, if the order token is empty, if the license query fails, or
        /// if an exception is caught. Otherwise it gets FulfillPurchases' outcome.
        /// </summary>
        public void PurchaseItem(StoreItem item, Action<bool> result)
        {
            var async = _store.RequestProductPurchaseAsync(item.Id, true);
            if (async != null)
            {
                async.Completed = (asyncResult, status) =>
                {
                    try
                    {
                        if (status == ApolloAsyncStatus.Completed)
                        {
                            var orderToken = asyncResult.GetResults();
                            if (orderToken != null && orderToken != string.Empty)
                            {
                                // Get the purchase receipt data (if any)
                                var licenceAsync = _store.GetLicenseInformation();
                                licenceAsync.Completed = (async2, status2) =>
                                {
                                    if (status2 == ApolloAsyncStatus.Completed)
                                    {
                                        // Track the purchase
                                        _game.TalreRia.QueueTelemetry("iap_purchase", item.Id);

                                        var licenseInfo = licenceAsync.GetResults();
                                        // The starter pack license is added in place as active and
                                        // non-consumable when it is missing, so FulfillPurchases
                                        // treats it as a durable even if the license data omits
                                        // it.
                                        if (item.Id == "starter_pack")
                                        {
                                            var licenses = licenseInfo.ProductLicenses;
                                            if (!licenses.ContainsKey(item.Id))
                                            {
                                                licenses.Add(item.Id, new ProductLicenseBase { IsActive=true, IsConsumable = false, ProductId = item.Id });
                                            }
                                        }

                                        FulfillPurchases(licenseInfo, (success) =>
                                        {
                                            result(success);
                                        });
                                    }
                                    else
                                    {
                                        result(false);
                                    }
                                };
                            }
                            else
                            {
                                result(false);
                            }
                        }
                        else
                        {
                            // On an error status, GetResults is called, and anything it throws
                            // lands in the catch below, which logs it before reporting false.
                            if (status == ApolloAsyncStatus.Error)
                            {
                                asyncResult.GetResults();
                            }
                            result(false);
                        }
                    }
                    catch (Exception e)
                    {
                        LogError(e);
                        result(false);
                    }
                };

                return;
            }

            result(false);
        }

        /// <summary>
        /// Active consumables are awarded and reported as fulfilled each time they appear. Active
        /// non-consumables are awarded only once, and inactive licenses are ignored.
        /// </summary>
        private void FulfillPurchases(LicenseInformationBase licenseInfo, Action<bool> callback)
        {
            var needsFulfillment = new List<ProductLicenseBase>();
            var needsOwnership = new List<ProductLicenseBase>();

            try
            {
                var licenses = licenseInfo.ProductLicenses;
                foreach (var product in licenses.Values)
                {
                    if (product.IsConsumable && product.IsActive)
                    {
                        needsFulfillment.Add(product);
                    }
                    else if (product.IsActive)
                    {
                        needsOwnership.Add(product);
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e);
                callback(false);
                return;
            }

            // With nothing active, the function reports success without fetching inventory.
            if (needsOwnership.Count < 1 && needsFulfillment.Count < 1)
            {
                callback(true);
                return;
            }

            // The inventory lookup maps each license's ProductId to a StoreItem and its Rewards.
            // Licenses with no matching item are skipped silently.
            GetInventory(string.Empty, (error, items) =>
            {
                if (error == null)
                {
                    try
                    {
                        foreach (var product in needsFulfillment)
                        {
                            var storeItem = items.Where((i) => { return i.Id == product.ProductId; }).FirstOrDefault();
                            if (storeItem != null)
                            {
                                _game.ZoomUiBuilder.AwardAssets(_game, storeItem.Rewards);

                                // Reporting fulfillment after awarding assets lets the store
                                // release the consumable. Owned is reset so the item can be bought
                                // again.
                                _store.ReportProductFulfillment(product);
                                storeItem.Owned = false;
                            }
                        }

                        foreach (var product in needsOwnership)
                        {
                            var storeItem = items.Where((i) => { return i.Id == product.ProductId; }).FirstOrDefault();
                            // A durable is rewarded only when it is neither marked Owned nor in
                            // ActiveDurables. For example, restoring an already-active
                            // "taptitude_gold" grants nothing and just sets Owned.
                            if (storeItem != null && !storeItem.Owned)
                            {
                                if (!ActiveDurables.Contains(storeItem.Id))
                                {
                                    _game.ZoomUiBuilder.AwardAssets(_game, storeItem.Rewards);

                                    if (!ActiveDurables.Contains(storeItem.Id))
                                    {
                                        ActivateDurable(storeItem.Id, true);
                                    }
                                }
                                storeItem.Owned = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogError(e);
                        callback(false);
                        return;
                    }

                    callback(true);
                    return;
                }

                LogError(error);
                callback(false);
            });
        }

        #region Credits

        /// <summary>
        /// A null total is replaced directly, with no telemetry. Otherwise the amount is added,
        /// which saves through the setter, and the new total is logged.
        /// </summary>
        public void AddCredits(int credits)
        {
            if (Credits == null)
            {
                Credits = credits;
            }
            else
            {
                Credits += credits;
                _game.TalreRia.QueueTelemetry("iap_credits", Credits.ToString());
            }
        }

        public void SpendCredits(string item, long cost, Action<bool> result)
        {
            // A null total counts as no credits. For example, with 50 credits and a cost of 60,
            // the result is false and Credits is unchanged.
            if (Credits == null || Credits < cost)
            {
                if (result != null) result(false);
                return;
            }

            // Deducting through the setter marks storage dirty and flushes it before the telemetry
            // and stats are recorded.
            Credits -= cost;

            _game.TalreRia.QueueTelemetry("iap_spend_" + item, Credits.ToString());

            ServiceCache<Taptitude.Stats.StatsService>.Get(_game).AddStatValue("CreditsSpent", cost);


            if (result != null) result(true);
        }

        /// <summary>
        /// Success is reported at once, without contacting the store.
        /// </summary>
        public void RefreshCredits(Action<bool> result)
        {
            if (result != null) result(true);
        }

        public long ExchangeCoinsForCredits(long coins)
        {
            // The rate is one credit per 10,000 coins, rounded up, with a minimum of 1. For
            // example, 25,000 coins gives ceil(2.5) = 3, and 0 or a negative amount gives 1.
            return Math.Max(1, (long)Math.Ceiling(coins / 10000.0));
        }

        #endregion

        #region Updating

        /// <summary>
        /// Forwards each frame's time to the storage system, along with this data context.
        /// </summary>
        public override void Update(GameEngineTime time)
        {
            _storeStorage.Update(time, this);
        }

        #endregion

        private DateTime _lastRefreshTime;

        /// <summary>
        /// Set to null whenever setup or loading fails, and the Store property exposes that null to
        /// callers.
        /// </summary>
        private StoreBase _store;
        private TaptitudeGame _game;
        /// <summary>
        /// Null means no credit total has been recorded. TryLoad resets it to 0 before each load.
        /// </summary>
        private long? _credits;
        private StorageSystem _storeStorage;
    }
}
