/*
 * Shows a string as one child sprite per character, so callers can work with each letter on its
 * own. Setting Text or Scale clears the children and rebuilds them. The rebuild builds a
 * left-aligned, vertically centred TextSprite from the font, splits it into per-character sprites,
 * and scales both their positions and their sizes. TextSprites hands those children back to
 * callers.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Layout;

namespace Taptitude.Layout
{
    public class EffectTextBlock : Element
    {
        Vector2 _scale = Vector2.One;
        SpriteFont _font;
        string _text;

        public EffectTextBlock(SpriteFont font)
        {
            Sprite = new Sprite();
            _font = font;
        }

        public string Text
        {
            get { return _text; }
            set 
            {
                _text = value; 
                // Every assignment rebuilds the letters, so any sprites obtained earlier from
                // TextSprites are no longer children.
                RebuildSprites();
            }
        }

        public Vector2 Scale
        {
            get { return _scale; }
            set 
            {
                Sprite.Scale = value;
                _scale = value; 
                RebuildSprites();
            }
        }

        /// <summary>
        /// The letters take the element's Color as it is when this runs, so a Color set after Text
        /// reaches only letters built by a later rebuild.
        /// </summary>
        void RebuildSprites()
        {
            Sprite.Children.Clear();
            if (_text != null)
            {
                // Create the TextSprite.
                TextSprite textSprite = new TextSprite(_font)
                {
                    Color = Color,
                    Text = _text,
                    HorizontalAlignment = TextHorizontalAlignment.Left,
                    VerticalAlignment = TextVerticalAlignment.Center,
                };

                foreach (TextSprite currentSprite in textSprite.DecomposeCharacters())
                {
                    // The composite sprite is built without a scale, so each offset is scaled
                    // here: a letter at x = 20 with scale 0.5 moves to x = 10, keeping the gaps in
                    // step with the shrunken glyphs.
                    currentSprite.Position *= _scale;
                    currentSprite.Scale = _scale;
                    Sprite.Children.Add(currentSprite);
                }
            }
        }

        public IEnumerable<TextSprite> TextSprites 
        {
            get
            {
                // Cast is valid because RebuildSprites is the only code here that adds children,
                // and it adds only TextSprites.
                return Sprite.Children.Cast<TextSprite>();
            }
        }
    }
}
