using System;
using System.Linq;
using System.Reflection;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Layout;
using Taptitude.Screens;
using Taptitude.Sprites;
using Taptitude;
using MiveNix.Util;
using Xunit;
using static Tests.Game.StartedGame;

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

        // Plays by the move until the level ends, at most the given seconds of real time.
        private void PlayUntilComplete(TaptitudeGameScreen screen, Action<int> move, double gameSeconds)
        {
            var start = _game.GameTime.TotalSeconds;
            for (int i = 0; !screen.IsComplete && _game.GameTime.TotalSeconds - start < gameSeconds; i++)
                move(i);
            Assert.True(screen.IsComplete, screen.LevelDescriptor.ID + " did not end; score " + screen.Score);
        }

        private static Vector2 Grid(int i, int columns, int rows, Rectangle area)
        {
            return new Vector2(area.Left + area.Width * ((i % columns) + 0.5f) / columns,
                               area.Top + area.Height * (((i / columns) % rows) + 0.5f) / rows);
        }

        [Fact]
        public void NomMan()
        {
            var screen = _game.OpenLevel("nomman");
            var dirs = new[] { new Vector2(0, -120), new Vector2(120, 0), new Vector2(0, 120), new Vector2(-120, 0) };
            PlayUntilComplete(screen, i => { Drag(new Vector2(240, 400), new Vector2(240, 400) + dirs[i % 4]); _game.Run(1); }, 200);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }
            // Taps over a grid of the play area, a little game time after each.
        private void TapGrid(string id, int columns, int rows, Rectangle area, double wait, double gameSeconds)
        {
            var screen = _game.OpenLevel(id);
            PlayUntilComplete(screen, i => { _game.Tap(Grid(i * 7, columns, rows, area)); _game.Run(wait); }, gameSeconds);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        private static Vector2[] Circle(Vector2 centre, float radius, int points)
        {
            var result = new Vector2[points + 1];
            for (int i = 0; i <= points; i++)
                result[i] = centre + radius * new Vector2((float)Math.Cos(i * MathHelper.TwoPi / points), (float)Math.Sin(i * MathHelper.TwoPi / points));
            return result;
        }

        [Fact]
        public void Remembory()
        {
            TapGrid("remembory", 4, 5, new Rectangle(40, 150, 400, 550), 0.5, 200);
        }

        [Fact]
        public void DrawStar()
        {
            var screen = _game.OpenLevel("drawstar");
            _game.Run(1.5);
            // A pentagram: every second tip of a star around the middle.
            var tips = new Vector2[6];
            for (int i = 0; i < 6; i++)
                tips[i] = new Vector2(240, 400) + 150 * new Vector2((float)Math.Cos(-MathHelper.PiOver2 + i * 4 * MathHelper.Pi / 5), (float)Math.Sin(-MathHelper.PiOver2 + i * 4 * MathHelper.Pi / 5));
            Drag(tips);
            PlayUntilComplete(screen, i => _game.Run(0.5), 100);
            Assert.True(screen.Score > 0, "a drawn star scores");
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void DrawShapes()
        {
            var screen = _game.OpenLevel("drawshapes");
            PlayUntilComplete(screen, i => { _game.Run(1.5); Drag(Circle(new Vector2(240, 400), 130, 24)); }, 200);
            Assert.True(screen.Score > 0, "drawn shapes score");
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void VelranexDefender()
        {
            TapGrid("ballydefense", 5, 6, new Rectangle(20, 150, 440, 600), 0.3, 200);
        }

        [Fact]
        public void UltraTapper()
        {
            var screen = _game.OpenLevel("ultratapper");
            PlayUntilComplete(screen, i => _game.Tap(new Vector2(240, 400)), 200);
            Assert.True(screen.Score > 0, "taps score");
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void UltraTapperScoresAfterAFingerLiftedWhilePaused()
        {
            var screen = _game.OpenLevel("ultratapper");
            // A finger down on the level, Back pauses it, the finger lifts on the pause page, Back resumes.
            TouchScreen.Touch(0, TouchLocationState.Pressed, new Vector2(240, 400));
            _game.Step();
            _game.Back();
            Assert.True(screen.IsPaused);
            TouchScreen.Touch(0, TouchLocationState.Released, new Vector2(240, 400));
            _game.Step();
            _game.Back();
            Assert.False(screen.IsPaused);
            var taps = Field<int>(screen, "_tapCount");
            _game.Tap(new Vector2(240, 400));
            Assert.True(Field<int>(screen, "_tapCount") > taps, "a tap after the pause scores");
            PlayUntilComplete(screen, i => _game.Tap(new Vector2(240, 400)), 200);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void Unlockulator()
        {
            // Keys 3 by 4 from (100, 510), 140 by 74 apart: every key in turn.
            TapGrid("unlockulator", 3, 4, new Rectangle(30, 473, 420, 296), 1.5, 300);
        }

        [Fact]
        public void Mathemagician()
        {
            TapGrid("mathemagician", 4, 5, new Rectangle(40, 200, 400, 550), 0.3, 200);
        }

        [Fact]
        public void MathemagicianFingerLiftedWhilePaused()
        {
            var screen = _game.OpenLevel("mathemagician");
            _game.Run(2);
            var squares = Field<System.Collections.Generic.Dictionary<TaptitudeRectangleSprite, int>>(screen, "_blockIndexLookup").Keys.OrderBy(s => s.Position.Y).ToList();
            var first = _game.Window(squares[0].Position);
            // A finger on the board when the phone leaves the game, lifted while the level is paused.
            TouchScreen.Touch(0, TouchLocationState.Pressed, first);
            _game.Run(0.1);
            Assert.Equal(Color.Red, squares[0].Color);
            _game.Call("OnPause");
            _game.Call("OnResume");
            Assert.True(screen.IsPaused);
            TouchScreen.Touch(0, TouchLocationState.Released, first);
            _game.Run(0.1);
            _game.TapButton("Resume Playing");
            Assert.False(screen.IsPaused);
            // After resuming, a new touch still picks a square: a lone square shows red.
            var last = _game.Window(squares[squares.Count - 1].Position);
            TouchScreen.Touch(0, TouchLocationState.Pressed, last);
            _game.Run(0.1);
            Assert.Equal(Color.Red, squares[squares.Count - 1].Color);
            TouchScreen.Touch(0, TouchLocationState.Released, last);
            _game.Run(0.1);
        }

        [Fact]
        public void CopyCat()
        {
            TapGrid("copycat", 2, 2, new Rectangle(40, 200, 400, 500), 0.5, 200);
        }

        [Fact]
        public void Blots()
        {
            TapGrid("blots", 5, 6, new Rectangle(20, 150, 440, 600), 0.3, 200);
        }

        [Fact]
        public void CoinSlots()
        {
            ServiceCache<Taptitude.Upgrades.UpgradeInventoryService>.Get(_game.Game).AddCoins(1000);
            var screen = _game.OpenLevel("coinslots");
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var spin = _game.ScreenPosition((Element)typeof(CoinBetScreen).GetField("_play", flags).GetValue(screen));
            var cashOut = _game.ScreenPosition((Element)typeof(CoinBetScreen).GetField("_cashOut", flags).GetValue(screen));
            // Spins until the session is ahead or ten spins are played, then cashes out.
            PlayUntilComplete(screen, i =>
            {
                screen.UpdateScore();
                _game.Tap(screen.Score > 0 || i >= 10 ? cashOut : spin);
                _game.Run(3.5);
            }, 300);
            if (screen.Score >= 0)
            {
                Assert.Equal(screen.Score, _game.EndLevel(screen));
            }
            else
            {
                // A session that lost coins is no high score (below zero is "no score yet").
                Assert.Equal(-1f, _game.EndLevel(screen));
            }
        }

        [Fact]
        public void SplitBall()
        {
            var screen = _game.OpenLevel("splitball");
            var balls = Field<System.Collections.IList>(screen, "_balls");
            var tracks = Field<System.Collections.IList>(screen, "_tracks");
            // Each line starts where the ball will be as the finger lifts, so the ball cuts it at
            // once and a life is lost; with no lives left the level ends.
            PlayUntilComplete(screen, i =>
            {
                _game.RunUntil(() => tracks.Count == 0, 5);
                var ball = (TaptitudeCircleSprite)balls[0];
                var at = ball.Position + ((Box2D.XNA.Body)ball.Tag).GetLinearVelocity() * 24 * 2 / 30f;
                var way = new Vector2(0, at.Y < 500 ? 60 : -60);
                TouchScreen.Touch(0, TouchLocationState.Pressed, at);
                _game.Step();
                TouchScreen.Touch(0, TouchLocationState.Released, at + way);
                _game.Step();
                _game.Run(1);
            }, 20);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void RobotRumble()
        {
            var screen = _game.OpenLevel("shooter");
            PlayUntilComplete(screen, i => { _game.Tap(new Vector2(300, 400)); _game.Run(1); }, 200);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void RobotRumbleSteersAfterPhoneLeftMidSteer()
        {
            var screen = _game.OpenLevel("shooter");
            var player = Field<Taptitude.Source.Screens.Games.Shooter.Body>(screen, "player");
            // The steering pad is centred at (240, 672). The phone leaves the game while a finger
            // steers; the finger lifts on the pause page.
            var pad = new Vector2(240, 672);
            TouchScreen.Touch(0, TouchLocationState.Pressed, _game.Window(pad + new Vector2(40, 0)));
            _game.Run(0.5);
            _game.Call("OnPause");
            _game.Call("OnResume");
            Assert.True(screen.IsPaused);
            TouchScreen.Touch(0, TouchLocationState.Released, _game.Window(pad + new Vector2(40, 0)));
            _game.Step();
            _game.TapButton("Resume Playing");
            Assert.False(screen.IsPaused);
            // A new finger held on the pad steers the robot up.
            var start = player.Position;
            TouchScreen.Touch(0, TouchLocationState.Pressed, _game.Window(pad + new Vector2(0, -40)));
            _game.Run(1);
            TouchScreen.Touch(0, TouchLocationState.Released, _game.Window(pad + new Vector2(0, -40)));
            _game.Step();
            Assert.True(start.Y - player.Position.Y > 30, "robot did not move up: " + start + " -> " + player.Position);
        }

        [Fact]
        public void TapAndField()
        {
            var screen = _game.OpenLevel("tapandfield");
            Assert.True(_game.RunUntil(() => _game.Button("Begin Events") != null, 10), "no Begin Events");
            _game.Run(1);
            _game.TapButton("Begin Events");
            // A new runner's unspent ability points ask first: the warning page slides in over the
            // paused game and shows in the 480-wide window.
            Assert.True(_game.RunUntil(() => _game.ButtonOnScreen("Begin Anyway"), 3), "no warning page on screen");
            _game.TapButton("Begin Anyway");
            // Steps as fast as a finger taps through the five events; after each its scores, then
            // Continue.
            PlayUntilComplete(screen, i =>
            {
                if (screen.IsPaused && _game.Button("Continue") != null)
                {
                    _game.Run(0.5);
                    _game.TapButton("Continue");
                }
                else
                    _game.Tap(new Vector2(240, 730));
            }, 600);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }
    }
}
