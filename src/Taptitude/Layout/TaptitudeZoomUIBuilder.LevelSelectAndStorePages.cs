/*
 * Builds the zoomable menu pages for choosing a game and browsing the store, as one part of a
 * partial builder class. On each build the level select page may start a cloud backup upload once
 * a day has passed. It refreshes per-level hotness stats from a leaderboard service at most every
 * five minutes, then assembles groups for inventory, stats, rewards, quick-play buttons and one
 * group per volume. The main play group picks a multi-level or single-level layout from how many
 * volumes and levels the release descriptor holds. The store page fills itself asynchronously: a
 * placeholder shows until the store service returns inventory, and items added to an observable
 * collection become buttons through GenerateStoreItemContainer. Many buttons here build their
 * sub-pages in Pressed handlers, so each press creates a fresh page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Group = MiveNix.Layout.Group;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ServiceBus;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Storage;
using Taptitude.Store;
using Taptitude.Upgrades;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using TalreRia;

namespace Taptitude.Layout
{
    public partial class TaptitudeZoomUIBuilder
    {
        #region Level Select

        /// <summary>
        /// Build the main level select page
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="parser"></param>
        /// <param name="parsingContext"></param>
        /// <returns></returns>
        public Page
            BuildLevelSelectPage(
            ScreenLayer layer,
            ZoomUIParser parser,
            object parsingContext)
        {
            // attempt to periodically upload the player's backup file
            var cloudStorage =
                ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame);
            // Backup is considered only when cloud storage is on, the player is signed in, and the
            // last backup time lies in the past; a last backup time in the future skips the whole
            // block.
            if (cloudStorage.CloudStorageEnabled &&
                ServiceCache<PlatformServices>.Get(TaptitudeGame).AuthManager.IsSignedIn
                &&
                DateTime.UtcNow >
                cloudStorage.LastCloudBackupTime)
            {
                // Requires more than a full day since the last backup. A never-set time is
                // DateTime's default (year 1), so the difference is vast and this passes into the
                // first-backup branch below. Example: a backup 30 hours ago gives 1.25 days and
                // uploads, while 20 hours gives about 0.83 and does nothing.
                if ((DateTime.UtcNow -
                     cloudStorage.LastCloudBackupTime).TotalDays >
                    1)
                {
                    // Decided by the branches below; it stays false only for a first-ever backup
                    // on an early launch.
                    var shouldBackup = false;

                    // if the player never had a backup, set this launch as backup's start day
                    //  and only back up now if they have launched the game more than twice.
                    if (cloudStorage.LastCloudBackupTime ==
                        default(DateTime))
                    {
                        // Stamping the time now starts the one-day clock even when no upload
                        // happens, so a player on an early launch is not checked again until more
                        // than a day has passed.
                        cloudStorage.LastCloudBackupTime =
                            DateTime.UtcNow;

                        // Example: a GameStartCount of 3 uploads right away, while 2 only records
                        // the start time.
                        shouldBackup =
                            cloudStorage.GameStartCount > 2;
                    }
                    else
                    {
                        // An existing stamp more than a day old always leads to an upload.
                        shouldBackup = true;
                    }

                    if (shouldBackup)
                    {
                        ServiceCache
                            <CloudStorageManager>
                            .Get(TaptitudeGame)
                            .UploadBackup();
                    }
                }
            }

            // The page is created before the stats request so the async callback below can capture
            // it and refresh its hotness display when data arrives.
            var page = new Page(layer, "Choose Game");

            // get the stats

            if (_leaderboardStats == null ||
                (DateTime.Now - _lastStatsUpdate) >
                TimeSpan.FromMinutes(5))
            {
                // Stamped before the request is sent, so builds within the next five minutes send
                // no further request even while this one is still pending.
                _lastStatsUpdate = DateTime.Now;

                // Flattens every level ID from every volume, in volume order, into one list for a
                // single hotness query.
                List<string> ids =
                    TaptitudeGame
                        .LevelManager
                        .GameReleaseDescriptor
                        .Volumes
                        .SelectMany(
                            volume => volume.Levels,
                            (volume, game) => game.ID)
                        .ToList();
                // The callback runs when the service answers, which may be after this method has
                // returned and the page is already shown.
                TaptitudeGame.ServiceBus
                    .Get<StatLeaderboardService>()
                    .GetLevelHotness(
                        ids,
                        j =>
                        {
                            // Replaces the whole cache with the new result rather than merging it
                            // into the old one.
                            _leaderboardStats =
                                GetLeaderboardStatsDataFromJson(
                                    j);
                            if (_leaderboardStats == null)
                            {
                                // An empty dictionary instead of null keeps the five-minute
                                // throttle in force; a null cache would trigger a new request on
                                // every page build.
                                _leaderboardStats
                                    =
                                    new
                                        Dictionary
                                            <string,
                                                LeaderboardStatsData
                                            >();
                            }

                      
                            // Refreshes the page captured when the request was made, so only that
                            // page instance is updated from this response.
                            UpdateLevelHotness(page);
                        });
            }

            // main group
            Group mainGroup =
                new Group(
                    layer,
                    TaptitudeGame.ZoomUIFont);

            // The builder may return null, in which case the main group simply leaves out the
            // inventory entry.
            SuperSubpageButton
                inventoryButton =
                    BuildInventoryButton(
                        layer,
                        parser,
                        parsingContext);
            if (inventoryButton != null)
            {
                mainGroup.AddItem(inventoryButton);
                // Status is recomputed on every navigation to the page rather than once at build
                // time, so the badge follows the latest upgrades.
                page.NavigatedTo +=
                    (invS, invE) =>
                    {
                        // Cleared first so repeated navigations do not stack duplicate badges.
                        inventoryButton
                            .ClearStatus();
                        if (TaptitudeGame
                                .MostRecentUpgrades !=
                            null)
                        {
                            // Shows the new badge if at least one recent upgrade has a positive
                            // maximum quantity from any level; e.g. maxima of 0 and 3 give a count
                            // of 1 and a badge, while all zeros give none.
                            if (
                                TaptitudeGame
                                    .MostRecentUpgrades
                                    .Where(
                                        u =>
                                            u.QuantityMaxFromAnyLevel
                                            >
                                            0)
                                    .Count() >
                                0)
                            {
                                inventoryButton
                                    .AddStatus(
                                        new
                                            Frame(
                                            TaptitudeGame
                                                .Content
                                                .Load<Texture2D>(
                                                    @"Icons\new")));
                            }
                        }
                    };
            }

            // The stats button is scoped to the "taptitude" id, the same id used for the upgrade
            // checks below.
            var statsButton =
                BuildStatsButton(
                    layer,
                    "taptitude",
                    parser,
                    parsingContext);
            if (statsButton != null)
            {
                mainGroup.AddItem(
                    statsButton);
            }

            // Optional like the other main-group buttons; a null result is skipped.
            var dailyRewardsButton =
                BuildDailyRewardsButton(
                    layer,
                    parser,
                    parsingContext);
            if (dailyRewardsButton != null)
            {
                mainGroup.AddItem(
                    dailyRewardsButton);
            }

            // Groups appear in the order they are added: main, play, then one per volume.
            page.AddGroup(mainGroup);

            // Holds either the unlock button in preview releases or the quick-play buttons in full
            // releases, never both.
            Group playGroup =
                new Group(
                    layer,
                    TaptitudeGame.ZoomUIFont);

            // if preview, include unlock game button

            if (
                TaptitudeGame.LevelManager.GameReleaseDescriptor
                    .IsPreview)
            {
                // A preview release replaces all quick-play options with a single unlock entry.
                SubPageButton unlockButton =
                    BuildGetUnlimitedButton(
                        layer,
                        parser,
                        parsingContext);
                playGroup.AddItem(unlockButton);
            }
            else
            {
                // Each quick-play button below is gated by its own upgrade flag for the
                // "taptitude" id, so if none are enabled the play group is added empty.
                var upgradeService =
                    ServiceCache
                        <UpgradeInventoryService>
                        .Get(layer.Screen.ScreenManager.Game);

                if (upgradeService.IsUpgradeEnabled("GameOfTheHour", "taptitude"))
                {
                    playGroup.AddItem(
                        BuildGameOfTheHourButton(
                            layer,
                            parser,
                            parsingContext));
                }

                if (upgradeService.IsUpgradeEnabled("GameOfTheDay", "taptitude"))
                {
                    playGroup.AddItem(
                        BuildGameOfTheDayButton(
                            layer,
                            parser,
                            parsingContext));
                }

                if (upgradeService.IsUpgradeEnabled("RandomGame", "taptitude"))
                {
                    playGroup.AddItem(
                        BuildRandomPlayButton(
                            layer,
                            parser,
                            parsingContext));
                }

                // Last played also needs an actual last played level, so the button is not added
                // when there is nothing to resume.
                if (upgradeService.IsUpgradeEnabled("LastPlayedGame", "taptitude") &&
                    TaptitudeGame.LevelManager.LastPlayed != null)
                {
                    playGroup.AddItem(
                        BuildLastPlayedButton(
                            layer,
                            parser,
                            parsingContext));
                }
            }

            page.AddGroup(playGroup);

            // One group per volume, in the descriptor's volume order.
            foreach (
                VolumeDescriptor volume in
                    TaptitudeGame.LevelManager
                        .GameReleaseDescriptor.Volumes)
            {
                Group g =
                    BuildVolumeGroup(
                        layer,
                        volume,
                        parser,
                        parsingContext);
                page.AddGroup(g);
            }

            // start page at last scroll offset
            if (_lastLevelSelectOffsetY != -1)
            {
                // A saved offset of -1 means none was stored, so the page keeps its default
                // scroll; otherwise the user returns to where they left off.
                page.ScrollOffsetY =
                    _lastLevelSelectOffsetY;
            }

            // Applied at once with whatever stats are cached, which may be none on the first
            // build; the async callback repeats this when fresh data arrives.
            UpdateLevelHotness(page);

            return page;
        }

        /// <summary>
        /// The level select group is nested in the main page.
        /// With just one volume and one level, it has buy,
        /// play, star scores and leaderboards buttons.
        /// With multiple volumes or levels, in full game mode,
        /// it has 3 buttons.
        /// With multiple volumes or levels, in trial mode,
        /// it has 4 buttons.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="fnGetLevelSelectPage"></param>
        /// <param name="parser"></param>
        /// <param name="parsingContext"></param>
        /// <returns></returns>
        public Group
            BuildMainPlayGroup(
            ScreenLayer layer,
            Func<Page> fnGetLevelSelectPage,
            ZoomUIParser parser,
            object parsingContext)
        {
            Group mainPlayGroup =
                new Group(
                    layer,
                    TaptitudeGame.ZoomUIFont);

            // Takes the multi-level layout if there is more than one volume or the first volume
            // has more than one level; the check reads Volumes[0], so the descriptor is expected
            // to hold at least one volume. Example: one volume with five levels takes this branch,
            // and one volume with one level takes the single-level branch.
            if (TaptitudeGame.LevelManager
                    .GameReleaseDescriptor
                    .Volumes.Count > 1 ||
                TaptitudeGame.LevelManager
                    .GameReleaseDescriptor
                    .Volumes[0].Levels.Count > 1)
            {
                // play window
                if (TaptitudeGame.IsTrialMode)
                {
                    // Trial mode adds an unlock entry before Play, and its upsell page is parsed
                    // from content now, at build time.
                    SubPageButton unlockGameButton =
                        new SubPageButton(
                            layer,
                            "Unlock Full Game",
                            TaptitudeGame.ZoomUIFont);
                    unlockGameButton.SubPage =
                        parser.ParsePageFromContent(
                            @"MainMenu\upsell",
                            parsingContext);
                    unlockGameButton.Icon =
                        new Frame(
                            TaptitudeGame.Content
                                .Load<Texture2D
                                    >(
                                    @"Icons\unlock"));

                    mainPlayGroup
                        .AddItem(unlockGameButton);
                }

                SubPageButton
                    play =
                        new SubPageButton(
                            layer,
                            "Play",
                            TaptitudeGame.ZoomUIFont);
                // Play is enlarged by 1.75 in both text scale and height to stand out; e.g. a
                // height of 80 becomes 140.
                play.TextScale *= 1.75f;
                play.Height *= 1.75f;
                play.Icon =
                    new Frame(
                        TaptitudeGame.Content
                            .Load<Texture2D>(
                                @"Icons\taptitude164x64"));
                // The Play icon is tinted with the release's accent colour.
                play.IconColor =
                    TaptitudeGame.LevelManager
                        .GameReleaseDescriptor
                        .AccentColor;
                
                // The level select page comes from the supplied delegate on every press instead of
                // being built up front, so its backup, stats and scroll logic run each time.
                play.Pressed +=
                    (s, e) =>
                    play.SubPage =
                    fnGetLevelSelectPage();

                mainPlayGroup
                    .AddItem(
                        play);
                // store
                StoreService storeService =
                    ServiceCache<StoreService>.Get(TaptitudeGame);
                // The store entry appears only when the store service is both enabled and reports
                // that the store is available.
                if (storeService.Enabled &&
                    storeService.IsStoreAvailable)
                {
                    SubPageButton storeButton =
                        BuildStoreButton(
                            layer,
                            parser,
                            parsingContext);
                    mainPlayGroup.AddItem(storeButton);
                }

                // upgrade / boost button
                SubPageButton upgradeOptionsButton =
                    BuildUpgradeOptionsButton(
                        layer,
                        new LevelDescriptor(
                            "taptitude",
                            "Taptitude",
                            null,
                            null,
                            SortDirection
                                .Ascending,
                            10,
                            default(LevelManager.StarConverter),
                            null),
                        parser,
                        parsingContext);
                // The upgrade options button receives a LevelDescriptor built on the spot with id
                // "taptitude", matching the id used for upgrade checks on the level select page,
                // rather than one taken from the release descriptor.
                mainPlayGroup
                    .AddItem(
                        upgradeOptionsButton);
            }
            else
            {
                // single level version

                var buyButton =
                    BuildGetUnlimitedButton(
                        layer,
                        parser,
                        parsingContext);
                // In the single-level layout the buy entry comes first, followed by play, star
                // scores and leaderboards for the only level.
                mainPlayGroup.AddItem(buyButton);

                var volume =
                    TaptitudeGame.LevelManager
                        .GameReleaseDescriptor
                        .Volumes[0];
                // Volume and level are the first of each, which in this branch are the only ones.
                var level =
                    TaptitudeGame.LevelManager
                        .GameReleaseDescriptor
                        .Volumes[0]
                        .Levels[0];

                var playButton =
                    BuildPlayOrLockedButton(
                        layer,
                        volume,
                        level,
                        false,
                        parser,
                        parsingContext);
                mainPlayGroup.AddItem(playButton);

                var statsButton =
                    new SubPageButton(
                        layer,
                        "Star Scores",
                        TaptitudeGame.ZoomUIFont);
                statsButton.Icon = StarIcon;
                // Unlike Play in the other branch, the star scores page is built eagerly when the
                // group is built.
                statsButton.SubPage =
                    BuildStarScoresPage(
                        layer,
                        level);
                mainPlayGroup.AddItem(statsButton);

                var leaderboardsButton =
                    BuildLeaderboardsButton(
                        layer,
                        volume,
                        level);
                mainPlayGroup
                    .AddItem(
                        leaderboardsButton);
            }

            return mainPlayGroup;
        }

        /// <summary>
        /// A page with one button per sound effect that plays it
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        private SubPageButton BuildSoundTestButton(ScreenLayer layer)
        {
            SubPageButton button =
                new SubPageButton(
                    layer,
                    "Sound Test",
                    TaptitudeGame.ZoomUIFont);

            // The sound page and its buttons are built inside the handler, so each press rebuilds
            // the whole list.
            button.Pressed += (s, e) =>
                                  {
                                      Page soundPage =
                                          new
                                              Page(layer, "Sound Test");

                                      Group g =
                                          new
                                              Group(layer, TaptitudeGame.ZoomUIFont);

                                      // These entries are both the content paths passed to the
                                      // sound manager and the source of the button labels; the
                                      // first three have no folder prefix.
                                      foreach (var soundEffect in new[]
                                                                      {
                                                                          "menuButton",
                                                                          "menuPage",
                                                                          "menuPageExit",
                                                                          "Sounds\\applause",
                                                                          "Sounds\\Beep1",
                                                                          "Sounds\\Beep2",
                                                                          "Sounds\\Beep3",
                                                                          "Sounds\\Beep4",
                                                                          "Sounds\\Beep5",
                                                                          "Sounds\\Beep6",
                                                                          "Sounds\\Beep7",
                                                                          "Sounds\\Beep8",
                                                                          "Sounds\\Beep9",
                                                                          "Sounds\\buzzer",
                                                                          "Sounds\\CardFlip",
                                                                          "Sounds\\click",
                                                                          "Sounds\\clockloot",
                                                                          "Sounds\\clockloot2",
                                                                          "Sounds\\Coin",
                                                                          "Sounds\\Coin2",
                                                                          "Sounds\\Deal",
                                                                          "Sounds\\DoorLock",
                                                                          "Sounds\\dribble1",
                                                                          "Sounds\\dribble2",
                                                                          "Sounds\\Explosion1",
                                                                          "Sounds\\Explosion2",
                                                                          "Sounds\\Fish",
                                                                          "Sounds\\gun_shot",
                                                                          "Sounds\\gun_whiz",
                                                                          "Sounds\\hitbeep1",
                                                                          "Sounds\\hitbeep2",
                                                                          "Sounds\\hitbeep3",
                                                                          "Sounds\\hitbeep4",
                                                                          "Sounds\\hitbeep5",
                                                                          "Sounds\\hitbeep6",
                                                                          "Sounds\\hitbeep7",
                                                                          "Sounds\\hitbeep8",
                                                                          "Sounds\\Hurt",
                                                                          "Sounds\\LevelUp",
                                                                          "Sounds\\Mine",
                                                                          "Sounds\\oopsie",
                                                                          "Sounds\\PelletGet",
                                                                          "Sounds\\pop1",
                                                                          "Sounds\\pop2",
                                                                          "Sounds\\powerup",
                                                                          "Sounds\\Shuffle",
                                                                          "Sounds\\slotbeep",
                                                                          "Sounds\\slotjackpot",
                                                                          "Sounds\\slotlever",
                                                                          "Sounds\\Spell",
                                                                          "Sounds\\swish1",
                                                                          "Sounds\\upgradeloot",
                                                                          "Sounds\\Retro\\explosion",
                                                                          "Sounds\\Retro\\heal",
                                                                          "Sounds\\Retro\\hit",
                                                                          "Sounds\\Retro\\laser",
                                                                          "Sounds\\Retro\\mutation"
                                                                      })
                                      {
                                          // The copy keeps each press handler bound to its own
                                          // sound name.
                                          var soundEffect1 = soundEffect;
                                          // Backslashes become spaces only for the label, e.g.
                                          // "Sounds\\Retro\\laser" reads "Sounds Retro laser",
                                          // while the handler plays the unmodified path.
                                          ZoomUIButton button1 = new ZoomUIButton(layer, soundEffect.Replace('\\', ' '), TaptitudeGame.ZoomUIFont);
                                          button1.Pressed +=
                                              (s2, e2) =>
                                              ServiceCache
                                                  <SoundManager>
                                                  .Get(
                                                      TaptitudeGame)
                                                  .PlayEffect(
                                                      soundEffect1,
                                                      SoundEffectPlayFlags.None);
                                          // The button's own press sound is turned off so that
                                          // only the effect being tested is heard.
                                          button1.PressSoundDisabled = true;
                                          g.AddItem(button1);
                                      }

                                      soundPage.AddGroup(g);
                                      // Assigned on every press, replacing any page built by an
                                      // earlier press.
                                      button.SubPage = soundPage;
                                  };

            return button;
        }

        /// <summary>
        /// The store in level select.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="parser"></param>
        /// <param name="parsingContext"></param>
        /// <returns></returns>
        private SubPageButton
            BuildStoreButton(
            ScreenLayer layer,
            ZoomUIParser parser,
            object parsingContext)
        {
            SubPageButton storeButton =
                new SubPageButton(
                    layer,
                    "Store",
                    TaptitudeGame.ZoomUIFont);
            storeButton.Icon =
                new Frame(
                    TaptitudeGame.Content
                        .Load<Texture2D>(
                            @"Icons\store"));

            // Each press builds a fresh store page with an empty filter, no post-purchase callback
            // and no completed restore, so on iOS the restore button is offered.
            storeButton.Pressed +=
                (s, e) =>
                storeButton.SubPage =
                    BuildStorePage(
                        layer,
                        string.Empty,
                        null,
                        false);
            return storeButton;
        }

        /// <summary>
        /// Get user confirmation before they spend coins or credits.
        /// Lets them know what rewards they will get.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="coinCost"></param>
        /// <param name="creditCost"></param>
        /// <param name="assets"></param>
        /// <param name="onConfirm"></param>
        /// <returns></returns>
        private Page
            BuildConfirmSpendPage(
            ScreenLayer layer,
            int coinCost,
            int creditCost,
            List<RedeemAsset> assets,
            Action onConfirm)
        {
            var page =
                new Page(layer, "Confirm Sale");

            Group spendGroup =
                new Group(
                    layer,
                    TaptitudeGame.ZoomUIFont);
            // The Spend group is always added, and stays empty when both costs are zero or less.
            spendGroup.Text = "Spend";
            page.AddGroup(spendGroup);

            // spending

            if (coinCost > 0)
            {
                // Zero or negative costs add no line. The n0 format adds group separators and no
                // decimals in the current culture, e.g. 1500 shows as "x 1,500" under an English
                // culture.
                SuperSubpageButton button =
                    new
                        SuperSubpageButton(
                        layer,
                        "x " +
                        string
                            .Format(
                                "{0:n0}",
                                coinCost),
                        TaptitudeGame.ZoomUIFont);
                button.Icon = CoinIcon;
                // The arrow is hidden and no press handler is attached, so these rows are display
                // only.
                button.HideArrow = true;
                button.ShrinkToNormalHeight();
                spendGroup.AddItem(button);
            }

            if (creditCost > 0)
            {
                SuperSubpageButton button =
                    new
                        SuperSubpageButton(
                        layer,
                        "x " +
                        string
                            .Format(
                                "{0:n0}",
                                creditCost),
                        TaptitudeGame.ZoomUIFont);
                button.Icon = CreditIcon;
                button.HideArrow = true;
                button.ShrinkToNormalHeight();
                spendGroup.AddItem(button);
            }

            // The Receive group appears only when there is at least one asset; null and empty
            // lists both skip it.
            if (assets != null && assets.Count > 0)
            {
                Group receiveGroup =
                    new Group(
                        layer,
                        TaptitudeGame.ZoomUIFont);
                receiveGroup.Text = "Receive";
                page.AddGroup(receiveGroup);

                // Reward entries are created from the asset list directly into the receive group
                // through the page's ZoomUI.
                CreateRewardsFromAssets(page.ZoomUI, receiveGroup, assets);
            }

            Group confirmGroup =
                new Group(
                    layer,
                    TaptitudeGame.ZoomUIFont);
            page.AddGroup(confirmGroup);

            SuperSubpageButton confirmButton =
                new
                    SuperSubpageButton(
                    layer,
                    "Confirm",
                    TaptitudeGame.ZoomUIFont);
            confirmButton.Icon =
                new
                    Frame(
                    TaptitudeGame.Content
                        .Load<Texture2D>(
                            "Icons\\check"));
            confirmButton.HideArrow = true;
            confirmButton.Pressed +=
                (s, e) =>
                {
                    // Focus is reset and the page popped before onConfirm runs, so the callback
                    // acts with this confirmation page already closed.
                    page.LastFocusItem = null;
                    page.ZoomUI.HasFocus = true;
                    page.ZoomUI.PopPage();
                    // Invoked without a null check, so callers must pass a delegate.
                    onConfirm();
                };
            confirmGroup.AddItem(
                confirmButton);

            SuperSubpageButton cancelButton =
                new
                    SuperSubpageButton(
                    layer,
                    "Cancel",
                    TaptitudeGame.ZoomUIFont);
            cancelButton.Icon =
                new
                    Frame(
                    TaptitudeGame.Content
                        .Load<Texture2D>(
                            "Icons\\x"));
            cancelButton.HideArrow = true;
            cancelButton.Pressed +=
                (s, e) =>
                {
                    page.LastFocusItem = null;
                    page.ZoomUI.HasFocus = true;
                    // Cancel runs the same close sequence but never calls onConfirm.
                    page.ZoomUI.PopPage();
                };
            confirmGroup.AddItem(cancelButton);
            return page;
        }

        /// <summary>
        /// Show items for sale when they attempted to open a locked upgrade
        /// and they are available in the store
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public Page
            BuildStorePage(
            ScreenLayer layer,
            string filter,
            Action afterPurchase,
            bool restoreCompleted)
        {
            var storePage =
                new Page(layer, "Store");
            var storeService =
                ServiceCache
                    <StoreService>.Get(TaptitudeGame);

            // store group
            Group g =
                new Group(
                    layer,
                    TaptitudeGame.ZoomUIFont);

            // restore button

            if (string.IsNullOrEmpty(filter) &&
                ServiceCache<PlatformServices>.Get(TaptitudeGame).Platform ==
                MiveNix.Util.Settings
                    .RuntimePlatform.IOS)
            {
                // Restore is offered only on the unfiltered store and only on iOS; filtered store
                // pages never show it.
                var restoreGroup =
                    new Group(layer, TaptitudeGame.ZoomUIFont);
                var restoreButton =
                    new ZoomUIButton(layer, restoreCompleted ? "Restore Completed" : "Restore", TaptitudeGame.ZoomUIFont);
                // After a completed restore the button reads "Restore Completed", makes no press
                // sound and ignores presses, because pressed starts as true.
                restoreButton.PressSoundDisabled = restoreCompleted;
                // Captured by the handler, this flag lets a restore start at most once per page
                // instance.
                bool pressed = restoreCompleted;
                restoreButton.Pressed += (s, e) =>
                {
                    if (!pressed)
                    {
                        pressed = true;

                        restoreButton.Text = "Restoring...";

                        var zoomUI = storePage.ZoomUI;
                        storePage.LastFocusItem = null;
                        zoomUI.HasFocus = true;
                        // The store items group is taken off the page while restoring; the page is
                        // replaced when the restore callback fires.
                        storePage.RemoveGroup(g);

                        storeService.RestorePurchases(
                            () =>
                            {
                                storePage.LastFocusItem = null;
                                zoomUI.HasFocus = true;
                                // The callback swaps this page for a rebuilt one marked as restore
                                // completed, with the same filter and purchase callback, so the
                                // inventory is fetched again after the restore.
                                zoomUI.PopPage();
                                zoomUI.PushPage(
                                    BuildStorePage(
                                        layer,
                                        filter,
                                        afterPurchase,
                                        true));
                                // Skips the slide animation so the swap looks like an in-place
                                // refresh.
                                zoomUI.FinishHorizontalScrollAnimation();
                            });
                    }
                };
                restoreGroup.AddItem(restoreButton);
                storePage.AddGroup(restoreGroup);
            }


            // add a placeholder group
            Group placeholderGroup =
                new Group(
                    layer,
                    TaptitudeGame.ZoomUIFont);
            // The placeholder shows "Loading..." until inventory arrives, and stays with its group
            // text changed if the request fails.
            placeholderGroup.AddItem(
                new ZoomUIButton(
                    layer,
                    "Loading...",
                    TaptitudeGame.ZoomUIFont)
                    );
            storePage.AddGroup(
                placeholderGroup);

            // Resulting order on the page: restore group if any, placeholder, store items, then
            // the total money group.
            storePage.AddGroup(g);

            // observable collection that will populate the group as items take time to come in

            ObservableCollection<StoreItem> storeItems =
                new
                    ObservableCollection
                        <StoreItem>();

            // The group creates one container per item added to the collection, so items added
            // later in the inventory callback fill the list without rebuilding the page.
            g.SetItemSource(
                storeItems,
                (l, m) =>
                GenerateStoreItemContainer(
                    l,
                    m,
                    afterPurchase));

            storePage.AddGroup(
                BuildTotalMoneyzGroup(layer));

            // The callback may run after this method has returned; the page is returned at once
            // with only the placeholder and any restore group.
            storeService.GetInventory(
                filter,
                (error, inventory) =>
                {
                    if (error == null && inventory != null)
                    {
                        // Removed only if still attached to this page, so a group already taken
                        // off is not removed a second time.
                        if (placeholderGroup.Page ==
                            storePage)
                        {
                            storePage.RemoveGroup(
                                placeholderGroup);
                        }

                        float gameVersion;
                        // The release version is parsed with the invariant culture, so "2.5" reads
                        // as 2.5 on any device locale.
                        if (!float.TryParse(TaptitudeGame.LevelManager.GameReleaseDescriptor.Version, NumberStyles.Float, CultureInfo.InvariantCulture, out gameVersion))
                        {
                            // An unparsable version falls back to 100, which lets through every
                            // item whose minimum version is 100 or lower.
                            gameVersion = 100;
                        }
                        foreach (StoreItem item in inventory)
                        {
                            // Items that need a newer game are left out; e.g. at version 2.5 an
                            // item with MinVersion 3 is skipped and one with MinVersion 2 is
                            // shown.
                            if (gameVersion >= item.MinVersion)
                            {
                                storeItems.Add(item);
                            }
                        }

                        // Initial focus goes to the first store item once the list is filled.
                        storePage.LastFocusItem =
                            g
                                .ItemAtIndex(0);
                    }
                    else
                    {
                        // On failure the loading entry remains and the group text shows the error
                        // instead.
                        placeholderGroup.Text =
                            "Error. Come back later.";
                    }
                });
            return storePage;
        }

        /// <summary>
        /// Each item in the store is a store container that has a picture and price and name.
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="modelItem"></param>
        /// <param name="afterPurchase"></param>
        /// <returns></returns>
        private ItemBase
            GenerateStoreItemContainer(
            ScreenLayer layer,
            object modelItem,
            Action afterPurchase)
        {
            // Items reach this method from the StoreItem collection set up in BuildStorePage, so
            // the cast holds for that source.
            var item = (StoreItem)modelItem;

            SuperSubpageButton ssub =
                new SuperSubpageButton(layer, null, TaptitudeGame.ZoomUIFont);
            ssub.Icon =
                new Frame(
                    TaptitudeGame.Content
                        .Load<Texture2D
                            >(
                            item.Icon));
            // The title is set after construction because the button was created with null text.
            ssub.Text = item.Title;

            // cost
            ssub.SetValue1(
                SanitizeText(
                    item.Cost,
                    -1f,
                    TaptitudeGame
                        .ZoomUIFont));

            // Owned takes precedence: an owned item that is also on sale shows only the check, so
            // the sale badge appears only on items not yet owned.
            if (item.Owned)
            {
                ssub.AddStatus(
                    new
                        Frame(
                        TaptitudeGame.Content
                            .Load<Texture2D
                                >(
                                "Icons\\check")));
            }
            else if (item.OnSale)
            {
                ssub.AddStatus(
                    new
                        Frame(
                        TaptitudeGame.Content
                            .Load<Texture2D
                                >(
                                "Icons\\onsale")));
            }

            // when button is pressed, generate store item page
            ssub.Pressed += (s, e) =>
                                {
                                    // The purchase page is built on each press for this item and
                                    // passes afterPurchase along.
                                    ssub.SubPage =
                                        BuildStoreItemPurchasePage(
                                            layer,
                                            item,
                                            afterPurchase);
                                };
            return ssub;
        }

      
        #endregion
    }
}
