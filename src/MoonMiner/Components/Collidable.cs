/*
 * Marks an entity as something colliders test against. It gives a blocking type, a layer bitmask
 * and world bounds taken from its BoundingBox.
 */
using System;
using Microsoft.Xna.Framework;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	class Collidable : DependantComponent
	{
		public enum CollisionType
		{
			Passable,
			Impassable,
			Platform
		}
		
		public CollisionType Type = CollisionType.Impassable;
		
		public const byte LayerTiles = 1 << 0;
		public const byte LayerPlayer = 1 << 1;
		public const byte LayerDust = 1 << 2;
		
		/// <summary>
		/// Matched by AND against a collider's Layer. LayerTiles | LayerPlayer (3) is hit by
		/// colliders on layer 1 or 2, and 0 matches nothing.
		/// </summary>
		public byte Layer = 0;
		
		protected override Type[] Dependencies
		{
			get { return new Type[] { typeof(BoundingBox) }; }
		}
		
		public Rectangle Bounds
		{
			get { return Entity.GetComponent<BoundingBox>().Bounds; }
		}
	}
}
