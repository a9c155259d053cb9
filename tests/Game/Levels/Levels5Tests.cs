using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Graphics;
using Taptitude;
using Taptitude.Descriptors;
using Taptitude.Screens;
using Taptitude.Sprites;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>Levels of the fifth group: each opens, is played by touch, ends and keeps its score.</summary>
    [Collection("game")]
    public class Levels5Tests
    {
        private readonly StartedGame _game;

        public Levels5Tests(StartedGame game)
        {
            _game = game;
        }

        private void Drag(Vector2 from, Vector2 to, int steps = 8)
        {
            TouchScreen.Touch(0, TouchLocationState.Pressed, _game.Window(from));
            _game.Step();
            for (int i = 1; i <= steps; i++)
            {
                TouchScreen.Touch(0, TouchLocationState.Moved, _game.Window(Vector2.Lerp(from, to, i / (float)steps)));
                _game.Step();
            }
            TouchScreen.Touch(0, TouchLocationState.Released, _game.Window(to));
            _game.Step();
        }

        // The touch panel times its touches by the game's clock, which MonoGame's own loop sets
        // after each update; the stepped loop calls Update directly, so a flick sets it here.
        private static readonly PropertyInfo TouchClock = typeof(TouchPanel).Assembly
            .GetType("Microsoft.Xna.Framework.Input.Touch.TouchPanelState")
            .GetProperty("CurrentTimestamp", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        // A finger swept from a point at a steady speed (pixels a second) for a few frames.
        private void Flick(Vector2 from, Vector2 velocity, int frames = 8)
        {
            for (int i = 0; i <= frames; i++)
            {
                TouchClock.SetValue(null, (TimeSpan)TouchClock.GetValue(null) + TimeSpan.FromSeconds(1 / 30.0));
                var state = i == 0 ? TouchLocationState.Pressed : i < frames ? TouchLocationState.Moved : TouchLocationState.Released;
                TouchScreen.Touch(0, state, _game.Window(from + velocity * (i / 30f)));
                _game.Step();
            }
        }

        // Tilts a rush level so its first balls roll toward a point (world units, y down), braking
        // on the way; the level's gravity is the tilt times 90.
        private void SteerRush(TaptitudeGameScreen screen, Vector2 target)
        {
            var ball = Field<IList>(screen, "_circleEntities").Cast<Taptitude.Entities.TaptitudeCirclePhysicsEntity>().FirstOrDefault();
            if (ball == null)
                return;
            var accel = (target - ball.Position) * 30 - ball.Body.GetLinearVelocity() * 8;
            _game.Tilt(accel.X / 90, -accel.Y / 90);
        }

        [Fact]
        public void TapSequence()
        {
            var screen = _game.OpenLevel("tapsequence");
            var circles = Field<IList>(screen, "_circles");
            // The lowest number left is the next to tap; a tap that misses is tried again.
            for (int i = 0; i < 60 && !screen.IsComplete; i++)
                _game.TapAt(circles.Cast<TaptitudeCircleSprite>().OrderBy(c => (int)c.Tag).First().Position);
            _game.Run(0.5);
            Assert.True(screen.Score > 0);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void ColorSort()
        {
            var screen = _game.OpenLevel("colorsort");
            var red = Field<IList>(screen, "_circlesRed").Cast<TaptitudeCircleSprite>().ToList();
            var blue = Field<IList>(screen, "_circlesBlue").Cast<TaptitudeCircleSprite>().ToList();
            for (int round = 0; round < 4 && !screen.IsComplete; round++)
            {
                int slot = 0;
                foreach (var c in red)
                    Drag(c.Position, new Vector2(50 + 95 * (slot++ % 5), 160));
                slot = 0;
                foreach (var c in blue)
                    Drag(c.Position, new Vector2(50 + 95 * (slot++ % 5), 720));
                _game.Run(1);
            }
            Assert.True(screen.Score > 0);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void StayInside()
        {
            var screen = _game.OpenLevel("stayinside");
            var circle = Field<Sprite>(screen, "_circleSprite");
            TouchScreen.Touch(0, TouchLocationState.Pressed, _game.Window(circle.Position));
            _game.Step();
            // The circle wanders: the finger follows it for two seconds.
            for (int i = 0; i < 60; i++)
            {
                TouchScreen.Touch(0, TouchLocationState.Moved, _game.Window(circle.Position));
                _game.Step();
            }
            Assert.False(screen.IsComplete, "ended with the finger inside");
            TouchScreen.Touch(0, TouchLocationState.Released, _game.Window(circle.Position));
            _game.Run(0.5);
            Assert.True(screen.Score >= 1900, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void Stacker()
        {
            var screen = _game.OpenLevel("stacker");
            int rows = 0;
            // Three rows dropped right over the one below, then taps at any time until the stack ends.
            _game.RunUntil(() =>
            {
                var current = Field<Sprite>(screen, "_currentBlocks");
                var last = Field<Sprite>(screen, "_lastBlocks");
                var animation = Field<MiveNix.Animation.Vector2FromToAnimation>(screen, "_currentAnimation");
                bool resting = animation == null || animation.State != MiveNix.Animation.ClockState.Playing;
                if (rows >= 3 || (current != null && last != null && resting && current.Position.X == last.Position.X))
                {
                    _game.TapAt(new Vector2(240, 400));
                    rows++;
                    _game.Run(0.6);
                }
                return screen.IsComplete;
            }, 60);
            Assert.True(screen.Score >= 12, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void BallJuggler()
        {
            var screen = _game.OpenLevel("balljuggler");
            var balls = Field<IList>(screen, "_balls");
            // Five seconds of keeping every falling ball up, then the balls are let fall.
            for (double t = 0; t < 5 && !screen.IsComplete; t += 1 / 30.0)
            {
                var falling = balls.Cast<TaptitudeCircleSprite>().FirstOrDefault(b => b.Velocity.Y > 0 && b.Position.Y > 450);
                if (falling != null)
                    _game.TapAt(falling.Position + falling.Velocity);
                else
                    _game.Step();
            }
            Assert.False(screen.IsComplete, "a ball fell while juggled");
            Assert.True(_game.RunUntil(() => screen.IsComplete, 20));
            Assert.True(screen.Score > 5000, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void Buster()
        {
            var screen = _game.OpenLevel("buster");
            var circles = Field<IList>(screen, "_circleSprites");
            var pads = new[] { "_leftSprite", "_middleSprite", "_rightSprite" }.Select(n => Field<TaptitudeCircleSprite>(screen, n)).ToList();
            // The falling circles are burst on their pads until six are caught, then let fall.
            int caught = 0;
            _game.RunUntil(() =>
            {
                if (caught < 6)
                {
                    foreach (var pad in pads)
                    {
                        if (circles.Cast<TaptitudeCircleSprite>().Any(c => (c.Position - pad.Position).Length() < 80))
                        {
                            _game.TapAt(pad.Position);
                            caught++;
                            break;
                        }
                    }
                }
                return screen.IsComplete;
            }, 60);
            Assert.True(screen.Score >= 6, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void SwapMatch()
        {
            var screen = _game.OpenLevel("swapmatch");
            var blocks = Field<System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<TaptitudeRectangleSprite>>>(screen, "_blocks");
            var random = new Random(5);
            // A minute of swipes: a swap that lines up three of a colour where the board has one,
            // else a swipe between random neighbours.
            _game.RunUntil(() =>
            {
                var move = FindSwapMatch(blocks);
                var from = move?.Item1 ?? new Vector2(40 + 80 * random.Next(6), 200 + 80 * random.Next(8));
                var to = move?.Item2 ?? from + new Vector2(random.Next(2) * 2 - 1, 0) * 60;
                Drag(from, Vector2.Lerp(from, to, 0.75f), 3);
                _game.Run(1);
                return screen.IsComplete;
            }, 70);
            Assert.True(screen.Score > 0, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        // A swap of two neighbouring blocks of Swap Match that makes a run of three, as the
        // positions of the two blocks, or null.
        private static Tuple<Vector2, Vector2> FindSwapMatch(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<TaptitudeRectangleSprite>> blocks)
        {
            int w = blocks.Count, h = blocks.Values.Min(c => c.Count);
            Func<int, int, Color> at = (x, y) => blocks[x][y].Color;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
                    {
                        int x2 = x + dx, y2 = y + dy;
                        if (x2 >= w || y2 >= h)
                            continue;
                        Func<int, int, Color> swapped = (i, j) => i == x && j == y ? at(x2, y2) : i == x2 && j == y2 ? at(x, y) : at(i, j);
                        Func<int, int, bool> run = (i, j) =>
                        {
                            var c = swapped(i, j);
                            int left = 0, right = 0, up = 0, down = 0;
                            while (i - left - 1 >= 0 && swapped(i - left - 1, j) == c) left++;
                            while (i + right + 1 < w && swapped(i + right + 1, j) == c) right++;
                            while (j - up - 1 >= 0 && swapped(i, j - up - 1) == c) up++;
                            while (j + down + 1 < h && swapped(i, j + down + 1) == c) down++;
                            return left + right >= 2 || up + down >= 2;
                        };
                        if (run(x, y) || run(x2, y2))
                            return Tuple.Create(blocks[x][y].Position, blocks[x2][y2].Position);
                    }
            return null;
        }

        [Fact]
        public void WordUp()
        {
            var screen = _game.OpenLevel("wordup");
            var action = Field<GameButton>(screen, "action");
            var cashout = Field<GameButton>(screen, "cashout");
            Func<string> state = () => screen.GetType().GetProperty("State", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen).ToString();
            // Play, spin the wager wheel, confirm the letter the wheel rests on; after a round, cash out.
            bool played = false;
            Func<string> Selected = () => { var slice = Field<SpinnerSprite>(screen, "letterSpinner").SelectedSlice; return slice == null ? null : slice.Tag as string; };
            Func<string[]> missing = () => Field<IList>(screen, "letterSprites").Cast<TextSprite>().Where(l => l.Parent == null).Select(l => l.Text).ToArray();
            string log = "";
            _game.RunUntil(() =>
            {
                var s = state();
                if (!log.EndsWith(s + " ")) log += s + " ";
                if (s == "WaitingForPlay" && played && cashout.IsEnabled)
                    _game.Tap(_game.ScreenPosition(cashout));
                else if (s == "WaitingForLetterSelect" && !(action.IsEnabled && missing().Contains(Selected())))
                {
                    // The wheel rests on a letter used or not in the words: it is turned on by a drag.
                    var wheel = Field<Sprite>(screen, "letterSpinner").Position;
                    Drag(wheel + new Vector2(0, -40), wheel + new Vector2(0, 10), 4);
                    _game.Run(0.5);
                }
                else if (action.IsEnabled)
                {
                    played |= s == "WaitingForLetterSelect";
                    _game.Tap(_game.ScreenPosition(action));
                    _game.Run(0.5);
                }
                return screen.IsComplete;
            }, 90);
            Assert.True(screen.IsComplete, "states: " + log);
            Assert.True(played && screen.Score > 0, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void HyperHoops()
        {
            var screen = _game.OpenLevel("hyperhoops");
            var balls = Field<IList>(screen, "_balls");
            int throws = 0;
            // Twelve throws: a ball resting on the floor is flicked up the screen at 3600 pixels a
            // second, leaning toward the middle by as much as the throw leans away from it, so it
            // flies straight at the hoop. Then the clock runs out.
            _game.RunUntil(() =>
            {
                var ball = balls.Cast<Taptitude.Screens.Games.HyperHoops.BBall>().FirstOrDefault(b => b.Position.Z < 100);
                if (ball != null && throws < 12)
                {
                    float lean = (240 - ball.Position.X) / 960f;
                    Flick(ball.Ball.Position, new Vector2(lean, -(float)Math.Sqrt(1 - lean * lean)) * 3600);
                    throws++;
                    _game.Run(0.5);
                }
                return throws == 12;
            }, 60);
            Assert.True(_game.RunUntil(() => screen.IsComplete, 120), "hyper hoops did not end");
            Assert.True(screen.Score >= 3, screen.Score + " baskets in " + throws + " throws");
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void DodgeBall()
        {
            var screen = _game.OpenLevel("dodgeball");
            var roller = ((DodgeBallScreen)screen).RollerSprite;
            // The phone tilted round in a circle until a ball hits.
            double angle = 0;
            bool moved = false;
            _game.RunUntil(() =>
            {
                angle += 0.05;
                _game.Tilt(0.3f * (float)Math.Cos(angle), 0.3f * (float)Math.Sin(angle));
                moved |= (roller.Position - new Vector2(240, 400)).Length() > 100;
                return screen.IsComplete;
            }, 90);
            Assert.True(moved, "the ball did not follow the tilt");
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void LineDodge()
        {
            var screen = (DodgeBallScreen)_game.OpenLevel("linedodge");
            // The ball is tilted over the gap of the lowest line rising, for five lines; then held
            // at the left edge.
            _game.RunUntil(() =>
            {
                var lines = screen.CircleSprites.GroupBy(c => (int)c.Tag).OrderBy(l => l.Key).ToList();
                if (screen.Score < 5 && lines.Count > 0)
                {
                    var taken = lines[0].Select(c => (int)Math.Round((c.Position.X - 20) / 40)).ToList();
                    var holes = Enumerable.Range(0, 12).Where(i => !taken.Contains(i)).ToList();
                    float x = 20 + 40 * (float)holes.Average();
                    _game.Tilt((x - 240) / 480, 0);
                }
                else
                    _game.Tilt(-0.5f, 0);
                return screen.IsComplete;
            }, 90);
            Assert.True(screen.Score >= 5, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void LapRush()
        {
            var screen = _game.OpenLevel("laprush");
            var waypoints = Field<IList>(screen, "_waypoints").Cast<TaptitudeCircleSprite>().ToList();
            // Five laps: the ball is tilted toward each waypoint in turn.
            _game.RunUntil(() =>
            {
                SteerRush(screen, waypoints[Field<int>(screen, "_curWayPoint")].Position);
                return screen.IsComplete;
            }, 120);
            Assert.True(screen.IsComplete, "laps " + Field<int>(screen, "_lapsComplete"));
            Assert.True(screen.Score > 0);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void MadRush()
        {
            var screen = _game.OpenLevel("madrush");
            // The balls are tilted toward each sensor for twelve seconds, then the phone lies flat.
            double t = 0;
            _game.RunUntil(() =>
            {
                var sensor = Field<TaptitudeCircleSprite>(screen, "_sensorCircle");
                t += 1 / 30.0;
                if (sensor != null && t < 12)
                {
                    var toward = sensor.Position - new Vector2(3.75f, 6.25f);
                    _game.Tilt(toward.X / 4, -toward.Y / 4);
                }
                else
                    _game.Tilt(0, 0);
                return screen.IsComplete;
            }, 90);
            Assert.True(screen.Score > 0, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void SplitRush()
        {
            var screen = _game.OpenLevel("splitrush");
            // The first ball is steered onto each sensor for twelve seconds, then the phone lies flat.
            double t = 0;
            _game.RunUntil(() =>
            {
                var sensor = Field<TaptitudeCircleSprite>(screen, "_sensorCircle");
                t += 1 / 30.0;
                if (sensor != null && t < 12)
                    SteerRush(screen, sensor.Position);
                else
                    _game.Tilt(0, 0);
                return screen.IsComplete;
            }, 90);
            Assert.True(screen.Score > 0, "score " + screen.Score);
            Assert.Equal(screen.Score, _game.EndLevel(screen));
        }

        [Fact]
        public void SplitRushSplitsABallAtRestOnTheSensor()
        {
            var screen = _game.OpenLevel("splitrush");
            _game.RunUntil(() => Field<TaptitudeCircleSprite>(screen, "_sensorCircle") != null, 10);
            var balls = Field<IList>(screen, "_circleEntities").Cast<Taptitude.Entities.TaptitudeCirclePhysicsEntity>();
            var ball = balls.First();
            ball.Body.Position = Field<TaptitudeCircleSprite>(screen, "_sensorCircle").Position;
            ball.Body.SetLinearVelocity(Vector2.Zero);
            _game.Run(1);
            Assert.True(balls.Count() > 1);
            Assert.All(balls, b => Assert.False(float.IsNaN(b.Position.X)));
            screen.OnLevelComplete();
            _game.Run(screen.FinishTransitionLength + 1);
            _game.EnsureMainMenu();
        }
    }
}