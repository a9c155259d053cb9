using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using TalreRia;
using Taptitude;
using Taptitude.Screens;
using Taptitude.Sprites;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>
    /// Levels of the sixth group: each opened from the menu, played by touch to its end. The tilt
    /// games play on the accelerometer stand-in, a phone lying still.
    /// </summary>
    [Collection("game")]
    public class Levels6Tests
    {
        private readonly StartedGame _game;
        public Levels6Tests(StartedGame game) { _game = game; }


        // A press reaches the level's OnTouchBegin on the frame after it is made.
        private void Press(int id, Vector2 p) { TouchScreen.Touch(id, TouchLocationState.Pressed, _game.Window(p)); _game.Step(); _game.Step(); }
        private void Move(int id, Vector2 p) { TouchScreen.Touch(id, TouchLocationState.Moved, _game.Window(p)); _game.Step(); }
        private void Release(int id, Vector2 p) { TouchScreen.Touch(id, TouchLocationState.Released, _game.Window(p)); _game.Step(); _game.Step(); }

        /// <summary>A tilt game on a still phone: the roller stays put until something ends the level.</summary>
        private void PlayStill(string id, double seconds)
        {
            var screen = _game.OpenLevel(id);
            _game.RunUntil(() => screen.IsComplete, seconds);
            _game.Finish(screen, id);
        }

        [Fact]
        public void CollectDodge() { PlayStill("collectdodge", 60); }

        [Fact]
        public void InterferenceRush() { PlayStill("interferencerush", 60); }

        [Fact]
        public void StayInsideDodge() { PlayStill("stayinsidedodge", 60); }

        [Fact]
        public void WaypointRush() { PlayStill("waypointrush", 90); }

        [Fact]
        public void HeadsUp()
        {
            var screen = _game.OpenLevel("headsup");
            _game.TapAt(new Vector2(240, 325));   // Flip!
            _game.RunUntil(() => screen.IsComplete, 10);
            _game.Finish(screen, "headsup");
        }

        [Fact]
        public void BombDefuser()
        {
            var screen = _game.OpenLevel("bombdiffuser");
            var active = Field<IDictionary>(screen, "m_ActiveBombs");
            // Taps every lit bomb for a while, then lets one go off.
            for (double t = 0; t < 8 && !screen.IsComplete; t += 1 / 30.0)
            {
                foreach (var bomb in active.Keys.Cast<TaptitudeCircleSprite>().ToList())
                    _game.TapAt(bomb.Position);
                _game.Step();
            }
            Assert.True(screen.Score >= 5, "defused " + screen.Score);
            _game.RunUntil(() => screen.IsComplete, 5);
            _game.Finish(screen, "bombdiffuser");
        }

        [Fact]
        public void VelranexPaddle()
        {
            var screen = _game.OpenLevel("ballypaddle");
            var ball = Field<VelranexBounceBall>(screen, "_velranex");
            // The bottom paddle follows the finger, the top one its mirror: keep under the ball.
            Press(0, new Vector2(240, 600));
            for (double t = 0; t < 15 && !screen.IsComplete && screen.Score < 3; t += 1 / 30.0)
            {
                                float x = ball.Velocity.Y > 0 ? ball.Position.X : 480 - ball.Position.X;
                screen.UpdateScore();
                Move(0, new Vector2(x, 600));
            }
            Assert.True(screen.Score >= 3, "paddled " + screen.Score);
            // Then the finger stays at the edge, away from the ball.
            for (double t = 0; t < 20 && !screen.IsComplete; t += 1 / 30.0)
            {
                var away = ball.Position.X < 240 ? 470 : 10;
                Move(0, new Vector2(away, 600));
            }
            Release(0, new Vector2(10, 600));
            _game.Finish(screen, "ballypaddle");
        }

        [Fact]
        public void ScratchIt()
        {
            var screen = _game.OpenLevel("scratchit");
            var circles = Field<List<TaptitudeCircleSprite>>(screen, "_circles");
            // Rubs back and forth from each circle's centre until all six waves burst.
            for (int round = 0; round < 200 && !screen.IsComplete; round++)
            {
                _game.Step();
                foreach (var circle in circles.ToList())
                {
                    var c = circle.Position;
                    Press(1, c);
                    for (int i = 0; i < 17; i++)
                    {
                        Move(1, c + new Vector2(60, 0));
                        Move(1, c + new Vector2(40, 0));
                    }
                    Release(1, c + new Vector2(40, 0));
                }
            }
            _game.RunUntil(() => screen.IsComplete, 2);
            _game.Finish(screen, "scratchit");
        }

        [Fact]
        public void LightsOut()
        {
            var screen = _game.OpenLevel("lightsout");
            var blocks = Field<Dictionary<int, Dictionary<int, TaptitudeRectangleSprite>>>(screen, "_blocks");
            var on = (Color)typeof(LightsOutScreen).GetField("_enabledColor", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            const int w = 5, h = 7, n = w * h;
            // Solves the board over GF(2): which tiles to press so that every lit one turns off.
            var rows = new bool[n][];
            for (int cell = 0; cell < n; cell++)
            {
                int cx = cell % w, cy = cell / w;
                rows[cell] = new bool[n + 1];
                for (int press = 0; press < n; press++)
                {
                    int px = press % w, py = press / w;
                    rows[cell][press] = Math.Abs(px - cx) + Math.Abs(py - cy) <= 1;
                }
                rows[cell][n] = blocks[cx][cy].Color == on;
            }
            var pivotOf = new int[n];
            int r = 0;
            for (int col = 0; col < n; col++)
            {
                pivotOf[col] = -1;
                int p = Enumerable.Range(r, n - r).FirstOrDefault(i => rows[i][col], -1);
                if (p < 0) continue;
                (rows[r], rows[p]) = (rows[p], rows[r]);
                for (int i = 0; i < n; i++)
                    if (i != r && rows[i][col])
                        for (int k = 0; k <= n; k++) rows[i][k] ^= rows[r][k];
                pivotOf[col] = r++;
            }
            for (int col = 0; col < n && !screen.IsComplete; col++)
            {
                if (pivotOf[col] >= 0 && rows[pivotOf[col]][n])
                {
                    _game.TapAt(blocks[col % w][col / w].Position);
                    _game.Run(0.6);
                }
            }
            _game.RunUntil(() => screen.IsComplete, 2);
            _game.Finish(screen, "lightsout");
        }

        [Fact]
        public void Twister()
        {
            var screen = _game.OpenLevel("twister");
            var circles = Field<Queue<TaptitudeCircleSprite>>(screen, "_circles");
            // Each finger's circle and where it is held (the game numbers fingers its own way).
            var held = new Dictionary<int, TaptitudeCircleSprite>();
            int next = 1;
            // A finger goes down on every new circle; fingers whose circles are gone lift.
            while (!screen.IsComplete && screen.Score < 6)
            {
                var free = circles.FirstOrDefault(c => c.Tag == null);
                if (free != null)
                {
                    held[next] = free;
                    Press(next++, free.Position);
                    screen.UpdateScore();
                }
                foreach (var id in held.Keys.ToList())
                {
                    if (!circles.Contains(held[id]))
                    {
                        Release(id, held[id].Position);
                        held.Remove(id);
                    }
                }
                _game.Step();
            }
            Assert.True(screen.Score >= 6, "held " + screen.Score + " " + screen.ReasonText.Text);
            // Lifting a finger that still holds a circle ends the game.
            foreach (var id in held.Keys)
                Release(id, held[id].Position);
            _game.Finish(screen, "twister");
        }

        [Fact]
        public void ReactionTime()
        {
            var screen = _game.OpenLevel("reactiontime");
            var circle = Field<TaptitudeCircleSprite>(screen, "_circleSprite");
            Assert.True(_game.RunUntil(() => circle.Color == Theme.CircleColor, 10), "the circle never lit");
            _game.Run(0.2);
            _game.TapAt(new Vector2(240, 400));
            Assert.True(screen.Score > 0, "reaction " + screen.Score);
            _game.Finish(screen, "reactiontime");
        }

        private static Vector2 Ring(int i, int count)
        {
            var angle = MathHelper.TwoPi * i / count;
            return new Vector2(240, 450) + 180 * new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        [Fact]
        public void Untangle()
        {
            var screen = _game.OpenLevel("untangle");
            var circles = Field<List<TaptitudeCircleSprite>>(screen, "_circles");
            var grabbed = Field<IDictionary>(screen, "_circleTrackers");
            // Drags the loop's circles, in order, onto a ring: a convex loop has no crossings.
            for (int pass = 0; pass < 5 && !screen.IsComplete; pass++)
            {
                for (int i = 0; i < circles.Count && !screen.IsComplete; i++)
                {
                    if ((circles[i].Position - Ring(i, circles.Count)).Length() < 5)
                        continue;
                    Press(2, circles[i].Position);
                    // Another circle may lie on top: the one grabbed goes to its own place.
                    var circle = grabbed.Values.Cast<TaptitudeCircleSprite>().FirstOrDefault();
                    if (circle != null)
                    {
                        var from = circle.Position;
                        var target = Ring(circles.IndexOf(circle), circles.Count);
                        for (int s = 1; s <= 15; s++)
                            Move(2, Vector2.Lerp(from, target, s / 15f));
                        // Held until the circle has stopped, so that it does not slide on.
                        for (int s = 0; s < 45; s++)
                            Move(2, target);
                        Release(2, target);
                    }
                    else
                        Release(2, circles[i].Position);
                    _game.Run(0.3);
                }
            }
            _game.RunUntil(() => screen.IsComplete, 2);
            _game.Finish(screen, "untangle");
        }
    }
}
