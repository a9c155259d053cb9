using System;
using System.Reflection;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Layout;
using Taptitude.Screens;
using Taptitude;
using MiveNix.Util;
using Xunit;

namespace Tests.Game.Levels
{
    /// <summary>Fourteen levels opened from the menu, played by touch to their end.</summary>
    [Collection("game")]
    public class Levels4Tests
    {
        private readonly StartedGame _game;

        public Levels4Tests(StartedGame game)
        {
            _game = game;
        }

        // A finger pressed, moved through the points and lifted.
        private void Drag(params Vector2[] points)
        {
            TouchScreen.Touch(0, TouchLocationState.Pressed, points[0]);
            _game.Step();
            for (int i = 1; i < points.Length; i++)
            {
                for (int s = 1; s <= 6; s++)
                {
                    TouchScreen.Touch(0, TouchLocationState.Moved, Vector2.Lerp(points[i - 1], points[i], s / 6f));
                    _game.Step();
                }
            }
            TouchScreen.Touch(0, TouchLocationState.Released, points[points.Length - 1]);
            _game.Step();
            _game.Step();
        }

        // Plays by the move until the level ends, at most the given seconds of game time.
        private void PlayUntilComplete(TaptitudeGameScreen screen, Action<int> move, double seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; !screen.IsComplete && clock.Elapsed.TotalSeconds < seconds; i++)
                move(i);
            Assert.True(screen.IsComplete, screen.LevelDescriptor.ID + " did not end; score " + screen.Score);
        }

        // The level's end pays out and stores its score as the high score; then the main menu.
        private void Finish(TaptitudeGameScreen screen)
        {
            _game.Run(screen.FinishTransitionLength + 1);
            var storage = ServiceCache<TaptitudeGameStorage>.Get(_game.Game);
            Assert.Equal(screen.Score, storage.GetHighScore(screen.LevelDescriptor.ID));
            _game.EnsureMainMenu();
        }

        private static Vector2 Grid(int i, int columns, int rows, Rectangle area)
        {
            return new Vector2(area.Left + area.Width * ((i % columns) + 0.5f) / columns,
                               area.Top + area.Height * (((i / columns) % rows) + 0.5f) / rows);
        }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        [Fact]
        public void NomMan()
        {
            var screen = _game.OpenLevel("nomman");
            var dirs = new[] { new Vector2(0, -120), new Vector2(120, 0), new Vector2(0, 120), new Vector2(-120, 0) };
            PlayUntilComplete(screen, i => { Drag(new Vector2(240, 400), new Vector2(240, 400) + dirs[i % 4]); _game.Run(1); }, 20);
            Finish(screen);
        }
    }
}
