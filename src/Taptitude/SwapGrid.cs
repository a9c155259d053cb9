/*
 * Lays out a rectangle of tile sprites centred on the grid's position and tracks swaps between
 * pairs of them. The tiles are kept in SwapGridItems, indexed [column, row], and are also children
 * of the grid. Changing the dimensions rebuilds the tiles; changing the size or stroke re-lays
 * them out. The indexers map a cell or a position to a tile, and a tile back to its cell. A
 * SwapInProgress's Amount slides its two tiles between their cells; Finish exchanges their array
 * slots and Cancel snaps them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
	public class SwapGrid<T> : Sprite
	{
		private ContentManager contentManager;
		
		/// <summary>
		/// GridSize is set while GridDimensions is still (0,0), so its Reflow loops over no tiles.
		/// The GridDimensions setter then builds and lays out a 4 by 4 grid.
		/// </summary>
		public SwapGrid(ContentManager content)
		{
			this.contentManager = content;
			this.GridSize = new Vector2(480, 480);
			this.GridDimensions = new Point(4, 4);
			
			this.Swaps = new List<SwapInProgress<T>>();
			
			LoadSwapGrid();
			Reflow();
		}
		
		private void LoadSwapGrid()
		{
			// Clearing the children discards the old tiles and their contents, so callers must
			// fill the tiles again after any change of dimensions.
			this.Children.Clear();
			this.SwapGridItems = new SwapGridSprite<T>[this.GridDimensions.X, this.GridDimensions.Y];
			
			for (int row = 0; row < this.GridDimensions.Y; row++)
			{
				for (int column = 0; column < this.GridDimensions.X; column++)
				{
					var item = new SwapGridSprite<T>(this.contentManager, this);
				
					this.Children.Add(item);
					this.SwapGridItems[column, row] = item;
				}
			}
		}
		
		private void Reflow()
		{
			// Each tile's rectangle is 90% of its cell, which leaves a gap: 4 columns across 480
			// give 120-wide cells and 108-wide rectangles.
			var tileW = this.GridSize.X / this.GridDimensions.X;
			var tileH = this.GridSize.Y / this.GridDimensions.Y;
			
			for (int row = 0; row < this.GridDimensions.Y; row++)
			{
				for (int column = 0; column < this.GridDimensions.X; column++)
				{
					this.SwapGridItems[column, row].Root.Width = tileW * 0.9f;
					this.SwapGridItems[column, row].Root.Height = tileH * 0.9f; 
					this.SwapGridItems[column, row].Root.StrokeThickness = this.StrokeThickness;
					
					this.SwapGridItems[column, row].Position = GetDefaultPosition(new Point(column, row));
				}
			}
		}
		
		/// <summary>
		/// Returns a cell's centre relative to the grid's centre. At 480 by 480 with 4 by 4 cells,
		/// the tile width is 120, so column 0 gives 60 - 240 = -180 and column 3 gives 420 - 240 =
		/// 180.
		/// </summary>
		public Vector2 GetDefaultPosition(Point pos)
		{
			var tileW = this.GridSize.X / this.GridDimensions.X;
			var tileH = this.GridSize.Y / this.GridDimensions.Y;
			
			return new Vector2( (1 + (pos.X * 2)) * (tileW / 2) - this.GridSize.X / 2,
					(1 + (pos.Y * 2)) * (tileH / 2) - this.GridSize.Y / 2);
		}

		/// <summary>
		/// Hit-tests by shifting each tile's bounding rectangle by the grid and tile positions;
		/// returns null when no tile contains the point.
		/// </summary>
		public SwapGridSprite<T> this[Vector2 position]
		{
			get
			{
				SwapGridSprite<T> spot = null;

				if (position.X >= Position.X - GridSize.X / 2 && position.X <= Position.X + GridSize.X / 2
					&& position.Y >= Position.Y - GridSize.Y / 2 && position.Y >= Position.Y - GridSize.Y / 2)
				{
					for (int row = 0; row < this.GridDimensions.Y; row++)
					{
						for (int column = 0; column < this.GridDimensions.X; column++)
						{
							var rect = this.SwapGridItems[column, row].BoundingRectangle(1);
							
							rect.Translate(this.Position + this.SwapGridItems[column, row].Position);
							
							if (BoundingRect.ContainsPoint(rect, position))
							{
								return this.SwapGridItems[column, row];
							}
						}
					}
				}
				
				return spot;
			}
		}
		
		/// <summary>
		/// Out-of-range cells read as null and writes to them are ignored, so neighbour lookups can
		/// step off the edge without an exception.
		/// </summary>
		public SwapGridSprite<T> this[Point p]
		{
			get
			{
				SwapGridSprite<T> spot = null;
				
				if (p.X >= 0 && p.Y >= 0 && p.X < this.GridDimensions.X && p.Y < this.GridDimensions.Y)
				{
					spot = this.SwapGridItems[p.X, p.Y];
				}
				
				return spot;
			}
			
			set
			{
				if (p.X >= 0 && p.Y >= 0 && p.X < this.GridDimensions.X && p.Y < this.GridDimensions.Y)
				{
					this.SwapGridItems[p.X, p.Y] = value;
				}				
			}
		}
		
		public Point this[SwapGridSprite<T> s]
		{
			get
			{
				return GetTileIndex(s);
			}
		}
		
		/// <summary>
		/// Scans the array in order; returns (-1,-1) for a tile not in the grid. Because Finish
		/// updates the array, this reports a tile's new cell after a swap.
		/// </summary>
		public Point GetTileIndex(SwapGridSprite<T> tile)
		{
			for (int row = 0; row < this.GridDimensions.Y; row++)
			{
				for (int column = 0; column < this.GridDimensions.X; column++)
				{
					if (this.SwapGridItems[column, row] == tile)
					{
						return new Point(column, row);
					}
				}
			}
			
			return new Point(-1, -1);
		}
		
		public List<SwapInProgress<T>> Swaps
		{
			get;
			set;
		}
		
		private float _gridStrokeThickness = 5;
		
		public float StrokeThickness
		{
			get { return this._gridStrokeThickness; }
			set
			{
				this._gridStrokeThickness = value;
				Reflow();
			}
		}
		
		public SwapInProgress<T> GetSwap(SwapGridSprite<T> item)
		{
			SwapInProgress<T> swap = null;
			
			foreach (var s in this.Swaps)
			{
				if (s.From == item || s.To == item)
				{
					swap = s;
					break;
				}
			}
			
			return swap;
		}
		
		/// <summary>
		/// Returns null and adds nothing when either tile already takes part in a listed swap.
		/// </summary>
		public SwapInProgress<T> StartSwap(SwapGridSprite<T> from, SwapGridSprite<T> to)
		{
			SwapInProgress<T> ret = null;
			
			if (this.GetSwap(from) == null && this.GetSwap(to) == null)
			{
				ret = new SwapInProgress<T>(from, to);
				this.Swaps.Add(ret);
			}
			
			return ret;
		}
		
		private Vector2 _gridSize;
		
		public Vector2 GridSize
		{
			get
			{
				return this._gridSize;
			}
			set
			{
				this._gridSize = value;
				Reflow();
			}
		}
		
		
		private Point _gridDimensions;
		
		public Point GridDimensions
		{
			get
			{
				return this._gridDimensions;
			}
			set
			{
				this._gridDimensions = value;
				LoadSwapGrid();
				Reflow();
			}
		}
		
		public SwapGridSprite<T>[,] SwapGridItems
		{
			get;
			set;
		}
	}

	
	
	
	/// <summary>
	/// Tracks one swap between two tiles. Amount runs from 0, with each tile at its own cell, to 1,
	/// with the tiles in each other's cells. Finish and Cancel both remove the swap from the grid's
	/// list.
	/// </summary>
	public class SwapInProgress<T>
	{
		private float _amount = 0.0f;
		
		public SwapInProgress()
		{
		}
		
		private bool _finished;
		public void Cancel()
		{
			if (this.From != null && this.To != null && this.From.SwapGrid.Swaps.Contains(this))
			{
				// Locked tiles are never moved, but the swap is still removed from the list below.
				if (true != this.From.Locked && !this.To.Locked)
				{
					this.From.Position = From.SwapGrid.GetDefaultPosition(From.SwapGrid.GetTileIndex(From));
					this.To.Position = From.SwapGrid.GetDefaultPosition(From.SwapGrid.GetTileIndex(To));
				}
			}
				
			if (this.From != null)
				this.From.SwapGrid.Swaps.Remove(this);
			
			this._cancelled = true;
		}
		
		public void Finish()
		{
			if (this.From != null && this.To != null && this.From.SwapGrid.Swaps.Contains(this))
			{
				if (true != this.From.Locked && !this.To.Locked)
				{
					var fromidx = this.From.SwapGrid.GetTileIndex(this.From);
					var toidx = this.From.SwapGrid.GetTileIndex(this.To);
					
					// Exchanging the array slots makes GetTileIndex, and so the default positions
					// on the next lines, report the new cells.
					this.From.SwapGrid.SwapGridItems[fromidx.X, fromidx.Y] = this.To;
					this.From.SwapGrid.SwapGridItems[toidx.X, toidx.Y] = this.From;
				
					this.From.Position = From.SwapGrid.GetDefaultPosition(From.SwapGrid.GetTileIndex(From));
					this.To.Position = From.SwapGrid.GetDefaultPosition(From.SwapGrid.GetTileIndex(To));
				}
				
				this.From.SwapGrid.Swaps.Remove(this);
			}
				
			if (this.From != null)
				this.From.SwapGrid.Swaps.Remove(this);
			
			this._finished = true;
		}
		
		public SwapInProgress(SwapGridSprite<T> from, SwapGridSprite<T> to)
		{
			this.From = from;
			this.To = to;
		}
		
		public object Tag
		{
			get;
			set;
		}
		
		public Vector2 StartTouchPosition
		{
			get;
			set;
		}
		
		public SwapGridSprite<T> To
		{
			get;
			set;
		}
		
		public SwapGridSprite<T> From
		{
			get;
			set;
		}
		
		public bool Finished
		{
			get
			{
				return this._finished;
			}
		}
		
		private bool _cancelled;
		public bool Cancelled
		{
			get
			{
				return this._cancelled;
			}
		}
		
		/// <summary>
		/// Interpolates from From's cell centre toward To's: with cells at -180 and -60 and an
		/// Amount of 0.5, From sits at -120, and ToPosition gives the same midpoint.
		/// </summary>
		public Vector2 FromPosition
		{
			get
			{
				var fromidx = this.From.SwapGrid.GetDefaultPosition(this.From.SwapGrid.GetTileIndex(this.From));
				var toidx = this.To.SwapGrid.GetDefaultPosition(this.To.SwapGrid.GetTileIndex(this.To));
				
				return fromidx + (toidx - fromidx) * this._amount;
			}
		}
		
		public Vector2 ToPosition
		{
			get
			{
				var fromidx = this.From.SwapGrid.GetDefaultPosition(this.From.SwapGrid.GetTileIndex(this.From));
				var toidx = this.To.SwapGrid.GetDefaultPosition(this.To.SwapGrid.GetTileIndex(this.To));
				
				return toidx + (fromidx - toidx) * this._amount;
			}
		}
		
		public float Amount
		{
			get
			{
				return this._amount;
			}
			// The value is clamped to 0..1 before the tiles are placed, so 1.3 is stored as 1.
			set
			{
				this._amount = value;
				
				if (this._amount < 0.0f)
					this._amount = 0.0f;
				
				if (this._amount > 1.0f)
					this._amount = 1.0f;
				
				if (this.To != null && this.From != null && this.From.SwapGrid.Swaps.Contains(this))
				{
					if (true != this.From.Locked && !this.To.Locked)
					{
						// Removing From and adding it again moves it to the end of the grid's
						// child list on every change.
						this.From.SwapGrid.Children.Remove(this.From);
						this.From.SwapGrid.Children.Add(this.From);
							
						this.From.Position = this.FromPosition;
						this.To.Position = this.ToPosition;
					}
				}
			}
		}
	}
}
