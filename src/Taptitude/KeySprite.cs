/*
 * Draws a keyboard key as a centered nine-grid background with an optional icon child, and can
 * fade the background's tint to a highlight color and back. The drawn size is BaseWidth times
 * WidthMultiplier by BaseHeight. Each of those setters, and Position, re-runs UpdateSize so the
 * background stays centered on the key's origin. StartBlink and StopBlink share a saved tint and a
 * started flag, so a blink is started and then stopped in that order.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Animation;

namespace Taptitude
{
    public class KeySprite : Sprite
    {
        /// <summary>
        /// Same tint the constructor gives the background: 60% of the way from dark gray toward
        /// black.
        /// </summary>
        public static Color DefaultKeyColor = Color.Lerp(Color.DarkGray, Color.Black, 0.6f);

        public KeySprite(Screen screen)
        {
            HitTestSkipChildren = true;
            _screen = screen;

            _frame = new Frame(_screen.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Images\Cards\CardBlank"));

            // A uniform border of 10 is passed to the nine-grid built over the blank card texture.
            _keySprite = new NineGridSprite(_frame.Texture, new MiveNix.Util.Thickness(10));
            _keySprite.Color = Color.Lerp(Color.DarkGray, Color.Black, 0.6f);

            // Width and height start at zero, so the background has no size until BaseWidth or
            // BaseHeight is set.
            Children.Add(_keySprite);
        }

        public void StartBlink(Color color)
        {
            if (!_startedBlink)
            {
                _startedBlink = true;
                // The tint is captured only on the first blink and the flag is never cleared.
                // Every later StopBlink therefore restores that first color, even if Color was
                // changed in between.
                if (!_preBlinkColorSet)
                {
                    _preBlinkColor = Color;
                    _preBlinkColorSet = true;
                }

                // Fades from the saved tint, not the current one, to the target over a duration of
                // 0.1 on the screen's clock.
                new ColorFromToAnimation(_screen.ClockManager)
                {
                    From = _preBlinkColor,
                    To = color,
                    Duration = 0.1f,
                    Apply = c => Color = c
                }.Start();
            }
        }

        public void StopBlink()
        {
            // Fades from the tint now showing back to the saved one. The started flag clears only
            // when this fade completes, so a StartBlink during the fade-back is ignored.
            if (_startedBlink)
            {
                var animation = new ColorFromToAnimation(_screen.ClockManager)
                {
                    From = Color,
                    To = _preBlinkColor,
                    Duration = 0.1f,
                    Apply = c => Color = c
                };
                animation.Complete += (s, e) => _startedBlink = false;
                animation.Start();
            }
            else
            {
                // With no blink running, snaps straight to the saved tint if one was ever
                // captured.
                if (_preBlinkColorSet)
                    Color = _preBlinkColor;
            }
        }

        public Color Color
        {
            get
            {
                // Reads and writes the background's tint, not the icon's, and falls back to black
                // without a background.
                return _keySprite == null ? Color.Black : _keySprite.Color;
            }
            set
            {
                if (_keySprite != null)
                    _keySprite.Color = value;
            }
        }

        public Sprite Icon
        {
            get
            {
                return _iconSprite;
            }
            set
            {
                // Drops the previous icon from the child list, so only one icon is attached at a
                // time.
                if (_iconSprite != null)
                    Children.Remove(_iconSprite);
                _iconSprite = value;
                Children.Add(_iconSprite);
            }
        }

        public float WidthMultiplier
        {
            get
            {
                return _widthMultiplier;
            }
            set
            {
                _widthMultiplier = value;
                UpdateSize();
            }
        }

        public float Width
        {
            get
            {
                return _width * _widthMultiplier;
            }
        }

        public float Height
        {
            get
            {
                return _height;
            }
        }

        public float BaseWidth
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                UpdateSize();
            }
        }

        public float BaseHeight
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                UpdateSize();
            }
        }

        /// <summary>
        /// Hides the base Position so that moving the key re-runs UpdateSize. Assigning through a
        /// Sprite-typed reference skips that call.
        /// </summary>
        public Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                UpdateSize();
            }
        }

        void UpdateSize()
        {
            _keySprite.Width = _width * _widthMultiplier;
            _keySprite.Height = _height;
            // Offsets by half the size to center on the origin: base 100, multiplier 1.5 and
            // height 40 give a 150 by 40 background at (-75, -20).
            _keySprite.Position = new Vector2(-_keySprite.Width / 2, -_keySprite.Height / 2);
        }

        public System.Action<KeyboardSprite> KeyAction { get; set; }

        private Color _preBlinkColor;
        private bool _startedBlink;
        private bool _preBlinkColorSet;

        private float _widthMultiplier = 1;
        private float _width;
        private float _height;
        
        private NineGridSprite _keySprite;
        private Sprite _iconSprite;

        private Frame _frame;

        private readonly Screen _screen;
    }
}
