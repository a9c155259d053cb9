/*
 * Models one grid cell: a rectangle sprite that holds the cell's content and finds its neighbours
 * through the owning grid. Content items are kept in a list, and any that are sprites are also
 * added as children of Root. Locked freezes the contents.
 */
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Util;

using Taptitude.Sprites;

namespace Taptitude
{
	public class SwapGridSprite<T> : Sprite
	{
		private List<T> _contents = new List<T>();
		
		public SwapGridSprite(ContentManager content, SwapGrid<T> parent)
		{
			this.SwapGrid = parent;
			this.Root = new TaptitudeRectangleSprite(content)
			{
				Color = Color.Black,
				StrokeColor = Color.White
			};
			
			this.Children.Add(this.Root);
		}
		
		/// <summary>
		/// Finds this tile's cell, then the offset cell. Returns null when the tile is not in the
		/// grid or the offset leaves it; for example, TileLeft of column 0 is null.
		/// </summary>
		private SwapGridSprite<T> GetNearbyTile(Point relativePosition)
		{
			SwapGridSprite<T> tile = null;
			
			if (this.SwapGrid != null)
			{
				var p = this.SwapGrid[this];
				
				if (p.X != -1 && p.Y != -1)
				{
					tile = this.SwapGrid[new Point(p.X + relativePosition.X, p.Y + relativePosition.Y)];
				}
			}
			
			return tile;
		}
		
		public SwapGridSprite<T> TileAbove
		{
			get
			{
				return GetNearbyTile(new Point(0, -1));
			}
		}
		
		public SwapGridSprite<T> TileLeft
		{
			get
			{
				return GetNearbyTile(new Point(-1, 0));
			}
		}
		
		public SwapGridSprite<T> TileRight
		{
			get
			{
				return GetNearbyTile(new Point(1, 0));
			}
		}
		
		public SwapGridSprite<T> TileBelow
		{
			get
			{
				return GetNearbyTile(new Point(0, 1));
			}
		}
		
		public void SetContent(IEnumerable<T> content)
		{
			// Replaces the contents rather than appending to them; on a locked tile the call does
			// nothing.
			if (!this.Locked)
			{
				this.ClearContent();
				
				foreach (var tc in content)
				{
					this._contents.Add(tc);
					
					if (tc is Sprite)
						this.Root.Children.Add(tc as Sprite);
				}
			}
		}
		
		public void ClearContent()
		{
			if (!this.Locked)
			{
				// Removes every child of Root, not only the content sprites.
				this.Root.Children.Clear();
				this._contents.Clear();
			}
		}
		
		public TaptitudeRectangleSprite Root
		{
			get;
			set;
		}
		
		public IEnumerable<T> Contents
		{
			get
			{
				return this._contents;
			}
		}
		
		public SwapGrid<T> SwapGrid
		{
			get;
			set;
		}
		
		public bool Locked
		{
			get;
			set;
		}
	}
}
