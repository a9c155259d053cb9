/*
 * Shows a ship built from a seed between minus and plus buttons, so the player can step the seed
 * away from a fixed origin and back. The constructor keeps the origin and edits a copy of it.
 * Button presses change that copy and only set a flag. The next MeasureCore sees the flag,
 * rebuilds the slider row, updates the name text and raises ValueChanged. Difference counts the
 * net number of plus steps taken since the origin.
 */
using System;
using System.Collections.Generic;
using XNAEngine.PixelArt;
using MiveNix.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Layout;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Taptitude.Screens;

namespace Taptitude.Layout
{
    public class RandomShipSliderControl : SuperSubpageButton
    {
        /// <summary>
        /// Plus adds one and minus takes one away, and it resets to 0 whenever the seed matches the
        /// origin again.
        /// </summary>
        public int Difference { get { return difference; } }

        public EventHandler ValueChanged;

        /// <summary>
        /// Never edited here; it is the reference that the minus button steps back toward and that
        /// Equals checks compare against.
        /// </summary>
        private SpaceshipSeed origin;
        public SpaceshipSeed Seed;
        private PixelSpaceship ship;

        private int difference = 0;
        private Element _sliderElement;

        private int _touchID = -1;
        /// <summary>
        /// Starts true so the first MeasureCore builds the slider row and sets the name before
        /// anything is pressed.
        /// </summary>
        private bool _fValueChanged = true;
        private float _sliderWidth = 275;

        public RandomShipSliderControl(ScreenLayer layer, string text, SpriteFont font, SpaceshipSeed origin, PixelScreen pixelScreen) :
            base(layer, text, font)
        {
            this.origin = origin;
            this.Seed = origin.Copy();
            this.ship = new PixelSpaceship(pixelScreen, this.Seed);

            HideArrow = true;
        }

        /// <summary>
        /// Removing the old row first keeps exactly one slider in the vertical stack, however many
        /// times the row is rebuilt.
        /// </summary>
        private void UpdateImage()
        {
            // Remove old sliderElement
            if (_sliderElement != null && _sliderElement.Parent != null)
            {
                _sliderElement.Parent.Children.Remove(_sliderElement);
            }

            _sliderElement = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 40, 0),
                Width = _sliderWidth,
                Height = 15
            };

            Color color1, color2;

            // Minus button

            if (this.Seed.Equals(this.origin))
            {
                color1 = Color.Red;
                color2 = Color.Red * 0.5f;
            }
            else
            {
                color1 = Color.Turquoise;
                color2 = Color.LightGreen;
            }
            GameButton minusBtn = new GameButton(ScreenLayer.Screen.Content, ScreenLayer, color2, color1)
            {
                Margin = new Thickness(-60, -30, 15, 0),
                Width = 40,
                Height = 40,
                VerticalAlignment = VerticalAlignment.Center,
                SuperText = "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"1.0\">-</Text>"
            };
            if (!this.Seed.Equals(this.origin))
            {
                minusBtn.Pressed += (s, e) =>
                {
                    SpaceshipSeedHelper.EvolveSeed(this.Seed, this.origin, null);
                    _fValueChanged = true;
                    this.difference--;
                    // Resetting here means that reaching the origin always gives a Difference of
                    // 0, whatever count built up before.
                    if (this.Seed.Equals(this.origin))
                    {
                        this.difference = 0;
                    }
                };
            }
            _sliderElement.Children.Add(minusBtn);

            // The seed may have changed since the last build, so the texture is rebuilt before it
            // is read for the frame.
            ship.Rebuild();

            // The frame's origin is the texture centre; for a 64×32 texture that is (32, 16).
            Frame shipFrame = new Frame(this.ship.Texture, new Vector2(this.ship.Texture.Width / 2, this.ship.Texture.Height / 2), SpriteEffects.FlipVertically);
            ImageItem item = new ImageItem(ScreenLayer, shipFrame);
            item.Margin = new Thickness(0, -32, 0, 0);
            item.Width = _sliderWidth;
            item.Height = 64;

            _sliderElement.Children.Add(item);


            // Plus button

            color1 = Color.Turquoise;
            color2 = Color.LightGreen;
            GameButton plusBtn = new GameButton(ScreenLayer.Screen.Content, ScreenLayer, color2, color1)
            {
                Margin = new Thickness(15, -30, 0, 0),
                Width = 40,
                Height = 40,
                VerticalAlignment = VerticalAlignment.Center,
                SuperText = "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"1.0\">+</Text>"
            };
            // Mutates the seed in place with no upper limit on steps; the new look appears only
            // after the flagged re-measure.
            plusBtn.Pressed += (s, e) =>
            {
                SpaceshipSeedHelper.MutateSeed(this.Seed);
                _fValueChanged = true;
                this.difference++;
            };

            _sliderElement.Children.Add(plusBtn);

            // Index 1 places the slider just after the first child of the vertical stack.
            this._vertStack.Children.Insert(1, _sliderElement);
        }

        #region Layout methods

        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            // The flag is cleared before the rebuild, so a measure pass triggered by the rebuild
            // does not repeat it.
            if (_fValueChanged)
            {
                _fValueChanged = false;

                UpdateImage();
                SetValue1(SpaceshipName.ConvertSeed(this.Seed, false));
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }

            return base.MeasureCore(availableSize);
        }

        #endregion

    }
}
