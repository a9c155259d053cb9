using System;
using System.Collections;
using System.Linq;
using MiveNix.Util;
using Taptitude;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using Xunit;

namespace Tests.Game
{
    /// <summary>A level paused when the phone leaves the game, resumed from its pause page.</summary>
    [Collection("game")]
    public class PauseTests
    {
        private readonly StartedGame _game;
        public PauseTests(StartedGame game) { _game = game; }

        [Fact]
        public void PausedLevelHoldsItsClockResumesAndPaysItsStars()
        {
            var screen = _game.OpenLevel("tapsequence");
            var inventory = ServiceCache<UpgradeInventoryService>.Get(_game.Game);
            int oldStars = screen.LevelDescriptor.ScoreToStars(_game.Game.GetHighScore("tapsequence"));
            long coins = inventory.GetCoinCount();

            _game.Call("OnPause");
            _game.Call("OnResume");
            Assert.True(screen.IsPaused);
            _game.Run(6);
            _game.TapButton("Resume Playing");
            Assert.False(screen.IsPaused);
            // The phone's Back (Escape on the keyboard pad) pauses the level; Back on the pause page resumes it.
            _game.Back();
            Assert.True(screen.IsPaused && screen.ZoomUI.Parent != null);
            _game.Back();
            Assert.False(screen.IsPaused || screen.ZoomUI.Parent != null);

            var circles = StartedGame.Field<IList>(screen, "_circles");
            for (int i = 0; i < 60 && !screen.IsComplete; i++)
                _game.TapAt(circles.Cast<TaptitudeCircleSprite>().OrderBy(c => (int)c.Tag).First().Position);
            Assert.True(screen.IsComplete);
            // The score is the time played in milliseconds: the six paused seconds are not in it.
            Assert.InRange(screen.Score, 1, 6000);

            var high = _game.EndLevel(screen);
            int stars = screen.LevelDescriptor.ScoreToStars(screen.Score);
            Assert.Equal(System.Math.Max(0, stars - oldStars), screen.NewStarsEarned);
            Assert.True(inventory.GetCoinCount() - coins >= stars * _game.Game.CoinsPerStar);
            Assert.True(high <= screen.Score);
        }
    }
}
