using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude;
using Android.Views;
using TalreRia;
using Taptitude.Screens;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>Levels of the first group: each opened from the menu, played by touch to its end.</summary>
    [Collection("game")]
    public class Levels1Tests
    {
        private readonly StartedGame _game;
        private readonly Random _random = new Random(1);
        public Levels1Tests(StartedGame game) { _game = game; }

        /// <summary>Points along the corners' outline, closed, some between every two corners.</summary>
        private static Vector2[] Outline(params Vector2[] corners)
        {
            const int between = 10;
            var points = new Vector2[corners.Length * between + 1];
            for (int i = 0; i < points.Length; i++)
            {
                var a = corners[(i / between) % corners.Length];
                var b = corners[(i / between + 1) % corners.Length];
                points[i] = Vector2.Lerp(a, b, (i % between) / (float)between);
            }
            return points;
        }

        /// <summary>A finger held at a position until the level ends or the game time runs out.</summary>
        private void HoldUntilComplete(TaptitudeGameScreen screen, Vector2 position, double seconds)
        {
            TouchScreen.Touch(0, TouchLocationState.Pressed, position);
            _game.Step();
            for (double t = 0; t < seconds && !screen.IsComplete; t += 0.5)
            {
                TouchScreen.Touch(0, TouchLocationState.Moved, position);
                _game.Run(0.5);
            }
            TouchScreen.Touch(0, TouchLocationState.Released, position);
            _game.Step();
        }

        /// <summary>Taps a button of the level's own menu.</summary>
        private void TapInLevel(TaptitudeGameScreen screen, string text)
        {
            var button = screen.ZoomUI == null ? null : StartedGame.Find<MiveNix.Layout.ButtonBase>(screen.ZoomUI, b => b.Text == text);
            Assert.True(button != null, "no button " + text + " in " + screen.LevelDescriptor.ID);
            _game.Tap(_game.ScreenPosition(button));
        }

        /// <summary>Taps the back arrow of the level's menu (the upgrades page goes back to the pause page).</summary>
        private void TapBack(TaptitudeGameScreen screen)
        {
            // A press near the menu's top-left corner is its back button.
            var corner = screen.ZoomUI.LayoutOffset + new Vector2(20, 20);
            _game.TapAt(corner);
        }

        /// <summary>A point near the sprite's position where a hit test finds that sprite.</summary>
        private static Vector2 Spot(MiveNix.Graphics.Sprite root, MiveNix.Graphics.Sprite sprite)
        {
            var at = Vector2.Transform(Vector2.Zero, sprite.GetTransformToRoot());
            for (int r = 0; r < 40; r += 2)
                for (int dx = -r; dx <= r; dx += 2)
                    for (int dy = -r; dy <= r; dy += 2)
                        if (root.HitTestPoint(at + new Vector2(dx, dy)) == sprite)
                            return at + new Vector2(dx, dy);
            return at;
        }

        [Fact]
        public void DrawTriangle()
        {
            var screen = _game.OpenLevel("drawtriangle");
            _game.Drag(Outline(new Vector2(240, 250), new Vector2(400, 600), new Vector2(80, 600)));
            _game.RunUntil(() => screen.IsComplete, 10);
            Assert.True(screen.Score > 0, "a traced triangle scores nothing");
            _game.Finish(screen, "drawtriangle");
        }

        [Fact]
        public void DrawSquare()
        {
            var screen = _game.OpenLevel("drawsquare");
            _game.Drag(Outline(new Vector2(90, 300), new Vector2(390, 300), new Vector2(390, 600), new Vector2(90, 600)));
            _game.RunUntil(() => screen.IsComplete, 10);
            Assert.True(screen.Score > 0, "a traced square scores nothing");
            _game.Finish(screen, "drawsquare");
        }
    
        [Fact]
        public void MoonMiner()
        {
            var screen = _game.OpenLevel("moonminer");
            // Held below and to the left of the spaceman: he walks and digs away from the ship,
            // where his air runs out (60 s) and then his health.
            HoldUntilComplete(screen, new Vector2(60, 720), 200);
            _game.Finish(screen, "moonminer");
        }
    
        [Fact]
        public void ShapeNinja()
        {
            var screen = _game.OpenLevel("shapeninja");
            // Taps slice what they touch, and sooner or later a bomb, which ends the level; they
            // stay right of the upgrade hud, whose press would pause the level.
            _game.TapUntilComplete(screen, () => new Vector2(_random.Next(160, 460), _random.Next(150, 760)), 120);
            _game.Finish(screen, "shapeninja");
        }

        [Fact]
        public void Elematch()
        {
            var screen = _game.OpenLevel("elematch");
            _game.TapUntilComplete(screen, () => Anywhere(_random), 120);
            _game.Finish(screen, "elematch");
        }
    
        [Fact]
        public void CoinMiner()
        {
            var screen = _game.OpenLevel("coinminer");
            // Taps dig where they land until the clock runs out (clear of the hud at the bottom left).
            for (double t = 0; t < 150 && !screen.IsComplete; t += 0.4)
            {
                if (screen.IsPaused && screen.ZoomUI != null)
                    TapBack(screen);
                else
                    _game.Tap(Anywhere(_random, 300, 700));
                _game.Run(0.3);
            }

            _game.Finish(screen, "coinminer");
        }

        [Fact]
        public void FishFeeder()
        {
            var screen = _game.OpenLevel("fishfeeder");
            // Taps drop food into the tank for the sixty seconds of the session.
            _game.TapUntilComplete(screen, () => Anywhere(_random, 200, 700), 90, 1);
            _game.Finish(screen, "fishfeeder");
        }

        [Fact]
        public void BubbleBooyah()
        {
            var screen = _game.OpenLevel("bubblebooyah");
            _game.TapUntilComplete(screen, () => Anywhere(_random), 200);
            _game.Finish(screen, "bubblebooyah");
        }

        [Fact]
        public void Mahjong()
        {
            var screen = (MahjongScreen)_game.OpenLevel("mahjong");
            // Pairs of free tiles with the same face, each tapped in turn, until the board is
            // cleared or no moves are left.
            for (int i = 0; i < 80 && !screen.IsComplete; i++)
            {
                var free = new System.Collections.Generic.List<MahjongNode>();
                foreach (var structure in screen._structures)
                    foreach (var node in structure.MahjongNodes)
                        if (node.Card != null && !structure.RemovedNodes.ContainsKey(node.Id) && node.IsRemovable())
                            free.Add(node);
                var pair = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.GroupBy(free, n => n.Card.Tag), g => System.Linq.Enumerable.Count(g) > 1);
                if (pair == null)
                {
                    _game.Run(1);
                    continue;
                }
                foreach (var node in System.Linq.Enumerable.Take(pair, 2))
                    _game.TapAt(node.Card.Position);
                _game.Run(0.3);
            }
            _game.RunUntil(() => screen.IsComplete, 5);
            _game.Finish(screen, "mahjong");
        }
    
        [Fact]
        public void MemoryMatch()
        {
            var screen = _game.OpenLevel("memorymatch");
            // A player with a perfect memory: each card, then the one with the same face.
            // The cards fly in first.
            Assert.True(_game.RunUntil(() => Field<bool>(screen, "_started"), 10), "the cards never came in");
            var cards = Field<Taptitude.Sprites.MemoryMatchCard[]>(screen, "_cards");
            var matrix = _game.Game.ScreenManager.DrawingContext.ViewportMatrix;
            var root = Field<MiveNix.Screens.ScreenLayer>(screen, "_cardLayer").SpriteManager.Root;
            foreach (var card in cards)
            {
                if (!card.IsFacingDown)
                    continue;
                var partner = Array.Find(cards, c => c != card && c.Tag.Equals(card.Tag));
                _game.Tap(Vector2.Transform(Spot(root, card), matrix));
                _game.Run(0.5);
                _game.Tap(Vector2.Transform(Spot(root, partner), matrix));
                // Matched cards burst over their neighbours for a while.
                _game.Run(2.5);
            }
            _game.RunUntil(() => screen.IsComplete, 5);
            _game.Finish(screen, "memorymatch");
        }
    }
}
