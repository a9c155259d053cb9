/*
 * Sandy-brown, white-edged circle platform that breaks on a ball hit unless the ball has ninja
 * boots; the two-argument constructor makes it horizontal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class BreakingPlatform : VelranexBouncePlatform
	{
		public BreakingPlatform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public BreakingPlatform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			CircleColor = Color.SandyBrown;
			CircleStrokeColor = Color.White;
			IsVertical = vertical;

			// Init reads the colours and IsVertical to build the circles, so they are set first.
			Init ();

			IsBreakable = true;
		}
	}
}
