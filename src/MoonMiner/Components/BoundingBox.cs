/*
 * Turns a rectangle given relative to the entity into world space by offsetting it by the Physical
 * position, rounded to whole pixels.
 */
using System;
using Microsoft.Xna.Framework;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	class BoundingBox : DependantComponent
	{
		private Rectangle localBounds;
		
		protected override Type[] Dependencies
		{
			get { return new Type[] { typeof(Physical) }; }
		}
		
		public Rectangle LocalBounds
		{
			get { return localBounds; }
			set {
				localBounds = value;
				// The setter needs a registered Entity, and listeners receive the new world
				// bounds.
				Entity.Notify("bounds-changed", Bounds);
			}
		}
		
		public Rectangle Bounds
		{
			get {
				Physical physical = Entity.GetComponent<Physical>();
				// Math.Round sends halves to the even number. Position (10.6, 20.2) with
				// LocalBounds (-4, -8, 8, 16) gives (7, 12, 8, 16).
				int x = (int)Math.Round(physical.Position.X + LocalBounds.Left);
				int y = (int)Math.Round(physical.Position.Y + LocalBounds.Top);
				
				return new Rectangle(
					x, y,
					LocalBounds.Width, LocalBounds.Height
				);
			}
		}
	}
}
