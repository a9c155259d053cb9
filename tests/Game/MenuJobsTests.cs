using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using MiveNix.Layout;
using MiveNix.Util;
using Taptitude;
using Taptitude.Advertising;
using Taptitude.Crafting;
using Taptitude.Dojomon;
using Taptitude.ProgressTracker;
using Taptitude.Screens;
using Taptitude.Store;
using Taptitude.Tutorials;
using Taptitude.Upgrades;
using TaptitudeAndroidHost;
using MiveNix.Core;
using Android.Views;
using Xunit;

namespace Tests.Game
{
    /// <summary>Jobs 2, 4, 6 and 7 of the guide, from the started game's main menu.</summary>
    [Collection("game")]
    public class MenuJobsTests
    {
        private readonly StartedGame _game;

        public MenuJobsTests(StartedGame game)
        {
            _game = game;
            _game.EnsureMainMenu();
            // The menu slides in; a touch during the slide is not for the page. After a game the
            // menu reopens that game's page: back to the first page.
            _game.Run(1);
            Back(UI.PageCount - 1);
        }

        private ZoomUI UI { get { return ((ZoomUIScreen)_game.Current).ZoomUI; } }
        private string PageText { get { return UI.CurrentPage.Text; } }

        /// <summary>
        /// A finger on a page button, held until the page has slid the button into view, then
        /// lifted.
        /// </summary>
        private void Press(string text)
        {
            var button = StartedGame.Find<ButtonBase>(UI.CurrentPage, b => b.Text == text);
            Assert.True(button != null, "no button " + text + " on " + PageText);
            var at = _game.ScreenPosition(button);
            TouchScreen.Touch(0, TouchLocationState.Pressed, at);
            _game.Run(1);
            TouchScreen.Touch(0, TouchLocationState.Released, at);
            _game.Run(1);
        }

        private string Texts()
        {
            var all = new System.Collections.Generic.List<string>();
            Collect(UI.CurrentPage, all);
            return string.Join(" | ", all);
        }

        private static void Collect(Element e, System.Collections.Generic.List<string> all)
        {
            if (e is ButtonBase b) all.Add(b.GetType().Name + ":" + b.Text);
            foreach (var c in e.Children) Collect(c, all);
        }

        private void Back(int pages = 1)
        {
            for (int i = 0; i < pages; i++)
            {
                UI.HandleBackPressed();
                _game.Run(1);
            }
        }

        [Fact]
        public void MainMenuOpensTheGameListsSettingsCreditsSignInsAndAGame()
        {
            var game = _game.Game;
            var inventory = ServiceCache<UpgradeInventoryService>.Get(game);

            // Credits, share and Facebook (the host's driver: no sign-in).
            Press("Credits");
            Assert.Equal("Credits", PageText);
            Back();
            Press("Share This!");
            Press("Facebook Login");
            Assert.Equal("Taptitude", PageText);

            // Music: the song setting follows the sound page's toggle.
            Press("Options");
            Press("Sound Options");
            int song = inventory.GetSongSetting();
            Press(song == 2 ? "Song 1" : "Song 2");
            Assert.NotEqual(song, inventory.GetSongSetting());
            Back();

            // Google account: after a logout Cloud Backup asks for a sign-in, which the phone's
            // account picker answers through the activity; the page then opens signed in.
            var auth = (AndroidAuthManager)ServiceCache<PlatformServices>.Get(game).AuthManager;
            bool loggedOut = false;
            auth.Logout(() => loggedOut = true);
            Assert.True(loggedOut && !auth.IsSignedIn);
            Press("Cloud Backup");
            Press("Sign In");
            Assert.Equal("Options", PageText);
            Assert.True(auth.IsSignedIn);
            Press("Cloud Backup");
            Assert.Equal("Cloud Backup", PageText);
            Back(2);

            // Unlock: the marketplace stand-in stays in trial, nothing is unlocked.
            Assert.True(game.TryUnlock());
            Assert.True(Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode);
            Assert.False(game.HasTaptitudeGold());

            // Tiers: Play opens the game list; the game of the day and a game open their pages;
            // the retired tier has its own list; the game's Play button opens it.
            Press("Play");
            Assert.Equal("Choose Game", PageText);
            Press("Game of the Day");
            Assert.Contains(game.LevelManager.AllLevels, l => l.Name == PageText);
            Back();
            Press("Moon Miner");
            Assert.Equal("Moon Miner", PageText);
            Press("Play");
            Assert.True(_game.RunUntilReal(() => _game.Current is CountDownScreen || _game.Current is TaptitudeGameScreen, 10), "no level: " + _game.Current);
            Assert.True(_game.RunUntilReal(() => { _game.Tap(new Vector2(240, 400)); return _game.Current is MoonMinerGameScreen; }, 30), "" + _game.Current);
            _game.Current.RequestExit(new MiveNix.Screens.ExitRequestEventArgs(MiveNix.Screens.ExitRequestType.MainMenu));
            _game.EnsureMainMenu();
        }

        [Fact]
        public void BackFromAPagePlaysItsSoundOnceSoOtherSoundsStillPlay()
        {
            // More page exits than effects may play at once: each exit sound ends and frees its
            // place.
            var sounds = ServiceCache<MiveNix.Audio.SoundManager>.Get(_game.Game);
            var playing = StartedGame.Field<System.Collections.IList>(sounds, "_soundEffectInstances");
            for (int i = 0; i <= sounds.MaxSoundEffects; i++)
            {
                Press("Credits");
                Back();
            }
            Assert.True(_game.RunUntilReal(() => playing.Count == 0, 5), playing.Count + " effects never end");
        }

        [Fact]
        public void MusicGoesOnAfterASongEnds()
        {
            // The menu's song (a 1 s placeholder) ends; another one is then started.
            _game.RunUntilReal(() => false, 3);
            Assert.True(_game.RunUntilReal(() => MediaPlayer.State == MediaState.Playing, 2),
                "music stopped: " + MediaPlayer.State);
        }
    
        [Fact]
        public void RedeemSignsInThroughTheAccountPickerAndCodesGetTheirAnswers()
        {
            var auth = ServiceCache<PlatformServices>.Get(_game.Game).AuthManager;
            auth.Logout(() => { });

            // Signed out, the button asks for a sign-in; the account picker answers through the
            // activity and the sign-in page closes.
            Press("Redeem Code Now!");
            Press("Sign In");
            Assert.True(auth.IsSignedIn);
            Assert.Equal("Taptitude", PageText);

            // Signed in, the code entry opens; an empty code and a made-up one each get an answer.
            Assert.Equal("Invalid code.", RedeemAnswer(""));
            Assert.Equal("Invalid code.", RedeemAnswer("NOSUCHCODE"));
        }

        /// <summary>Enters a code on the redeem page's keyboard and returns the answer shown.</summary>
        private string RedeemAnswer(string code)
        {
            Press("Redeem Code Now!");
            Assert.Equal("Enter Redeem", PageText);
            var keyboard = StartedGame.Find<KeyboardItem>(UI.CurrentPage, k => true).Keyboard;
            keyboard.Result = code;
            keyboard.OnCompleted();
            var results = UI.CurrentPage;
            Assert.True(_game.RunUntilReal(() => results.GroupAtIndex(0).Text == "Error", 10), "no answer: " + results.GroupAtIndex(0).Text);
            Back(UI.PageCount - 1);
            return ((TextFlowItem)results.GroupAtIndex(0).ItemAtIndex(0)).TextFlow.Content.Value;
        }

        [Fact]
        public void CoinsBuyAnUpgradeTheInventoryShowsItAndAnInAppPurchaseStaysUnpaid()
        {
            var game = _game.Game;
            var inventory = ServiceCache<UpgradeInventoryService>.Get(game);
            var upgrade = inventory.GetUpgrade("GameOfTheHour");
            inventory.AddCoins(upgrade.Cost);
            long coins = inventory.GetCoinCount();

            // The coin store: the upgrade's button on the options page buys it with coins.
            Press("Options");
            Press("Game of the Hour");
            Press("Purchase With Coins");
            Assert.True(upgrade.GetUpgradeState("taptitude").IsPurchased, "not bought on " + PageText + ": " + Texts());
            Assert.Equal(coins - upgrade.Cost, inventory.GetCoinCount());
            Back(UI.PageCount - 1);

            // The inventory lists its categories.
            Press("Play");
            Press("Inventory");
            Assert.Equal("Inventory", PageText);
            Back(2);

            // In-app purchase through GooglePlayStore: billing answers unavailable, so the
            // store withdraws, no store button shows, and a purchase attempt is not completed.
            var store = ServiceCache<StoreService>.Get(game);
            Assert.True(_game.RunUntilReal(() => store.IsLoaded && !store.IsStoreAvailable, 5), "store still offered");
            Assert.Null(_game.Button("Store"));
            var googlePlay = new GooglePlayStore { SynchronizationContext = game.SynchronizationContext };
            ApolloLauncher.ApolloAsyncStatus? status = null;
            var purchase = googlePlay.RequestProductPurchaseAsync("taptitude_gold", true);
            purchase.Completed = (op, st) => status = st;
            _game.RunUntilReal(() => status != null, 3);
            Assert.NotEqual(ApolloLauncher.ApolloAsyncStatus.Completed, status);
            Assert.False(game.HasTaptitudeGold());
            Assert.DoesNotContain("taptitude_gold", store.ActiveDurables);
        }

        [Fact]
        public void CraftingDojomonTutorialsAndTheProgressTrackerRun()
        {
            var game = _game.Game;
            var progress = ServiceCache<ProgressTrackerService>.Get(game);
            var crafting = ServiceCache<CraftingService>.Get(game);
            var dojomon = ServiceCache<DojomonManagerService>.Get(game);
            Assert.True(_game.RunUntilReal(() => crafting.IsLoaded && dojomon.IsLoaded, 5));

            // Crafting: a recipe from the book goes on the first workbench slot; the tracker's
            // seconds and a catalyst from the recipe's game finish it.
            var recipe = crafting.RecipeBook.Recipes.First(r => r.CatalystLevel != null);
            var slot = crafting.WorkBench.CraftSlots[0];
            slot.Unlocked = true;
            crafting.WorkBench.TryCraft(slot, recipe, 1, false);
            _game.Run(2.5);
            Assert.True(slot.CraftPoints >= 1, "no craft progress");
            progress.Catalyze(recipe.CatalystLevel, recipe.Output.CraftPoints);
            Assert.True(slot.IsFinished);

            // Dojomon: a starting fighter goes on a mission, which the tracker's seconds complete.
            var fighter = dojomon.Dojomons[0];
            var mission = new MissionTrainingRequirement("Test mission") { CPRequirement = 2, Assets = new System.Collections.Generic.List<TalreRia.RedeemAsset>() };
            fighter.BeginMission(mission);
            Assert.Equal(DojomonStatus.Mission, fighter.DojomonStatus);
            _game.Run(3.5);
            Assert.Equal(2, fighter.TrainingCP);
            fighter.FinishTraining();
            Assert.Equal(DojomonStatus.Available, fighter.DojomonStatus);

            // Tutorials: the menu's tutorial list starts one on the overlay screen, and it opens
            // its game.
            Press("Tutorials");
            Press("Memory Match: Basic");
            Assert.IsType<TutorialScreen>(game.ScreenManager.OverlayScreen);
            Assert.True(_game.RunUntilReal(() => { _game.Tap(new Vector2(240, 400)); return _game.Current is MemoryMatchScreen; }, 20), "tutorial game: " + _game.Current);
            ServiceCache<TutorialService>.Get(game).AbortTutorial();
            _game.Current.RequestExit(new MiveNix.Screens.ExitRequestEventArgs(MiveNix.Screens.ExitRequestType.MainMenu));
            _game.EnsureMainMenu();
        }

        [Fact]
        public void TheServersAdStrategyPlacesTheAdSdksAndTheHouseAdBesideTheGame()
        {
            var game = _game.Game;
            var ads = Assert.IsType<AndroidAdManager>(ServiceCache<AdManager>.Get(game));

            // The server stand-in answers the Android ad strategy with no overrides: the two SDK
            // providers' own units are used once a taller screen leaves room below the game.
            Newtonsoft.Json.Linq.JObject strategy = null;
            game.ServiceBus.Get<global::ServiceBus.AdStrategyService>().GetAdUnitsAndroid(r => strategy = r);
            Assert.True(_game.RunUntilReal(() => strategy != null, 5), "no ad strategy from the server");
            ads.OnAdStrategyReceived(strategy);
            SetScreenHeight(900);
            Assert.True(CurrentAdProvider.GetValue(ads) is TaptitudeAndroidHost.AdMob.AdMobAdProvider || CurrentAdProvider.GetValue(ads) is TaptitudeAndroidHost.Ralvato.RalvatoAdProvider, "SDK ad: " + CurrentAdProvider.GetValue(ads));
            SetScreenHeight(800);
            Assert.Null(CurrentAdProvider.GetValue(ads));

            // A strategy naming a house unit puts the game's own banner there instead.
            var house = Newtonsoft.Json.Linq.JObject.Parse(@"{ ""AdUnits"": [ { ""AdUnitType"": ""House"", ""AdUnitId"": ""house"",
                ""Width"": 320, ""Height"": 50, ""Weight"": 1, ""Tag"": { ""Icon"": ""taptitude"", ""Orientation"": ""Horizontal"",
                ""Url"": ""http://taptitude.example"", ""Text"": [ ""<Text>Play Taptitude!</Text>"" ] } } ] }");
            ads.OnAdStrategyReceived(house);
            SetScreenHeight(900);
            Assert.IsType<HouseAdProvider>(CurrentAdProvider.GetValue(ads));
            SetScreenHeight(800);
        }

        [Fact]
        public void AStrategyThatFailsWhileTheStoreReloadsLeavesTheBuiltInAdsAfterTheTimeout()
        {
            var game = _game.Game;
            var store = ServiceCache<StoreService>.Get(game);

            // An ad manager as the platform makes it, on a screen with room below the game; the
            // store reloads its data (as after a restore) when the strategy request fails.
            SetScreenHeight(900);
            var ads = new AndroidAdManager(ServiceCache<PlatformServices>.Get(game), game);
            ads.OnClientSizeChanged(game.SpacialManager);
            typeof(StoreService).GetMethod("TryLoad", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(store, null);
            Assert.False(store.IsLoaded);
            ads.OnAdStrategyReceived(null);

            // The five second timeout goes on with the built-in units.
            _game.Run(6);
            var shown = CurrentAdProvider.GetValue(ads);
            ads.DisableAds();
            SetScreenHeight(800);
            Assert.True(shown is TaptitudeAndroidHost.AdMob.AdMobAdProvider || shown is TaptitudeAndroidHost.Ralvato.RalvatoAdProvider, "SDK ad: " + shown);
        }

        [Fact]
        public void AnUnmetIconRequirementOpensItsUnlockPage()
        {
            var store = ServiceCache<StoreService>.Get(_game.Game);
            Assert.True(_game.RunUntilReal(() => store.IsLoaded && !store.IsStoreAvailable, 5), "store still offered");
            long credits = store.Credits.Value;
            store.SpendCredits("test", credits, null);

            // A flag costs 10 credits: with none its requirement is red, and pressing it opens the
            // page that gets credits (here without a store, the notice).
            Press("Options");
            Press("Leaderboard Options");
            Press("Choose Icon");
            Press("Canada Flag");
            Assert.Equal("Unlock Icon", PageText);
            Press("Credits x10");
            Assert.Equal("Need credits.", PageText);
            Back(UI.PageCount - 1);
            store.AddCredits((int)credits);
        }

        /// <summary>The ad provider an ad manager shows now (null while it shows none).</summary>
        private static readonly System.Reflection.PropertyInfo CurrentAdProvider =
            typeof(CommonAdManager).GetProperty("CurrentAdProvider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary>The phone's screen at another height, as the window reports it to the game.</summary>
        private void SetScreenHeight(int height)
        {
            var graphics = (GraphicsDeviceManager)_game.Xna.Services.GetService(typeof(IGraphicsDeviceManager));
            graphics.PreferredBackBufferHeight = height;
            graphics.ApplyChanges();
            typeof(TaptitudeXnaGame).GetMethod("OnClientSizeChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(_game.Xna, new object[] { _game.Xna.Window, EventArgs.Empty });
            _game.Run(1);
        }
    }
}
