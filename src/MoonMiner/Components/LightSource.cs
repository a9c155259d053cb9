/*
 * Describes a light emitter on an entity with a BoundingBox. Its position is read live as the box
 * centre, with Range defaulting to 160 and Color to white. Nothing here applies the light; it only
 * stores these values.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using Taptitude.Screens;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	internal class LightSource : DependantComponent 
	{
		public Vector2 Position
		{
			get
			{
				BoundingBox bounds = Entity.GetComponent<BoundingBox>();
				return new Vector2(bounds.Bounds.Center.X, bounds.Bounds.Center.Y);
			}
		}

		private float range = 160;

		public float Range
		{
			get { return range; }
			set { range = value; }
		}

		private Color color = Color.White;

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		protected override Type[] Dependencies
		{
			get
			{
				return new Type[] { typeof(BoundingBox) };
			}
		}
	}
}
