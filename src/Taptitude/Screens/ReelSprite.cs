/*
 * Draws one slot-machine reel as a column of symbol cells scrolled by ReelOffset. Each entry of
 * the reel list indexes one of five loaded symbol frames, so entries must lie from 0 to 4.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MiveNix.Core;
using MiveNix.Animation;

namespace Taptitude.Screens
{
	public class ReelSprite : Sprite
	{
		List<int> _reel;

		Frame _symbolBackground;

		int symbolHeight = 123;
		int symbolWidth = 74;

		Frame[] _symbols;

		public float ReelOffset { get; set; }

		public ReelSprite(ContentManager content, List<int> reel)
		{
			_reel = reel;

			_symbolBackground = new Frame(content.Load<Texture2D>(@"Images\symbolbackground"));

			_symbols = new Frame[5];
			_symbols[0] = new Frame(content.Load<Texture2D>(@"Images\Velranex\kingscrown"));
			_symbols[1] = new Frame(content.Load<Texture2D>(@"Images\CoinMiner\diamond"));
			_symbols[2] = new Frame(content.Load<Texture2D>(@"Icons\coin"));
			_symbols[3] = new Frame(content.Load<Texture2D>(@"Images\CoinMiner\charm"));
			_symbols[4] = new Frame(content.Load<Texture2D>(@"Images\CoinMiner\bang"));
		}

		/// <summary>
		/// The integer part of ReelOffset picks the starting entry, and the fraction shifts the
		/// cells down. For example, 3.25 starts at Y 61+0.25*122=91.5 with entry 2 (r=-1). Each
		/// later cell is drawn 123 higher, and indexes wrap around the list.
		/// </summary>
		protected override void DrawCore(DrawingContext context, ref Matrix global)
		{
			int symbol = (int)ReelOffset;

			float progress = ReelOffset - symbol;
			

			Vector2 center = new Vector2(symbolWidth / 2, symbolHeight / 2);

			Vector2 position = new Vector2(center.X, center.Y + progress *center.Y*2);

			// draw six, above and below the actual bounds

			for (int r = -1; r < 5; r++)
			{
				var globalTransform = Matrix.CreateTranslation(position.X, position.Y, 0) * global;

				context.Draw(ref _symbolBackground, Color.White, ref globalTransform);

				var symbolFrame = _symbols[_reel[(symbol + r + _reel.Count) % _reel.Count]];

				context.Draw(ref symbolFrame, Color.White, ref globalTransform);

				position.Y -= symbolHeight;
			}

			base.DrawCore(context, ref global);
		}
	}
}
