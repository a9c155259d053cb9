/*
 * Stores a block world as a sparse set of square grids, each gridSize cells across, keyed by grid
 * index. A grid is created only when a stack is pushed into it. Each query splits world x and y
 * into a grid key and a cell inside that grid with BlockCoordinate, then hands the call to the
 * matching BlockGrid. Update advances the player and the mobs, then fires collision callbacks
 * between pairs that are close together.
 */
using System;
using System.Collections.Generic;

using Isometric.Objects;

using MiveNix.Core;
using MiveNix.Input;
using Microsoft.Xna.Framework;

namespace Isometric.Blocks
{
    public class BlockWorld 
    {
        public Taptitude.Sound.SoundInterface SoundInterface;
        public int Level = 0;                
        public Human Player;
        /// <summary>
        /// Update iterates this list with foreach, so nothing may add to or remove from it while a
        /// mob's Update runs, or the enumeration throws.
        /// </summary>
        public List<Mobile> Mobs = new List<Mobile>();

        protected int GridSize { get { return gridSize; } }
        /// <summary>
        /// Width spans the lowest to the highest grid index seen. Because the bounds start at zero,
        /// grid 0 is always counted: with gridSize 13 and grids only at x index 2, Width is 13 * (1
        /// + 2 - 0) = 39.
        /// </summary>
        public int Width { get { return gridSize * (1 + maxX - minX); } }
        public int Depth { get { return gridSize * (1 + maxY - minY); } }        

        /// <summary>
        /// These grid index bounds widen only when a stack is pushed into a new grid, and they
        /// start at 0.
        /// </summary>
        int minX;        
        int maxX;        
        int minY;        
        int maxY;       

        /// <summary>
        /// This is only a default; the constructor always replaces it.
        /// </summary>
        int gridSize = 13;
        Dictionary<GridCoordinate, BlockGrid> grids = 
            new Dictionary<GridCoordinate, BlockGrid>();

        public BlockWorld(int gridSize)
        {
            this.gridSize = gridSize;
        }

        public WorldCoordinate Coordinate(int x, int y, int z)
        {
            return new WorldCoordinate(this, x, y, z);
        }

        /// <summary>
        /// Holds its world so that BlockCoordinate can read that world's GridSize when splitting x
        /// and y; z is not split.
        /// </summary>
        public struct WorldCoordinate
        {
            public BlockWorld world;
            public int x, y, z;

            public WorldCoordinate(BlockWorld world, int x, int y, int z)
            {
                this.world = world;
                this.x = x;
                this.y = y;
                this.z = z;
            }
        }

        internal struct GridCoordinate
        {
            public int x, y;
            public GridCoordinate(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        internal struct BlockCoordinate
        {
            public int gx, gy;
            public int bx, by;

            public BlockCoordinate(WorldCoordinate wc)
            {
                // Floor division keeps negative coordinates in the right grid. With GridSize 13, x
                // = -1 gives gx = -1 and bx = -1 + 13 = 12, and x = 27 gives gx = 2 and bx = 1.
                // Plain integer division would put -1 in grid 0.
                this.gx = (int)Math.Floor((double)wc.x / (double)wc.world.GridSize);
                this.gy = (int)Math.Floor((double)wc.y / (double)wc.world.GridSize);

                this.bx = wc.x - gx * wc.world.GridSize;
                this.by = wc.y - gy * wc.world.GridSize;
            }
        }


        #region world setting functions


        /// <summary>
        /// Writes the world position into the stack, creates and links the grid on first use, and
        /// widens the bounds that Width and Depth are computed from.
        /// </summary>
        public void Push(BlockStack stack, WorldCoordinate wc)
        {
            stack.X = wc.x;
            stack.Y = wc.y;

            BlockCoordinate bc = new BlockCoordinate(wc);
            GridCoordinate gc = new GridCoordinate(bc.gx, bc.gy);

            if (!(grids.ContainsKey(gc)))
            {                
                grids[gc] = new BlockGrid(gridSize);
                grids[gc].World = this;

                // An else-if is enough because minX never exceeds maxX, so one index can't fall
                // below the minimum and above the maximum at once.
                if (gc.x < minX) 
                    minX = gc.x;
                else if (gc.x > maxX) 
                    maxX = gc.x;

                if (gc.y < minY) 
                    minY = gc.y;
                else if (gc.y > maxY) 
                    maxY = gc.y;
            }

            BlockGrid grid = grids[gc];
            grid.Push(stack, bc.bx, bc.by);
        }

        public BlockStack Pop(int x, int y)
        {
            return null;
        }

        /// <summary>
        /// Unlike the stack overload, this never creates a grid: a block aimed at a grid with no
        /// stacks yet is refused with false.
        /// </summary>
        public bool Push(Block block, int x, int y, int z)
        {
            BlockCoordinate bc = new BlockCoordinate(Coordinate(x, y, z));
            GridCoordinate gc = new GridCoordinate(bc.gx, bc.gy);

            if (!(grids.ContainsKey(gc)))
            {
                return false;
            }

            BlockGrid grid = grids[gc];
            return grid.Push(block, bc.bx, bc.by, z);
        }

        #endregion

        #region location checks

        /// <summary>
        /// A position outside 0 to Width or Depth, or in a grid that was never created, counts as
        /// out of bounds before the grid's own check is asked.
        /// </summary>
        public bool IsOutOfBounds(int x, int y)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Depth) 
                return true;
            
            BlockCoordinate bc = new BlockCoordinate(Coordinate(x, y, 0));

            GridCoordinate gc = new GridCoordinate(bc.gx, bc.gy);

            if (!(grids.ContainsKey(gc))) return true;
            BlockGrid grid = grids[gc];

            return grid.IsOutOfBounds(bc.bx, bc.by);
        }

        /// <summary>
        /// Outside the world or in a missing grid there is nothing to be on top of, so this returns
        /// false.
        /// </summary>
        public bool IsTop(int x, int y, int z)
        {
            if (x < 0) return false;
            if (y < 0) return false;
            if (x >= Width) return false;
            if (y >= Depth) return false;

            BlockCoordinate bc = new BlockCoordinate(Coordinate(x, y, z));

            if (!(grids.ContainsKey(new GridCoordinate(bc.gx, bc.gy)))) 
                return false;

            BlockGrid grid = 
                grids[new GridCoordinate(bc.gx, bc.gy)];

            return grid.IsTop(bc.bx, bc.by, z);
        }

        /// <summary>
        /// Unlike IsTop, space outside the world or in a missing grid reads as clear and returns
        /// true.
        /// </summary>
        public bool IsClear(int x, int y, int z)
        {
            if (x < 0) return true;
            if (y < 0) return true;
            if (x >= Width) return true;
            if (y >= Depth) return true;

            BlockCoordinate bc = new BlockCoordinate(Coordinate(x, y, z));

            if (!(grids.ContainsKey(new GridCoordinate(bc.gx, bc.gy)))) return true;

            BlockGrid grid = grids[new GridCoordinate(bc.gx, bc.gy)];

            return grid.IsClear(bc.bx, bc.by, z);
        }
        #endregion

        // Blocks
        public Block GetBlock(int x, int y, int z)
        {
            // Returns null outside the world or in a grid that was never created; otherwise
            // returns the grid's block at that cell and height.
            if (x < 0) return null;
            if (y < 0) return null;
            if (x >= Width) return null;
            if (y >= Depth) return null;

            BlockCoordinate bc = new BlockCoordinate(Coordinate(x, y, z));

            if (!(grids.ContainsKey(new GridCoordinate(bc.gx, bc.gy)))) 
                return null;

            BlockGrid grid = grids[new GridCoordinate(bc.gx, bc.gy)];

            return grid.GetBlock(bc.bx, bc.by, z);

        }

        // Stacks
        public BlockStack GetStack(int x, int y)
        {
            if (x < 0) return null;
            if (y < 0) return null;
            if (x >= Width) return null;
            if (y >= Depth) return null;

            // z takes no part in the grid split, so 0 is passed only to locate the column.
            BlockCoordinate bc = new BlockCoordinate(Coordinate(x, y, 0));

            if (!(grids.ContainsKey(new GridCoordinate(bc.gx, bc.gy)))) 
                return null;

            BlockGrid grid = grids[new GridCoordinate(bc.gx, bc.gy)];

            return grid.GetStack(bc.bx, bc.by);
        }
        
        /// <summary>
        /// Player must be set before the first call. All movement runs before any collision test,
        /// so collisions see this frame's positions.
        /// </summary>
        public void Update(GameEngineTime time)
        {
            Player.Update(time);

            foreach (Mobile m in Mobs)
            {
                m.Update(time);
            }

            

            for (int m = 0; m < Mobs.Count; m++)
            {

                // Each mob is tested against the player and then only against later mobs, so each
                // pair is checked once per frame. Both sides get OnCollision when they are closer
                // than 16. With three mobs, the pairs are (0,1), (0,2) and (1,2).
                if (Mobs[m].DistanceTo(Player) < 16)
                {
                    Player.OnCollision(Mobs[m]);
                    Mobs[m].OnCollision(Player);
                }

                if (m < Mobs.Count - 1)
                    for (int m2 = m + 1; m2 < Mobs.Count; m2++)
                    {
                        if (Mobs[m].DistanceTo(Mobs[m2]) < 16)
                        {
                            Mobs[m].OnCollision(Mobs[m2]);
                            Mobs[m2].OnCollision(Mobs[m]);

                        }
                    }
            }
        }
    }
}
