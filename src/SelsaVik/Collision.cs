/*
 * Tests a circle against an axis-aligned rectangle through the rectangle point nearest the
 * circle's center; Collision only declares private category and passability enums.
 */
using System;
using Microsoft.Xna.Framework;

namespace SelsaVik
{
	/// <summary>
	/// Defines a solid, immovable circle in 2D space.
	/// </summary>
	public struct Circle
	{
		public Vector2 Center;
		public float Radius;

		public Circle(Vector2 position, float radius)
		{
			this.Center = position;
			this.Radius = radius;
		}

		public bool Intersects(Rectangle rectangle)
		{
			// Clamping each coordinate into the rectangle gives its point nearest the center; e.g.
			// center (10,5) against a rectangle spanning X 0 to 4 clamps X to 4, a gap of 6, whose
			// square 36 is compared with Radius squared.
			Vector2 v = new Vector2(MathHelper.Clamp(Center.X, rectangle.Left, rectangle.Right),
			                        MathHelper.Clamp(Center.Y, rectangle.Top, rectangle.Bottom));
			
			Vector2 direction = Center - v;
			float distanceSquared = direction.LengthSquared();
			return ((distanceSquared > 0) && (distanceSquared < (Radius * Radius)));
		}
	}

	public class Collision
	{
		private enum Categories
		{
			StaticTiles,
			SynamicTyles,
			Player,
			Enemies,
			Items
		}

		private enum Type
		{
			Passable,
			Impassable,
			Platform
		}
	}
}
