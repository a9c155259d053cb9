/*
 * Shows a single TextSprite as a layout element, aligned to the left and top, and exposes its
 * font, text and scale as properties that read and write the sprite directly. Each accessor casts
 * Sprite to TextSprite, so they depend on Sprite still holding a TextSprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MiveNix.Layout {
    public class TextBlock : Element {
        public TextBlock(SpriteFont font) {
            Sprite = new TextSprite( font ) {
                HorizontalAlignment = TextHorizontalAlignment.Left,
				VerticalAlignment = TextVerticalAlignment.Top
            };
        }

        public SpriteFont Font {
            get  { return ((TextSprite)Sprite).Font; }
            set { ((TextSprite)Sprite).Font = value; }
        }

        public string Text {
            get { return TextSprite.Text; }
            set { TextSprite.Text = value; }
        }

        public Vector2 Scale {
            get { return TextSprite.Scale; }
            set { TextSprite.Scale = value; }
        }

        TextSprite TextSprite {
            get { return (TextSprite)Sprite; }
        }
    }
}
