/*
 * Black, three-circle platform that gives the ball a floaty bounce.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class FloatyBouncePlatform : VelranexBouncePlatform
	{
		public FloatyBouncePlatform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public FloatyBouncePlatform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			CircleColor = Color.Black;
			CircleStrokeColor = Color.White;

			CircleCount = 3;

			IsVertical = vertical;

			Init ();
		}

		/// <summary>
		/// Skips the base breakable and killer handling and sets the ball on top even on a vertical
		/// platform: with platform Y 500 and ball radius 20, ball Y becomes 500 − 20 − 12 = 468.
		/// </summary>
		public override void OnVelranexHit (VelranexBounceBall ball)
		{
			ball.FloatyBounce (ClockManager);
			ball.Position = new Vector2 (ball.Position.X, Position.Y - ball.Radius - c_platformBallRadius);
		}
	}
}
