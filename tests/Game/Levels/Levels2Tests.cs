using System;
using System.Reflection;
using Android.Views;
using MiveNix.Layout;
using MiveNix.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude;
using Taptitude.Screens;
using Xunit;
using static Tests.Game.StartedGame;

namespace Tests.Game.Levels
{
    /// <summary>Levels of the second group: each opened from the menu, played by touch to its end.</summary>
    [Collection("game")]
    public class Levels2Tests
    {
        private readonly StartedGame _game;
        private readonly Random _random = new Random(2);
        public Levels2Tests(StartedGame game) { _game = game; }

        /// <summary>Asserts the level ended, its score was kept as the high score, and goes back to the menu.</summary>
        private void Finish(TaptitudeGameScreen screen, string id)
        {
            // -1 is "no score yet"; every level of this group ranks higher scores first.
            var high = _game.EndLevel(screen);
            // A score below zero (a net loss) is not kept.
            Assert.True(screen.Score < 0 || high >= 0 && high >= screen.Score, id + " high " + high + " score " + screen.Score);
        }

        /// <summary>The texts of the current ZoomUI's buttons, for failure messages.</summary>
        private string Buttons(Element root = null)
        {
            var screen = _game.Current as ZoomUIScreen;
            var texts = new System.Collections.Generic.List<string>();
            root = root ?? (screen == null ? null : screen.ZoomUI);
            if (root != null)
                StartedGame.Find<ButtonBase>(root, b => { texts.Add(b.Text); return false; });
            return string.Join("|", texts);
        }

        /// <summary>Where a Mine Sweeper cell not yet revealed shows on the screen.</summary>
        private Vector2 HiddenCell(TaptitudeGameScreen screen)
        {
            var cells = Field<Taptitude.Sprites.TaptitudeRectangleSprite[,]>(screen, "_cells");
            var revealed = Field<bool[,]>(screen, "_hitSquares");
            var camera = Field<MiveNix.Graphics.BasicCamera>(screen, "_camera");
            int col, row;
            do
            {
                col = _random.Next(cells.GetLength(0));
                row = _random.Next(cells.GetLength(1));
            } while (revealed[col, row]);
            return Vector2.Transform(cells[col, row].Position, camera.Transform);
        }

        [Fact]
        public void Joiners()
        {
            var screen = _game.OpenLevel("joiners");
            // Ninety seconds on the clock; drags across the board join what they can.
            for (double t = 0; t < 100 && !screen.IsComplete; t += 1)
            {
                var from = Anywhere(_random, 250, 650);
                _game.Drag(from, from + new Vector2(30, 0), from + new Vector2(60, 0), from + new Vector2(60, 30));
                _game.Run(0.9);
            }
            Finish(screen, "joiners");
        }

        [Fact]
        public void BrickBreaker()
        {
            var screen = _game.OpenLevel("brickbreaker");
            // The paddle is kept at the left edge until the ball gets past it.
            _game.TapUntilComplete(screen, () => new Vector2(10, 700), 120);
            Finish(screen, "brickbreaker");
        }

        [Fact]
        public void MineSweeper()
        {
            var screen = _game.OpenLevel("minesweeper");
            _game.TapUntilComplete(screen, () => HiddenCell(screen), 400);
            Finish(screen, "minesweeper");
        }

        [Fact]
        public void VideoPoker()
        {
            var screen = _game.OpenLevel("videopoker");
            // The buttons along the bottom: Cash Out, Bet One, Bet Max, Deal/Draw.
            var cashOut = new Vector2(75, 705);
            var deal = new Vector2(405, 705);
            _game.Tap(deal);
            _game.Run(1);
            var hand = Field<Taptitude.Sprites.CardSprite[]>(screen, "_hand");
            var held = hand[0];
            _game.TapAt(held.Position); // hold the first card
            _game.Tap(deal);
            _game.Run(2);
            Assert.Same(held, hand[0]); // Draw kept the held card
            _game.Tap(cashOut);
            _game.Run(0.5);
            Finish(screen, "videopoker");
        }

        [Fact]
        public void DrawCircle()
        {
            var screen = _game.OpenLevel("drawcircle");
            _game.Run(1);
            Assert.False(screen.IsComplete, "ended before any drawing");
            var points = new Vector2[41];
            for (int i = 0; i < points.Length; i++)
            {
                double a = i * Math.PI * 2 / (points.Length - 1);
                points[i] = new Vector2(240 + 150 * (float)Math.Cos(a), 450 + 150 * (float)Math.Sin(a));
            }
            _game.Drag(points);
            _game.RunUntil(() => screen.IsComplete, 10);
            Assert.True(screen.Score > 0, "a traced circle scores nothing");
            Finish(screen, "drawcircle");
        }

        [Fact]
        public void ShootingGallery()
        {
            var screen = _game.OpenLevel("shootinggallery");
            _game.TapUntilComplete(screen, () => Anywhere(_random), 120);
            Finish(screen, "shootinggallery");
        }

        [Fact]
        public void ShootingGalleryShootsAfterFingerLiftedWhilePaused()
        {
            var screen = _game.OpenLevel("shootinggallery");
            var ammo = Field<Taptitude.Screens.Games.ShootingGallery.GalleryAmmo>(screen, "_ammo");
            // A finger is down when the phone leaves the game; it lifts on the pause page.
            TouchScreen.Touch(0, TouchLocationState.Pressed, new Vector2(240, 400));
            _game.Run(0.5);
            _game.Call("OnPause");
            _game.Call("OnResume");
            Assert.True(screen.IsPaused);
            TouchScreen.Touch(0, TouchLocationState.Released, new Vector2(240, 400));
            _game.Step();
            _game.TapButton("Resume Playing");
            Assert.False(screen.IsPaused);
            _game.Run(1.5);
            // The next tap fires a shot.
            int bullets = ammo.BulletsRemaining;
            _game.Tap(new Vector2(240, 400));
            Assert.Equal(bullets - 1, ammo.BulletsRemaining);
        }

        [Fact]
        public void Hexplosion()
        {
            var screen = _game.OpenLevel("hexplosion");
            _game.Run(1);
            // Taps on nodes short of bursting spend the taps without chains giving any back.
            var nodes = Field<HexplosionNode[,]>(screen, "_nodes");
            for (int i = 0; i < 40 && !screen.IsComplete; i++)
            {
                HexplosionNode pick = null;
                foreach (var node in nodes)
                    if (node.Health > 0 && node.Health < 3)
                        pick = node;
                _game.Tap(pick.Position);
                _game.Run(1);
            }
            Finish(screen, "hexplosion");
        }

        [Fact]
        public void ParticleShooter()
        {
            var screen = _game.OpenLevel("particleshooter");
            _game.RunUntil(() => _game.Button("Enter Sector 1-1") != null, 10);
            _game.Run(1);
            _game.TapButton("Enter Sector 1-1");
            // The ship is left where it is until the enemies wreck it.
            _game.RunUntil(() => _game.Button("End Game") != null || screen.IsComplete, 180);
            Assert.True(_game.Button("End Game") != null, "no continue menu: " + Buttons());
            _game.Run(1);
            _game.TapButton("End Game");
            _game.RunUntil(() => screen.IsComplete, 5);
            Finish(screen, "particleshooter");
        }

        [Fact]
        public void ParticleShooterShipTakesAStyleWithFewerSolidCells()
        {
            // Templates of 8 x 16 cells: the old style has a solid cell at the top left, the new
            // style none, with a hull cell (seed bit 0) there.
            var oldCells = new Color[8 * 16];
            var newCells = new Color[8 * 16];
            oldCells[0] = new Color(0, 0, 0, 255);
            newCells[0] = new Color(102, 0, 0, 255);
            var oldStyle = new XNAEngine.PixelArt.BilateralStyle(new MiveNix.Content.ColorArray { Width = 8, Height = 16, Data = oldCells }, "old");
            var newStyle = new XNAEngine.PixelArt.BilateralStyle(new MiveNix.Content.ColorArray { Width = 8, Height = 16, Data = newCells }, "new");
            Assert.Equal(1u, newStyle.ConvertSeed(oldStyle, 0));
        }

        [Fact]
        public void BallyNinja()
        {
            var screen = _game.OpenLevel("ballyninja");
            // A few jumps, then the ball is left behind by the climbing view.
            for (int i = 0; i < 3; i++)
            {
                _game.Tap(new Vector2(240, 400));
                _game.Run(0.5);
            }
            _game.RunUntil(() => screen.IsComplete, 90);
            Finish(screen, "ballyninja");
        }

        [Fact]
        public void BallyMadness()
        {
            var screen = _game.OpenLevel("ballymadness");
            // Ten balls shot with the shoot button as aimed, then "End Game" on the continue menu.
            for (int i = 0; i < 80 && !screen.IsComplete; i++)
            {
                if (_game.Button("End Game") != null)
                    _game.TapButton("End Game");
                else
                    _game.Tap(Field<MiveNix.Graphics.Sprite>(screen, "_shootButton").Position);
                _game.Run(3);
            }
            _game.RunUntil(() => screen.IsComplete, 10);
            Finish(screen, "ballymadness");
        }

        [Fact]
        public void BubblePopple()
        {
            var screen = _game.OpenLevel("bubblepopple");
            // Every bubble shot the same way stacks up until the pile reaches the bottom.
            _game.TapUntilComplete(screen, () => new Vector2(40, 300), 150, 0.7);
            Finish(screen, "bubblepopple");
        }
    }
}
