using System;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude;
using Taptitude.Screens;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>Levels of the third group: each opened from the menu, played by touch to its end.</summary>
    [Collection("game")]
    public class Levels3Tests
    {
        private readonly StartedGame _game;
        public Levels3Tests(StartedGame game) { _game = game; }

        /// <summary>A finger held down at a position for the given seconds of game time.</summary>
        private void Hold(Vector2 position, double seconds)
        {
            TouchScreen.Touch(0, TouchLocationState.Pressed, position);
            _game.Step();
            for (double t = 0; t < seconds; t += 1 / 30.0)
            {
                TouchScreen.Touch(0, TouchLocationState.Moved, position);
                _game.Step();
            }
            TouchScreen.Touch(0, TouchLocationState.Released, position);
            _game.Step();
        }

        private void TapButton(string text)
        {
            System.Threading.Thread.Sleep(400);
            _game.TapButton(text);
        }

        /// <summary>A tap that the gesture reader takes as a single tap: no tap just before it.</summary>
        private void GestureTap(Vector2 position)
        {
            System.Threading.Thread.Sleep(400);
            _game.Tap(position);
        }

        [Fact]
        public void HurdleHero()
        {
            var screen = _game.OpenLevel("hurdlehero");
            _game.RunUntil(() => _game.Button("Begin Quest") != null, 5);
            // A new hero spends its ability points on Jump.
            var runner = ((HurdleHeroScreen)screen).RunnerSprite;
            while (runner.AbilityPoints > 0) runner.IncreaseAbility(runner.Abilities.GetAbility("Jump"));
            TapButton("Begin Quest");
            // The checkpoints page slides in over the paused game; a finger reaches its buttons
            // once they show in the 480-wide window.
            Assert.True(_game.RunUntil(() => _game.ButtonOnScreen("Newbtastic"), 5), "no checkpoints page on screen");
            TapButton("Newbtastic");
            _game.Run(1);
            // Go held, Jump pressed for half a second just before each hurdle at the runner's
            // height: Milestone1's column takes two crates off, and the run goes on into Milestone3.
            var tracks = Field<System.Collections.Generic.List<Taptitude.Sprites.TrackSprite>>(screen, "_tracks");
            Vector2 go = new Vector2(70, 730), jump = new Vector2(410, 730);
            TouchScreen.Touch(0, TouchLocationState.Pressed, go);
            double held = -1;
            for (double t = 0; t < 15; t += 1 / 30.0)
            {
                bool ahead = tracks.Exists(tr => tr.Hurdles.Exists(h => !h.Destroyed && !h.Cleared && h.Position.Y + h.Height / 2 > -tr.Height / 2 - 49
                    && Math.Abs(tr.Position.X + h.Position.X - h.Width / 2 - runner.Position.X - 25) < 20));
                if (held < 0 && ahead && !runner.IsJumping) { TouchScreen.Touch(1, TouchLocationState.Pressed, jump); held = 0; }
                else if (held >= 0) TouchScreen.Touch(1, (held += 1 / 30.0) > 0.5 ? TouchLocationState.Released : TouchLocationState.Moved, jump);
                if (held > 0.5) held = -1;
                TouchScreen.Touch(0, TouchLocationState.Moved, go);
                _game.Step();
            }
            TouchScreen.Touch(0, TouchLocationState.Released, go);
            Assert.False(runner.IsDead, "the hero fell before Milestone3");
            Assert.True(Field<float>(screen, "_distance") > 25, "the hero did not run past Milestone1");
            // Run right without jumping until the hurdles wear the runner down.
            for (int i = 0; i < 60 && !screen.IsComplete; i++)
                Hold(new Vector2(70, 730), 2);
            _game.Finish(screen, "hurdlehero");
        }
            [Fact]
        public void SwapCraft()
        {
            var screen = _game.OpenLevel("swapcraft");
            _game.Run(1);
            // Swaps over the grid, then the cash-out button ends the game.
            for (int x = 60; x < 420; x += 80)
                for (int y = 200; y < 600; y += 100)
                {
                    _game.Drag(new Vector2(x, y), new Vector2(x + 20, y), new Vector2(x + 50, y));
                    _game.Run(0.5);
                    // A drag that picked no neighbour is a tap on the tile: its page is closed again.
                    if (screen.IsPaused) { screen.ZoomUI.Close(); _game.Run(1); }
                }
            _game.Run(2);
            GestureTap(new Vector2(240, 750));
            Assert.True(_game.RunUntil(() => _game.Button("Yes") != null, 5), "no end game menu");
            TapButton("Yes");
            _game.RunUntil(() => screen.IsComplete, 5);
            _game.Finish(screen, "swapcraft");
        }

        [Fact]
        public void DrawHeart()
        {
            var screen = _game.OpenLevel("drawheart");
            _game.Run(1);
            // A heart traced with one finger: x = 16 sin^3 t, y = 13 cos t - 5 cos 2t - 2 cos 3t - cos 4t.
            var points = new Vector2[61];
            for (int i = 0; i <= 60; i++)
            {
                double t = Math.PI * 2 * i / 60;
                double x = 16 * Math.Pow(Math.Sin(t), 3), y = 13 * Math.Cos(t) - 5 * Math.Cos(2 * t) - 2 * Math.Cos(3 * t) - Math.Cos(4 * t);
                points[i] = new Vector2(240 + (float)x * 11, 400 - (float)y * 11);
            }
            _game.Drag(points);
            _game.RunUntil(() => screen.IsComplete, 5);
            Assert.True(screen.Score > 0, "heart scored nothing");
            _game.Finish(screen, "drawheart");
        }

        [Fact]
        public void FollowCup()
        {
            var screen = _game.OpenLevel("followcup");
            var cups = Field<MiveNix.Graphics.Sprite[]>(screen, "_cups");
            for (int i = 0; i < 60 && !screen.IsComplete; i++)
            {
                // The stepped loop does not move the touch panel's clock, so a second tap at the same
                // place reads as a double tap: a tap above the cups comes first.
                _game.Tap(new Vector2(240, 150));
                _game.Tap(cups[0].Position);
                _game.Run(2);
            }
            _game.Finish(screen, "followcup");
        }

        [Fact]
        public void BallyDrop()
        {
            var screen = _game.OpenLevel("ballydrop");
            _game.TapUntilComplete(screen, () => new Vector2(240, 600), 44, 1);
            _game.Finish(screen, "ballydrop");
        }

        [Fact]
        public void BlackJack()
        {
            var screen = _game.OpenLevel("blackjack");
            _game.Run(1);
            _game.Tap(_game.ScreenPosition(Field<MiveNix.Layout.Element>(screen, "_cashout")));
            _game.RunUntil(() => screen.IsComplete, 3);
            _game.Finish(screen, "blackjack");
        }

        [Fact]
        public void NomNomSnake()
        {
            var screen = _game.OpenLevel("nomnomsnake");
            _game.TapUntilComplete(screen, () => new Vector2(100, 200), 66, 1);
            _game.Finish(screen, "nomnomsnake");
        }

        [Fact]
        public void Quadrop()
        {
            var screen = _game.OpenLevel("quadrop");
            // The drop box at the bottom left sends each piece down at once, until the pile reaches the top.
            _game.TapUntilComplete(screen, () => new Vector2(35, 755), 240, 0.5);
            _game.Finish(screen, "quadrop");
        }

        [Fact]
        public void TapSlide()
        {
            var screen = _game.OpenLevel("tapslide");
            // The tap rounds: the circles come at the play area's centre and its quarters' centres.
            var taps = new[] { new Vector2(240, 430), new Vector2(140, 305), new Vector2(340, 305), new Vector2(340, 555), new Vector2(140, 555) };
            for (int i = 0; i < 200 && !screen.IsComplete && screen.Score == 0; i++)
            {
                _game.Tap(taps[i % taps.Length]);
                _game.Run(0.2);
            }
            Assert.True(screen.Score > 0, "no tap scored");
            // Then the slider rounds: every circle slid to the end of its track ends the game.
            for (int i = 0; i < 200 && !screen.IsComplete; i++)
            {
                foreach (var y in new[] { 120, 200, 280, 360, 440, 520, 600 })
                {
                    var points = new Vector2[21];
                    for (int k = 0; k <= 20; k++)
                        points[k] = new Vector2(40 + 20 * k, y);
                    _game.Drag(points);
                }
                _game.Run(1);
            }
            _game.Finish(screen, "tapslide");
        }

        [Fact]
        public void TapSlideDealsItsLootRows()
        {
            var screen = _game.OpenLevel("tapslide");
            var createRandomLoot = typeof(TapSlideScreen).GetMethod("CreateRandomLoot", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // The last round's four rows of clocks, loot and bangs, dealt twenty times over.
            var dealt = System.Threading.Tasks.Task.Run(() =>
            {
                for (int n = 0; n < 20; n++)
                    foreach (var op in (System.Collections.Generic.IEnumerable<MiveNix.IOperation>)createRandomLoot.Invoke(screen, null)) { }
            });
            Assert.True(dealt.Wait(TimeSpan.FromSeconds(10)), "the loot rows were never dealt");
            _game.EnsureMainMenu();
        }

        [Fact]
        public void MysticSquare()
        {
            var screen = _game.OpenLevel("mysticsquare");
            var cells = Field<int[,]>(screen, "_cells");
            // Each step taps the tile that slides into the gap, along a path found by a weighted A*.
            foreach (var tile in SolveFifteen(cells))
            {
                for (int y = 0; y < 4; y++)
                    for (int x = 0; x < 4; x++)
                        if (cells[x, y] == tile)
                        {
                            _game.Tap(new Vector2(75 + x * 110, 260 + y * 110));
                            _game.Step();
                            goto next;
                        }
                next:;
            }
            _game.RunUntil(() => screen.IsComplete, 2);
            _game.Finish(screen, "mysticsquare");
        }

        /// <summary>The tiles to slide, in order, that bring a 4x4 board (cells[x, y], 0 the gap) to 1..15 with the gap last.</summary>
        private static System.Collections.Generic.List<int> SolveFifteen(int[,] cells)
        {
            ulong start = 0;
            for (int i = 0; i < 16; i++)
                start |= (ulong)cells[i % 4, i / 4] << (4 * i);
            ulong goal = 0;
            for (int i = 0; i < 15; i++)
                goal |= (ulong)(i + 1) << (4 * i);
            Func<ulong, int> h = st =>
            {
                int d = 0;
                for (int i = 0; i < 16; i++)
                {
                    int v = (int)((st >> (4 * i)) & 15);
                    if (v != 0) d += Math.Abs(i % 4 - (v - 1) % 4) + Math.Abs(i / 4 - (v - 1) / 4);
                }
                return d;
            };
            var parent = new System.Collections.Generic.Dictionary<ulong, (ulong, int)> { [start] = (0, -1) };
            var cost = new System.Collections.Generic.Dictionary<ulong, int> { [start] = 0 };
            var open = new System.Collections.Generic.PriorityQueue<ulong, int>();
            open.Enqueue(start, 3 * h(start));
            while (open.Count > 0)
            {
                var st = open.Dequeue();
                if (st == goal) break;
                int gap = 0;
                while (((st >> (4 * gap)) & 15) != 0) gap++;
                foreach (int d in new[] { -4, 4, -1, 1 })
                {
                    int j = gap + d;
                    if (j < 0 || j >= 16 || (d == 1 && gap % 4 == 3) || (d == -1 && gap % 4 == 0)) continue;
                    ulong v = (st >> (4 * j)) & 15;
                    ulong nx = (st & ~(15UL << (4 * j))) | (v << (4 * gap));
                    int c = cost[st] + 1;
                    if (cost.TryGetValue(nx, out int old) && old <= c) continue;
                    cost[nx] = c;
                    parent[nx] = (st, (int)v);
                    open.Enqueue(nx, c + 3 * h(nx));
                }
            }
            Assert.True(parent.ContainsKey(goal), "no solution");
            var moves = new System.Collections.Generic.List<int>();
            for (var st = goal; st != start; st = parent[st].Item1)
                moves.Add(parent[st].Item2);
            moves.Reverse();
            return moves;
        }

        [Fact]
        public void MazeRaider()
        {
            var screen = _game.OpenLevel("mazeraider");
            // The raider walks toward the held finger, a new way every two seconds, until the clock runs out.
            var ways = new[] { new Vector2(240, 250), new Vector2(390, 400), new Vector2(240, 550), new Vector2(90, 400) };
            var rnd = new Random(5);
            for (int i = 0; i < 120 && !screen.IsComplete; i++)
                Hold(ways[rnd.Next(4)], 2);
            _game.Finish(screen, "mazeraider");
        }

        [Fact]
        public void Sudoku()
        {
            var screen = _game.OpenLevel("sudoku");
            _game.Run(1);
            var board = Field<object>(screen, "_board");
            var solution = (int[,])board.GetType().GetProperty("Solution").GetValue(board);
            var values = (int[,])board.GetType().GetProperty("Board").GetValue(board);
            var cells = Field<MiveNix.Layout.Element[,]>(screen, "_cells");
            var digits = Field<System.Collections.IList>(screen, "_digitButtons");
            // Every blank cell is picked, then the digit of the solution is pressed.
            for (int i = 0; i < 9; i++)
                for (int j = 0; j < 9; j++)
                    if (values[i, j] == 0)
                    {
                        _game.Tap(_game.ScreenPosition(cells[i, j]));
                        _game.Tap(_game.ScreenPosition((MiveNix.Layout.Element)digits[solution[i, j] - 1]));
                    }
            _game.RunUntil(() => screen.IsComplete, 2);
            _game.Finish(screen, "sudoku");
        }

        [Fact]
        public void ThrowingStar()
        {
            var screen = _game.OpenLevel("throwingstar2");
            var targets = Field<System.Collections.IList>(screen, "_targets");
            // Thirty stages, each over when its targets are broken or its time is up; the Finale
            // ends the level. Twice a second a star is thrown at a target that can break now.
            for (int i = 0; i < 2400 && !screen.IsComplete; i++)
            {
                ThrowingStarTarget aim = null;
                foreach (ThrowingStarTarget t in targets)
                {
                    var p = t.Position * 100;
                    if (aim == null && t.Breakable && t.TargetsToClear.TrueForAll(o => !targets.Contains(o)) && p.X > 0 && p.X < 480 && p.Y > 0 && p.Y < 720)
                        aim = t;
                }
                if (aim != null)
                    _game.Tap(aim.Position * 100);
                for (int f = 0; f < 15; f++)
                    _game.Step(draw: false);
            }
            Assert.True(screen.Score > 0, "no target broken");
            _game.Finish(screen, "throwingstar2");
        }

        [Fact]
        public void ThrowingStarStagesRunTheirCourse()
        {
            var screen = _game.OpenLevel("throwingstar2");
            var targets = Field<System.Collections.IList>(screen, "_targets");
            var notify = Field<Taptitude.Sprites.NotificationSprite>(screen, "_notify");
            // No star is thrown: each stage runs until its script or its time is over.
            Action<double> run = seconds => _game.RunUntil(() => screen.IsComplete, seconds, draw: false);
            Action<string> runTo = stage => Assert.True(_game.RunUntil(() => notify.Text == stage, 600, draw: false), "no stage " + stage + ", at " + notify.Text);

            // Open Space's streams fly their legs, leftward and upward ones too, and end long before its 30 s.
            runTo("Open Space");
            var start = _game.GameTime;
            runTo("Choose Sides");
            Assert.True((_game.GameTime - start).TotalSeconds < 10, "Open Space ran " + (_game.GameTime - start));

            // Rows waits for its rows to be broken: 5 s on, its 14 targets are still there.
            runTo("Rows");
            run(5);
            Assert.Equal(14, targets.Count);

            // Puzzle's top row " BBB" sits over the same columns as its bottom row " BBB".
            runTo("Puzzle");
            run(1.5);
            float top = float.MaxValue, bottom = float.MinValue, topX = 0, bottomX = 0;
            foreach (ThrowingStarTarget t in targets) { top = Math.Min(top, t.Position.Y); bottom = Math.Max(bottom, t.Position.Y); }
            foreach (ThrowingStarTarget t in targets)
            {
                if (Math.Abs(t.Position.Y - top) < 0.01f) topX += t.Position.X;
                if (Math.Abs(t.Position.Y - bottom) < 0.01f) bottomX += t.Position.X;
            }
            Assert.Equal(bottomX, topX, 2);

            run(600);
            _game.EndLevel(screen);
        }
    }
}
