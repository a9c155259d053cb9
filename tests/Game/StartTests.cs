using Microsoft.Xna.Framework;
using MiveNix.Util;
using Taptitude.Screens;
using Taptitude.Stats;
using Xunit;

namespace Tests.Game
{
    [Collection("start")]
    public class StartTests
    {
        private readonly StartedGame _game;

        public StartTests(StartedGame game)
        {
            _game = game;
        }

        [Fact]
        public void StudioAndTitlePassAndATapReachesTheMainMenu()
        {
            Assert.True(_game.RunUntil(() => _game.Current is TaptitudeTitleScreen, 20), "title: " + _game.Current);
            Assert.True(_game.RunUntil(() => _game.Game.IsFullyLoaded && !_game.Current.IsTransitioning, 20));
            _game.Tap(new Microsoft.Xna.Framework.Vector2(240, 650));
            // A first start gives the welcome credits on the title screen.
            _game.Run(1);
            _game.TapButton("Continue");
            // The main menu shows its page on a ZoomUI screen of its own.
            Assert.True(_game.RunUntil(() => _game.Button("Facebook Login") != null, 10), "menu: " + _game.Current);
            // A new phone has earned no gold badge (a completion stat is gold only when all of it is done).
            Assert.Equal(0, ServiceCache<StatsService>.Get(_game.Game).GetBadgeCompletionCount(Color.Gold));

            // Closing the window reaches the game through the activity, which saves the player's
            // data to the phone's store.
            _game.Call("OnPause");
            _game.Call("OnDestroy");
            var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
            Assert.NotEmpty(store.GetFileNames("*"));
        }
    }
}
