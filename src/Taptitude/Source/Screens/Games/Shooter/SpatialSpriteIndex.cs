/*
 * Keeps shooter mobiles in a fixed grid centred on the origin, for two purposes. Each row of cells
 * has a child sprite whose children are that row's mobile sprites ordered by Y. For mobiles
 * tracked spatially, each cell also keeps a bucket of mobiles that Interact scans for neighbours.
 * Update(mob, spatial) moves a mobile between row sprites and cell buckets and marks its row
 * dirty; the parameterless Update then re-sorts dirty rows, so it belongs after the per-mobile
 * calls. Remove undoes the bookkeeping, and the bounds helpers keep positions inside the grid.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Sprites;
using System.Collections.Generic;

namespace Taptitude.Source.Screens.Games.Shooter
{
	public class SpatialSpriteIndex : Sprite
	{
		/// <summary>
		/// One container sprite per row; these are added to Children after the grid lines.
		/// </summary>
		private Sprite[] rowSprites;
		/// <summary>
		/// Set for a row whenever a mobile in it is updated, and cleared once Update() has
		/// re-sorted that row.
		/// </summary>
		private bool[] dirty;

		/// <summary>
		/// Each cell holds a plain object whose only use is as an identity key into
		/// spatialChildrenMap.
		/// </summary>
		private object[,] grid;
		private int columns;
		private int rows;
		private float size;
		
		private Rectangle bounds;
		public Rectangle Bounds { get { return bounds; } }
		
		// Enables re-position of mobile outside of bounds
		public bool IsInBounds(Vector2 position)
		{
			// NaN coordinates are rejected before the int cast; RandomSpawner relies on this by
			// seeding positions with NaN to force its placement loop to run.
			if(float.IsNaN(position.X) || float.IsNaN(position.Y))
			{
				return false;
			}
			return bounds.Contains((int)position.X, (int)position.Y);
		}

		/// <summary>
		/// Clamps a move from start to end. An end beyond a corner snaps to that corner. An end
		/// beyond only the left or right edge is replaced by a step of the same length along Y from
		/// start, and one beyond only the top or bottom by a step along X. Example: with the left
		/// edge at -320, start (0,0) and end (-400,30), the distance is about 401.1, so the result
		/// is (0, 401.1).
		/// </summary>
		public Vector2 KeepWithinBounds(Vector2 start, Vector2 end)
		{
			// Simple case. Position is in bounds
			if (IsInBounds(end))
			{
				return end;
			}

			// End is off one of the four corners. Return the appropriate corner.
			if(bounds.Left > end.X && bounds.Top > end.Y)
			{
				return new Vector2(bounds.Left, bounds.Top);
			}
			else if (bounds.Left > end.X && bounds.Bottom < end.Y)
			{
				return new Vector2(bounds.Left, bounds.Bottom);
			}
			else if (bounds.Right < end.X && bounds.Top > end.Y)
			{
				return new Vector2(bounds.Right, bounds.Top);
			}
			else if (bounds.Right < end.X && bounds.Bottom < end.Y)
			{
				return new Vector2(bounds.Right, bounds.Bottom);
			}

			float distance = (start - end).Length();
			// Next case, off the side, project the end off of each side and return it.
			// Simplify. Just send the destination in the right direction along the axis that is shared
			// i.e. Off the Left or Right, just use our Y but set X to be the edge of the boundry.
			if (bounds.Left > end.X || bounds.Right < end.X)
			{
				return start + new Vector2(0, end.Y > start.Y ? distance : -distance);
			}
			else if (bounds.Top > end.Y || bounds.Bottom < end.Y)
			{
				return start + new Vector2(end.X > start.X ? distance : -distance, 0);
			}

			// Reached when end is outside yet no comparison above fires, such as an X exactly on
			// the right edge or a Y exactly on the bottom edge, which Rectangle.Contains excludes.
			return start;
		}

		/// <summary>
		/// Four maps kept in step: a mobile's Sprite to its row sprite, each row sprite to its
		/// mobiles, a spatially tracked Mobile to its cell object, and each cell to its mobiles.
		/// </summary>
		private Dictionary<Sprite, Sprite> spriteParentMap = new Dictionary<Sprite, Sprite>();
		private Dictionary<Sprite, List<Mobile>> spriteChildrenMap = new Dictionary<Sprite, List<Mobile>>();
		private Dictionary<Mobile, Object> spatialParentMap = new Dictionary<Mobile, object>();
		private Dictionary<Object, List<Mobile>> spatialChildrenMap = new Dictionary<Object, List<Mobile>>();

		public SpatialSpriteIndex(int cols, int rows, float cellSize, ContentManager content)
		{
			columns = cols;
			this.rows = rows;
			size = cellSize;

			rowSprites = new Sprite[rows];
			dirty = new bool[rows];

			grid = new object[cols, rows];

			// The rectangle is centred on the origin; cellSize 64 with 10 columns and 8 rows gives
			// (-320, -256, 640, 512).
			bounds = new Rectangle((int)(-(cellSize/2) * cols), (int)(-(cellSize/2) * rows), (int)(cellSize * cols), (int)(cellSize * rows)); 
			
			// Draws rows + 1 horizontal and cols + 1 vertical lines, each two pixels thick, to
			// outline every cell; only the outer vertical lines are Gray and the inner ones are
			// darker.
			for(int i = 0; i < rows + 1; ++i)
			{
				TaptitudeRectangleSprite rect2 = new TaptitudeRectangleSprite(content);
				rect2.Height = 2;
				rect2.Width = columns * size;
				rect2.Color = Color.Gray;
				rect2.Position = new Vector2(0, -((rows * size)/2) + (i * size));
				Children.Add(rect2);
			}

			for(int i = 0; i < cols + 1; ++i)
			{
				TaptitudeRectangleSprite rect2 = new TaptitudeRectangleSprite(content);
				rect2.Height = rows * size;
				rect2.Width = 2;
				rect2.Color = i == 0 || i == cols ? Color.Gray : new Color(64,64,64);
				rect2.Position = new Vector2(-((cols * size)/2) + (i * size), 0);
				Children.Add(rect2);
			}

			// Creates every row sprite and cell key up front with an empty list, so later
			// dictionary lookups never miss a key.
			for (int r = 0; r < rows; ++r)
			{
				Sprite sprite = new Sprite();

				rowSprites[r] = sprite;
				spriteChildrenMap.Add(sprite, new List<Mobile>());
				Children.Add(sprite);
				for(int c = 0; c < columns; ++c)
				{
					grid[c, r] = new Object();
					spatialChildrenMap.Add(grid[c, r], new List<Mobile>());
				}

			}
		}

		/// <summary>
		/// For each dirty row, rebuilds the row sprite's children from that row's mobile list,
		/// sorted by ascending Position.Y, and clears the flag.
		/// </summary>
		public void Update()
		{
			// Sort the dirty rows.
			for (int r = 0; r < rows; ++r)
			{
				for (int c = 0; c < columns; ++c)
				{
					if (dirty[r])
					{
						List<Mobile> mobiles = spriteChildrenMap[rowSprites[r]];
						rowSprites[r].Children.Clear();
						mobiles.Sort((Mobile a, Mobile b) => a.Position.Y.CompareTo(b.Position.Y));
						for (int i = 0; i < mobiles.Count; ++i)
						{
							rowSprites[r].Children.Add(mobiles[i].Sprite);
						}
						dirty[r] = false;
					}
				}
			}
		}

		/// <summary>
		/// Call this after a mobile moves. The row sprite changes only when the computed row
		/// differs from the recorded parent, but the row is marked dirty on every call so its order
		/// is refreshed. With spatial false the cell bucket is left alone and Interact will not
		/// find the mobile. Positions outside the grid clamp to the edge rows and columns.
		/// </summary>
		public void Update(Mobile mob, bool spatial)
		{
			Sprite parentSprite = null;
			Object parentSpatial = null;
			if (spriteParentMap.ContainsKey(mob.Sprite))
			{
				parentSprite = spriteParentMap[mob.Sprite];
			}
			if (spatial && spatialParentMap.ContainsKey(mob))
			{
				parentSpatial = spatialParentMap[mob];
			}

			int c = getColumn(mob.Position.X);
			int r = getRow(mob.Position.Y);

			// If it moved, regardless of spatial, we have to sort its current parent and the new one.
			// We also have to update the spatial if its dirty
			if(!ReferenceEquals(parentSprite, rowSprites[r]))
			{
				if (!ReferenceEquals(parentSprite, null))
				{ 
					spriteChildrenMap[parentSprite].Remove(mob);
					parentSprite.Children.Remove(mob.Sprite);
				}

				rowSprites[r].Children.Add(mob.Sprite);
				spriteChildrenMap[rowSprites[r]].Add(mob);
				spriteParentMap[mob.Sprite] = rowSprites[r];
			}
			dirty[r] = true;

			// Update the bucketing in the spatial array
			if (spatial && !ReferenceEquals(parentSpatial, grid[c, r]))
			{
				if (!ReferenceEquals(parentSpatial, null))
				{
					spatialChildrenMap[parentSpatial].Remove(mob);
				}
				spatialChildrenMap[grid[c, r]].Add(mob);
				spatialParentMap[mob] = grid[c, r];
			}

		}

		/// <summary>
		/// Needs an earlier Update for this mobile, with spatial true if spatial is true here;
		/// otherwise the null parent is used as a dictionary key and the lookup throws.
		/// </summary>
		public void Remove(Mobile mob, bool spatial)
		{
			Sprite parentSprite = null;
			Object parentSpatial = null;
			if (spriteParentMap.ContainsKey(mob.Sprite))
			{
				parentSprite = spriteParentMap[mob.Sprite];
			}
			if (spatial && spatialParentMap.ContainsKey(mob))
			{
				parentSpatial = spatialParentMap[mob];
			}

			int c = getColumn(mob.Position.X);
			int r = getColumn(mob.Position.Y);

			spriteChildrenMap[parentSprite].Remove(mob);
			parentSprite.Children.Remove(mob.Sprite);	
			spriteParentMap.Remove(mob.Sprite);

			if (spatial)
			{
				spatialChildrenMap[parentSpatial].Remove(mob);
				spatialParentMap.Remove(mob);
			}
		}

		/// <summary>
		/// Maps x to a column by shifting the grid's left edge to zero, dividing by the cell size
		/// and clamping to 0..columns-1. With 10 columns of 64: x=-320 gives 0, x=100 gives 420/64
		/// = 6.56, which truncates to 6, and x=1000 clamps to 9.
		/// </summary>
		private int getColumn(float x)
		{
			int c = (int)(((columns * size/2) + x)/size);
			if( c < 0)
			{
				c = 0;
			}
			else if(c >= columns)
			{
				c = columns - 1;
			}
			return c;
		}

		/// <summary>
		/// Does the same mapping along Y for rows.
		/// </summary>
		private int getRow(float y)
		{
			int r = (int)(((rows * size/2) + y)/size);
			if( r < 0)
			{
				r = 0;
			}
			else if(r >= rows)
			{
				r = rows - 1;
			}
			return r;
		}

		/// <summary>
		/// Calls callback for every spatially tracked mobile other than actor whose distance from
		/// it is at most distance. It scans a square of 2*range+1 cells per side around the actor's
		/// cell, where range = ceil(distance/size); distance 100 with size 64 gives range 2, a 5 by
		/// 5 block. Comparing squared lengths avoids a square root.
		/// </summary>
		public void Interact(Mobile actor, float distance, Action<Mobile> callback)
		{
			int range = (int) Math.Ceiling(distance/size);
			int startC = getColumn(actor.Position.X) - range;
			int startR = getRow(actor.Position.Y) - range;

			// Clamping the start to 0 keeps the window width unchanged, which still covers the
			// actor's cell plus range, because the actor's index was below range.
			if (startC < 0)
			{
				startC = 0;
			}
			if (startR < 0)
			{
				startR = 0;
			}

			float stopDistSqr = distance * distance;

			// should fix overlap
			for (int c = startC; c < startC + 2 * range + 1 && c < columns; ++c)
			{
				for(int r = startR; r < startR + 2 *range + 1 && r < rows; ++r)
				{
					// check collisions
					List<Mobile> mobiles = spatialChildrenMap[grid[c, r]];
					for (int i = 0; i < mobiles.Count; ++i)
					{
						if (ReferenceEquals(mobiles[i], actor))
						{
							//Don't self collide
							continue;
						}

						// Note: Squared distance here.
						float actualDist = (mobiles[i].Position - actor.Position).LengthSquared();
						if (actualDist <= stopDistSqr)
						{
							callback(mobiles[i]);
						}
					}
				}
			}
		}
	}
}
