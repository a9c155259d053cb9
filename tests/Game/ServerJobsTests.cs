using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using MiveNix.Core;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Newtonsoft.Json.Linq;
using ServiceBus;
using Taptitude;
using Taptitude.Stats;
using Taptitude.Storage;
using TalreRia;
using TaptitudeAndroidHost;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The game's calls to its two servers (the loopback stand-ins that StartedGame starts): each
    /// request goes out through the game's own client and its answer comes back to the game, on
    /// the game's thread through its synchronization context (pumped by the game's update).
    /// </summary>
    [Collection("game")]
    public class ServerJobsTests
    {
        private readonly StartedGame _game;
        private readonly int _gameThread = Environment.CurrentManagedThreadId;

        public ServerJobsTests(StartedGame game)
        {
            _game = game;
            _game.EnsureMainMenu();
        }

        private TaptitudeGame Game { get { return _game.Game; } }

        /// <summary>Runs frames until the answer is in; the answer must arrive on the game's thread.</summary>
        private T Await<T>(Func<Action<T>, int> call) where T : class
        {
            T answer = null;
            int thread = -1;
            call(a => { answer = a; thread = Environment.CurrentManagedThreadId; });
            Assert.True(_game.RunUntilReal(() => thread != -1, 10), "no answer");
            Assert.Equal(_gameThread, thread);
            return answer;
        }

        private T Answer<T>(Action<Action<T>> call) where T : class
        {
            return Await<T>(cb => { call(cb); return 0; });
        }

        /// <summary>Signs in with an account as the activity does when the account picker answers.</summary>
        private void SignIn()
        {
            var picked = new Intent().PutExtra(Android.Accounts.AccountManager.KeyAccountName, "player@example.com");
            _game.Call("OnActivityResult", AndroidAuthManager.AccountPickerRequestCode, Result.Ok, picked);
            Assert.True(ServiceCache<PlatformServices>.Get(Game).AuthManager.IsSignedIn);
        }

        private void SignOut()
        {
            ServiceCache<PlatformServices>.Get(Game).AuthManager.Logout(() => { });
        }

        [Fact]
        public void TelemetryFlushReachesTheWebServiceAndItsCountComesBackOnTheGameThread()
        {
            var client = Game.TalreRia;
            client.QueueTelemetry("crash", "test crash report");
            int queued = client.GetTelemetry().Count;
            Assert.True(queued > 0);

            var result = Answer<TalreRia.AsyncResult<int>>(cb => client.FlushTelemetryAsync(new Cancelation(), "taptitude",
                Game.LevelManager.GameReleaseDescriptor.Version, Game.GetPlayerKey(), cb));

            Assert.Null(result.Error);
            Assert.Equal(queued, result.Value);
            Assert.Empty(client.GetTelemetry());
        }

        [Fact]
        public void RedeemCodeFromTheMainMenuIsRefusedByTheServerWhichKnowsNoCodes()
        {
            SignIn();
            try
            {
                _game.Run(1); // the menu's page in place
                var zoomUI = ((ZoomUIScreen)_game.Current).ZoomUI;
                // After a game the menu reopens that game's page: back to the first page.
                while (zoomUI.PageCount > 1)
                {
                    zoomUI.HandleBackPressed();
                    _game.Run(1);
                }
                _game.TapButton("Redeem Code Now!");
                Assert.True(_game.RunUntil(() => zoomUI.CurrentPage.Text == "Enter Redeem", 5), "no redeem page: " + zoomUI.CurrentPage.Text);
                // The code typed on the game's keyboard, then its done key.
                var keyboard = StartedGame.Find<KeyboardItem>(zoomUI.CurrentPage, k => true).Keyboard;
                keyboard.Result = "NOSUCHCODE";
                keyboard.OnCompleted();

                var results = zoomUI.CurrentPage;
                Assert.Equal("Redeem Code", results.Text);
                Assert.True(_game.RunUntilReal(() => results.GroupAtIndex(0).Text == "Error", 10), "no answer: " + results.GroupAtIndex(0).Text);
                Assert.Equal("Invalid code.", ((TextFlowItem)results.GroupAtIndex(0).ItemAtIndex(0)).TextFlow.Content.Value);
                Assert.Equal(1, results.GroupCount); // no rewards
            }
            finally
            {
                SignOut();
                _game.Current.RequestExit(new ExitRequestEventArgs(ExitRequestType.MainMenu));
                _game.EnsureMainMenu();
            }
        }

        [Fact]
        public void PingGameMessagesAndDailyRewardsComeBackToTheGame()
        {
            // The start's own ping (two seconds after loading) brings the game's messages.
            Assert.True(_game.RunUntilReal(() => Game.LastMessagesCall != default(DateTime), 10), "the start's ping got no answer");

            var ping = Answer<JObject>(cb => Game.ServiceBus.Get<PingService>().Ping("GooglePlay", "en-US", "device", "maker", "phone",
                "1", "1", "1024", "10", "800", "480", "true", cb));
            Assert.NotNull(ping["ServerGameProperties"]);
            Assert.NotNull(Game.ReadGameMessagesFromJSON(ping));

            int messages = 0, rewards = 0;
            EventHandler onMessages = (s, e) => messages++, onRewards = (s, e) => rewards++;
            Game.GameMessagesReceived += onMessages;
            Game.DailyRewardsReceived += onRewards;
            try
            {
                var before = DateTime.UtcNow;
                Game.DoGetGameMessages();
                Game.DoGetDailyRewards();
                Assert.True(_game.RunUntilReal(() => messages > 0 && rewards > 0, 10), "messages " + messages + ", rewards " + rewards);
                Assert.Empty(Game.GameMessages.Messages);
                // The game reads the server's time as a UTC clock.
                Assert.True(Math.Abs((Game.DailyRewards.ServerTime - before).TotalMinutes) < 5, "server time " + Game.DailyRewards.ServerTime);
                Assert.Empty(Game.DailyRewards.GoldPrize);
                Assert.True(Game.LastDailyRewardsCall >= before);
            }
            finally
            {
                Game.GameMessagesReceived -= onMessages;
                Game.DailyRewardsReceived -= onRewards;
            }
        }

        [Fact]
        public void StatsAndLeaderboardsAreSentAndReadBack()
        {
            var service = Game.ServiceBus.Get<StatLeaderboardService>();
            var stats = ServiceCache<StatsService>.Get(Game);

            var updated = Answer<JContainer>(cb => service.UpdateStats("player", 0, 0, new List<Stat>(stats.Stats.Values), cb));
            Assert.Null(updated["Error"]);
            Assert.Equal(0, (int)updated["UpdatedStats"]);
            updated = Answer<JContainer>(cb => service.UpdateLeaderboardStats("player", 0, 0, new List<LeaderboardStat>(stats.LeaderboardStats.Values), cb));
            Assert.Null(updated["Error"]);

            var read = Answer<JContainer>(cb => service.GetStats("coins", 10, DateTime.UtcNow, true, cb));
            Assert.Empty((JArray)read["Results"]);
            read = Answer<JContainer>(cb => service.GetLevelHotness(Game.LevelManager.AllLevels.ConvertAll(l => l.ID), cb));
            Assert.Empty((JArray)read["Results"]);

            // A level's online leaderboard, as the leaderboard page asks for it.
            var level = Game.LevelManager.AllLevels[0];
            var board = Answer<List<ServiceBusLeaderboardResult>>(cb => level.GetOnlineLeaderboardAsync(Game, DateTime.MaxValue, LeaderboardStat.LeaderboardStatType.World, cb));
            Assert.Empty(board);
        }

        [Fact]
        public void CloudSaveAndRestoreAskTheServerWhichHoldsNoBackups()
        {
            var cloud = ServiceCache<CloudStorageManager>.Get(Game);
            SignIn();
            try
            {
                var points = Answer<JArray>(cb => cloud.GetRestorePoints(cb));
                Assert.NotNull(points);
                Assert.Empty(points);

                var enabled = Await<object>(cb => { Game.ServiceBus.Get<CloudRestoreService>().CheckIfCloudUploadEnabled(e => cb(e)); return 0; });
                Assert.False((bool)enabled);

                var backup = Await<object>(cb => { cloud.DownloadBackup("nosuchblob", d => cb(d ?? (object)"none")); return 0; });
                Assert.Equal("none", backup);

                var restored = Await<object>(cb => { cloud.Restore("nosuchblob", new XDocument(new XElement("CloudStorage")), ok => cb(ok)); return 0; });
                Assert.False((bool)restored);
            }
            finally
            {
                SignOut();
            }
        }

        [Fact]
        public void InAppPurchaseCatalogComesBackEmpty()
        {
            var listings = Answer<JArray>(cb => Game.ServiceBus.Get<IAPCatalogService>().GetListings(cb));
            Assert.NotNull(listings);
            Assert.Empty(listings);
        }

        [Fact]
        public void AdStrategyComesBackWithNoAdUnits()
        {
            var strategy = Answer<JObject>(cb => Game.ServiceBus.Get<AdStrategyService>().GetAdUnitsAndroid(cb));
            Assert.NotNull(strategy);
            Assert.Null(strategy["Error"]);
        }

        [Fact]
        public void DojomonMissionsComeBackEmpty()
        {
            var missions = Answer<JArray>(cb => Game.ServiceBus.Get<DojomonMissionsService>().GetMissions(cb));
            Assert.NotNull(missions);
            Assert.Empty(missions);
        }
    }
}
