/*
 * Base for drops: holds the screen, the sprite and a free Tag, with Remove and Collect as no-ops
 * for subclasses to override.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class Loot
	{
		public Loot(Screens.TaptitudeGameScreen screen)
		{
			this.Screen = screen;
		}

		public object Tag
		{
			get;
			set;
		}

		public Screens.TaptitudeGameScreen Screen
		{
			get;
			set;
		}

		public Sprite Sprite
		{
			get;
			protected set;
		}

		public virtual float Height
		{
			get
			{
				if (Sprite != null)
				{
					// Unscaled bounds times vertical scale: 64 tall at scale 0.5 gives 32. Loot
					// without a sprite reports 0.
					return Sprite.GetCoreBoundingRect().Height * Sprite.Scale.Y;
				}

				return 0;
			}
		}

        public virtual void Remove()
        {
        }

        public virtual void Collect()
        {
        }

		public void ParentToRoot()
		{
			if (Sprite != null && Sprite.Parent != null)
			{
				// The root position is read before detaching, then reassigned under the topmost
				// ancestor so the sprite keeps its place in root space.
				var pos = Sprite.GetRootPosition();
				var root = Sprite;
				while (root.Parent != null)
				{
					root = root.Parent;
				}

				Sprite.Parent.Children.Remove(Sprite);
				root.Children.Add(Sprite);
				Sprite.Position = pos;
			}
		}
	}
}
