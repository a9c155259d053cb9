using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Objects
{
    /// <summary>
    /// Loads the tile sheet once and picks each tile's picture from it. The sheet is 32x32 cells:
    /// row 0 holds one cell per tile kind, in the order of the TileType bits (Floor in column 0,
    /// Wall 1, Ceiling 2, Pit 3, Lava 4, Water 5, UpStairs 6, DownStairs 7, ClosedDoor 8, OpenDoor 9,
    /// LockedDoor 10, DungeonEntrance 11). Walls join up with their neighbours: row 1 holds 16
    /// wall cells, the column being the sum of 1 (wall above), 2 (right), 4 (below) and 8 (left).
    /// </summary>
    public class TileContentLoader
    {
        public struct TextureInfo
        {
            public Texture2D Texture;
            public Rectangle Rectangle;
        }

        private const int CellSize = 32;

        private Texture2D tileSheet;

        public void LoadContent(ContentManager content)
        {
            // Repeated calls keep the sheet already loaded.
            if (tileSheet == null)
            {
                tileSheet = content.Load<Texture2D>(@"Sprites\tiles\tiles");
            }
        }

        /// <summary>
        /// The picture of tiles[x, y], which depends on its neighbours. Squares off the map count
        /// as wall, so walls on the edge join to the outside. Unknown tiles get no texture.
        /// </summary>
        public TextureInfo GetTexture(Tile[,] tiles, int x, int y)
        {
            TextureInfo info = new TextureInfo();
            TileType type = tiles[x, y].Type;
            if (type == TileType.Unknown)
            {
                return info;
            }

            info.Texture = tileSheet;
            if (type == TileType.Wall)
            {
                int mask = 0;
                if (IsWall(tiles, x, y - 1)) mask |= 1;
                if (IsWall(tiles, x + 1, y)) mask |= 2;
                if (IsWall(tiles, x, y + 1)) mask |= 4;
                if (IsWall(tiles, x - 1, y)) mask |= 8;
                info.Rectangle = new Rectangle(mask * CellSize, CellSize, CellSize, CellSize);
            }
            else
            {
                // The column is the index of the type's bit: Floor (1) is 0, Wall (2) is 1, ...
                int column = 0;
                for (int bits = (int)type; bits > 1; bits >>= 1)
                {
                    column++;
                }
                info.Rectangle = new Rectangle(column * CellSize, 0, CellSize, CellSize);
            }
            return info;
        }

        private static bool IsWall(Tile[,] tiles, int x, int y)
        {
            if (x < 0 || y < 0 || x >= tiles.GetLength(0) || y >= tiles.GetLength(1))
            {
                return true;
            }
            return tiles[x, y].Type == TileType.Wall;
        }
    }
}
