using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using MiveNix.Layout;
using Taptitude.Dojomon;
using Taptitude.Screens;
using Taptitude.Sprites;
using Taptitude.Source.Screens.Games.Voltage;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>Firewall, Dojomon and Velranex Bounce: each opens, is played by touch or tilt, ends and keeps its score.</summary>
    [Collection("game")]
    public class Levels8Tests
    {
        private readonly StartedGame _game;

        public Levels8Tests(StartedGame game)
        {
            _game = game;
        }

        // Openings of a Firewall tile as bits: up 1, right 2, down 4, left 8.
        private static int Openings(Block b)
        {
            return (b.FlowsUp ? 1 : 0) | (b.FlowsRight ? 2 : 0) | (b.FlowsDown ? 4 : 0) | (b.FlowsLeft ? 8 : 0);
        }

        // A tap turns a tile a quarter turn counter-clockwise: right goes up, up goes left.
        private static int Turn(int openings, int taps)
        {
            for (int i = 0; i < taps; i++)
                openings = (openings >> 1) | ((openings & 1) << 3);
            return openings;
        }

        // A path of tiles from the left edge (blue) to the right edge (yellow), through bugs'
        // tiles (which can't be turned) only if allowed: fills the taps each tile on it needs.
        private static bool FindPath(GameBoard board, int x, int y, int entry, int[,] taps, bool[,] seen, bool bugs)
        {
            if (x < 0 || x > 4 || y < 0 || y > 7 || seen[x, y])
                return false;
            var b = board.Grid[x, y];
            if (b == null || (b.Bug != null && !bugs))
                return false;
            seen[x, y] = true;
            for (int k = 0; k < (b.Bug == null ? 4 : 1); k++)
            {
                int open = Turn(Openings(b), k);
                if ((open & entry) == 0)
                    continue;
                taps[x, y] = k;
                if (x == 4 && (open & 2) != 0)
                    return true;
                if (((open & 2) != 0 && FindPath(board, x + 1, y, 8, taps, seen, bugs))
                    || ((open & 4) != 0 && FindPath(board, x, y + 1, 1, taps, seen, bugs))
                    || ((open & 1) != 0 && FindPath(board, x, y - 1, 4, taps, seen, bugs))
                    || ((open & 8) != 0 && FindPath(board, x - 1, y, 2, taps, seen, bugs)))
                    return true;
            }
            seen[x, y] = false;
            taps[x, y] = 0;
            return false;
        }

        [Fact]
        public void Voltage()
        {
            var screen = (VoltageScreen)_game.OpenLevel("voltage");
            // The turn loop waits for a tap on a settled board.
            Func<bool> takesTaps = () => Field<bool>(screen, "waitingForUser") && !screen.Board.Dirty;
            // Each connection breaks its tiles and brings a bug down from the top; bugs that reach
            // the bottom cost health, and at none the game ends. Played past 400 points, then kept
            // and ended from the pause menu.
            for (int turn = 0; turn < 400 && !screen.IsComplete && screen.Score < 400; turn++)
            {
                if (!_game.RunUntil(() => screen.IsComplete || takesTaps(), 10) || screen.IsComplete)
                    break;
                if (screen.Board.HasGreen)
                {
                    _game.Run(1);
                    if (!(Field<bool>(screen, "waitingForUser") && screen.Board.HasGreen))
                        continue;
                }
                // Of the paths from the left edge, the one needing the fewest taps, less the tiles
                // it breaks under bugs (the bugs fall with their column); through bugs if no other.
                int[,] taps = null;
                int best = int.MaxValue;
                for (int y = 0; y < 16 && (taps == null || y < 8); y++)
                {
                    var t = new int[5, 8];
                    var path = new bool[5, 8];
                    if (!FindPath(screen.Board, 0, y % 8, 8, t, path, y >= 8))
                        continue;
                    int cost = t.Cast<int>().Sum() - 4 * Enumerable.Range(0, 40).Count(i => path[i % 5, i / 5] && screen.Bugs.Any(b => b.Block != null && b.Block.Column == i % 5 && b.Block.Row < i / 5));
                    if (cost < best)
                    {
                        best = cost;
                        taps = t;
                    }
                }
                var tile = Enumerable.Range(0, 40).Select(i => new Point(i % 5, i / 5)).FirstOrDefault(p => taps != null && taps[p.X, p.Y] > 0);
                // With no path to make, another tile without a bug is turned to change the board.
                if (taps == null || taps[tile.X, tile.Y] == 0)
                {
                    var free = Enumerable.Range(0, 40).Select(i => new Point(i % 5, i / 5)).Where(p => screen.Board.Grid[p.X, p.Y] != null && screen.Board.Grid[p.X, p.Y].Bug == null).ToList();
                    tile = free[turn % free.Count];
                }
                _game.TapAt(screen.Board.GetGridLocation(tile.X, tile.Y));
                _game.RunUntil(() => !Field<bool>(screen, "waitingForUser"), 0.5);
            }
            Assert.True(screen.Score >= 400 && !screen.IsComplete, "score " + screen.Score + " health " + screen.Health);
            Assert.True(_game.RunUntil(takesTaps, 10), "the board stopped taking taps at " + screen.Score);
            // The lowest tile without a bug tapped and the game paused while it turns, then kept:
            // the board comes back whole, its gap closed, and takes taps again.
            var turning = Enumerable.Range(0, 40).Select(i => new Point(i % 5, i / 5)).Last(p => screen.Board.Grid[p.X, p.Y].Bug == null);
            _game.TapAt(screen.Board.GetGridLocation(turning.X, turning.Y));
            _game.Step();
            EndGame(screen, "Save Current Game");
            float score = screen.Score;
            screen = (VoltageScreen)_game.OpenLevel("voltage");
            Assert.True(_game.RunUntil(takesTaps, 10), "the kept board takes no taps");
            Assert.Equal(score, screen.Score);
            EndGame(screen, "End Current Game");
            _game.Finish(screen, "voltage");
        }

        // "<" opens the pause menu on its upgrades page; Back shows End Game, which asks whether
        // to keep the board.
        private void EndGame(VoltageScreen screen, string choice)
        {
            _game.Tap(_game.ScreenPosition(Find<InventoryButton>(screen.UpgradeHud, b => true)));
            Assert.True(_game.RunUntil(() => screen.IsPaused && screen.ZoomUI.PageCount == 2, 2), "no pause menu");
            screen.ZoomUI.HandleBackPressed();
            _game.Run(1);
            _game.TapButton("End Game");
            _game.Run(1);
            _game.TapButton(choice);
        }

        // A button of the Dojomon menu's current page.
        private ButtonBase DojomonButton(DojomonScreen screen, Func<ButtonBase, bool> match)
        {
            var ui = Field<ZoomUI>(screen, "GamePlayZoomUI");
            return ui.Parent == null ? null : StartedGame.Find<ButtonBase>(ui.CurrentPage, match);
        }

        private void Press(DojomonScreen screen, string text)
        {
            var ui = Field<ZoomUI>(screen, "GamePlayZoomUI");
            var page = ui.CurrentPage;
            int pages = ui.PageCount;
            for (int i = 0; i < 2 && page == ui.CurrentPage && pages == ui.PageCount && ui.Parent != null && !screen.IsComplete; i++)
            {
                // On a later page a tap on a button narrower than the page first slides the pages
                // to centre it, and the slide swallows the release: the button is tapped again.
                var button = DojomonButton(screen, b => b.Text == text);
                Assert.True(button != null, "no " + text + " on the Dojomon page " + page.Text);
                _game.Tap(_game.ScreenPosition(button));
                _game.Run(1);
            }
        }

        [Fact]
        public void Dojomon()
        {
            var screen = (DojomonScreen)_game.OpenLevel("dojomon");
            Press(screen, "Battle");
            Press(screen, "Newb Dojo");
            // The squad's empty places take the Dojomon the player starts with.
            while (DojomonButton(screen, b => b.Text == "Empty") != null)
            {
                Press(screen, "Empty");
                var dojomon = DojomonButton(screen, b => b is SuperSubpageButton);
                Press(screen, dojomon.Text);
                Press(screen, "Add to Squad");
            }
            Press(screen, "Battle Now");
            var battle = screen.BattleSystem;
            Assert.NotNull(battle);
            int hits = 0;
            for (int i = 0; i < 300 && !screen.IsComplete; i++)
            {
                var ui = Field<ZoomUI>(screen, "GamePlayZoomUI");
                if (ui.Parent != null && ui.CurrentPage.Text == "Choose Action")
                {
                    // The Dojomon whose turn it is (the page's first row) punches the first enemy standing.
                    var caster = battle.Allies.Single(a => a.Dojomon.Name == DojomonButton(screen, b => b is SuperSubpageButton).Text);
                    var target = battle.Enemies.First(e => e.IsAlive);
                    int health = target.CurrentStatValues[DojomonStats.ValueType.Health];
                    Press(screen, "Basic Moves");
                    Press(screen, "Punch");
                    Press(screen, target.Dojomon.Name);
                    Press(screen, "Confirm");
                    Assert.True(_game.RunUntil(() => !battle.PendingTurns.Contains(caster), 20), "the punch did not end the turn");
                    if (target.CurrentStatValues[DojomonStats.ValueType.Health] < health)
                        hits++;
                }
                else if (ui.Parent != null && DojomonButton(screen, b => b.Text == "Continue") != null)
                {
                    Press(screen, "Continue");
                }
                else
                {
                    _game.Run(0.5);
                }
            }
            Assert.True(hits > 0, "no punch hurt an enemy");
            Assert.True(battle.IsTeamDead(battle.Enemies) || battle.IsTeamDead(battle.Allies), "the battle did not end");
            _game.Finish(screen, "dojomon");
        }

        [Fact]
        public void BallyBounce()
        {
            var screen = (VelranexBounceScreen)_game.OpenLevel("ballybounce");
            var ball = Field<VelranexBounceBall>(screen, "_velranex");
            var platforms = Field<IList>(screen, "_platforms");
            // The phone is tilted toward the highest platform below the ball to climb, and once
            // high enough toward the widest gap so that the ball falls out of the screen.
            for (int frame = 0; frame < 30 * 300 && !screen.IsComplete; frame++)
            {
                var below = platforms.Cast<VelranexBouncePlatform>().Where(p => p.IsActive && p.Position.Y > ball.Position.Y + 40).ToList();
                float x;
                if (screen.Score < 1000)
                {
                    x = below.Count == 0 ? 240 : below.OrderBy(p => p.Position.Y).First().Position.X;
                }
                else
                {
                    // The ball dies 400 below the camera's target; only platforms above that line can catch it.
                    var line = ((MiveNix.Graphics.BasicCamera)Field<MiveNix.Graphics.CameraManager>(screen, "_cameraManager").Cameras[0]).DesiredPosition.Y + 400;
                    var catching = below.Where(p => p.Position.Y < line + 40).ToList();
                    x = Enumerable.Range(4, 41).Select(i => i * 10f).OrderByDescending(c => catching.Select(p => Math.Min(Math.Abs(p.Position.X - c), 480 - Math.Abs(p.Position.X - c)) - p.BoundingRectangle(1f).Width / 2).DefaultIfEmpty(480).Min()).First();
                }
                _game.Tilt(MathHelper.Clamp((x - ball.Position.X) / 200, -0.9f, 0.9f), 0);
                _game.Step();
            }
            _game.Tilt(0, 0);
            Assert.True(screen.Score >= 1000, "the ball climbed only " + screen.Score);
            _game.Finish(screen, "ballybounce");
        }
    }
}
