/*
 * Light-blue platform with two circles instead of the base default of four, horizontal unless the
 * vertical flag is passed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class DinkyPlatform : VelranexBouncePlatform
	{
		public DinkyPlatform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public DinkyPlatform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			// CircleCount must be set before Init; two 12-radius circles span 48 units, half the
			// default width.
			CircleCount = 2;

			CircleColor = Color.LightBlue;
			CircleStrokeColor = Color.White;
			IsVertical = vertical;

			Init ();
		}
	}
}
