/*
 * Fixed cols x rows grid that also maps each stored object back to its cell. Set rejects an object
 * already present, Clear drops the occupant from both maps, and GetObject returns default for
 * out-of-range cells, while Set and Clear do no bounds checks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Taptitude.Screens
{
    public class GridMap<T>
    {
        private T[,] grid;
        private int cols;
        private int rows;
        private Dictionary<T, Point> coords;

        public GridMap(int cols, int rows)
        {
            this.cols = cols;
            this.rows = rows;
            grid = new T[cols, rows];
            coords = new Dictionary<T, Point>();
        }

        public void Set(T obj, Point pos)
        {
            if (coords.ContainsKey(obj))
                throw new Exception("Item is already in GridMap");

            coords.Add(obj, pos);
            grid[pos.X, pos.Y] = obj;
        }

        public void Clear(Point pos)
        {
            if (grid[pos.X, pos.Y] != null)
                coords.Remove(grid[pos.X, pos.Y]);
            grid[pos.X, pos.Y] = default(T);
        }

        public T GetObject(Point pos)
        {
            if (pos.X < 0 || pos.Y < 0 || pos.Y >= rows || pos.X >= cols)
                return default(T);

            return grid[pos.X, pos.Y];
        }

        public Point? GetPosition(T obj)
        {
            if (coords.ContainsKey(obj))
                return coords[obj];
            return null;
        }
    }
}
