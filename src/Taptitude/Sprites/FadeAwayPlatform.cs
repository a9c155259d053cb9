/*
 * White-smoke platform that fades out once the view's Top drops below its Y and goes inactive when
 * the fade ends; only Update reads IsFadeAway, so setting it after Init is enough.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class FadeAwayPlatform : VelranexBouncePlatform
	{
		public FadeAwayPlatform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public FadeAwayPlatform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			CircleColor = Color.WhiteSmoke;
			CircleStrokeColor = Color.White;
			IsVertical = vertical;

			Init ();

			IsFadeAway = true;
		}
	}
}
