/*
 * Lets the player step a spaceship seed between an origin seed and a destination seed, one step
 * per press of a minus or plus button, while showing the current ship and its name. Button presses
 * only change the seed and set a flag. The next MeasureCore pass sees the flag, rebuilds the
 * slider row, updates the displayed name and raises ValueChanged. A press therefore takes effect
 * on screen only after the following layout pass.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Taptitude.Screens;
using XNAEngine.PixelArt;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Input;

namespace Taptitude.Layout
{
    public class ShipSliderControl : SuperSubpageButton
    {
        /// <summary>
        /// Raised from MeasureCore after each rebuild, including the first one, rather than
        /// directly from a button press.
        /// </summary>
        public EventHandler ValueChanged;

        SpaceshipSeed origin;
        SpaceshipSeed destination;
        public SpaceshipSeed Seed;
        PixelSpaceship ship;
        /// <summary>
        /// Net step count from the origin: it starts at 0, goes up 1 per plus press and down 1 per
        /// minus press, so two plus presses and one minus press give 1.
        /// </summary>
        int difference;
        public int Difference { get { return difference; } }

        int _touchID = -1;
        /// <summary>
        /// Starts true so that the first measure pass builds the slider and sets the name text.
        /// </summary>
        bool _fValueChanged = true;
        float _sliderWidth = 275f;
        Element _sliderElement = null;

        public ShipSliderControl(ScreenLayer layer, string text, SpriteFont font,
            SpaceshipSeed origin, SpaceshipSeed destination, PixelScreen pixelScreen)
            : base(layer, text, font)
        {
            this.origin = origin;
            this.destination = destination;
            // Seed begins at the origin end, so the minus button starts disabled and Difference
            // starts at 0.
            this.Seed = SpaceshipSeedHelper.Copy(origin);
            this.ship = new PixelSpaceship(pixelScreen, Seed);
            HideArrow = true;
        }

        void UpdateImage()
        {
            // Removes the previous slider row before building a new one, so repeated rebuilds do
            // not leave several rows in the stack.
            if (_sliderElement != null && _sliderElement.Parent != null)
                _sliderElement.Parent.Children.Remove(_sliderElement);

            _sliderElement = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0f, 0f, 40f, 0f),
                Width = _sliderWidth,
                Height = 15f,
            };

            Color color;
            Color insideColor;
            // At the origin end the minus button is drawn red and gets no Pressed handler, so the
            // seed cannot be stepped below the origin.
            if (Seed.Equals(origin))
            {
                color = Color.Red;
                insideColor = Color.Red * 0.5f;
            }
            else
            {
                color = Color.Turquoise;
                insideColor = Color.LightGreen;
            }

            GameButton minusButton = new GameButton(ScreenLayer.Screen.Content, ScreenLayer, insideColor, color)
            {
                Margin = new Thickness(-60f, -30f, 15f, 0f),
                Width = 40f,
                Height = 40f,
                VerticalAlignment = VerticalAlignment.Center,
                SuperText = "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"1.0\">-</Text>",
            };

            if (!Seed.Equals(origin))
            {
                minusButton.Pressed += (s, e) =>
                {
                    // Only the seed, the flag and the count change here; the buttons and ship
                    // image refresh on the next MeasureCore.
                    SpaceshipSeedHelper.EvolveSeed(Seed, origin, null);
                    _fValueChanged = true;
                    difference--;
                };
            }

            _sliderElement.Children.Add(minusButton);

            this.ship.Rebuild();
            // The frame origin is the texture centre, and the ship is drawn flipped vertically.
            ImageItem item = new ImageItem(ScreenLayer, new Frame(this.ship.Texture, new Vector2(ship.Texture.Width / 2, ship.Texture.Height / 2), SpriteEffects.FlipVertically))
            {
                Margin = new Thickness(0f, -32f, 0f, 0f),
                Width = _sliderWidth,
                Height = 64f,
            };

            _sliderElement.Children.Add(item);

            // The plus button follows the same rule at the destination end: it is red and inactive
            // once the seed equals the destination.
            if (Seed.Equals(destination))
            {
                color = Color.Red;
                insideColor = Color.Red * 0.5f;
            }
            else
            {
                color = Color.Turquoise;
                insideColor = Color.LightGreen;
            }

            GameButton plusButton = new GameButton(ScreenLayer.Screen.Content, ScreenLayer, insideColor, color)
            {
                Margin = new Thickness(15f, -30f, 0f, 0f),
                Width = 40f,
                Height = 40f,
                VerticalAlignment = VerticalAlignment.Center,
                SuperText = "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"1.0\">+</Text>",
            };
            if (!Seed.Equals(destination))
            {
                plusButton.Pressed += (s, e) =>
                {
                    SpaceshipSeedHelper.EvolveSeed(Seed, destination, null);
                    _fValueChanged = true;
                    difference++;
                };
            }
            _sliderElement.Children.Add(plusButton);

            // Places the row at index 1 of the base button's vertical stack, so it is inserted
            // after whatever item sits at index 0.
            _vertStack.Children.Insert(1, _sliderElement);
        }

        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            // The flag is cleared before rebuilding, so each change causes a single rebuild and a
            // single ValueChanged call.
            if (_fValueChanged)
            {
                _fValueChanged = false;
                UpdateImage();
                SetValue1(SpaceshipName.ConvertSeed(Seed, false));
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }

            return base.MeasureCore(availableSize);
        }
    }
}
