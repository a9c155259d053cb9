namespace Taptitude.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Taptitude.Descriptors;
    using Taptitude.Screens;
    using Taptitude.Upgrades;
    using SelsaVik;
    using MiveNix.Graphics;
    using MiveNix.Layout;
    using MiveNix.Screens;
    using MiveNix.Util;
    using Taptitude.Store;

#pragma warning disable 0162 //warning CS0162: Unreachable code detected

    public partial class TaptitudeZoomUIBuilder
    {
        #region public zoomUI elements
        //build upgrade page
        public Page BuildUpgradesPage(ScreenLayer layer, LevelDescriptor lvl, string name, bool globalOptions, 
            bool ownedOrPurchasableConsumablesOnly, IEnumerable<Upgrade> newUpgrades, ZoomUIParser parser, 
            object parsingContext)
        {
            var page = new Page(layer, name);
            // A null list becomes an empty one, so the later Contains checks on recent upgrades
            // never see null.
            var recentUpgrades = newUpgrades == null ? new List<Upgrade>() : newUpgrades;
            
            if (globalOptions)
            {
                var globalOptionsGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                var soundOptions = BuildSoundOptionsGroup(layer);
                var bgOptions = BuildBackgroundOptionsButton(layer);
                var leaderboardOptions = BuildSetLeaderboardNameButton("Leaderboard Options", layer, null, true);
                var cloudBackupButton = BuildCloudBackupButton(layer);
                
                globalOptionsGroup.AddItem(soundOptions);
                globalOptionsGroup.AddItem(bgOptions);
                globalOptionsGroup.AddItem(leaderboardOptions);
                globalOptionsGroup.AddItem(cloudBackupButton);
                
                page.AddGroup(globalOptionsGroup);
            }

            page.AddGroup(BuildTotalMoneyzGroup(layer));
            
            // The upgrade sections are skipped only when the release is a preview and the level ID
            // is "taptitude"; any other level in a preview still gets them.
            if(!TaptitudeGame.LevelManager.GameReleaseDescriptor.IsPreview || lvl.ID != "taptitude")
            {
                var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			
                // "Common" upgrades are held back so they appear in their own groups after the
                // subpage buttons, at the bottom of the page.
                const string common = "Common";
                if (!ownedOrPurchasableConsumablesOnly)
                {
                    // Only upgrades with no subpage category are listed directly here, and in a
                    // craftable game those with a craft category are also excluded because they
                    // are reached through the craft subpages below.
                    foreach (var categoryGroup in inventory.Upgrades.Where(u => u.IsVisible(lvl.ID) && u.Category != common && ((u.SubpageCategory == null)
                        && (!IsCraftableGame(lvl) || u.CraftCategory == null))).GroupBy(u => u.Category).Select(g => g))
                    {
                        var descGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        page.AddGroup(descGroup);
                        // Within each category, buttons are listed from cheapest to most
                        // expensive.
                        foreach (var upgrade in categoryGroup.OrderBy(u => u.Cost))
                        {
                            var button = BuildUpgradeButton(layer, lvl, inventory, upgrade, parser, parsingContext);
                            descGroup.AddItem(button);
                        }
                    }
                }

                // Created lazily so that a page with no subpage categories gets no empty group.
                Group upgradeCategoryGroup = null;
            
                // In a craftable game upgrades are grouped by craft category, otherwise by subpage
                // category, so the grouping key must match the filter above.
                foreach (var subpageCategoryGroup in inventory.Upgrades
                    .Where(u => u.IsVisible(lvl.ID) && ((u.SubpageCategory != null) || (IsCraftableGame(lvl) 
                        && u.CraftCategory != null)))
                    .GroupBy(u => IsCraftableGame(lvl) ? u.CraftCategory : u.SubpageCategory))
                {
                    IEnumerable<Upgrade> upgrades = subpageCategoryGroup;
                    if (upgradeCategoryGroup == null)
                    {
                        upgradeCategoryGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        page.AddGroup(upgradeCategoryGroup);
                    }
                    // The button label comes from the first upgrade in the group; it is replaced
                    // by the craft category in a craftable game, which also picks the icon texture
                    // from the lowercased, trimmed name.
                    var categoryName = upgrades.First().SubpageCategory;
                    var icon = new Frame();

                    if (IsCraftableGame(lvl))
                    {
                        categoryName = upgrades.First().CraftCategory;
                        icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Images\\Craftitude\\" + categoryName.Trim().ToLower()));
                    }

                    // Narrows the list to upgrades that can still be bought or that have a
                    // positive maximum quantity; if nothing is left, the category button is not
                    // added at all.
                    if (ownedOrPurchasableConsumablesOnly)
                    {
                        upgrades = upgrades.Where(u => u.IsPurchasable || u.QuantityMaxFromAnyLevel > 0);
                    }

                    if (upgrades.Count() > 0)
                    {
                        // The "new" badge on the category button shows when any upgrade in the
                        // category is in the recent list.
                        var newUpgradesInCategory = upgrades.Where(u => recentUpgrades.Contains(u));
                        //subpage button top level item
                        var categorySubpageButton = new SuperSubpageButton(layer, categoryName, TaptitudeGame.ZoomUIFont) { Icon = icon };
                        
                        if (newUpgradesInCategory.Count() > 0)
						{
                            categorySubpageButton.AddStatus(new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\new")));
                        }
                        
                        //subpage button option item, creates full submenu
                        EventHandler loadSubPage = delegate(object s, EventArgs e)
                        {
                            // The captured sequence is filtered with the same condition again when
                            // the subpage is built; this gives the same result as the earlier
                            // filter.
                            if (ownedOrPurchasableConsumablesOnly)
                            {
                                upgrades = upgrades.Where(u => u.IsPurchasable || u.QuantityMaxFromAnyLevel > 0);
                            }
                            var upgradesPage = new Page(layer, categoryName);
                            var descGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                            upgradesPage.AddGroup(descGroup);
                            // Each visit to the subpage recomputes the "new" badge on the category
                            // button from the recent list.
                            upgradesPage.NavigatedTo += delegate(object catPageS, EventArgs catPageE)
                            {
                                categorySubpageButton.ClearStatus();
                                var newUpgradesIncludingSubpage = upgrades.Where(u => recentUpgrades.Contains(u));
                                if (newUpgradesIncludingSubpage.Count() > 0)
                                {
                                    categorySubpageButton.AddStatus(new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\new")));
                                }
                            };
                            var disabledTexts = "???";
                            List<ItemBase> disabledItems = new List<ItemBase>();
                            bool didAddUpgrade = false;
                            // Buttons are listed from cheapest to most expensive.
                            foreach (var upgrade in upgrades.OrderBy(u => u.Cost))
                            {
                                // A real upgrade button is built unless the game is craftable and
                                // the upgrade is not yet unlocked for crafting; in the
                                // consumables-only view, every upgrade gets a real button.
                                if (ownedOrPurchasableConsumablesOnly || upgrade.IsUnlockedForCrafting || !IsCraftableGame(lvl))
                                {
                                    var upgradeButton = BuildUpgradeButton(layer, lvl, inventory, upgrade, parser, parsingContext);
                                    // Pressing clears the status and puts the "new" badge back
                                    // only while the upgrade is still recent and has a positive
                                    // maximum quantity.
                                    upgradeButton.Pressed += (s2, e2) =>
                                    {
                                        upgradeButton.ClearStatus();
                                        if (recentUpgrades.Contains(upgrade) && upgrade.QuantityMaxFromAnyLevel > 0)
                                        {
                                            upgradeButton.AddStatus(new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\new")));
                                        }
                                    };

                                    if (recentUpgrades.Contains(upgrade) && upgrade.QuantityMaxFromAnyLevel > 0)
                                    {
                                        upgradeButton.AddStatus(new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\new")));
                                    }

                                    // Outside craftable games, the category button mirrors the
                                    // icon of its enabled upgrade. When that same upgrade is
                                    // disabled, the icon is blanked.
                                    if (!IsCraftableGame(lvl))
                                    {
                                        upgradeButton.EnabledStateChanged += (s2, e2) =>
                                        {
                                            if (categorySubpageButton.Icon.Texture == upgradeButton.Icon.Texture && !upgradeButton.UpgradeEnabled)
                                            {
                                                categorySubpageButton.Icon = new Frame();
                                            }
                                            else if (upgradeButton.UpgradeEnabled)
                                            {
                                                categorySubpageButton.Icon = upgradeButton.Icon;
                                            }
                                        };
                                        // This sets the starting icon; because of the cost order,
                                        // the most expensive enabled upgrade ends up on the
                                        // category button.
                                        if (upgradeButton.UpgradeEnabled)
                                        {
                                            categorySubpageButton.Icon = upgradeButton.Icon;
                                        }
                                    }

                                    descGroup.AddItem(upgradeButton);
                                    didAddUpgrade = true;

                                }
                                else
                                {
                                    // Locked craft upgrades show as "???" placeholders with no
                                    // arrow, so the upgrade name is not revealed.
                                    var disabledButton = new SuperSubpageButton(layer, disabledTexts, TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\howtoplay")), HideArrow = true };
                                    disabledItems.Add(disabledButton);
                                }
                            }
                            
                            // Placeholders are added after all real buttons, and are left out of
                            // the consumables-only view.
                            if (!ownedOrPurchasableConsumablesOnly)
                            {
                                foreach (var disabledItem in disabledItems)
                                {
                                    descGroup.AddItem(disabledItem);
                                    didAddUpgrade = true;
                                }
                            }
                            // A subpage with neither real buttons nor placeholders shows "empty!"
                            // instead of being blank.
                            if (!didAddUpgrade)
                            {
                                descGroup.AddItem(BuildDescription(layer, new string[] { "empty!" }));
                            }
                            categorySubpageButton.SubPage = upgradesPage;
                        };
                        // Craftable subpages are built on each press, so unlock state is read
                        // fresh; other subpages are built right away so the icon mirroring works
                        // before the first visit.
                        if (IsCraftableGame(lvl))
                        {
                            categorySubpageButton.Pressed += loadSubPage;
                        } 
                        else
                        {
                            loadSubPage(null, EventArgs.Empty);
                        }

                        upgradeCategoryGroup.AddItem(categorySubpageButton);
                    }
                }
                if (!ownedOrPurchasableConsumablesOnly)
                {
                    foreach (var categoryGroup in inventory.Upgrades.Where(u => u.IsVisible(lvl.ID) && u.Category == common && ((u.SubpageCategory == null)
                        && (!IsCraftableGame(lvl) || u.CraftCategory == null))).GroupBy(u => u.Category).Select(g => g))
                    {
                        var descGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        page.AddGroup(descGroup);
                        foreach (var upgrade in categoryGroup.OrderBy(u => u.Cost))
                        {
                            var button = BuildUpgradeButton(layer, lvl, inventory, upgrade, parser, parsingContext);
                            descGroup.AddItem(button);
                        }
                    }
                }
            }
            return page;
        }

        public Group BuildTotalMoneyzGroup(ScreenLayer layer)
        {
            var group = new Group(layer, TaptitudeGame.ZoomUIFont);
            var service = ServiceCache<StoreService>.Get(TaptitudeGame);
            
            if(service.Enabled)
            {
                group.AddItem(BuildBothTotalsItem(layer));
            }
            else
            {
                group.AddItem(BuildTotalCoinsItem(layer));
            }
            
            return group;
        }

        private UpgradeStoreZoomUIButton BuildUpgradeButton(ScreenLayer layer, LevelDescriptor lvl,
            UpgradeInventoryService inventory, Upgrade upgrade, ZoomUIParser parser, object parsingContext)
        {
            var cost = upgrade.UnitCost;
            var forSale = upgrade.IsPurchasable;

            // With a debugger attached, purchasable upgrades cost 1, which makes purchases easy to
            // test.
            if (Debugger.IsAttached && forSale)
            {
                cost = 1;
            }
            // This starting state is replaced by the level's actual state on the next line.
            var upgradeState = new UpgradeState { IsPurchased = false, IsEnabled = false };
            upgradeState = upgrade.GetUpgradeState(lvl.ID);
            Frame upgradeIcon = new Frame(upgrade.IconPath == null ? null : TaptitudeGame.Content.Load<Texture2D>(upgrade.IconPath));
            // An upgrade that is already purchased is shown as not for sale, whatever
            // IsPurchasable says.
            var upgradeSubpageButton = new UpgradeStoreZoomUIButton(layer, upgrade.DisplayName, cost,
                (upgradeState.IsPurchased ? false : forSale), (upgrade.IsCreditOnly ? CreditIcon : CoinIcon), 
                TaptitudeGame.ZoomUIFont) { Icon = upgradeIcon, IgnoreCostColor = true };

            if (upgradeState.IsPurchased)
            {
                if (!IsCraftableGame(lvl))
                {
                    // The enabled toggle is set only for upgrades that no recipe produces, and
                    // never in craftable games.
                    if (upgrade.RecipesThatProduceThis == null || upgrade.RecipesThatProduceThis.Count == 0)
                    {
                        upgradeSubpageButton.SetEnabled(upgradeState.IsEnabled);
                    }
                }
                // -1 means no quantity is shown; only consumables show their owned count.
                upgradeSubpageButton.SetQuantity(!upgrade.IsConsumable ? -1 : upgradeState.Quantity);
            }
            
#if REPEAT_OF_TaptitudeZoomUIBuilder_Taptitude // BuildUpgradeInfoPage in TaptitudeZoomUIBuilder_Taptitude.cs builds this page with members that exist; this form reads GameUtils, IConsumableUpgrade, TrophyMedal, Graphics, LevelManager.CurrentLevelIndex, Upgrade.ID/BuyCreditsRule/PurchaseMax, which exist in no part of this game
            upgradeSubpageButton.Pressed += delegate
            {
                // Presses during a page transition are ignored, so a purchase page is not pushed
                // twice.
                if (ZoomUI.InTransition) return;
                var purchasePage = new Page(layer, "Purchasing");
                var purchaseGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                purchasePage.AddGroup(purchaseGroup);
                layer.ZoomUI.PushPage(purchasePage);

                var currentLevelId = lvl.ID;

                // Consumables show the description entry for quantity divided by the per-level
                // stockpile; for example, quantity 25 with a per-level max of 10 selects entry 2.
                // Early levels show a fixed note instead. The text also shows the total as owned /
                // level max, with "∞" when the max is 0 or less.
                string stockpileDescription() => TaptitudeGame.LevelManager.CurrentLevelIndex < GameUtils.KeepUpgradeDescOnPerLevelLevelCount ? "Doesn't coexist with 'Random Upgrades'" : upgrade.Descriptions[Math.Max(0, GameUtils.MaxUpgradeQuantityMap.TryGetValue(currentLevelId, out var perLevelMax) ? (inventory.GetUpgradeState(upgrade, lvl).Quantity / perLevelMax) : (inventory.GetUpgradeState(upgrade, lvl).Quantity / GameUtils.KeepUpgradeDescOnPerLevelMax))] +
                    $"..\n\n{inventory.GetUpgradeState(upgrade, lvl).Quantity} / { (lvl.MaxNumUpgrades(upgrade) > 0 ? lvl.MaxNumUpgrades(upgrade).ToString() : "∞")} [total]\n\nStockpile: { (GameUtils.MaxUpgradeQuantityMap.TryGetValue(currentLevelId, out var p) ? p.ToString() : (TaptitudeGame.LevelManager.CurrentLevelIndex < GameUtils.KeepUpgradeDescOnPerLevelLevelCount || upgrade.IsAlwaysOneTimePurchase ? "∞" : GameUtils.KeepUpgradeDescOnPerLevelMax.ToString())) }/Level";
                Graphics.DrawBmFreeTypeLine(purchaseGroup, layer, upgrade.DisplayName, new string[] { (upgrade is IConsumableUpgrade) ? stockpileDescription() : upgrade.Description }, 
                    lvl.LatestBestMedalAchieved != TrophyMedal.HighRank &&
                        inventory.GetUpgradeState(upgrade, lvl.ID).IsEnabled, TaptitudeGame.SmallFont,
                    TaptitudeGame.MenuItemFontAltColor, upgrade.VisibleLevels, 
                    (upgrade.IsConsumable) ? upgrade.SellValue : -1);
                // The description is expected as the first item of the purchase group; the cast
                // gives null if it is not a TextFlowItem, and the handlers below check for that.
                var descriptionItem = purchaseGroup.ItemAtIndex(0) as TextFlowItem;
                var upgradeGroup = upgradeSubpageButton.Group;
                
                ItemBase purchaseButton;

                // Purchased or non-sale upgrades get only a "Back" button, with no coin or credit
                // purchase.
                if(upgradeState.IsPurchased || !forSale)
				{
					purchaseButton = new SuperSubpageButton(layer, "Back", TaptitudeGame.ZoomUIFont);
				}
				else
				{
                    //Updated for 1-time upgrades player already purchased at highest coin count in their life:
                    if (TaptitudeGame.LevelManager.CurrentLevelIndex < GameUtils.KeepUpgradeDescOnPerLevelLevelCount || upgrade.IsAlwaysOneTimePurchase)
                    {
                        long max;
                        // A missing or negative PurchaseMax falls back to the coin count. For
                        // example, PurchaseMax 5, 3 coins and an achievable max of 10 give a
                        // quantity of 3.
                        if (!upgrade.PurchaseMax.HasValue || (max = upgrade.PurchaseMax.Value) < 0)
                        {
                            max = inventory.GetCoinCount();
                        }
                        upgrade.PurchaseQuantity = (int)Math.Min(Math.Min(max, inventory.GetCoinCount()), inventory.GetAchievableMaxedUpgradeCount());
                    }

                    var creditRuleData = upgrade.BuyCreditsRule();
                    var purchaseWithCredits = creditRuleData.BuyCreditsButton;
                    if(purchaseWithCredits != null)
                    {
                        // A credit purchase clears the button's status unless the quantity is
                        // already maxed.
                        purchaseWithCredits.Pressed += delegate
                        {
                            if(!upgradeSubpageButton.QuantityMaxed)
                            {
                                upgradeSubpageButton.ClearStatus();
                            }
                        };
                    }
                    // For upgrade "tapin_target", the credit button is hidden and disabled, and
                    // also hidden from the controller, while the level index is below 2 and the
                    // level phase is below 1.
                    if (purchaseWithCredits != null && TaptitudeGame.LevelManager.CurrentLevelIndex < 2 && lvl.Phase < 1 && upgrade.ID == "tapin_target")
                    {
                        purchaseWithCredits.Enabled = false;
                        purchaseWithCredits.Visible = false;
                        purchaseWithCredits.ControllerHidden = true;
                    }

                    purchaseButton = BuildPurchaseButton(layer, lvl, inventory, upgrade,
                        upgradeSubpageButton, cost, upgradeIcon, parser, parsingContext);
                    if (purchaseWithCredits != null)
                    {
                        // The credit button is pinned to the bottom of the purchase button's page,
                        // so the purchase button must already belong to a page here.
                        purchaseButton.Page.AddFixedItemAtBottom(purchaseWithCredits);
                    }
                }

                purchaseButton.Selected += delegate
                {
                    if (descriptionItem != null)
                    {
                        descriptionItem.BackgroundColor = null;
                        if (forSale)
                        {
                            descriptionItem.Layout();
                        }
                    }
                };
                // Leaving a for-sale purchase button relays out the description and rebuilds the
                // upgrade's button, so its state reflects any purchase.
                purchaseButton.Deselected += delegate
                {
                    if (descriptionItem != null && forSale)
                    {
                        descriptionItem.Layout();
                        RebuildUpgradeGroup(layer, lvl, inventory, upgradeSubpageButton, upgrade, upgradeGroup, parser, parsingContext);
                    }
                };
                purchaseGroup.AddItem(purchaseButton);
                purchasePage.LastFocusItem = purchaseButton;

            };
#else
            // The upgrade's page is built on each press, before the button pushes it.
            upgradeSubpageButton.Pressed += delegate
            {
                BuildUpgradeInfoPage(layer, lvl, inventory, upgradeSubpageButton, cost, forSale, upgrade, upgradeIcon, parser, parsingContext);
            };
#endif
            upgradeSubpageButton.Tag = upgrade;
            
            return upgradeSubpageButton;
        }

        private ItemBase BuildTotalCoinsItem(ScreenLayer layer)
		{
			var totalCoinsItem = new UpgradeStoreZoomUIButton(layer, "Total Coins", -1, true, 
                CoinIcon, TaptitudeGame.ZoomUIFont){HideArrow = true};
            return totalCoinsItem;
        }
        
		private ItemBase BuildBothTotalsItem(ScreenLayer layer)
		{
            var totalsItem = new UpgradeStoreZoomUIButton(layer, "Totals", -1, true, 
                CoinIcon, -1, true, CreditIcon, TaptitudeGame.ZoomUIFont)
            { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\store")), HideArrow = true};
            return totalsItem;;
        }
        
#if REPEAT_OF_TaptitudeZoomUIBuilder_Taptitude // the copy in TaptitudeZoomUIBuilder_Taptitude.cs is built: it confirms, spends and awards through members that exist
        public UpgradeStoreZoomUIButton BuildPurchaseWithCreditsButton(ScreenLayer layer, string itemId, 
            Func<int> creditCost, Frame itemIcon, Func<List<TalreRia.RedeemAsset>> rewards, Action onPurchase)
        {
            var storeService = ServiceCache<StoreService>.Get(TaptitudeGame);
            var credits = storeService.Credits;
            // Missing credits count as 0. For example, a cost of 50 with 20 credits gives "Need 30
            // More Credits".
            var canAffordCredits = (credits.HasValue && credits.Value >= creditCost());
            var diffCredits = creditCost() - (credits.HasValue ? credits.Value : 0);
            string spendCreditsText = "Purchase with Credits";
            spendCreditsText = canAffordCredits ? spendCreditsText : "Need " + string.Format("{0:n0}", diffCredits) + 
                " More " + ((diffCredits) > 1 ? "Credits" : "Credit");
            // The coin part is hidden by its false flag; only the credit cost is shown.
            var purchaseCredits = new UpgradeStoreZoomUIButton(layer, spendCreditsText, 0, false, default(Frame), creditCost(),
                true, CreditIcon, TaptitudeGame.ZoomUIFont){HideArrow = false, Icon = itemIcon};
            if (!canAffordCredits)
            {
                // When credits are short, the store icon replaces the item icon, because the press
                // leads to the store instead.
                purchaseCredits.Icon = new Frame(layer.Screen.Content.Load<Texture2D>("Icons\\store"));
            }

            bool hasPurchased = false;
            purchaseCredits.Pressed += delegate
            {
                if (!hasPurchased)
                {
                    purchaseCredits.Page.ZoomUI.PushFullscreenWaitPage("Purchase In Progress", layer, false);

                    canBuyWithCredits(itemId, canAffordCredits,
                        delegate
                        {
                            storeService.GiveRewards(rewards());
                            // The cached store is disposed after rewards are given, so it is not
                            // reused with the old credit balance.
                            var cachedStore = UpgradesStore as IDisposable;
                            cachedStore?.Dispose();
                            onPurchase?.Invoke();
                        }, canAffordCredits ? (Action)null : delegate { tryOpenStorePage(layer); });
                }
            };
            return purchaseCredits;
        }
        
#endif
        private Page BuildStoreInformationPage(ScreenLayer layer)
        {
            var page = new Page(layer, "Credits");
            var description = new Group(layer, TaptitudeGame.ZoomUIFont);
            page.AddGroup(description);
            
            var messageItem = BuildDescription(layer, new[]
            {
                "Credits can be used to purchase upgrades in place of using coins, however some things can only be purchased using credits.",
                ""
            });
            description.AddItem(messageItem);
                
            return page;
        }

        public ItemBase BuildPurchaseButton(ScreenLayer layer, LevelDescriptor lvl,
            UpgradeInventoryService inventory, Upgrade upgrade, SubPageButton upgradeSubpageButton, int cost,
            Frame upgradeIcon, ZoomUIParser parser, object parsingContext)
        {
            var coins = inventory.GetCoinCount();
            // A shortfall shows the amount still needed; for example, a cost of 1,500 with 1,200
            // coins reads "Need 300 More Coins".
            var canAfford = cost <= coins;
            var forSale = upgrade.IsPurchasable;
            var diff = cost - coins;
            string buyText = upgrade.IsConsumable ? $"Purchase More (x{upgrade.PurchaseQuantity})" : "Purchase Now";
            var storeService = ServiceCache<StoreService>.Get(TaptitudeGame);
            //tag this for purchase with coins
            if (storeService.Enabled)
            {
                buyText = upgrade.IsConsumable ? $"Purchase More (x{upgrade.PurchaseQuantity}) with Coins" : "Purchase With Coins";
            }
            buyText = canAfford ? buyText : "Need " + string.Format("{0:n0}", diff) + " More " + ((diff) > 1 ? "Coins" : "Coin");
            var purchase = new UpgradeStoreZoomUIButton(layer, buyText, cost, forSale, CoinIcon, TaptitudeGame.ZoomUIFont)
            {HideArrow = true, Icon = upgradeIcon};
            if (!forSale)
            {
                purchase.Text = "Not for Sale";
            }
            if (canAfford)
            {
                if (forSale)
                {
                    bool didPurchase = false;
                    purchase.Pressed += (s2, e2) =>
                    {
                        //dirty hack to fix an issue with people sometimes purchasing upgrades multiple times when the load takes a long time.
                        //the proper way to fix this is to disable all page controls until loading is complete.
                        if (!didPurchase && purchase.Group != null && purchase.Group.Page != null && purchase.Group.Page.ZoomUI != null)
                        {
                            TaptitudeGame.TalreRia.QueueTelemetry("upgrade", upgrade.SerializeName);
                            didPurchase = upgrade.TryPurchase(lvl.ID);

                            // The list button is rebuilt before the purchase page is popped, so
                            // the list shows the new state on return.
                            var upgradeGroup = upgradeSubpageButton.Group;
                            if (upgradeGroup != null)
                            {
                                RebuildUpgradeGroup(layer, lvl, inventory, upgradeSubpageButton, upgrade,
                                    upgradeGroup, parser, parsingContext);
                            }

                            purchase.Group.Page.ZoomUI.PopPage();
                        }
                    };
                }
            }
            
            return purchase;
        }

        public void RebuildUpgradeGroup(ScreenLayer layer, LevelDescriptor lvl,
            UpgradeInventoryService inventory, SubPageButton upgradeSubpageButton, Upgrade upgrade,
            Group upgradeGroup, ZoomUIParser parser, object parsingContext)
        {
            var newButton = BuildUpgradeButton(layer, lvl, inventory, upgrade, parser, parsingContext);
            var buttonIndex = upgradeGroup.IndexOfItem(upgradeSubpageButton);
            var deletedItems = new List<ItemBase>();
            // Walking backwards keeps the remaining indices valid while items are removed.
            // Purchased upgrades in the group get their enabled state refreshed on the way.
            for (var i = upgradeGroup.ItemCount - 1; i >= 0; i--)
            {
                var otherUpgradeButton = upgradeGroup.ItemAtIndex(i);
                var otherUpgrade = otherUpgradeButton.Tag as Upgrade;
                if (otherUpgrade != null)
                {
                    var otherButton = otherUpgradeButton as UpgradeStoreZoomUIButton;
                    if (otherButton != null)
                    {
                        var otherState = otherUpgrade.GetUpgradeState(lvl.ID);
                        if (otherState.IsPurchased)
                        {
                            otherButton.SetEnabled(otherState.IsEnabled);
                        }
                    }
                }

                // Everything from the old button to the end is removed; the items after it are
                // kept in order to be added back.
                if (i >= buttonIndex)
                {
                    upgradeGroup.RemoveItem(otherUpgradeButton);
                    if (i != buttonIndex)
                    {
                        deletedItems.Insert(0, otherUpgradeButton);
                    }
                }
            }
            // Adding the new button and then the kept items restores the order. For example, A B C
            // D rebuilt at B becomes A B' C D.
            upgradeGroup.AddItem(newButton);
            foreach (var deletedItem in deletedItems)
            {
                upgradeGroup.AddItem(deletedItem);
            }
            // Clearing the last focus item stops the page from restoring focus to the removed
            // button.
            newButton.Group.Page.LastFocusItem = null;
        }

        public TextFlowItem BuildUpgradeDescription(ScreenLayer layer, Upgrade upgrade)
		{
			// Non-consumables pass -1, so no sell value is shown.
			var cost = upgrade.IsConsumable ? upgrade.SellValue : -1;
			return BuildDescription(layer, upgrade.Description, upgrade.VisibleLevels, cost);
		}

		public TextFlowItem BuildDescription(ScreenLayer layer, string[] descs, Color color)
        {
            return BuildDescription(layer, descs, null, -1, color);
        }
		#endregion
	}
}
