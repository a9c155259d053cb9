using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Graphics;

namespace Taptitude.Sprites
{
    /// <summary>
    /// A horizontal bar of the given width whose left part, Progress (0 to 1) of the width, is
    /// filled in Color; the rest shows the same colour at a quarter strength. Position is the
    /// bar's top-left corner.
    /// </summary>
    public class ProgressBarSprite : Sprite
    {
        private const float c_height = 16;

        private readonly float _width;
        private readonly TaptitudeRectangleSprite _track;
        private readonly TaptitudeRectangleSprite _fill;
        private float _progress;

        public ProgressBarSprite(ContentManager content, float width)
        {
            _width = width;
            _track = new TaptitudeRectangleSprite(content)
            {
                StrokeColor = Color.Transparent,
                Width = width,
                Height = c_height,
                Position = new Vector2(width / 2, c_height / 2)
            };
            _fill = new TaptitudeRectangleSprite(content)
            {
                StrokeColor = Color.Transparent,
                Height = c_height
            };
            Children.Add(_track);
            Children.Add(_fill);
            Color = Color.White;
            Progress = 0;
        }

        public float Progress
        {
            get { return _progress; }
            set
            {
                _progress = MathHelper.Clamp(value, 0, 1);
                _fill.Width = _width * _progress;
                _fill.Position = new Vector2(_fill.Width / 2, c_height / 2);
            }
        }

        public override Color Color
        {
            get { return base.Color; }
            set
            {
                base.Color = value;
                // Sprite's constructor sets Color before the bar's parts exist.
                _fill?.Color = value;
                _track?.Color = value * 0.25f;
            }
        }
    }
}
