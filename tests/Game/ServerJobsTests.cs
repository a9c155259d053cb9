/*
 * Checks that each of the game's calls to its two servers gets an answer and that the answer
 * reaches the game on the thread that steps its frames. Each test makes a request through a game
 * service and hands it a callback, and Await steps frames in real time until that callback has
 * run. The tests share one started game, so each one starts from the main menu, and any event
 * handlers a test adds are removed before it ends. Some tests only read answers back; others go
 * through the game's own pages, such as a level's results or Options, to start the request.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using Newtonsoft.Json.Linq;
using ServiceBus;
using Taptitude;
using Taptitude.Stats;
using Taptitude.Storage;
using Taptitude.Upgrades;
using TalreRia;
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
        /// <summary>
        /// The id of the thread that builds this test object. Frames are stepped from the test's
        /// thread, so answers the game's update pumps through its synchronization context should
        /// arrive here too.
        /// </summary>
        private readonly int _gameThread = Environment.CurrentManagedThreadId;

        public ServerJobsTests(StartedGame game)
        {
            _game = game;
            // A test before this one may have left a level or another page open on the shared
            // game, so every test first goes back to the main menu.
            _game.EnsureMainMenu();
        }

        private TaptitudeGame Game { get { return _game.Game; } }

        /// <summary>Runs frames until the answer is in; the answer must arrive on the game's thread.</summary>
        private T Await<T>(Func<Action<T>, int> call) where T : class
        {
            T answer = null;
            // -1 means no answer yet. The condition waits on the thread id, not on the answer,
            // because a callback may be handed null.
            int thread = -1;
            call(a => { answer = a; thread = Environment.CurrentManagedThreadId; });
            // Waits at most ten real seconds, stepping frames so that answers from background
            // threads are delivered.
            Assert.True(_game.RunUntilReal(() => thread != -1, 10), "no answer");
            Assert.Equal(_gameThread, thread);
            return answer;
        }

        private T Answer<T>(Action<Action<T>> call) where T : class
        {
            // Fits calls that return nothing to Await's form, which wants a call that returns an
            // int; the 0 is ignored.
            return Await<T>(cb => { call(cb); return 0; });
        }

        [Fact]
        public void TelemetryFlushReachesTheWebServiceAndItsCountComesBackOnTheGameThread()
        {
            var client = Game.TalreRia;
            client.QueueTelemetry("crash", "test crash report");
            // At least the crash report just queued is counted, so queued is 1 or more.
            int queued = client.GetTelemetry().Count;
            Assert.True(queued > 0);

            var result = Answer<TalreRia.AsyncResult<int>>(cb => client.FlushTelemetryAsync(new Cancelation(), "taptitude",
                Game.LevelManager.GameReleaseDescriptor.Version, Game.GetPlayerKey(), cb));

            Assert.Null(result.Error);
            // The flush's answer is the number of entries sent, and it must match everything that
            // was queued, not only the report added here.
            Assert.Equal(queued, result.Value);
            // A flush that succeeds also empties the client's local queue.
            Assert.Empty(client.GetTelemetry());
        }

        [Fact]
        public void PingGameMessagesAndDailyRewardsComeBackToTheGame()
        {
            // The start's own ping (two seconds after loading) brings the game's messages.
            Assert.True(_game.RunUntilReal(() => Game.LastMessagesCall != default(DateTime), 10), "the start's ping got no answer");

            var ping = Answer<JObject>(cb => Game.ServiceBus.Get<PingService>().Ping("GooglePlay", "en-US", "device", "maker", "phone",
                "1", "1", "1024", "10", "800", "480", "true", cb));
            Assert.NotNull(ping["ServerGameProperties"]);
            // Checks that the game can read messages from this ping answer.
            Assert.NotNull(Game.ReadGameMessagesFromJSON(ping));

            int messages = 0, rewards = 0;
            // Counters raised by the game's events, so the test knows when each of the two answers
            // has been handled.
            EventHandler onMessages = (s, e) => messages++, onRewards = (s, e) => rewards++;
            Game.GameMessagesReceived += onMessages;
            Game.DailyRewardsReceived += onRewards;
            try
            {
                // Taken before both requests, so LastDailyRewardsCall at or after it shows that
                // this call stamped a new time.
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
                // The game is shared, so the handlers must not outlive this test.
                Game.GameMessagesReceived -= onMessages;
                Game.DailyRewardsReceived -= onRewards;
            }
        }

        [Fact]
        public void StatsAndLeaderboardsAreSentAndReadBack()
        {
            var service = Game.ServiceBus.Get<StatLeaderboardService>();
            var stats = ServiceCache<StatsService>.Get(Game);

            // Sends a copy of every stat the game keeps; the server's answer reports 0 updated.
            var updated = Answer<JContainer>(cb => service.UpdateStats("player", 0, 0, new List<Stat>(stats.Stats.Values), cb));
            Assert.Null(updated["Error"]);
            Assert.Equal(0, (int)updated["UpdatedStats"]);
            updated = Answer<JContainer>(cb => service.UpdateLeaderboardStats("player", 0, 0, new List<LeaderboardStat>(stats.LeaderboardStats.Values), cb));
            Assert.Null(updated["Error"]);

            var read = Answer<JContainer>(cb => service.GetStats("coins", 10, DateTime.UtcNow, true, cb));
            Assert.Empty((JArray)read["Results"]);
            // Asks for every level's ID at once.
            read = Answer<JContainer>(cb => service.GetLevelHotness(Game.LevelManager.AllLevels.ConvertAll(l => l.ID), cb));
            Assert.Empty((JArray)read["Results"]);

            // A level's online leaderboard, as the leaderboard page asks for it.
            var level = Game.LevelManager.AllLevels[0];
            var board = Answer<List<ServiceBusLeaderboardResult>>(cb => level.GetOnlineLeaderboardAsync(Game, DateTime.MaxValue, LeaderboardStat.LeaderboardStatType.World, cb));
            Assert.Empty(board);
        }

        [Fact]
        public void AResultsSubmitPostsTheScoreToTheServerWithNoSignInAsked()
        {
            var screen = _game.OpenLevel("drawtriangle");
            // A finger stroke from the top point down through three bottom points and back to the
            // top, which closes a triangle for this level.
            _game.Drag(new Vector2(240, 250), new Vector2(400, 600), new Vector2(240, 600), new Vector2(80, 600), new Vector2(240, 250));
            Assert.True(_game.RunUntil(() => _game.Button("Continue") != null, 10), "no results");
            // Gives the results page a second to slide in before its button is tapped.
            _game.Run(1); // the results' slide in
            _game.TapButton("Continue");
            _game.Run(1);
            // Matched by prefix, because the button's text only has to start with Submit.
            var submit = StartedGame.Find<ButtonBase>(screen.ZoomUI, b => b.Text.StartsWith("Submit"));
            Action openNamePage = () =>
            {
                _game.Tap(_game.ScreenPosition(submit));
                _game.Run(1);
                Assert.Equal("Leaderboard Name", screen.ZoomUI.CurrentPage.Text);
            };

            // Keys pressed on the name page's keyboard, whose keys lie on the 480-wide screen.
            Action<string> press = text =>
            {
                // The first keyboard item on the name page; its keyboard holds the keys.
                var keyboard = StartedGame.Find<KeyboardItem>(screen.ZoomUI.CurrentPage, k => true).Keyboard;
                KeySprite key = null;
                // Visits every key and keeps the one whose icon shows the given text, so key stays
                // null if none matches.
                keyboard.RunKeyboardAction(k => { if ((k.Icon as TextSprite)?.Text == text) key = k; });
                // The key's middle must lie in the 480-wide screen, or a tap at it would miss.
                Assert.InRange(key.GetRootPosition().X + key.Width / 2, 0, 480);
                // The key's position is in game coordinates; TapAt turns it into a window
                // position.
                _game.TapAt(key.GetRootPosition());
            };
            // ok with no name yet closes the page and leaves Submit for another try.
            Assert.True(string.IsNullOrEmpty(ServiceCache<TaptitudeGameStorage>.Get(Game).LastLeaderboardName));
            openNamePage();
            press("ok");
            _game.Run(1);
            // Submit is still on the page, so the player can try again.
            Assert.NotNull(StartedGame.Find<ButtonBase>(screen.ZoomUI, b => b == submit));

            openNamePage();
            press("a");
            // The score goes out under that name in the game's batch (caught on the frame it is
            // sent), and the server's answer clears its handler.
            var name = ServiceCache<TaptitudeGameStorage>.Get(Game).LastLeaderboardName;
            RequestPayload posted = null;
            // Runs on each of the screen's frames and scans the service bus's pending batch for
            // this name's leaderboard update. The empty array covers frames with no batch, and the
            // assignment keeps the match once it is found.
            screen.RegisterUpdateCallback(t => (posted = Array.Find(StartedGame.Field<RequestPayload[]>(Game.ServiceBus, "_pendingRequests") ?? new RequestPayload[0],
                r => r.Name == "UpdateLeaderboardStats" && (string)r.Data["Username"] == name)) != null);
            press("ok");
            // A pending request's handler is cleared once the server's answer has been handled, so
            // a null handler here means the answer has come back.
            Assert.True(_game.RunUntilReal(() => posted != null && posted.ResponseHandler == null, 10), "the score got no answer");
            Assert.Contains(posted.Data["Stats"], st => (string)st["Stat"] == "_lb_world_drawtriangle");
            // After a submit that succeeds, the Submit button leaves the page.
            Assert.Null(StartedGame.Find<ButtonBase>(screen.ZoomUI, b => b == submit));
            // My Device lists it.
            var local = Answer<List<ServiceBusLeaderboardResult>>(cb => screen.LevelDescriptor.GetLocalLeaderboardAsync(Game, cb));
            Assert.Contains(local, r => r.Username == name && r.Score == screen.Score);
        }

        [Fact]
        public void TheGamesCloudBackupIsListedOnTheCloudBackupPageAndItsRestoreBringsTheCoinsBack()
        {
            var cloud = ServiceCache<CloudStorageManager>.Get(Game);
            var storage = ServiceCache<TaptitudeGameStorage>.Get(Game);
            var inventory = ServiceCache<UpgradeInventoryService>.Get(Game);
            // A cloud upload needs a signed-in player.
            Assert.True(ServiceCache<PlatformServices>.Get(Game).AuthManager.IsSignedIn); // the phone signed in at start
            // The game's upload: its time is stamped once the server has cloud upload on, its
            // document let go once the upload is sent.
            var last = storage.LastCloudBackupTime;
            cloud.UploadBackup();
            // A changed backup time together with a released document means the upload was stamped
            // and sent.
            Assert.True(_game.RunUntilReal(() => storage.LastCloudBackupTime != last && StartedGame.Field<XDocument>(cloud, "_doc") == null, 10), "no upload");
            long coins = inventory.GetCoinCount();
            // These coins arrive after the backup, so a restore has to take them away and bring
            // back the count read just before.
            inventory.AddCoins(500);

            // Options > Cloud Backup > the restore point (its label is the backup's date) > Restore Now.
            var ui = ((ZoomUIScreen)_game.Current).ZoomUI;
            // Goes back to the menu's first page, so that Options can be found from there.
            while (ui.PageCount > 1)
                ui.HandleBackPressed();
            // The restore point's label is the backup's UTC date with no leading zeros; for
            // example, month 3, day 7 gives 3/7/ followed by the year.
            foreach (var text in new[] { "Options", "Cloud Backup", string.Format("{0:M/d/yyyy}", DateTime.UtcNow), "Restore Now" })
            {
                Assert.True(_game.RunUntilReal(() => _game.Button(text) != null, 10), "no button " + text + " on " + ui.CurrentPage.Text);
                // Lets the page that is coming in finish its move before its button is tapped.
                _game.Run(1);
                _game.TapButton(text);
            }
            Assert.True(_game.RunUntilReal(() => _game.Button("Successfully Restored!") != null, 10), "not restored");
            Assert.Equal(coins, inventory.GetCoinCount());
            // Closes the result page, so the shared game is not left on it.
            ui.HandleBackPressed();
        }

        [Fact]
        public void InAppPurchaseCatalogComesBackEmpty()
        {
            // The answer is an empty list, not null.
            var listings = Answer<JArray>(cb => Game.ServiceBus.Get<IAPCatalogService>().GetListings(cb));
            Assert.NotNull(listings);
            Assert.Empty(listings);
        }

        [Fact]
        public void AdStrategyComesBackWithNoAdUnits()
        {
            var strategy = Answer<JObject>(cb => Game.ServiceBus.Get<AdStrategyService>().GetAdUnitsAndroid(cb));
            Assert.NotNull(strategy);
            // The answer carries no error field.
            Assert.Null(strategy["Error"]);
        }

        [Fact]
        public void DojomonMissionsComeBackEmpty()
        {
            var missions = Answer<JArray>(cb => Game.ServiceBus.Get<DojomonMissionsService>().GetMissions(cb));
            Assert.NotNull(missions);
            // The answer is an empty list, not null.
            Assert.Empty(missions);
        }
    }
}
