/*
 * Describes one style's layout of a 16 x 16 ship grid: each cell has a CellType, and some cells
 * carry a seed index, bit k of a 32-bit seed marking the cell with index k. ConvertSeed rebuilds a
 * seed made for another style, giving null when the two layouts cannot hold the same ship.
 * BilateralStyle stores only the left 8 columns, read from a color array, and mirrors x for the
 * right half.
 */
using System;

namespace XNAEngine.PixelArt
{
    public abstract class SpaceshipStyle
    {
        protected static int cols = 16;
        protected static int rows = 16; 
        public class Coordinates
        {
            public int X, Y;
            public Coordinates(int x, int y)
            {
                X = x;
                Y = y;
            }
        }
        public enum CellType
        {
            EMPTY,
            HULL,
            SOLID,
            COKPT,
            HEART
        }
        public string Name { get { return name; } }
        private string name = "";
        public SpaceshipStyle(string name) {
            this.name = name;
        }

        public abstract int? getIndexFor(Coordinates coords);
        public abstract Coordinates getCoordinatesFor(int idx);
        public abstract CellType getCellType(Coordinates coords);
        public abstract Coordinates getSolidCell(int idx);

        public static int Columns
        {
            get { return cols; }
        }
        public static int Rows
        {
            get { return rows; }
        }
        /// <summary>
        /// Only HULL and COKPT cells are editable; SOLID, HEART and EMPTY cells are not.
        /// </summary>
        public bool IsEditable(int x, int y)
        {
            CellType type = getCellType(new Coordinates(x, y));
            return type == CellType.HULL || type == CellType.COKPT;
        }

        /// <summary>
        /// Translates one seed index through the grid position both styles share; null when that
        /// cell has no index here.
        /// </summary>
        public int? ConvertSeedIndex(SpaceshipStyle oldStyle, int oldIndex)
        {
            Coordinates c = oldStyle.getCoordinatesFor(oldIndex);
            return getIndexFor(c);
        }

        /// <summary>
        /// First, for each of 3 solid slots: the old style's solid cell must not be EMPTY here, and
        /// if it is HULL here its bit is set; this style's solid cell must not be EMPTY in the old
        /// style, and if indexed there its bit must already be set in oldSeed. A null old solid
        /// cell skips the whole slot.
        /// </summary>
        public uint? ConvertSeed(SpaceshipStyle oldStyle, uint oldSeed)
        {
            uint? newSeed = 0;
            uint flags;
            for (int i = 0; i < 3; i++)
            {
                Coordinates curCoord = oldStyle.getSolidCell(i);
                if (curCoord == null) { continue; }
                CellType curType = getCellType(curCoord);
                if(curType == CellType.EMPTY) { return null; }
                
                if (curType == CellType.HULL)
                {
                    int? oldIdx = getIndexFor(curCoord);
                    if (oldIdx != null)
                    {
                        uint tmp = (uint)1;
                        tmp <<= (int)oldIdx;
                        newSeed |= tmp;
                    }
                    else
                    {
                        // A HULL cell is expected to carry an index; one without throws.
                        throw new Exception("Error with new style");
                    }
                }
                curCoord = getSolidCell(i);
                if (curCoord == null) { continue; }
                curType = oldStyle.getCellType(curCoord);
                if (curType == CellType.EMPTY) { return null; }

                int? idx = oldStyle.getIndexFor(curCoord);
                if (idx != null)
                {
                    flags = (uint)1;
                    flags <<= (int)idx;
                    if ((oldSeed & flags) == (uint)0) { return null; }
                }
            }
            // Every set bit of oldSeed then moves to this style's index for the same cell; a cell
            // with no index here is allowed only if it is SOLID.
            flags = 1;
            for (int i = 0; i < 32; i++)
            {
                if ((flags & oldSeed) != 0)
                {
                    Coordinates c = oldStyle.getCoordinatesFor(i);
                    if (c == null) { continue; }

                    int? idx = getIndexFor(c);
                    if (idx == null)
                    {
                        if (getCellType(c) != CellType.SOLID) { return null; }
                    }
                    else
                    {
                        uint tmp = (uint)1;
                        tmp <<= (int)idx;
                        newSeed |= tmp;
                    }
                }
                flags <<= 1;
            }

            return newSeed;
        }
    }
    public class BilateralStyle : SpaceshipStyle
    {
        /// <summary>
        /// Left-half grids, 8 x 16, indexed [x, y]; indexGrid holds -1 for cells without a seed
        /// index.
        /// </summary>
        protected CellType[,] typeGrid = new CellType[cols / 2, rows];
        protected int[,] indexGrid = new int[cols / 2, rows];
        protected Coordinates[] seedMap = new Coordinates[32];
        protected Coordinates[] solidMap = new Coordinates[3];

        /// <summary>
        /// Reads 8 x 16 pixels row by row: alpha 0 is EMPTY, red 0 SOLID, red 255 HEART, and any
        /// other red gets the next seed index, typed COKPT for 178, HULL for 102, else left at the
        /// default EMPTY. The texture may hold at most 3 SOLID and 32 indexed cells before the
        /// array writes throw.
        /// </summary>
        public BilateralStyle(MiveNix.Content.ColorArray textureData, string name) : base(name)
        {
            Microsoft.Xna.Framework.Color[] dataArray = textureData.Data;
            int index = 0;
            int dataIdx = 0;
            int j = 0;
            for(int i = 0; i < rows; i++)
            {
                for (int x = 0; x < cols / 2; x++)
                {
                    if (dataArray[dataIdx].A == 0)
                    {
                        indexGrid[x, i] = -1;
                        typeGrid[x, i] = CellType.EMPTY;
                    }
                    else if(dataArray[dataIdx].R == 0)
                    {
                        typeGrid[x, i] = CellType.SOLID;
                        indexGrid[x, i] = -1;
                        solidMap[j] = new Coordinates(x, i);
                        j++;
                    }
                    else if(dataArray[dataIdx].R == 255)
                    {
                        typeGrid[x, i] = CellType.HEART;
                        indexGrid[x, i] = -1;
                    }else
                    {
                        indexGrid[x, i] = index;
                        seedMap[index] = new Coordinates(x, i);
                        if(dataArray[dataIdx].R == 178)
                        {
                            typeGrid[x, i] = CellType.COKPT;
                        }
                        else if(dataArray[dataIdx].R == 102)
                        {
                            typeGrid[x, i] = CellType.HULL;
                        }
                        index++;
                    }
                    dataIdx++;
                }
            }
        }
        /// <summary>
        /// Right-half x mirrors onto the left: x = 12 reads column 15 - 12 = 3.
        /// </summary>
        public override CellType getCellType(Coordinates coords)
        {
            int x = coords.X;
            if (coords.X >= cols / 2) { x = cols - 1 - coords.X; }
            return typeGrid[x, coords.Y];
        }
        public override Coordinates getSolidCell(int idx)
        {
            if (idx >= solidMap.Length) { return null; }
            return solidMap[idx];
        }
        /// <summary>
        /// Null past the 32 slots, and also for slots beyond the indices the texture assigned.
        /// </summary>
        public override Coordinates getCoordinatesFor(int idx)
        {
            if (idx >= seedMap.Length) { return null; }
            return seedMap[idx];
        }
        public override int? getIndexFor(Coordinates coords)
        {
            int x = coords.X;
            if(coords.X >= cols / 2) { x = cols - 1 - coords.X; }
            int result = indexGrid[x, coords.Y];
            if (result < 0) { return null; }
            else { return result; }
        }
    }
}
