/*
 * Blue platform that turns yellow with an orange edge once it is set moving.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class StaticPlatform : VelranexBouncePlatform
	{
		public StaticPlatform (ContentManager contentManager, ClockManager clockManager) : this (contentManager, clockManager, false) { }

		public StaticPlatform (ContentManager contentManager, ClockManager clockManager, bool vertical) : base (contentManager, clockManager)
		{
			CircleColor = Color.Blue;
			CircleStrokeColor = Color.LightBlue;
			IsVertical = vertical;

			Init ();
		}

		public override bool IsMoving {
			get {
				return base.IsMoving;
			}
			set {
				base.IsMoving = value;

				// The base constructor runs this setter with false before Init builds _circles,
				// and this check keeps that call away from the circles. Setting false later keeps
				// the yellow colours.
				if (IsMoving) {
					CircleColor = Color.Yellow;
					CircleStrokeColor = Color.Orange;

					UpdateCircleColors ();
				}
			}
		}
	}
}
