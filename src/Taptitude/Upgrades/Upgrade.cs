/*
 * Models purchasable, awardable and consumable upgrades and the requirements that gate them. Each
 * Upgrade keeps one UpgradeState per level ID in a dictionary, covering purchased, enabled and
 * quantity. Award, purchase and consume calls change that dictionary, copy state to shared visible
 * levels, then tell the inventory service to save and raise its change event. Radio-toggle
 * upgrades switch off their category mates on a level before one of them is enabled. Requirement
 * bundles delegates that test, consume and unlock credit or coin costs, looked up through
 * ServiceCache on the game.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Taptitude.Crafting;
using Taptitude.Layout;
using Taptitude.Store;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using TalreRia;
using Microsoft.Xna.Framework;

namespace Taptitude.Upgrades
{
    /// <summary>
    /// A gate on some action, made of delegates: IsMet tests it, Consume pays it (may be null), and
    /// UnlockPage builds a page that lets the player satisfy it.
    /// </summary>
    public class Requirement
    {
        public string Name { get; set; }
        public string Icon { get; set; }

        public Func<ScreenLayer, Action, Page> UnlockPage { get; set; }
        public Func<bool> IsMet { get; set; }
        public Action Consume { get; set; }

        /// <summary>
        /// Null or empty input counts as met; the loop stops at the first requirement whose IsMet
        /// returns false.
        /// </summary>
        public static bool AllRequirementsMet(IEnumerable<Requirement> requirements)
        {
            var met = true;
            if (requirements != null)
            {
                foreach (var req in requirements)
                {
                    if (!req.IsMet())
                    {
                        met = false; break;
                    }
                }
            }
            return met;
        }

        /// <summary>
        /// Returns true when the input is null or no requirement carries a Consume delegate, and
        /// false as soon as one does.
        /// </summary>
        public static bool IsNonConsumable(IEnumerable<Requirement> requirements)
        {
            var consumable = true;
            if (requirements != null)
            {
                foreach (var req in requirements)
                {
                    if (req.Consume != null)
                    {
                        consumable = false; break;
                    }
                }
            }
            return consumable;
        }

        /// <summary>
        /// The delegates capture count, name and game, so each call to IsMet re-reads the current
        /// credit balance rather than a snapshot.
        /// </summary>
        public static Requirement BuildCreditRequirement(int count, string name, TaptitudeGame game)
        {
			return new Requirement
			{
				Name = "Credits x" + count,
				Icon = "Icons\\credit",
                Consume = () => { SpendCredit(name, count, game); },
                IsMet = () => { return IsCreditMet(count, game); },
				UnlockPage = (layer, onComplete) =>
				{
					return GetPurchaseCreditsPage(layer, onComplete, game);
				}
			};
        }

        /// <summary>
        /// Shows the "credits" store page when the store is available; otherwise it builds a plain
        /// page with one text item telling the player they need more credits.
        /// </summary>
        public static Page GetPurchaseCreditsPage(ScreenLayer layer, Action onComplete, TaptitudeGame game)
        {
            var storeService = ServiceCache<StoreService>.Get(game);
            Page page = null;
            if (storeService.IsStoreAvailable)
            {
                page = game.ZoomUiBuilder.BuildStorePage(layer, "credits", onComplete, false);
            }
            else
            {
                page = new Page(layer, "Need credits.");
                var grp = new Group(layer, game.ZoomUIFont);
                grp.AddItem(
                            new TextFlowItem(layer, XElement.Parse(
                            @"<Text Font=""Fonts\TaptitudeZoomUI"" Scale=""0.5"">You need more credits..</Text>")));
                page.AddGroup(grp);
            }

            return page;
        }

        public static void SpendCredit(string item, int amount, TaptitudeGame game)
        {
            var storeService = ServiceCache<StoreService>.Get(game);
            // The item name is passed through to the store as the label for the spend.
            storeService.SpendCredits(item, amount, null);
        }

        public static void SpendCoin(int amount, TaptitudeGame game)
        {
            var upgradeInventory = ServiceCache<UpgradeInventoryService>.Get(game);
            upgradeInventory.RemoveCoins(amount);
        }

        public static bool IsCreditMet(int amount, TaptitudeGame game)
        { 
            var storeService = ServiceCache<StoreService>.Get(game);
			// Met when the balance equals the amount exactly, e.g. 5 credits meets a cost of 5.
			return (storeService.Credits.Value >= amount);
        }

        public static bool IsCoinMet(int amount, TaptitudeGame game)
        {
            var upgradeInventory = ServiceCache<UpgradeInventoryService>.Get(game);
			return (upgradeInventory.GetCoinCount() >= amount);
        }
    }

    public class Upgrade
    {
        /// <summary>
        /// Gives access to the game, the other upgrades, the coin balance, saving, and the
        /// state-changed event.
        /// </summary>
        private UpgradeInventoryService _inventory;

        /// <summary>
        /// Keyed by level ID. Values are copies, so any change must be written back with an indexer
        /// assignment to persist.
        /// </summary>
        private Dictionary<string, UpgradeState> _gameStatus = new Dictionary<string, UpgradeState>();

        public Upgrade(UpgradeInventoryService inventory, string displayName, string serializeName)
        {
            _inventory = inventory;
            DisplayName = displayName;
            SerializeName = serializeName;
            IsSharable = true;
            IsPurchasable = true;
            CanLootDrop = true;
            CraftPoints = 1;
            RecipesThatProduceThis = new List<Recipe>();
            RecipesThatRequireThis = new List<Recipe>();
        }

        /// <summary>
        /// Identity rests on SerializeName; two Upgrade objects with equal hash codes compare equal
        /// in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return SerializeName.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.GetHashCode().Equals(obj.GetHashCode());
        }

        public List<Recipe> RecipesThatProduceThis { get; private set; }
        public List<Recipe> RecipesThatRequireThis { get; private set; }

        public string DisplayName { get; protected set; }
        public string SerializeName { get; protected set; }
        public string[] Description { get; set; }

        public int Cost { get; set; }

        /// <summary>
        /// For consumables this is the floored price of one unit, never below 1: Cost 250 with
        /// PurchaseQuantity 10 gives 25, while Cost 5 with PurchaseQuantity 10 gives 0 and becomes
        /// 1.
        /// </summary>
        public int UnitCost
        {
            get
            {
                if (IsConsumable)
                    return Math.Max(1, Cost / PurchaseQuantity);
                else
                    return Cost;
            }
        }

        public string IconPath { get; set; }
        public string Category { get; set; }

        public bool IsRadioToggle { get; set; }
        public bool IsSharable { get; set; }
        public bool IsPurchasable { get; set; }
        public bool IsCreditOnly { get; set; }
        public bool IsGeneratedFromIngredientFile { get; set; }

        public bool CanLootDrop { get; set; }
        public int PurchaseQuantity { get; set; }
        public int CraftPoints { get; set; }

        public string CraftCategory { get; set; }
        public string SubpageCategory { get; set; }

        /// <summary>
        /// Builds a one-entry list whose name is SerializeName, or SerializeName!level when a level
        /// is given.
        /// </summary>
        internal List<RedeemAsset> GetAsset(string level, int quantity)
        {
            string assetName = SerializeName;
            if (!string.IsNullOrEmpty(level))
                assetName = assetName + "!" + level;

            var items = new List<RedeemAsset>();
            items.Add(new RedeemAsset() { Name = assetName, Quantity = quantity });

            return items;
        }

        /// <summary>
        /// Credit-only upgrades are priced directly in credits; otherwise the unit coin cost goes
        /// through the store exchange, and long.MaxValue when the store is disabled, so no credit
        /// balance can cover it.
        /// </summary>
        public long CreditCost
        {
            get
            {
                if (IsCreditOnly)
                    return UnitCost;

                var storeService = ServiceCache<StoreService>.Get(_inventory.Game);
                if (storeService.Enabled)
                    return storeService.ExchangeCoinsForCredits(UnitCost);
                else
                    return long.MaxValue;
            }
        }

        /// <summary>
        /// Half the per-unit price, by integer division: Cost 250 with PurchaseQuantity 10 gives 25
        /// / 2 = 12. It is 0 when PurchaseQuantity is not positive.
        /// </summary>
        public int SellValue
        {
            get
            {
                if (PurchaseQuantity <= 0) return 0;
                return Cost / PurchaseQuantity / 2;
            }
        }

        /// <summary>
        /// Only upgrades with a CraftCategory can be unlocked. Then any unlocked producing recipe,
        /// a purchase on any level, or the game's force flag is enough.
        /// </summary>
        public bool IsUnlockedForCrafting
        {
            get
            {
                if (this.CraftCategory != null)
                {
                    return IsAnyRecipeUnlocked || IsUpgradePurchasedForAnyLevel || this._inventory.TaptitudeGame.ForceRecipeUnlock;
                }
                return false;
            }
        }

        public bool IsAnyRecipeUnlocked
        {
            get
            {
                // With no producing recipes there is nothing to unlock, so it counts as unlocked.
                if (RecipesThatProduceThis == null || RecipesThatProduceThis.Count == 0)
                    return true;

                for (var i = 0; i < RecipesThatProduceThis.Count; i++)
                {
                    var recipe = RecipesThatProduceThis[i];
                    if (recipe.Unlocked)
                        return true;
                }
                return false;
            }
        }

        public void Deserialize(XElement state)
        {
            // Each child element's name is a level ID, the inverse of Serialize.
            foreach (var nestState in state.Elements())
            {
                var lvl = nestState.Name.ToString();
                var upgradeState = new UpgradeState();

                var attribute = nestState.Attribute("Enabled");
                // Purchased is never stored; any saved level counts as purchased.
                upgradeState.IsPurchased = true;
                var wasEnabled = attribute != null && bool.Parse(attribute.Value);

                if (IsConsumable)
                {
                    var quantity = nestState.Attribute("Quantity");
                    upgradeState.Quantity = quantity != null ? int.Parse(quantity.Value) : 0;
                }

                // The state must be in the dictionary before SetIsEnabledCore runs, since that
                // method reads IsPurchased from there and ignores unpurchased levels.
                _gameStatus[lvl] = upgradeState;

                if (wasEnabled)
                    SetIsEnabledCore(lvl, wasEnabled, true);
            }
        }

        public XElement Serialize()
        {
            var element = new XElement(SerializeName);
            foreach (var upgrade in _gameStatus)
            {
                // An XElement cannot have an empty name, so states under an empty level ID are not
                // saved.
                if (string.IsNullOrEmpty(upgrade.Key))
                    continue;
                var node = new XElement(upgrade.Key);
                node.SetAttributeValue("Enabled", upgrade.Value.IsEnabled);
                if (IsConsumable)
                    node.SetAttributeValue("Quantity", upgrade.Value.Quantity);
                element.Add(node);
            }
            return element;
        }

        public int QuantityMaxFromAnyLevel
        {
            get
            {
                // Starts at 0, so an upgrade with no states reports 0.
                var maxQ = 0;
                foreach (var item in _gameStatus)
                    maxQ = Math.Max(maxQ, item.Value.Quantity);
                return maxQ;
            }
        }

        public string[] VisibleLevels { get; set; }

        public bool IsVisible(string lvlID)
        {
            // Upgrades without visible levels are visible everywhere
            // except the taptitude level
            if (VisibleLevels != null)
                return VisibleLevels.Contains(lvlID);
            else
                return lvlID != "taptitude";
        }

        public bool IsConsumable { get; set; }
        public bool IsUpgradeHudVisible { get; set; }

        public bool IsUpgradePurchasedForAnyLevel
        {
            get
            {
                var hasUpgrade = false;
                foreach (var item in _gameStatus)
                    if (item.Value.IsPurchased)
                        hasUpgrade = true;
                return hasUpgrade;
            }
        }

        /// <summary>
        /// Returns false and changes nothing unless the upgrade is consumable, the level has state,
        /// and the quantity covers count.
        /// </summary>
        public bool TryConsume(string lvlID, int count)
        {
            if (IsConsumable && _gameStatus.ContainsKey(lvlID))
            {
                var upgradeState = _gameStatus[lvlID];
                if (upgradeState.Quantity >= count)
                {

                    // UpgradeState is copied out of the dictionary, so the new quantity is
                    // written back below, to lvlID and to the shared levels.
                    upgradeState.Quantity = upgradeState.Quantity - count;
                    // Only levels that already have state are updated; when the quantity reaches 0
                    // their entries are removed, so 3 minus 3 leaves those levels unpurchased.
                    foreach (var sharedLvl in VisibleLevels.Concat(new[] { lvlID }))
                    {
                        if (_gameStatus.ContainsKey(sharedLvl))
                        {
                            if (upgradeState.Quantity > 0)
                            {
                                var state = _gameStatus[sharedLvl];
                                state.Quantity = upgradeState.Quantity;
                                _gameStatus[sharedLvl] = state;
                            }
                            else
                                _gameStatus.Remove(sharedLvl);
                        }
                    }
                    _inventory.OnUpgradeStateChanged(this, EventArgs.Empty);
                    _inventory.SaveState();
                    return true;
                }
            }
            return false;
        }

        public bool TryAward(string lvlID, int purchaseQuantity)
        {
            // An empty level ID falls back to the first visible level, if any.
            if (string.IsNullOrEmpty(lvlID))
                if (VisibleLevels != null && VisibleLevels.Length > 0)
                    lvlID = VisibleLevels[0];

            var state = GetUpgradeState(lvlID);
            // A non-consumable already owned on this level reports success without saving or
            // raising the event.
            if (!IsConsumable)
                if (state.IsPurchased)
                    return true;

            state.IsPurchased = true;
            if (IsConsumable)
                state.Quantity += purchaseQuantity;
            _gameStatus[lvlID] = state;

            // Sharable upgrades copy the same state to every other visible level; only consumables
            // are enabled there.
            if (IsSharable && VisibleLevels != null)
            {
                foreach (var sharedLvlID in VisibleLevels)
                    if (sharedLvlID != lvlID)
                    {
                        _gameStatus[sharedLvlID] = state;
                        this.SetIsEnabledCore(sharedLvlID, IsConsumable, true);
                    }
            }

            // The awarded level is enabled last, with radio handling, after the shared copies are
            // written.
            SetIsEnabledCore(lvlID, true, true);
            _inventory.OnUpgradeStateChanged(this, EventArgs.Empty);
            _inventory.SaveState();
            return true;
        }

         /// <summary>
         /// Awards on every visible level of a sharable upgrade and does nothing otherwise.
         /// Consumables gain count and are enabled on each level; non-consumables are only marked
         /// purchased where not yet owned.
         /// </summary>
         public void TryAward(int count)
        {
            var wasAnyUpdateHere = false;
            if (IsSharable && VisibleLevels != null)
            {
                foreach (var sharedLvlID in VisibleLevels)
                {
                    var state = GetUpgradeState(sharedLvlID);
                    if (IsConsumable || !state.IsPurchased)
                    {
                        wasAnyUpdateHere = true;
                        state.IsPurchased = true;

                        if (IsConsumable)
                            state.Quantity = state.Quantity + count;

                        _gameStatus[sharedLvlID] = state;

                        if (IsConsumable)
                            this.SetIsEnabledCore(sharedLvlID, true, true);
                    }
                }
            }
            // Saving and the event happen only when at least one level changed.
            if (wasAnyUpdateHere)
            {
                _inventory.SaveState();
                _inventory.OnUpgradeStateChanged(this, EventArgs.Empty);
            }

        }

        /// <summary>
        /// Buys one standard bundle of PurchaseQuantity units.
        /// </summary>
        public bool TryPurchase(string lvlID)
        {
            return TryPurchase(lvlID, PurchaseQuantity);
        }

        public bool TryPurchase(string lvlID, int purchaseQuantity)
        {
            if (string.IsNullOrEmpty(lvlID))
                if (VisibleLevels != null && VisibleLevels.Length > 0)
                    lvlID = VisibleLevels[0];

            var upgradeState = GetUpgradeState(lvlID);
            var cost = Cost;
			// With a debugger attached any non-zero price becomes 1 before scaling.
			if (Debugger.IsAttached && cost > 0)	cost = 1;
            if (IsConsumable)
            {
                // Scales the bundle price to the requested units: Cost 100, PurchaseQuantity 10
                // and 25 units give 2500 / 10 = 250 coins.
                cost = cost * purchaseQuantity;
                cost = cost / PurchaseQuantity;
            }

            // On too few coins nothing is awarded or spent.
            if (_inventory.GetCoinCount() < cost)
                return false;

            // Award first, then spend; TryAward itself saves and raises the change event.
            this.TryAward(lvlID, purchaseQuantity);
            _inventory.RemoveCoins(cost);
            return true;
        }

        public void SetIsEnabled(string lvlID, bool enabled)
        {
            // Saves and notifies only when the core call reports that it wrote a change.
            if (SetIsEnabledCore(lvlID, enabled, true))
            {
                _inventory.SaveState();
                _inventory.OnUpgradeStateChanged(this, EventArgs.Empty);
            }
        }

        private bool SetIsEnabledCore(string lvlID, bool enabled, bool handleRadio)
        {
            var upgradeState = new UpgradeState();
            if (_gameStatus.ContainsKey(lvlID))
                upgradeState = _gameStatus[lvlID];

            // Unpurchased levels are never enabled or disabled; the method returns false for them.
            if (upgradeState.IsPurchased)
            {
                // Enabling always proceeds, even when already enabled, so radio clearing runs
                // again; disabling proceeds only when the state is currently enabled.
                if (upgradeState.IsEnabled != enabled || enabled)
                {
                    if (IsRadioToggle)
                    {
                        // A radio upgrade cannot be switched off directly with radio handling on;
                        // it is switched off only by enabling a category mate.
                        if (handleRadio)
                        {
                            if (!enabled)
                                throw new InvalidOperationException();
                            // This clears this upgrade too; its own state is set below from the
                            // copy taken before the clear.
                            ClearIsEnabledForCategory(lvlID);
                        }
                    }
                    upgradeState.IsEnabled = enabled;
                    _gameStatus[lvlID] = upgradeState;

                    return true;
                }
            }
            return false;
        }

        private void ClearIsEnabledForCategory(string lvlID)
        {
            // Matches upgrades in the inventory with the same Category that are visible on this
            // level, this one included.
            var categoryMates = _inventory.Upgrades.Where(upgrade =>
            {
                return upgrade.Category == this.Category && upgrade.IsVisible(lvlID);
            });

            foreach (var upgrade in categoryMates)
                upgrade.SetIsEnabledCore(lvlID, false, false);
        }

        /// <summary>
        /// A missing level yields a default state; the result is a copy, so changes need
        /// SetUpgradeState to persist.
        /// </summary>
        public UpgradeState GetUpgradeState(string lvlID)
        {
            var upgradeState = new UpgradeState();
            if (_gameStatus.ContainsKey(lvlID))
                upgradeState = _gameStatus[lvlID];

            return upgradeState;
        }

        /// <summary>
        /// Saves but does not raise the inventory's change event.
        /// </summary>
        public void SetUpgradeState(string lvlID, UpgradeState state)
        {
            _gameStatus[lvlID] = state;
            _inventory.SaveState();
        }

        /// <summary>
        /// Neither saves nor raises the change event.
        /// </summary>
        public void ClearUpgradeState()
        {
            this._gameStatus.Clear();
        }

        public Func<TaptitudeZoomUIBuilder, ScreenLayer, ItemBase> BuildExtraButtonCallback { get; set; }

        /// <summary>
        /// Returns null when no callback is set; subclasses may override to supply their own
        /// button.
        /// </summary>
        public virtual ItemBase BuildExtraButton(TaptitudeZoomUIBuilder builder, ScreenLayer layer)
        {
            if (BuildExtraButtonCallback != null)
                return BuildExtraButtonCallback(builder, layer);
            return null;
        }
    }
}
