/*
 * Builds one segment of the round sprite from two textured frames, a colour layer and an effect
 * layer, chosen as head or body art by the constructor flag. The Color property is routed to the
 * colour layer only, so tinting a segment leaves its effect layer as it is.
 */
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Screens;

namespace Taptitude.Screens
{
    public class RolyPolySegmentSprite : Sprite
    {
        private Screen _screen;

        private FrameSprite _segmentColor;
        private FrameSprite _segmentEffect;

        public RolyPolySegmentSprite(Screen screen, bool head)
        {
            _screen = screen;
            string colorFrame = "Images\\RolyPoly\\rolypolysegment";
            string colorEffect = "Images\\RolyPoly\\rolypolysegment_effect";
            if (head)
            {
                IsHead = true;
                colorFrame = "Images\\RolyPoly\\rolypolyhead";
                colorEffect = "Images\\RolyPoly\\rolypolyhead_effect";
            }
            // Both textures load through the owning screen's content manager; the colour frame is
            // added as a child before the effect frame.
            var texColor = this._screen.Content.Load<Texture2D>(colorFrame);
            var texEffect = this._screen.Content.Load<Texture2D>(colorEffect);
            _segmentColor = new FrameSprite(new Frame(texColor, new Vector2(218, 250), SpriteEffects.None));
            _segmentEffect = new FrameSprite(new Frame(texEffect, new Vector2(218, 250), SpriteEffects.None));
            Children.Add(_segmentColor);
            Children.Add(_segmentEffect);
        }

        public bool IsHead
        {
            get;
            set;
        }

        /// <summary>
        /// Reads and writes go to the colour frame alone; the getter falls back to Transparent if
        /// that frame is null.
        /// </summary>
        public override Microsoft.Xna.Framework.Color Color
        {
            get
            {
                var retval = Microsoft.Xna.Framework.Color.Transparent;
                if (_segmentColor != null)
                {
                    retval = _segmentColor.Color;
                }
                return retval;
            }
            set
            {
                if (_segmentColor != null)
                {
                    _segmentColor.Color = value;
                }
            }
        }
    }
}
