/*
 * Wraps one TextSprite child so a score can be drawn as a sprite. Text and TextColor read and
 * write straight through to that child.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;

namespace Taptitude.Sprites
{
	public class ScoreSprite : Sprite
	{
		public readonly TextSprite _text;

		public ScoreSprite(ContentManager content, SpriteFont font)
		{
			_text = new TextSprite(font);
			Children.Add(_text);
		}

		public string Text {
			get { return _text.Text; }
			set { _text.Text = value; }
		}

		public Color TextColor {
			get { return _text.Color; }
			set { _text.Color = value; }
		}
	}
}
