/*
 * Pink, breakable platform that gives the ball a drop boost and then breaks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class DropBoostPlatform : VelranexBouncePlatform
	{
		public DropBoostPlatform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public DropBoostPlatform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			CircleColor = Color.Pink;
			CircleStrokeColor = Color.LightGreen;
			IsVertical = vertical;
			IsBreakable = true;

			Init ();
		}

		/// <summary>
		/// Replaces the base hit logic entirely, so there is no normal bounce, no position snap and
		/// no broken-platform stat, and the platform breaks even with ninja boots on.
		/// </summary>
		public override void OnVelranexHit (VelranexBounceBall ball)
		{
			ball.DropBoost (ClockManager);
			DoBreak ();
		}
	}
}
