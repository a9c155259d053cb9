using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using TalreRia;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Stats;
using Taptitude.Store;
using Taptitude.Upgrades;

namespace Taptitude.Layout
{
    /// <summary>
    /// Class containing all of the "boiler-plate" fabrication for game specific pages and 
    /// pages sections.
    /// </summary>
    public partial class TaptitudeZoomUIBuilder
    {
        /// <summary>
        /// Builds a button that encapsulates a "volume" of levels, like World 1, World 2, etc.
        /// 
        /// The volume's button looks different depending on if you have the required stars or not to 
        /// unlock it.
        /// </summary>
        /// <param name="layer">The current screen layer object</param>
        /// <param name="volume">The volume for which to build the page</param>
        /// <param name="lvl">The built level to parse for</param>
        /// <param name="locked">Whether or not the world is locked (you may or may not not be able to unlock it)</param>
        /// <param name="parser">The Zoom UI parser instance</param>
        /// <param name="parsingContext">The extra parsing context object</param>
        /// <returns></returns>
        public ItemBase BuildPlayOrLockedButton(ScreenLayer layer, VolumeDescriptor volume, LevelDescriptor lvl, bool locked, ZoomUIParser parser, object parsingContext)
        {
            ItemBase button = null;

            if (!locked)
            {
                button = BuildPlayButton(layer, volume, lvl);
            }
            else
            {
                SuperSubpageButton lockedBtn = new SuperSubpageButton(layer, "Locked", TaptitudeGame.ZoomUIFont);
                // The 1.166 factor is applied to the height and to both icon dimensions, so the
                // locked button keeps its proportions.
                lockedBtn.Height *= 1.166f;
                // A locked volume opens the page that explains how stars are earned, instead of a
                // level page.
                lockedBtn.SubPage = parser.ParsePageFromContent("MainMenu\\stars", parsingContext);
                lockedBtn.Icon = StarIcon;
                lockedBtn.IconWidth *= 1.166f;
                lockedBtn.IconHeight *= 1.166f;
                lockedBtn.SetValue2("Requires " + volume.StarRequirement + " Stars!");
                Image lockImage = new Image(new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\lock")))
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    ShouldMaintainAspectRatio = true,
                    Margin = new Thickness(18f, 0, 0, 0),
                    Width = 32,
                    Height = 32
                };
                lockedBtn.Children.Add(lockImage);
                button = lockedBtn;
            }

            return button;
        }

        /// <summary>
        /// Build a random play button that launches a random world from any volume
        /// </summary>
        /// <param name="layer">The current screen layer object</param>
        /// <param name="parser">The Zoom UI parser instance</param>
        /// <param name="parsingContext">The extra parsing context object</param>
        /// <returns></returns>
        private SubPageButton BuildRandomPlayButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            SubPageButton ret = new SubPageButton(layer, "Random Play", TaptitudeGame.ZoomUIFont);
            ret.Pressed += new EventHandler((s, e) =>
            {
                // The random target is read from Tag at press time, because the spinner keeps
                // changing it; the page built is for whatever level is showing at that moment.
                LevelDescriptor retLvlDesc = ret.Tag as LevelDescriptor;
                VolumeDescriptor volumeDesc = FindVolumeDescriptor(retLvlDesc);
                ret.SubPage = BuildLevelPage(layer, volumeDesc, retLvlDesc, false, parser, parsingContext);
            });
            // Passing true keeps locked levels out of the random pick.
            StartRandomIconSpinner(layer.Screen.ClockManager, ret, true);
            return ret;
        }

        // this creates a repeating animation that just randomizes the icon
        private void StartRandomIconSpinner(ClockManager manager, SubPageButton button, bool excludeLocked)
        {
            // Randomizes once right away so the button has an icon before the first timer tick.
            RandomizeButtonIcon(button, excludeLocked);
            Timer iconRandomizer = new MiveNix.Animation.Timer(manager);
            // A new random icon every 0.15 seconds, about 6.7 changes per second.
            iconRandomizer.Duration = 0.15f;
            // The icon keeps cycling for as long as the clock manager runs, since the repeat count
            // is effectively unlimited.
            iconRandomizer.RepeatCount = int.MaxValue;
            iconRandomizer.Looped += new EventHandler((s, e) =>
            {
                RandomizeButtonIcon(button, excludeLocked);
            });
            iconRandomizer.Start();
        }

        /// <summary>
        /// A button that doesn't do anything; simply indicates what release this is.
        /// </summary>
        /// <param name="layer">The current screen layer object</param>
        /// <returns>Return a new instance of the version button</returns>
        public ItemBase BuildReleaseNameButton(ScreenLayer layer)
        {
            ZoomUIButton versionButton = new ZoomUIButton(layer, "Taptitude: " + TaptitudeGame.LevelManager.GameReleaseDescriptor.SubTitle, TaptitudeGame.ZoomUIFont);
            return versionButton;
        }

        /// <summary>
        /// Build a button that shows how many stars you have collected out of the total available
        /// </summary>
        /// <param name="layer">The current screen layer object</param>
        /// <param name="parser">The Zoom UI parser instance</param>
        /// <param name="parsingContext">The extra parsing context object</param>
        /// <returns>Returns the newly constructed button</returns>
        public ItemBase BuildStarsButton(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            SubPageButton starsButton = new SubPageButton(layer, TaptitudeGame.CurrentStars + " / " + TaptitudeGame.TotalStars, TaptitudeGame.ZoomUIFont);
            starsButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\star"));
            starsButton.SubPage = BuildStarsExplainationPage(layer, parser, parsingContext);
            return starsButton;
        }

        /// <summary>
        /// Builds a new stats button
        /// </summary>
        /// <param name="layer">The current screen layer</param>
        /// <param name="lvlId">The current level ID that has been entered</param>
        /// <param name="parser"></param>
        /// <param name="parsingContext"></param>
        /// <returns></returns>
        public ItemBase BuildStatsButton(ScreenLayer layer, string lvlId, ZoomUIParser parser, object parsingContext)
        {
            StatsService stats = ServiceCache<StatsService>.Get(TaptitudeGame);

            // nothing matching, just don't add the stat button I guess
            bool foundVisible = false;
            foreach (Stat stat in stats.Stats.Values)
            {
                // A null VisibleLevels list means the stat is shown on every level. This test must
                // match the one in BuildStatsPage, or the button could open an empty page.
                if (stat.VisibleLevels == null || stat.VisibleLevels.Contains(lvlId))
                {
                    foundVisible = true;
                    break;
                }
            }

            if (foundVisible)
            {
                var statsButton = new TwoRowSubPageButton(layer, "Stats", true, TaptitudeGame.ZoomUIFont);
                statsButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_gold"));
                // The stats page is built on each press rather than once up front, so values and
                // badges are current each time it opens.
                statsButton.Pressed += new EventHandler((s, e) =>
                {
                    statsButton.SubPage = BuildStatsPage(layer, lvlId, stats, parser, parsingContext);
                });
                return statsButton;
            }

            return null;
        }

        /// <summary>
        /// Builds the actual stats page that populates above the stats button
        /// </summary>
        /// <param name="layer">The current layer</param>
        /// <param name="lvlID">The level ID to show corresponding stats to</param>
        /// <param name="stats">The stats service</param>
        /// <param name="parser">The parser object</param>
        /// <param name="parsingContext">The parsing context object</param>
        /// <returns></returns>
        public Page BuildStatsPage(ScreenLayer layer, string lvlID, StatsService stats, ZoomUIParser parser, object parsingContext)
        {
            Page ret = new Page(layer, "Stats");
            Group group = new Group(layer, TaptitudeGame.ZoomUIFont);
            foreach (Stat stat in stats.Stats.Values)
            {
                if (stat.VisibleLevels == null || stat.VisibleLevels.Contains(lvlID))
                {
                    StatUpgradeZoomUIButton statButton = BuildStatButton(stat, layer, parser, parsingContext, true);
                    group.AddItem(statButton);
                }
            }
            ret.AddGroup(group);
            return ret;
        }

        /// <summary>
        /// Build a stat button with the provided stat and layer
        /// </summary>
        /// <param name="stat">The stat to generate the button for</param>
        /// <param name="layer">The layer to attach to</param>
        /// <param name="parser">The ZoomUIParser instance</param>
        /// <param name="parsingContext">The parsing context object</param>
        /// <returns></returns>
        public StatUpgradeZoomUIButton BuildStatButton(Stat stat, ScreenLayer layer, ZoomUIParser parser, object parsingContext, bool fHookUpPressed)
        {
            StatUpgradeZoomUIButton statButton = null;
            StoreService storeService = ServiceCache<StoreService>.Get(TaptitudeGame);
            // With the store disabled the credit cost is zero and hidden, so only the coin price
            // is shown.
            if (storeService.Enabled)
            {
                statButton = new StatUpgradeZoomUIButton(layer, stat.DisplayName, stat.Cost, !stat.IsPurchased, CoinIcon, (int)stat.CreditCost, !stat.IsPurchased, CreditIcon, TaptitudeGame.ZoomUIFont);
            }
            else
            {
                statButton = new StatUpgradeZoomUIButton(layer, stat.DisplayName, stat.Cost, !stat.IsPurchased, CoinIcon, 0, false, default(Frame), TaptitudeGame.ZoomUIFont);
            }
            SetStatButtonIcon(stat, statButton);
            // Unpurchased stats show only their cost; their value and progress appear only after
            // purchase.
            if (stat.IsPurchased)
            {
                statButton.SetValue(stat.ValueToTextConverter(stat.Value));
                statButton.ShowProgress(stat, 0);
            }
            if (fHookUpPressed)
            {
                statButton.Pressed += new EventHandler((s, e) =>
                {
                    var subPage = BuildStatDescriptionPage(stat, statButton, layer, parser, parsingContext);
                    statButton.SubPage = subPage;

                });
            }
            else
                statButton.HideArrow = true;
            return statButton;
        }

        /// <summary>
        /// Sets the stat button icon based on the stat value
        /// </summary>
        /// <param name="stat">The stat object to look at the value of</param>
        /// <param name="statButton">The button object to give the appropriate icon to</param>
        private void SetStatButtonIcon(Stat stat, StatUpgradeZoomUIButton statButton)
        {
            // Checked from gold down, so the highest threshold reached wins. This assumes
            // GoldValue >= SilverValue >= BronzeValue; if the thresholds are out of order, a lower
            // badge can shadow a higher one.
            if (stat.Value >= stat.GoldValue)
            {
                statButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_gold"));
            }
            else if (stat.Value >= stat.SilverValue)
            {
                statButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_silver"));
            }
            else if (stat.Value >= stat.BronzeValue)
            {
                statButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_bronze"));
            }
            else
            {
                statButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_empty"));
                // Dims the empty badge to 20% of its current color, so a stat with no badge
                // reached stands apart from earned ones.
                statButton.IconColor *= 0.2f;
            }
        }


        /// <summary>
        /// Builds a page that describes how to unlock a stat when attempting to enter that stat's page
        /// </summary>
        /// <param name="stat">The stat to look at</param>
        /// <param name="statButton">The signified stat button</param>
        /// <param name="layer">The layer to attach to</param>
        /// <param name="parser">The ZoomUIParser instance</param>
        /// <param name="parsingContext">The parsing context object</param>
        /// <returns></returns>
        private Page BuildStatDescriptionPage(Stat stat, StatUpgradeZoomUIButton statButton, ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            Page page = new Page(layer, stat.DisplayName);
            Group group = new Group(layer, TaptitudeGame.ZoomUIFont);
            page.AddGroup(group);
            // A null statButton always takes the read-only branch, because the purchase path has
            // to update that button after buying.
            if (!stat.IsPurchased && statButton != null)
            {
                int purchaseCost = stat.Cost;
                var usis = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                long numCoins = usis.GetCoinCount();
                bool canPurchase = purchaseCost <= numCoins;
                // A cost of int.MaxValue marks a stat that cannot be bought with coins; the
                // purchase button is then created disabled.
                bool canBePurchased = purchaseCost != int.MaxValue;
                // Can be zero or negative when the player already has enough coins, but that text
                // is only shown when canPurchase is false, so it is always at least 1 there. For
                // example, a cost of 500 with 320 coins gives "Need 180 More Coins".
                long numCoinsToPurchase = purchaseCost - numCoins;

                string purchaseButtonText = "Purchase Now";
                StoreService store = ServiceCache<StoreService>.Get(TaptitudeGame);
                if (store.Enabled)
                {
                    purchaseButtonText = "Purchase With Coins";
                }

                purchaseButtonText = canPurchase ? purchaseButtonText : "Need " + string.Format("{0:n0}", numCoinsToPurchase) + " More " + (numCoinsToPurchase > 1 ? "Coins" : "Coin");
                var purchase = new UpgradeStoreZoomUIButton(layer, purchaseButtonText, stat.Cost, canBePurchased, CoinIcon, TaptitudeGame.ZoomUIFont);
                purchase.HideArrow = true;
                // Shared by the coin and credit purchase paths. It clears focus before removing
                // the purchase button, so focus is never left on a removed item, then updates the
                // stat button in place and pops this page.
                Action onPurchase = () =>
                {
                    group.Page.LastFocusItem = null;
                    group.Page.HasFocus = true;
                    group.RemoveItem(purchase);
                    statButton.HideCost();
                    statButton.SetValue(stat.ValueToTextConverter(stat.Value));
                    group.Page.ZoomUI.PopPage();
                };
                if (store.Enabled)
                {
                    var purchaseWithCredits = BuildPurchaseWithCreditsButton(layer, stat.SerializeName, () =>
                    {
                        return (int)stat.CreditCost;
                    },
                    default(Frame),
                     () =>
                     {
                         // The argument 1 asks for the retail asset for a single unit of the stat.
                         return stat.GetAsset(1);              // The stat type will figure out the retail asset to purchase for 1x amount
                     }, onPurchase);
                    group.AddItem(purchaseWithCredits);
                }

                // Captured by the handler below so repeated presses after a successful purchase do
                // nothing, and the stat is not bought twice.
                bool didPurchase = false;

                purchase.Pressed += new EventHandler((s, e) =>
                {
                    if (!didPurchase)
                    {
                        didPurchase = stat.TryPurchase();
                        if (didPurchase)
                        {
                            onPurchase();
                        }
                    } 
                });
                group.AddItem(purchase);
            }
            else
            {
                // Passing false gives a display-only button with no arrow, so pressing it cannot
                // open another description page inside this one.
                StatUpgradeZoomUIButton purchasedStat = BuildStatButton(stat, layer, parser, parsingContext, false);
                group.AddItem(purchasedStat);
            }

            SubPageButton leaderboards = new SubPageButton(layer, "Leaderboard", TaptitudeGame.ZoomUIFont);
            leaderboards.Height = leaderboards.Height * 1.75f;
            leaderboards.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\leaderboards"));
            leaderboards.Pressed += new System.EventHandler((s, e) =>
            {
                leaderboards.SubPage = BuildStatLeaderboardPage(layer, stat, layer.Screen.ClockManager);
            });
            group.AddItem(leaderboards);
            group = new Group(layer, TaptitudeGame.ZoomUIFont);
            page.AddGroup(group);
            TextFlowItem textItem = BuildStatDescription(layer, stat);
            group.AddItem(textItem);
            var bronzeBadge = new StatUpgradeZoomUIButton(layer, "Bronze Badge", 0, false, CoinIcon, 0, false, default(Frame), TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_bronze")),
                HideArrow = true,
                PressSoundDisabled = true,
            };
            bronzeBadge.SetValue(stat.ValueToTextConverter(stat.BronzeValue));
            var silverBadge = new StatUpgradeZoomUIButton(layer, "Silver Badge", 0, false, CoinIcon, 0, false, default(Frame), TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_silver")),
                HideArrow = true,
                PressSoundDisabled = true
            };
            silverBadge.SetValue(stat.ValueToTextConverter(stat.SilverValue));
            var goldBadge = new StatUpgradeZoomUIButton(layer, "Gold Badge", 0, false, CoinIcon, 0, false, default(Frame), TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\badge_gold")),
                HideArrow = true,
                PressSoundDisabled = true
            };
            goldBadge.SetValue(stat.ValueToTextConverter(stat.GoldValue));

            group.AddItem(bronzeBadge);
            group.AddItem(silverBadge);
            group.AddItem(goldBadge);
            return page;
        }

        /// <summary>
        /// Build a text item filled with this stat's description text
        /// </summary>
        /// <param name="layer">The layer that the screen is on</param>
        /// <param name="stat">the stat instance to parse text from</param>
        /// <returns>the built text item</returns>
        private TextFlowItem BuildStatDescription(ScreenLayer layer, Stat stat)
        {
            System.Xml.Linq.XElement element = new System.Xml.Linq.XElement("Text");
            element.SetAttributeValue("Scale", "0.5");
            element.SetAttributeValue("Color", Microsoft.Xna.Framework.Color.White);
            element.SetAttributeValue("Font", "Fonts\\TaptitudeZoomUI");
            // Each entry of Description becomes its own paragraph. An empty array yields an empty
            // Text element.
            string[] lines = stat.Description;
            for (int i = 0; i < lines.Length; i++)
            {
                System.Xml.Linq.XText item = new System.Xml.Linq.XText(lines[i]);
                element.Add(item);
                // Two NewLine elements go between lines, and none after the last, so paragraphs
                // get a blank line between them without trailing space. The same XElement is added
                // twice; XLinq copies a child that already has a parent, so both are separate
                // nodes.
                if (i < lines.Length - 1)
                {
                    System.Xml.Linq.XElement newlineitem = new System.Xml.Linq.XElement("NewLine");
                    element.Add(newlineitem);
                    element.Add(newlineitem);
                    
                }
            }
            TextFlowItem textItem = new TextFlowItem(layer, element);
            return textItem;
        }

        /// <summary>
        /// Build the page for exlanation of how stars are collected
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public Page BuildStarsExplainationPage(ScreenLayer layer, ZoomUIParser parser, object parsingContext)
        {
            return parser.ParsePageFromContent("MainMenu\\stars", parsingContext);
        }

        /// <summary>
        /// A button that doesn't do anything; simply indicates what build this is.
        /// </summary>
        /// <param name="layer">The current screen layer object</param>
        /// <returns>Return a new instance of the version button</returns>
        public ItemBase BuildVersionButton(ScreenLayer layer)
        {
            ZoomUIButton versionButton = new ZoomUIButton(layer, "Version: " + TaptitudeGame.LevelManager.GameReleaseDescriptor.Version, TaptitudeGame.ZoomUIFont);
            return versionButton;
        }

        
        private bool IsVolumeUnlockedByCredits(VolumeDescriptor volume)
        {
            // Starts true so the loop only has to look for one unpurchased level; a volume with no
            // levels therefore counts as unlocked by credits.
            bool isVolumeUnlockedViaCredits = true;
            var tstorage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);
            foreach (LevelDescriptor level in volume.Levels)
            {
                if (!tstorage.IsPurchasedLevelUnlock(level.ID))
                {
                    isVolumeUnlockedViaCredits = false;
                    break;
                }
            }
            return isVolumeUnlockedViaCredits;
        }

        /// <summary>
        /// Build a level "volume" button instance meaning the level is a collection of other levels 
        /// that correspond to one "world"
        /// </summary>
        /// <param name="layer">The current screen layer</param>
        /// <param name="volume">The volume descriptor to build from</param>
        /// <param name="parser">The Zoom UI parser instance</param>
        /// <param name="parsingContext">The extra parsing context object</param>
        /// <returns>Return the created "volume" instance</returns>
        public Group BuildVolumeGroup(ScreenLayer layer, VolumeDescriptor volume, ZoomUIParser parser, object parsingContext)
        {

            // A volume is locked only when all three hold: too few stars, not every level bought
            // with credits, and no debugger attached. Meeting the star requirement or buying every
            // level's unlock opens it, and running under a debugger always shows it unlocked.
            bool locked = TaptitudeGame.CurrentStars < volume.StarRequirement && !IsVolumeUnlockedByCredits(volume) && !System.Diagnostics.Debugger.IsAttached;
            Group group = new Group(layer, TaptitudeGame.ZoomUIFont);
            group.StaticLayout = true;
            // The volume header is only set when the release has more than one volume; with a
            // single volume the group has no title.
            if (TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes.Count > 1)
                group.Text = locked ? volume.Name + "  (" + volume.StarRequirement.ToString() + " Stars, Need " + (volume.StarRequirement - TaptitudeGame.CurrentStars).ToString() + " More)" : volume.Name;
            TaptitudeGameStorage taptitudeStorage = ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);
            // The retired volume is shown as one button leading to a sub-page, rather than listing
            // all its levels inline.
            if (volume.ID != "taptitude_retired")
            {
                foreach (LevelDescriptor level in volume.Levels)
                {
                    // Levels bought individually stay playable inside a locked volume; levelLocked
                    // is only ever true when the whole volume is locked.
                    bool levelLocked = locked && !taptitudeStorage.IsPurchasedLevelUnlock(level.ID);
                    ItemBase lvlButton = BuildLevelButton(layer, volume, level, levelLocked, parser, parsingContext);
                    group.AddItem(lvlButton);
                }
            }
            else
            {
                group.Text = "Retired";
                TwoRowSubPageButton subpageButton = new TwoRowSubPageButton(layer, volume.Name, true, TaptitudeGame.ZoomUIFont);
                subpageButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\Retired"));
                subpageButton.Pressed += new System.EventHandler((s, e) =>
                {
                    // Saves the scroll position of the level-select page before leaving it.
                    _lastLevelSelectOffsetY = subpageButton.Group.Page.ScrollOffsetY;
                    Page retiredPage = new Page(layer, volume.Name);
                    Group retiredGrp = new Group(layer, TaptitudeGame.ZoomUIFont);
                    foreach (LevelDescriptor level in volume.Levels)
                    {
                        bool levelLocked = locked && !taptitudeStorage.IsPurchasedLevelUnlock(level.ID);
                        ItemBase lvlButton = BuildLevelButton(layer, volume, level, levelLocked, parser, parsingContext);
                        retiredGrp.AddItem(lvlButton);
                    }
                    retiredPage.AddGroup(retiredGrp);
                    subpageButton.SubPage = retiredPage;
                });
                group.AddItem(subpageButton);

            }

            return group;
        }

        /// <summary>
        /// Builds the button for levels that have shop/upgrade options
        /// </summary>
        /// <param name="layer">The current layer</param>
        /// <param name="lvl">The level that the upgrades are for</param>
        /// <param name="parser">The ZoomUIParser instance</param>
        /// <param name="parsingContext">The parsing context object</param>
        /// <returns></returns>
        public SubPageButton BuildUpgradeOptionsButton(ScreenLayer layer, LevelDescriptor lvl, ZoomUIParser parser, object parsingContext)
        {
            // The "taptitude" level gets a plain Options page; every other level gets an Upgrades
            // store button.
            bool options = lvl.ID == "taptitude";
            string storeButtonText = options ? "Options" : "Upgrades";
            SubPageButton upgradeStoreButton = null;
            if (options)
            {
                upgradeStoreButton = new SubPageButton(layer, storeButtonText, TaptitudeGame.ZoomUIFont);
            }
            else
            {
                // A cost of -1 is passed for the store button itself.
                upgradeStoreButton = new UpgradeStoreZoomUIButton(layer, storeButtonText, -1, true, CoinIcon, TaptitudeGame.ZoomUIFont);
                upgradeStoreButton.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\store"));
            }
            Page upgradeStorefront = BuildUpgradesPage(layer, lvl, storeButtonText, options, parser, parsingContext);
            upgradeStoreButton.SubPage = upgradeStorefront;
            return upgradeStoreButton;
        }

        public bool IsCraftableGame(LevelDescriptor lvl)
        {
            return lvl.ID == "craftitude" || lvl.ID == "swapcraft" || lvl.ID == "craftquiz";
        }

        public SuperSubpageButton BuildInventoryButton(ScreenLayer layer, ZoomUIParser parser, object parserContext)
        {
            // Only the first level with the "craftitude" ID is used. If none exists the method
            // returns null, so callers must handle a missing inventory button.
            var craftitudeLevelDescriptor = TaptitudeGame.LevelManager.AllLevels.Where(l => l.ID == "craftitude").FirstOrDefault();
            SuperSubpageButton ret = null;
            if (craftitudeLevelDescriptor != null)
            {
                ret = new SuperSubpageButton(layer, "Inventory", TaptitudeGame.ZoomUIFont);
                ret.Icon = new Frame(TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Icons\\inventory"));
                ret.Pressed += new System.EventHandler((s, e) =>
                {
                    // The whole page is rebuilt on every press, so the inventory reflects the
                    // current upgrades and coin counts each time it opens.
                    Page page = BuildUpgradesPage(layer, craftitudeLevelDescriptor, "Inventory", false, true, TaptitudeGame.MostRecentUpgrades, parser, parserContext);
                    Page fullInvPage = new Page(layer, "Inventory");
                    Group inventoryDescGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    inventoryDescGroup.AddItem(BuildDescription(layer, new string[] { "Below you will find all of the consumable upgrades that you own or any that can be purchased" }));
                    fullInvPage.AddGroup(inventoryDescGroup);
                    Stack<Group> tempStack = new Stack<Group>();
                    // Groups are pushed from last to first, so the stack enumerates them from
                    // first to last and the original order is kept on the new page. Each group is
                    // removed from the source page before being added to fullInvPage, so no group
                    // ends up on two pages at once.
                    for (int groupInd = page.GroupCount - 1; groupInd >= 0; groupInd--)
                    {
                        tempStack.Push(page.GroupAtIndex(groupInd));
                        page.RemoveGroup(page.GroupAtIndex(groupInd));
                    }
                    foreach (var grp in tempStack)
                    {
                        fullInvPage.AddGroup(grp);
                    }
                    ret.SubPage = fullInvPage;
                });
            }
            return ret;
        }
        public Page BuildUpgradesPage(ScreenLayer layer, LevelDescriptor lvl, string name, bool globalOptions, ZoomUIParser parser, object parsingContext)
        {
            // Delegates with no inventory mode and an empty recent-upgrades list.
            return BuildUpgradesPage(layer, lvl, name, globalOptions, false, new List<Upgrades.Upgrade>(), parser, parsingContext);
        }
        
    }
}
