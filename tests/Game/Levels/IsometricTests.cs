using System;
using System.Linq;
using System.Reflection;
using Isometric.Blocks;
using Isometric.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Android.Views;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using Taptitude.Crafting;
using Taptitude.Screens;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>
    /// The games on the Isometric engine and Craftitude's work bench, opened from the menu and
    /// played by touch to their end.
    /// </summary>
    [Collection("game")]
    public class IsometricTests
    {
        private readonly StartedGame _game;
        public IsometricTests(StartedGame game) { _game = game; }

        /// <summary>The middle of a layout element that has margins, in window coordinates.</summary>
        private Vector2 Middle(Element element)
        {
            var size = element.DesiredSize - new Vector2(element.Margin.Left + element.Margin.Right, element.Margin.Top + element.Margin.Bottom);
            return _game.Window(Vector2.Transform(size / 2, element.Sprite.GetTransformToRoot()));
        }

        /// <summary>
        /// Pyramid Raider: hops onto every block not yet gold; once enemies are about, hops at the
        /// nearest one on the pyramid until it kills the raider, which ends the game.
        /// </summary>
        [Fact]
        public void PyramidRaider()
        {
            var screen = _game.OpenLevel("isometric");
            for (double t = 0; t < 300 && !screen.IsComplete; t += 0.1)
            {
                var world = Field<BlockWorld>(screen, "world");
                var human = world == null ? null : world.Player;
                if (human == null || Field<bool>(screen, "paused") || !Field<bool>(screen, "canAct") || human.ActionManager.HasActions)
                {
                    _game.Run(0.1);
                    continue;
                }
                Func<int, int, bool> land = (x, y) => { var s = world.GetStack(x, y); return s != null && s.Ticks >= 0; };
                var targets = world.Mobs.Where(m => m is Enemy && m.Alive && land(m.GridX, m.GridY)).Select(m => new Point(m.GridX, m.GridY)).ToList();
                if (targets.Count == 0)
                    for (int x = 0; x < 9; x++)
                        for (int y = 0; y < 9; y++)
                            if (world.GetStack(x, y) != null && world.GetStack(x, y).Ticks > 0)
                                targets.Add(new Point(x, y));
                var here = new Point(human.GridX, human.GridY);
                // The block stood on counts only when hopped onto again: off to a neighbour first.
                var to = targets.OrderBy(p => p == here ? 99 : Math.Abs(p.X - here.X) + Math.Abs(p.Y - here.Y)).FirstOrDefault();
                if (to == here)
                    to = land(here.X + 1, here.Y) ? new Point(here.X + 1, here.Y) : new Point(here.X, here.Y + 1);
                // Up-right hops north (y-1), down-right east (x+1), down-left south, up-left west.
                var way = to.X < here.X ? new Vector2(-1, -1) : to.Y < here.Y ? new Vector2(1, -1)
                    : to.X > here.X ? new Vector2(1, 1) : to.Y > here.Y ? new Vector2(-1, 1) : Vector2.Zero;
                if (targets.Count > 0 && way != Vector2.Zero)
                {
                    var at = Field<Sprite>(screen, "terrain").Position + Field<Sprite>(screen, "humanSprite").Position;
                    _game.Tap(_game.Window(at + way * 50));
                }
                _game.Run(0.1);
            }
            Assert.True(Field<int>(screen, "level") > 1, "the first pyramid was not turned gold");
            _game.Finish(screen, "isometric");
        }

        /// <summary>
        /// Pyramid Raider: a finger lifted while the game is paused by Back still frees the touch,
        /// so once play resumes a tap beside the raider hops him.
        /// </summary>
        [Fact]
        public void PyramidRaiderHopsAfterAFingerLiftedWhilePaused()
        {
            var screen = _game.OpenLevel("isometric");
            Assert.True(_game.RunUntil(() => !Field<bool>(screen, "paused") && Field<bool>(screen, "canAct"), 30), "the round never started");
            var world = Field<BlockWorld>(screen, "world");
            var human = world.Player;
            var at = _game.Window(Field<Sprite>(screen, "terrain").Position + Field<Sprite>(screen, "humanSprite").Position);
            // Pressed on the raider himself, where a touch hops nowhere.
            TouchScreen.Touch(0, TouchLocationState.Pressed, at);
            _game.Step();
            _game.Back();
            Assert.True(screen.IsPaused);
            TouchScreen.Touch(0, TouchLocationState.Released, at);
            _game.Step();
            _game.Back();
            Assert.False(screen.IsPaused);
            _game.Run(0.5);
            var from = new Point(human.GridX, human.GridY);
            Func<int, int, bool> land = (x, y) => { var s = world.GetStack(x, y); return s != null && s.Ticks >= 0; };
            // Down-right hops east (x+1), down-left south (y+1).
            var way = land(from.X + 1, from.Y) ? new Vector2(1, 1) : new Vector2(-1, 1);
            _game.Tap(_game.Window(Field<Sprite>(screen, "terrain").Position + Field<Sprite>(screen, "humanSprite").Position + way * 50));
            Assert.True(_game.RunUntil(() => new Point(human.GridX, human.GridY) != from, 2), "the tap after the pause did not hop the raider");
        }

        /// <summary>
        /// Pyramid Raider: a slime at the foot of the pyramid jumps off one tile out the way it
        /// faces, and is gone there when its fall ends.
        /// </summary>
        [Fact]
        public void PyramidRaiderSlimeJumpsOffOneTileOut()
        {
            var screen = _game.OpenLevel("isometric");
            Mobile slime = null;
            Assert.True(_game.RunUntil(() => (slime = Field<BlockWorld>(screen, "world").Mobs.FirstOrDefault(m => m.ActionManager.currentAction is Isometric.Actions.JumpOffAction)) != null, 60), "no slime jumped off");
            var from = new Point(slime.GridX, slime.GridY);
            var way = slime.Direction == Mobile.FacingDirection.East ? new Point(1, 0) : new Point(0, 1);
            Assert.True(_game.RunUntil(() => !slime.Alive, 2), "the jump never ended");
            Assert.Equal(from + way, new Point(slime.GridX, slime.GridY));
        }

        /// <summary>
        /// Craftitude: an empty work-bench slot, quark added twice from the wheels, Try Craft and
        /// Craft make an electron; once it is built (one craft point a second) the claim ends the
        /// game. The bench page is laid out again when touched, so the claim may take a second tap.
        /// </summary>
        [Fact]
        public void Craftitude()
        {
            var screen = _game.OpenLevel("craftitude");
            _game.Run(1);
            _game.TapButton("Available");
            _game.Run(1.5);
            var ingredient = Field<SpinnerSprite>(screen, "_ingredientSpinner");
            Assert.Equal("quark", (ingredient.SelectedSlice.Tag as Upgrade).SerializeName);
            var add = Field<GameButton>(screen, "_addIngredientButton");
            _game.Tap(Middle(add));
            _game.Run(0.5);
            _game.Tap(Middle(add));
            _game.Run(0.5);
            _game.Tap(Middle(Field<GameButton>(screen, "_craftButton")));
            _game.Run(1);
            _game.TapButton("Craft");
            var bench = ServiceCache<CraftingService>.Get(_game.Game).WorkBench;
            Assert.True(_game.RunUntil(() => bench.HasFinishedSlot, 30), "no craft finished");
            for (int i = 0; i < 3 && !screen.IsComplete; i++)
            {
                _game.TapButton("Claim Finished Crafts");
                _game.Run(1);
            }
            Assert.True(screen.Score > 0, "the claimed craft scored nothing");
            _game.Finish(screen, "craftitude");
        }
    }
}
