/*
 * Runs a Lights Out puzzle: a grid of square sprites that are lit or dim, where tapping a square
 * flips it and its neighbours, and the level completes once none are lit. LoadLevel builds the
 * grid and scrambles it through the same HitSquare path a tap uses, so repeating those hits would
 * restore an all-dim board. Every flip goes through ToggleSingle and then OnBlockChange, which
 * keeps _activatedBlocks equal to the number of lit squares. OnUpdate polls that count to end the
 * level, and until then adds elapsed time to the score.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class LightsOutScreen : TaptitudeGameScreen
    {
        private static Color _enabledColor = Theme.CircleColor;
        private static Color _enabledStrokeColor = Color.Transparent;

        /// <summary>
        /// Dimmed lit colour. This needs _enabledColor declared above it, since static initializers
        /// run in textual order. ToggleSingle tells lit from dim by exact equality with these
        /// values.
        /// </summary>
        private static Color _disabledColor = _enabledColor * 0.2f;
        private static Color _disabledStrokeColor = Color.Transparent;

        /// <summary>
        /// Set while an animated flip runs; OnTouchBegin ignores taps while it is true.
        /// </summary>
        private bool _inAnimation;
        /// <summary>
        /// Count of lit squares, kept by OnBlockChange; zero means solved.
        /// </summary>
        private int _activatedBlocks;
        private TimeSpan _score = TimeSpan.Zero;
        private ScreenLayer _blockLayer;

        /// <summary>
        /// Blocks indexed by column, then row. ToggleSingle treats a missing key as off the board.
        /// </summary>
        private Dictionary<int, Dictionary<int, TaptitudeRectangleSprite>> _blocks = new Dictionary<int, Dictionary<int, TaptitudeRectangleSprite>>();
        
        public LightsOutScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level) 
        {
            // Set some defaults
            Width = 5;
            Height = 7;
            InitialToggles = 20;
        }

        protected override void SetUpgradeHudMargin()
        {
            this.UpgradeHud.Margin = new MiveNix.Util.Thickness(10, this.GetDefaultHudTopMargin() - 10, 0, 0);
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            _blockLayer = AddLayer(CameraManager.CreateOverlay(this.ScreenManager.Game.GraphicsDevice.PresentationParameters));
            // Squares share a 480-wide span. With Width 5 each is 96 across and the first centre
            // is (48, 752); columns step right and rows step toward smaller y.
            float width = 480f / Width;
            Vector2 start = new Vector2(width / 2, 800 - width / 2);
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    TaptitudeRectangleSprite sprite = new TaptitudeRectangleSprite(TaptitudeGame.Content);
                    sprite.Width = width;
                    sprite.Height = width;
                    sprite.Position = start + new Vector2(i * width, -j * width);
                    sprite.Color = _disabledColor;
                    sprite.StrokeColor = _disabledStrokeColor;
                    sprite.StrokeThickness = width / 10;
                    // Grid coordinates, read back by OnTouchBegin to map a hit sprite to its cell.
                    sprite.Tag = new Vector2(i, j);

                    if (!_blocks.ContainsKey(i))
                        _blocks.Add(i, new Dictionary<int, TaptitudeRectangleSprite>());
                    _blocks[i][j] = sprite;

                    _blockLayer.SpriteManager.Root.Children.Add(sprite);
                }
            }

            // Scrambles with non-animated hits, which update the count at once. If a batch cancels
            // out to no lit squares, another full batch runs.
            while (_activatedBlocks == 0)
            {
                for (int i = 0; i < InitialToggles; i++)
                {
                    HitSquare(MathUtil.RandomInt(Width), MathUtil.RandomInt(Height), false);
                }
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsComplete)
            {
                _score += time.ElapsedGameTime;
            
                // The count reaches zero only after the last flip's animation completes, because
                // animated flips report in their Complete handler.
                if (_activatedBlocks == 0)
                {
                    OnLevelComplete();
                }
            }
        }

        public override void UpdateScore()
        {
            Score = (float)_score.TotalMilliseconds;
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();

            foreach (KeyValuePair<int, Dictionary<int, TaptitudeRectangleSprite>> pair1 in _blocks)
            {
                foreach (KeyValuePair<int, TaptitudeRectangleSprite> pair2 in pair1.Value)
                {
                    var rectSprite = pair2.Value;
                    if (rectSprite != null)
                    {
                        // Each block gets its own timer with a random value from 0 to 0.5, and its
                        // handler sets the stroke and explodes the block with random arguments.
                        var timer = new MiveNix.Animation.Timer(this.ClockManager, MathUtil.RandomFloat(0, 0.5f), true, (s, e) =>
                        {
                            rectSprite.StrokeColor = Theme.CircleStrokeColor;
                            rectSprite.Explode(this.ClockManager, MathUtil.RandomInt(3, 9), MathUtil.RandomFloat(0.25f, 1.5f), MathUtil.RandomFloat(100, 400));
                        });
                    }
                }
            }
        }
        
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // Taps flip nothing once solved, while a flip animates, while paused, or when the
            // upgrade HUD took the touch.
            if (!IsComplete && !_inAnimation && !IsPaused && !UpgradeHudHandledInput)
            {
                TaptitudeRectangleSprite sprite = _blockLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeRectangleSprite;
                if (sprite != null)
                {
                    var v = (Vector2)sprite.Tag;
                    HitSquare((int)v.X, (int)v.Y, true);
                }
            }

            // Cleared after every touch, so a HUD touch blocks only that one touch.
            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Flips the cell and its four orthogonal neighbours; with LargeToggle the diagonals too, a
        /// full 3x3 square. Each hit is its own inverse, so hitting one cell twice restores the
        /// board.
        /// </summary>
        private void HitSquare(int x, int y, bool animate)
        {
            ToggleSingle(x, y, animate);
            ToggleSingle(x - 1, y, animate);
            ToggleSingle(x + 1, y, animate);
            ToggleSingle(x, y - 1, animate);
            ToggleSingle(x, y + 1, animate);

            if (LargeToggle)
            {
                ToggleSingle(x - 1, y + 1, animate);
                ToggleSingle(x + 1, y + 1, animate);
                ToggleSingle(x - 1, y - 1, animate);
                ToggleSingle(x + 1, y - 1, animate);
            }
        }

        private void ToggleSingle(int x, int y, bool animate)
        {
            // Wraps a single step only. On a 5-wide grid, x of -1 becomes 4 and x of 5 becomes 0.
            if (Wrap)
            {
                if (x < 0)
                    x = Width - Math.Abs(x);
                if (y < 0)
                    y = Height - Math.Abs(y);
                if (Width > 0 && x >= Width)
                    x = x - Width;
                if (Height > 0 && y >= Height)
                    y = y - Height;
            }

            // Without Wrap an off-board neighbour has no key and is skipped. Hitting corner (0,0)
            // on a 5x7 grid flips three squares.
            if (_blocks.ContainsKey(x) && _blocks[x].ContainsKey(y))
            {
                Color currentColor = _blocks[x][y].Color;
                Color currentStroke = _blocks[x][y].StrokeColor;
                // Any colour not exactly dim is treated as lit and heads to dim.
                Color toColor = currentColor == _disabledColor ? _enabledColor : _disabledColor;
                Color toStroke = currentStroke == _disabledStrokeColor ? _enabledStrokeColor : _disabledStrokeColor;
                var duration = 0.5f;
                if (animate)
                {
                    _inAnimation = true;
                    FloatFromToAnimation anim = new FloatFromToAnimation(ClockManager);
                    anim.From = 0;
                    anim.To = 1;
                    anim.Apply = (v) =>
                    {
                        _blocks[x][y].Color = Color.Lerp(currentColor, toColor, v);
                        _blocks[x][y].StrokeColor = Color.Lerp(currentStroke, toStroke, v);
                    };
                    anim.Duration = duration;
                    anim.Start();
                    // A five-cell hit starts five animations, and the first to complete clears
                    // _inAnimation.
                    anim.Complete += (p1, p2) =>
                    {
                        OnBlockChange(x, y);
                        _inAnimation = false;
                    };
                }
                else
                {
                    _blocks[x][y].Color = toColor;
                    _blocks[x][y].StrokeColor = toStroke;
                    OnBlockChange(x, y);
                }
            }
        }

        private void OnBlockChange(int x, int y)
        {
            // Called after the colour is final, so a square now lit adds one and a square now dim
            // removes one.
            if (_blocks[x][y].Color == _enabledColor)
            {
                _activatedBlocks++;
            }
            else
            {
                _activatedBlocks--;
            }
        }
        
        /// <summary>
        /// Columns; also sets the square size as 480 divided by it.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Number of random hits in each scramble batch.
        /// </summary>
        public int InitialToggles { get; set; }

        public bool Wrap { get; set; }

        public bool LargeToggle { get; set; }
    }
}
