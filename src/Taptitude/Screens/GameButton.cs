/*
 * Defines a touchable square control that draws a three-pixel textured border around a text flow
 * and animates the border's color as it is pressed, released, enabled or disabled. Touch begin
 * fades the border to the down color and marks the button pressed. Touch end fades it back to the
 * up color, raises Pressed, then clears the pressed flag. While disabled, touches go to the base
 * control's handlers instead and no event is raised. Each color change is a short clock-driven
 * animation that starts from the color the border currently shows, so a new animation picks up
 * wherever an earlier one left it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Upgrades;
using Taptitude.Stats;
using Taptitude.Crafting;
using MiveNix;
using MiveNix.Layout;
using MiveNix.Animation;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    // Buttons for Taptitude
    public class GameButton : Control
    {
        /// <summary>
        /// Uses the theme's stroke and secondary circle colors as the up and down colors.
        /// </summary>
        public GameButton(
            TaptitudeGameScreen screen, ScreenLayer screenLayer) : this(screen, screenLayer, Theme.CircleStrokeColor, Theme.SecondaryCircleColor) {}

        public GameButton(
            TaptitudeGameScreen screen, ScreenLayer screenLayer, Color buttonUpColor, Color buttonDownColor) : this(screen.Content, screenLayer, buttonUpColor, buttonDownColor) {}

        /// <summary>
        /// Every button starts at 100 by 100 and enabled. The text flow is a child of the border
        /// rather than of the button, so the text is laid out inside the border's thickness and
        /// centered vertically.
        /// </summary>
        public GameButton(ContentManager content, ScreenLayer screenLayer, Color buttonUpColor, Color buttonDownColor) : base(screenLayer)
        {
            this.Height = 100;
            this.Width = 100;

            ButtonUpColor = buttonUpColor;
            ButtonDownColor = buttonDownColor;

            Texture2D borderTexture = content.Load<Texture2D>("Images\\border");

            _border = new Border(borderTexture, new Thickness(3))
            {
                Color = ButtonUpColor
            };
            Children.Add(_border);

            _textFlow = new TextFlow(content)
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            _border.Children.Add(_textFlow);
        }

        public bool IsPressed { get; private set; }

        /// <summary>
        /// When enabled, returns true to claim the touch and starts the very short animation toward
        /// the down color.
        /// </summary>
        public override bool OnTouchBegin(int id, Vector2 position)
        {
            if (IsEnabled) {
                ColorFromToAnimation animation = new ColorFromToAnimation(ScreenLayer.Screen.ClockManager)
                {
                    From = _border.Color,
                    To = ButtonDownColor,
                    Duration = 0.03,
                    Apply = v => _border.Color = v,
                    ProgressTransform = ProgressTransforms.Snake
                };
                animation.Start();

                IsPressed = true;

                return true;
            }
            return base.OnTouchBegin(id, position);
        }

        /// <summary>
        /// Pressed is raised before IsPressed is reset, so handlers still see IsPressed as true
        /// while they run. The release fade is slower than the press animation.
        /// </summary>
        public override bool OnTouchEnd(int id, Vector2 position)
        {
            if (IsEnabled) {
                ColorFromToAnimation animation = new ColorFromToAnimation(ScreenLayer.Screen.ClockManager)
                {
                    From = _border.Color,
                    To = ButtonUpColor,
                    Duration = 0.25f,
                    Apply = v => _border.Color = v,
                    ProgressTransform = ProgressTransforms.Snake
                };
                animation.Start();

                OnPressed(EventArgs.Empty);

                IsPressed = false;

                return true;
            }
            return base.OnTouchEnd(id, position);
        }

        public event EventHandler Pressed;

        public void OnPressed(EventArgs e)
        {
            // Copying the delegate to a local means a handler that unsubscribes between the null
            // check and the call cannot leave a null delegate to invoke.
            var tmp = Pressed;
            if (tmp != null) {
                tmp(this, e);
            }
        }

        public string SuperText {
            get { return _textFlow.Content.ToString(); }
            // The value must be well-formed XML with a single root element. Otherwise
            // XElement.Parse throws before the assignment, so the previous content stays.
            set { _textFlow.Content = System.Xml.Linq.XElement.Parse(value); }
        }

        public Color ButtonUpColor { get; set; }
        public Color ButtonDownColor { get; set; }

        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                // Setting the same value does nothing, so no animation restarts. On a change, the
                // border and text fade together over the same duration: to the up color and white
                // when enabled, or both to dark gray when disabled.
                if (_isEnabled != value) {
                    _isEnabled = value;

                    ColorFromToAnimation animation = new ColorFromToAnimation(ScreenLayer.Screen.ClockManager)
                    {
                        From = _border.Color,
                        To = _isEnabled ? ButtonUpColor : Color.DarkGray,
                        Duration = 0.25f,
                        Apply = v => _border.Color = v,
                        ProgressTransform = ProgressTransforms.Snake
                    };
                    animation.Start();

                    ColorFromToAnimation textAnimation = new ColorFromToAnimation(ScreenLayer.Screen.ClockManager)
                    {
                        From = _textFlow.Color,
                        To = _isEnabled ? Color.White : Color.DarkGray,
                        Duration = 0.25f,
                        Apply = v => _textFlow.Color = v,
                        ProgressTransform = ProgressTransforms.Snake
                    };
                    textAnimation.Start();
                }
            }
        }

        /// <summary>
        /// Gives callers direct access to the border, including the Color property that the
        /// animations write to.
        /// </summary>
        public Border Border {
            get { return _border; }
        }

        Border _border;
        TextFlow _textFlow;
        bool _isEnabled = true;
    }
}
