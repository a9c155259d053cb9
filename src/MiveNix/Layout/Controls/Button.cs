/*
 * Shows an image that switches to a pressed frame while touched, and raises Pressed when the touch
 * that began on it ends over the same image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Layout.Controls
{
    public class Button : Control
    {
        /// <summary>
        /// Raised by OnPressed, either from a completed touch or from a call to Press.
        /// </summary>
        public EventHandler Pressed;

        private int _touchID;

        private Image _image;

        private Frame _frame;
        private Frame _framePressed;

        public Button(ScreenLayer screenLayer, Frame frame, Frame framePressed) : base(screenLayer)
        {
            _frame = frame;
            _framePressed = framePressed;

            _image = new Image(_frame);
            Children.Add(_image);
        }

        public void Press()
        {
            OnPressed();
        }

        /// <summary>
        /// Returning true stops routing, so ancestor controls never see this touch begin.
        /// </summary>
        public override bool OnTouchBegin(int id, Vector2 position)
        {
            _touchID = id;
            _image.Frame = _framePressed;

            return true;
        }

        public override bool OnTouchEnd(int id, Vector2 position)
        {
            // Only the touch recorded at begin restores the normal frame; the hit test makes a
            // release whose topmost sprite is not the image's revert without raising Pressed.
            if (_touchID == id)
            {
                _image.Frame = _frame;

                Sprite s = ScreenLayer.SpriteManager.Root.HitTestPoint(position);
                if (s == _image.Sprite)
                {
                    OnPressed();
                }
            }

            return true;
        }

        private void OnPressed()
        {
            if (Pressed != null)
            {
                Pressed(this, EventArgs.Empty);
            }
        }

        public override Color Color
        {
            get { return _image.Color; }
            set { _image.Color = value; }
        }
    }
}
