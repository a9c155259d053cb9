/*
 * Spatial hash that buckets objects into square cells, so a caller can fetch only the objects in
 * the 3×3 block around a point. The grid has one extra cell on every side, and MapPosition shifts
 * indices by one into that border, so positions slightly outside the world still have a cell.
 * Callers move an object between cells with the five-argument Register whenever its position
 * changes, and remove it with Unregister. Positions that map outside the grid are ignored.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XnaEngine.Particles
{
    public class CellManager<T>
    {
        private Dictionary<T, object> empty = new Dictionary<T, object>();
        private int height;
        private int width;
        private int cellSize;

        /// <summary>
        /// Each cell's dictionary is used as a set: the keys are the objects and the values are
        /// always null.
        /// </summary>
        private Dictionary<T, object>[,] cells;

        public CellManager(int width, int height, int cellSize)
        {
            this.cellSize = cellSize;
            this.width = width / cellSize;
            this.height = height / cellSize;
            this.width += 2;
            this.height += 2;
            cells = new Dictionary<T, object>[this.width, this.height];
            for (int i = 0; i < this.width; i++)
            {
                for (int j = 0; j < this.height; j++)
                {
                    cells[i, j] = new Dictionary<T, object>();
                }
            }
        }

        public int MapPosition(int worldPosition)
        {
            // Integer division truncates toward zero. With cellSize 128, any x from -127 to 127
            // maps to index 1, 200 maps to 2 and -200 maps to 0.
            return worldPosition / cellSize + 1;
        }

        public void Register(int ox, int oy, int nx, int ny, T obj)
        {
            ox = MapPosition(ox);
            oy = MapPosition(oy);
            nx = MapPosition(nx);
            ny = MapPosition(ny);
            if (ox >= 0 && oy >= 0 && ox < width && oy < height)
            {
                // Nothing changes if the object is already in its new cell. Otherwise it is
                // removed from the old cell before being added to the new one.
                if (cells[ox, oy].ContainsKey(obj))
                {
                    if (ox != nx || oy != ny)
                    {
                        cells[ox, oy].Remove(obj);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            if (nx < 0 || ny < 0 || nx >= width || ny >= height)
            {
                return;
            }

            Dictionary<T, object> cell = cells[nx, ny];
            if (!cell.ContainsKey(obj))
            {
                cell.Add(obj, null);
            }
        }

        public void Register(int x, int y, T obj)
        {
            x = MapPosition(x);
            y = MapPosition(y);
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                // Dictionary.Add throws if the object is already in this cell, so this overload is
                // for objects not yet registered there.
                cells[x, y].Add(obj, null);
            }
        }

        public void Unregister(int x, int y, T obj)
        {
            x = MapPosition(x);
            y = MapPosition(y);
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                cells[x, y].Remove(obj);
            }
        }

        public List<T> GetNearby(int x, int y)
        {
            x = MapPosition(x);
            y = MapPosition(y);
            // Builds a new list on each call from up to nine cells, skipping neighbors that fall
            // off the grid.
            List<T> nearby = new List<T>();
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    if (x + i >= 0 && y + j >= 0 && x + i < width && y + j < height)
                    {
                        nearby.AddRange(cells[x + i, y + j].Keys);
                    }
                }
            }

            return nearby;
        }
    }
}
