/*
 * Purple, black-edged platform that triggers the ball's QuickStart1Bounce on contact.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class QuickStart1Platform : VelranexBouncePlatform
	{
		public QuickStart1Platform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public QuickStart1Platform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			CircleColor = Color.Purple;
			CircleStrokeColor = Color.Black;
			IsVertical = vertical;

			Init ();
		}

		/// <summary>
		/// Bypasses the base bounce, break and kill checks, then rests the ball one ball radius
		/// plus one circle radius above Position.Y, whatever IsVertical is.
		/// </summary>
		public override void OnVelranexHit (VelranexBounceBall ball)
		{
			ball.QuickStart1Bounce (ClockManager);
			ball.Position = new Vector2 (ball.Position.X, Position.Y - ball.Radius - c_platformBallRadius);
		}
	}
}
