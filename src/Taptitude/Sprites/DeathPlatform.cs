/*
 * Red, pink-edged killer platform: a hit runs DoKill, exploding its circles and notifying the
 * ball, unless the ball has fire boots; the two-argument constructor makes it horizontal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class DeathPlatform : VelranexBouncePlatform
	{
		public DeathPlatform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public DeathPlatform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			CircleColor = Color.Red;
			CircleStrokeColor = Color.Pink;
			IsVertical = vertical;
			IsKiller = true;

			Init ();
		}
	}
}
