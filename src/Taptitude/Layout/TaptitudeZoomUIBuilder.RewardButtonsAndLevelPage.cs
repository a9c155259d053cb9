/*
 * Builds zoom UI content for the game's menus: buttons that present post-game rewards, the
 * per-level page with its unlock, play, description and leaderboard groups, and the star-score,
 * how-to-play and pin-to-start pages reachable from it. Reward buttons are chosen by the reward's
 * runtime type. Several sub-pages are built inside Pressed handlers, so their content is read from
 * level XML or services only when the player opens them. Leaderboard JSON is turned into a
 * dictionary keyed by level ID, which is later pushed into hotness buttons found by walking a
 * page's groups and items. The level pin icon is drawn into a render target, saved as PNG to
 * storage, and only then registered as a tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Linq;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Storage;
using MiveNix.Util;
using TalreRia;
using ApolloLauncher;
using Taptitude.Crafting;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Stats;
using Taptitude.Tutorials;
using System.IO;

namespace Taptitude.Layout
{
    public partial class TaptitudeZoomUIBuilder
    {
        #region Reward Buttons
        /// <summary>
        /// Adds one button per reward to the group, in the enumeration's order. The type tests run
        /// in sequence, so a reward matching the stat branch never reaches the later ones, and any
        /// type not matched gets the generic icon-and-count button.
        /// </summary>
        public void CreateRewardButtons(ZoomUI zoomUI, Group group, IEnumerable<GameReward> rewards)
        {
            //Setup Reward Buttons
            foreach (GameReward reward in rewards)
            {
                if (reward is StatGameReward)
                {
                    var statReward = reward as StatGameReward;
                    var rewardButton = new StatUpgradeZoomUIButton(group.ScreenLayer, reward.Text, 0, false, default(Frame), 0, false, default(Frame), TaptitudeGame.ZoomUIFont );
                    // The button shows progress for the stat at the reward's value, and the icon
                    // is chosen from the stat.
                    rewardButton.ShowProgress(statReward.Stat, statReward.Value);
                    SetStatButtonIcon(statReward.Stat, rewardButton);

                    rewardButton.Pressed += (s, e) =>
                    {
                        // The description page is rebuilt on every press, so it reflects the stat
                        // as it stands at that moment.
                        rewardButton.SubPage = BuildStatDescriptionPage(statReward.Stat, null, group.ScreenLayer, null, group.ScreenLayer.Screen);
                    };

                    // A stat-specific delta converter wins over the plain value converter. The
                    // comparison with HideDeltaConverter is by delegate equality, so only that
                    // converter suppresses the count-up animation.
                    Func<double, string> deltaFun = statReward.Stat.DeltaValueToTextConverter ?? statReward.Stat.ValueToTextConverter;
                    if (deltaFun != Stat.HideDeltaConverter)
                    {
                        // Animates a factor from 0 to 1 with accelerating progress. For example, a
                        // reward of 200 reads "+ " plus the converter's text for 50 when the
                        // factor is 0.25, and ends at the converted 200.
                        var animation = new FloatFromToAnimation(group.ScreenLayer.Screen.ClockManager)
                        {
                            From = 0f,
                            To = 1f,
                            Duration = 1,
                            ProgressTransform = ProgressTransforms.Accelerate(2)
                        };

                        animation.Apply = v => rewardButton.SetValue("+ " + deltaFun(statReward.Value * v));

                        animation.Start();
                    }

                    group.AddItem(rewardButton);
                }
                else if (reward is RecipeGameReward)
                {
                    var recipeReward = reward as RecipeGameReward;
                    var recipe = recipeReward.Recipe;
                    var recipeButton = TaptitudeGame.ZoomUiBuilder.BuildRecipeButton(group.ScreenLayer, recipe);
                    recipeButton.HideArrow = false;
                    // The recipe button opens a page holding a second recipe button and the
                    // output's upgrade description, plus, unless hidden, the levels where the
                    // recipe can be crafted.
                    Page subPage = new Page(group.ScreenLayer, recipe.Output.DisplayName);
                    Group descriptionGroup = new Group(subPage.ScreenLayer, TaptitudeGame.ZoomUIFont);
                    var listButton = TaptitudeGame.ZoomUiBuilder.BuildRecipeButton(group.ScreenLayer, recipe);
                    descriptionGroup.AddItem(listButton);
                    descriptionGroup.AddItem(BuildUpgradeDescription(subPage.ScreenLayer, recipe.Output));
                    subPage.AddGroup(descriptionGroup);
                    if (!recipeReward.HideCraftitude)
                    {
                        // Only levels that pass IsCraftableGame and whose ID is exactly
                        // "craftitude" are offered here.
                        var levels = TaptitudeGame.LevelManager.AllLevels
                            .Where(lvl => IsCraftableGame(lvl) && lvl.ID == "craftitude");

                        Group levelGroup = new Group(subPage.ScreenLayer, TaptitudeGame.ZoomUIFont);

                        // Records whether any level found an owning volume; the level group is
                        // added only in that case, so the page shows no empty group.
                        bool any = false;
                        foreach (LevelDescriptor lev in levels)
                        {
                            // The owning volume is the first one in the release descriptor whose
                            // level list contains this level. Levels that belong to no volume are
                            // skipped.
                            VolumeDescriptor vol = TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes
                                .Where(v => v.Levels.Contains(lev))
                                .FirstOrDefault();
                            if (vol != null)
                            {
                                any = true;

                                // The button is locked when the volume's star requirement exceeds
                                // the player's stars; for example, a requirement of 30 with 25
                                // stars gives a locked button. The item is then treated as a
                                // ButtonBase so its text can become the level name.
                                var levelItem = BuildPlayOrLockedButton(subPage.ScreenLayer, vol, lev, vol.StarRequirement > TaptitudeGame.CurrentStars, zoomUI.Parser, subPage.ScreenLayer.Screen);
                                (levelItem as ButtonBase).Text = lev.Name;
                                levelGroup.AddItem(levelItem);
                            }
                        }

                        if (any)
                            subPage.AddGroup(levelGroup);
                    }
                    recipeButton.SubPage = subPage;
                    group.AddItem(recipeButton);
                }
                else if (reward is CraftitudeGameReward)
                {
                    var craftReward = reward as CraftitudeGameReward;
                    var rewardButton = TaptitudeGame.ZoomUiBuilder.BuildCraftSlotButton(
                        group.ScreenLayer, zoomUI, craftReward.Slot, null, null);

                    // The temporary catalyst display applies only to unfinished slots with
                    // positive catalyst points, and only when the builder returned a
                    // SuperSubpageButton.
                    if (!craftReward.Slot.IsFinished && craftReward.CatalystPoints > 0 && rewardButton is SuperSubpageButton)
                    {
                        SuperSubpageButton superButton = rewardButton as SuperSubpageButton;
                        // Both current binding delegates are kept so the timer can put them back
                        // later.
                        Func<string> oldBind1 = superButton.GetBindValue1();
                        Func<string> oldBind2 = superButton.GetBindValue2();
                        // Shows points times the slot's boost multiplier, formatted by
                        // CountConverter. For example, 10 points with a multiplier of 2 shows "+"
                        // and the converted 20, followed by " CP".
                        superButton.BindValue1(() => "+" + LevelManager.CountConverter(craftReward.CatalystPoints * craftReward.Slot.BoostMultiplier) + " CP");
                        superButton.BindValue2(() => "Catalyzed!");

                        // When the 3f timer fires, the button's original bound values are
                        // restored, ending the "Catalyzed!" display.
                        new Timer(TaptitudeGame.ClockManager, 3f, true, (s, e) =>
                        {
                            superButton.BindValue1(oldBind1);
                            superButton.BindValue2(oldBind2);
                        });
                    }
                    group.AddItem(rewardButton);
                }
                else
                {
                    // The generic reward button shows the reward's icon and text, with the arrow
                    // hidden unless the reward turns out to be an upgrade.
                    var rewardButton = new SuperSubpageButton(group.ScreenLayer, reward.Text, TaptitudeGame.ZoomUIFont) { Icon = reward.Icon, HideArrow = true };
                    rewardButton.ShrinkToNormalHeight();
                    // Counts above one are counted up from 0, taking 0.05 per item capped at 2;
                    // for example, 10 items take 0.5 and 100 items take 2. While counting, the
                    // text is only "x " and the grouped number, and the reward text is appended on
                    // Complete.
                    if (reward.Count > 1)
                    {
                        var animateIn = new IntFromToAnimation(group.ScreenLayer.Screen.ClockManager)
                        {
                            From = 0,
                            To = (int)reward.Count,
                            Duration = Math.Min(.05f * reward.Count, 2),
                            ProgressTransform = ProgressTransforms.Accelerate(2)
                        };

                        animateIn.Apply = v => rewardButton.Text = "x " + string.Format("{0:n0}", v);

                        animateIn.Start();
                        animateIn.Complete += (s, e) => rewardButton.Text = rewardButton.Text + " " + reward.Text;
                    }

                    if (reward is UpgradeGameReward)
                    {
                        rewardButton.HideArrow = false;
                        // The upgrade page is rebuilt on each press. Its stats button uses the key
                        // "taptitude_" plus the upgrade's serialize name and is left out when the
                        // builder returns null. The upgrade description always follows it.
                        rewardButton.Pressed += (s, e) =>
                        {
                            var page = new Page(group.ScreenLayer, reward.Text);
                            var g = new Group(group.ScreenLayer, TaptitudeGame.ZoomUIFont);
                            var button = BuildStatsButton(
                                group.ScreenLayer,
                                "taptitude_" + (reward as UpgradeGameReward).Upgrade.SerializeName,
                                null,
                                null);
                            if (button != null)
                            {
                                g.AddItem(button);
                            }
                            var descriptor = BuildUpgradeDescription(
                                group.ScreenLayer,
                                (reward as UpgradeGameReward).Upgrade);
                            g.AddItem(descriptor);
                            page.AddGroup(g);
                            rewardButton.SubPage = page;
                        };
                    }

                    group.AddItem(rewardButton);
                }
            }
        }
        #endregion

        #region Level Page
        /// <summary>
        /// Lists a "Best" entry when a high score exists, then the score needed for each star
        /// count.
        /// </summary>
        public Page BuildStarScoresPage( ScreenLayer layer, LevelDescriptor lvl )
        {
            var page = new Page(layer, "Stars");
            var score = TaptitudeGame.GetHighScore(lvl.ID);
            // A high score of -1 means none is recorded; the Best group is then omitted and the
            // page holds only the threshold list.
            if (score != -1)
            {
                var group = new Group(layer, TaptitudeGame.ZoomUIFont);

                // The icon comes from the level's own texture under Icons\Levels, and the star
                // count is derived from the best score by ScoreToStars.
                var bestButton = new StarHolderZoomUIButton(layer, "Best: " + lvl.ConvertScore(score), TaptitudeGame.ZoomUIFont, StarIcon)
                                     {
                                         Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + lvl.ID)),
                                         StaticLayout = true,
                                         HideArrow = true,
                                         Stars = lvl.ScoreToStars(score)
                                     };
                group.AddItem(bestButton);
                
                page.AddGroup(group);
            }

            var starScoreListGroup = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = "Star Scores" };
            {
                // Counts down so five stars come first. Each label is the StarsToScore threshold
                // passed through the level's ConvertScore.
                for (int i = 5; i > 0; i--)
                {
                    var button = new StarHolderZoomUIButton(
                        layer,
                        lvl.ConvertScore(lvl.StarsToScore(i)),
                        TaptitudeGame.ZoomUIFont,
                        StarIcon)
                                     {
                                         StaticLayout = true,
                                         HideArrow = true,
                                         Stars = i
                                     };
                    starScoreListGroup.AddItem(button);
                }
                page.AddGroup(starScoreListGroup);
            }
            return page;
        }

        public Page BuildLevelPage(ScreenLayer layer, VolumeDescriptor volume, LevelDescriptor lvl, bool locked, ZoomUIParser parser, object parsingContext)
        {
            var page = new Page(layer, lvl.Name);
            // Both the selected and the selected-text colors take the level theme's circle color.
            page.SelectedColor = page.SelectedTextColor = lvl.Theme.CircleColor;

            #region Buy button
            // The credit unlock is offered only for locked levels that the server has not disabled
            // and whose touch and accelerometer needs the platform meets. The pin button below
            // uses the same checks, but for unlocked levels.
            if (locked && !TaptitudeGame.IsGameDisabledByServer(lvl.ID))
            {
                if (!lvl.RequiresTouch || ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Touch))
                {

                    if (!lvl.RequiresAccelerometer || ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Accelerometer))
                    {
                        var unlockGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        page.AddGroup(unlockGroup);
                        // Uses purchase key "credit_unlock_" plus the level ID and a fixed cost
                        // delegate returning 3. The final callback records the unlock in game
                        // storage before launching the level on this layer's screen.
                        var creditsButton = BuildPurchaseWithCreditsButton(
                            layer,
                            "credit_unlock_" + lvl.ID,
                            () => 3,
                            CreditIcon,
                            null,
                            () =>
                                {
                                    ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame).SetPurchasedLevelUnlock(lvl.ID);
                                    LaunchLevel(lvl, layer.Screen);
                                }
                            );
                        creditsButton.Text = "Unlock With Credits";
                        unlockGroup.AddItem(creditsButton);
                    }
                }
            }
            #endregion

            // The unlock group, when present, was added first, so it sits above this group with
            // the play-or-locked button and the upgrade options.
            var startGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
            var playOrLocked = BuildPlayOrLockedButton(layer, volume, lvl, locked, parser, parsingContext);
            startGroup.AddItem(playOrLocked);
            page.AddGroup(startGroup);

            var upgrades = BuildUpgradeOptionsButton(layer, lvl, parser, parsingContext);
            startGroup.AddItem(upgrades);

            Group descriptionGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            SubPageButton starScores = null;
            // Star scores appear only for unlocked levels; a locked level's description group
            // starts with How to Play.
            if (!locked)
            {
                starScores = new SubPageButton(layer, "Star Scores", TaptitudeGame.ZoomUIFont) { Icon = StarIcon, SubPage = BuildStarScoresPage(layer, lvl) };
                descriptionGroup.AddItem(starScores);
            }

            // How to Play
            var howToPlay = BuildHowToPlayButton(layer, lvl, parser, parsingContext);
            descriptionGroup.AddItem(howToPlay);

            #region Pin Button

            if (!locked && !TaptitudeGame.IsGameDisabledByServer(lvl.ID))
            {
                if (!lvl.RequiresTouch || ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Touch))
                {
                    if (!lvl.RequiresAccelerometer || ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Accelerometer))
                    {
                        var pinToStart = BuildPinToStartButton(layer, lvl, parser, parsingContext);
                        // BuildPinToStartButton returns null when pinning is unsupported or the
                        // tile already exists, so the item is added only when non-null.
                        if (pinToStart != null)
                            descriptionGroup.AddItem(pinToStart);
                    }
                }
            }
            #endregion

            Group leaderboardGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            var leaderboards = BuildLeaderboardsButton(layer, volume, lvl);
            
            // The stats button is added before the leaderboards button, so it appears above it,
            // and it is skipped when the builder returns null.
            var stats = BuildStatsButton(layer, lvl.ID, parser, parsingContext);
            if (stats != null)
            {
                leaderboardGroup.AddItem(stats);
            }
            leaderboardGroup.AddItem(leaderboards);

            // The description and leaderboard groups are added last, fixing the page order after
            // the unlock and start groups.
            page.AddGroup(descriptionGroup);
            page.AddGroup(leaderboardGroup);

            return page;
        }

        /// <summary>
        /// Builds the How to Play button. Each press parses the page from the level XML's
        /// HowToPlay/Page element, then appends a group with a Tips button and the tutorial
        /// service's button for this level.
        /// </summary>
        public ItemBase BuildHowToPlayButton(ScreenLayer layer, LevelDescriptor lvl, ZoomUIParser parser, object parsingContext)
        {
            SubPageButton howtoplay = new SubPageButton(layer, "How to Play", TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\howtoplay")) };
            howtoplay.Pressed += (s, e) =>
            {
                howtoplay.SubPage = parser.ParsePage( lvl.DataElement.Element("HowToPlay").Element("Page"), parsingContext);

                var group = new Group(layer, TaptitudeGame.ZoomUIFont);
                var tipsButton = new SubPageButton(layer, "Tips", TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\howtoplay")) };
                // The Tips page is also rebuilt on every press, from the Tip children of the
                // level's Tips element.
                tipsButton.Pressed += (s2, e2) =>
                {
                    tipsButton.SubPage = new Page(layer, "Tips");
                    var g = new Group(layer, TaptitudeGame.ZoomUIFont);
                    foreach (var tip in lvl.DataElement.Element("Tips").Elements("Tip"))
                    {
                        // Tips without a Text attribute are skipped. Each remaining tip becomes a
                        // text flow item built from a generated Text element with scale .4 and the
                        // zoom UI font.
                        var textAttr = tip.Attribute("Text");
                        if (textAttr != null)
                        {
                            var textElement = new XElement("Text");
                            textElement.SetAttributeValue("Scale", ".4");
                            textElement.SetAttributeValue("Font", "Fonts\\TaptitudeZoomUI");
                            textElement.SetValue((string)textAttr);
                            TextFlowItem flowItem = new TextFlowItem(layer, textElement);
                            g.AddItem(flowItem);
                        }
                    }
                    tipsButton.SubPage.AddGroup(g);
                };
                group.AddItem(tipsButton);
                // The tutorial service is looked up through the screen manager's game cast to
                // TaptitudeGame.
                var tutorialService = MiveNix.Util.ServiceCache<TutorialService>.Get(layer.Screen.ScreenManager.Game as TaptitudeGame);
                group.AddItem(tutorialService.BuildTutorialButton(lvl.ID, layer));

                howtoplay.SubPage.AddGroup(group);
                // The parsed sub-page gets the level theme's circle color, matching the level page
                // itself.
                howtoplay.SubPage.SelectedColor = howtoplay.SubPage.SelectedTextColor = lvl.Theme.CircleColor;
            };
            return howtoplay;
        }

        /// <summary>
        /// Returns null unless the platform's task manager supports tile icons and no tile for this
        /// level exists yet.
        /// </summary>
        public ItemBase BuildPinToStartButton(ScreenLayer layer, LevelDescriptor lvl, ZoomUIParser parser, object parsingContext)
        {
            ItemBase pinItem = null;
            var platformServices = MiveNix.Util.ServiceCache<PlatformServices>.Get(TaptitudeGame);
            if (platformServices != null && platformServices.TaskManager != null && platformServices.TaskManager.SupportsTileIcons)
            {
                // This relative URI identifies the level's tile and is used both for the existence
                // check and for creating the tile.
                var secondaryTileUri = new Uri("/taptitude?LevelId=" + lvl.ID, UriKind.Relative);
                if (!platformServices.TaskManager.TileIconExists(secondaryTileUri))
                {
                    var pinToStart = new ZoomUIButton(layer, "Pin To Start", TaptitudeGame.ZoomUIFont) { Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\pin")) };
                    pinToStart.Pressed += (s, e) =>
                    {
                        // On press, the page regains focus and the button removes itself from its
                        // group, so it cannot be pressed again on that page.
                        pinToStart.Group.Page.OnGotFocus();
                        pinToStart.Group.RemoveItem(pinToStart);
                        
                        var pinIcon = CreateLevelPinIcon(lvl.ID);

                        // The composed icon is encoded as PNG into memory and written to a storage
                        // path named after the level ID.
                        MemoryStream ms = new MemoryStream();
                        pinIcon.SaveAsPng(ms, pinIcon.Width, pinIcon.Height);

                        var isoPath = "Shared\\\\ShellContent\\\\" + lvl.ID + ".png";
                        var storageManager = MiveNix.Util.ServiceCache<IStorageManager>.Get(TaptitudeGame);
                        // The tile is created inside the write callback, after storage reports
                        // back. Its background image path is the path that was just written, and
                        // its title is the level name.
                        storageManager.WriteFile(isoPath, ms, true, rc =>
                        {
                            platformServices.TaskManager.CreateTileIcon(secondaryTileUri, new TileData
                            {
                                BackgroundImagePath = isoPath,
                                Title = lvl.Name
                            });
                        });
                    };

                    pinItem = pinToStart;
                }
            }
            return pinItem;
        }

        /// <summary>
        /// Composes the pin icon: the background is drawn at full size and the level icon is scaled
        /// into an 80 by 80 rectangle at (61, 76). The result is rendered into a target sized to
        /// the background.
        /// </summary>
        private Texture2D CreateLevelPinIcon(string lvlId)
        {
            //Setup pin icon composition
            var icon = TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + lvlId);
            var background = TaptitudeGame.Content.Load<Texture2D>("Icons\\PinIconBackground");
            var device = background.GraphicsDevice;
            RenderTarget2D renderTarget = new RenderTarget2D(device, background.Width, background.Height);
            device.SetRenderTarget(renderTarget);

            using (var sb = new SpriteBatch(device))
            {
                sb.Begin();
                sb.Draw(background, Vector2.Zero, Color.White);
                sb.Draw(icon, new Rectangle(61, 76, 80, 80), Color.White);
                sb.End();
            }
            // Resets the device to the back buffer before the target is returned, so later drawing
            // does not land in the icon.
            device.SetRenderTarget(null);
            return renderTarget;
        }
        #endregion

        #region LeaderboardStatsData
        /// <summary>
        /// Does nothing until leaderboard stats exist. Otherwise it visits every item in every
        /// group, and only hotness buttons tagged with a LevelDescriptor whose ID has stats get
        /// their Hotness set.
        /// </summary>
        private void UpdateLevelHotness(Page page)
        {
            if (_leaderboardStats != null)
            {
                for (int g = 0; g < page.GroupCount; g++)
                {
                    var group = page.GroupAtIndex(g);
                    for (int i = 0; i < group.ItemCount; i++)
                    {
                        var item = group.ItemAtIndex(i) as HotnessStarHolderZoomUIButton;
                        if (item != null)
                        {
                            var level = item.Tag as LevelDescriptor;
                            if (level != null && _leaderboardStats.ContainsKey(level.ID))
                            {
                                var stats = _leaderboardStats[level.ID];
                                item.Hotness = stats.Hotness;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null result, or one without "Results", gives an empty dictionary. An entry missing
        /// "Hotness" gets 0, and an entry missing "LevelId" is skipped. King is always left null.
        /// Add is used, so two entries with the same level ID throw.
        /// </summary>
        private Dictionary<string, LeaderboardStatsData> GetLeaderboardStatsDataFromJson(JContainer result)
        {
            var stats = new Dictionary<string, LeaderboardStatsData>();
            if (result != null)
            {
                JArray levelArray = (JArray)result["Results"];
                if (levelArray != null)
                {
                    foreach (JToken token in levelArray)
                    {
                        var hotness = 0f;
                        var t = token["Hotness"];
                        if (t != null)
                            hotness = (float)t;

                        var level = (string)token["LevelId"];
                        if (level != null)
                            stats.Add(level, new LeaderboardStatsData
                            {
                                Hotness = hotness,
                                King = null
                            });
                    }
                }
            }
            return stats;
        }

        #endregion
    }
}
