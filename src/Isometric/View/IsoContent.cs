/*
 * Holds the textures, sprite-sheet source rectangles and per-block-type tint colours that the
 * isometric view draws from. The rectangles are fixed when the object is built, but the textures
 * stay null and the colour map stays empty until LoadContent runs with a ContentManager.
 * LoadContent must run before any HumanSprite is built, because that constructor copies
 * ObjectTexture into its frame once, so a sprite made earlier keeps a null texture.
 */
using System.Collections.Generic;
using Isometric.Objects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Isometric.Blocks;

namespace Isometric.View
{
    /// <summary>
    /// Shared textures, sprite-sheet rectangles and block colours for the isometric view.
    /// </summary>
    public class IsoContent
    {

        #region Dictionary

        /// <summary>
        /// Must hold an entry for every block type that is rendered. It also serves as the loaded
        /// flag in LoadContent.
        /// </summary>
        public Dictionary<Block.BlockType, Color> TileColors = new Dictionary<Block.BlockType, Color>();

        #endregion

        #region Textures

        public Texture2D BlockTexture;
        public Texture2D BrickTexture;
        /// <summary>
        /// ObjectTexture is the sheet that HumanSprite takes its character frames from, using the
        /// Human, Skeleton and Zombie rectangles below.
        /// </summary>
        public Texture2D ObjectTexture;

        #endregion

        #region Tile Surfaces

        /// <summary>
        /// Block-sheet cells are 128 x 128. They are drawn with origin (64, 64), so they are
        /// centred on the draw point.
        /// </summary>
        public Rectangle LeftSurface = new Rectangle(0, 0, 128, 128);
        /// <summary>
        /// The top and right faces follow LeftSurface across the first row in 128-pixel steps, so
        /// the x of each face is 128 times its column.
        /// </summary>
        public Rectangle TopSurface = new Rectangle(128, 0, 128, 128);
        public Rectangle RightSurface = new Rectangle(256, 0, 128, 128);

        /// <summary>
        /// The alternate faces stack down the fourth column (x = 384) instead of along a row, so
        /// AltTopSurface and AltRightSurface have the same bounds as the two overhang borders.
        /// </summary>
        public Rectangle AltLeftSurface = new Rectangle(384, 0, 128, 128);
        public Rectangle AltTopSurface = new Rectangle(384, 128, 128, 128);
        public Rectangle AltRightSurface = new Rectangle(384, 256, 128, 128);

        /// <summary>
        /// The border pieces form a three-by-three grid with columns at x = 0, 128, 256 and rows at
        /// y = 128, 256, 384. For example, MiddleBorder sits at column 1, row 2, giving (128, 256).
        /// </summary>
        public Rectangle UpperLeftBorder = new Rectangle(0, 128, 128, 128);
        public Rectangle LeftBorder = new Rectangle(128, 128, 128, 128);
        public Rectangle UpperRightBorder = new Rectangle(256, 128, 128, 128);
        public Rectangle UpperLeftBorderOverhang = new Rectangle(384, 128, 128, 128);

        public Rectangle MiddleLeftBorder = new Rectangle(0, 256, 128, 128);
        public Rectangle MiddleBorder = new Rectangle(128, 256, 128, 128);
        public Rectangle MiddleRightBorder = new Rectangle(256, 256, 128, 128);
        public Rectangle UpperRightBorderOverhang = new Rectangle(384, 256, 128, 128);

        public Rectangle LowerLeftBorder = new Rectangle(0, 384, 128, 128);
        public Rectangle RightBorder = new Rectangle(128, 384, 128, 128);
        public Rectangle LowerRightBorder = new Rectangle(256, 384, 128, 128);

        #endregion

        #region Player

        /// <summary>
        /// Character frames are 64 x 64: diagonal facings are in the top row and straight facings
        /// in the second row. HumanSprite offsets these for the other character types.
        /// </summary>
        public Rectangle HumanSoutheast = new Rectangle(0, 0, 64, 64);
        /// <summary>
        /// Each diagonal facing steps 64 px to the right in the order SE, NE, NW, SW, so the index
        /// n gives x = 64n. Southwest is n = 3, which gives x = 192.
        /// </summary>
        public Rectangle HumanNortheast = new Rectangle(64, 0, 64, 64);
        public Rectangle HumanNorthwest = new Rectangle(128, 0, 64, 64);
        public Rectangle HumanSouthwest = new Rectangle(192, 0, 64, 64);
        /// <summary>
        /// The straight facings sit one row down (y = 64) in the order E, N, S, W. This is the
        /// order the Skull, Skeleton and Zombie blocks repeat.
        /// </summary>
        public Rectangle HumanEast = new Rectangle(0, 64, 64, 64);
        public Rectangle HumanNorth = new Rectangle(64, 64, 64, 64);
        public Rectangle HumanSouth = new Rectangle(128, 64, 64, 64);
        public Rectangle HumanWest = new Rectangle(192, 64, 64, 64);

        #endregion

        #region Loot

        /// <summary>
        /// The four slime frames share the row at y = 384, starting at x = 256.
        /// </summary>
        public Rectangle SlimeDown = new Rectangle(256, 384, 64, 64);
        public Rectangle SlimeUp = new Rectangle(320, 384, 64, 64);
        public Rectangle SlimeJump = new Rectangle(384, 384, 64, 64);
        public Rectangle SlimeFall = new Rectangle(448, 384, 64, 64);

        /// <summary>
        /// The two bubble frames share the row at y = 256, starting at x = 384.
        /// </summary>
        public Rectangle BubbleDown = new Rectangle(384, 256, 64, 64);
        public Rectangle BubbleUp = new Rectangle(448, 256, 64, 64);

        #endregion

        #region Skull

        /// <summary>
        /// These use the same layout as the Human frames, shifted down 256. HumanSprite applies no
        /// offset that reaches this block.
        /// </summary>
        public Rectangle SkullSoutheast = new Rectangle(0, 256, 64, 64);
        public Rectangle SkullNortheast = new Rectangle(64, 256, 64, 64);
        public Rectangle SkullNorthwest = new Rectangle(128, 256, 64, 64);
        public Rectangle SkullSouthwest = new Rectangle(192, 256, 64, 64);
        public Rectangle SkullEast = new Rectangle(0, 320, 64, 64);
        public Rectangle SkullNorth = new Rectangle(64, 320, 64, 64);
        public Rectangle SkullSouth = new Rectangle(128, 320, 64, 64);
        public Rectangle SkullWest = new Rectangle(192, 320, 64, 64);

        #endregion

        #region Skeleton

        /// <summary>
        /// These equal the Human rectangles shifted down 384, the offset HumanSprite adds for
        /// Skeleton. For example, HumanEast (0, 64) plus 384 gives (0, 448), which is SkeletonEast.
        /// </summary>
        public Rectangle SkeletonSoutheast = new Rectangle(0, 384, 64, 64);
        public Rectangle SkeletonNortheast = new Rectangle(64, 384, 64, 64);
        public Rectangle SkeletonNorthwest = new Rectangle(128, 384, 64, 64);
        public Rectangle SkeletonSouthwest = new Rectangle(192, 384, 64, 64);
        public Rectangle SkeletonEast = new Rectangle(0, 448, 64, 64);
        public Rectangle SkeletonNorth = new Rectangle(64, 448, 64, 64);
        public Rectangle SkeletonSouth = new Rectangle(128, 448, 64, 64);
        public Rectangle SkeletonWest = new Rectangle(192, 448, 64, 64);

        #endregion

        #region Zombie

        /// <summary>
        /// The head frames fill the top-right block from x = 256 and use the Human layout.
        /// </summary>
        public Rectangle ZombieHeadSoutheast = new Rectangle(256, 0, 64, 64);
        public Rectangle ZombieHeadNortheast = new Rectangle(320, 0, 64, 64);
        public Rectangle ZombieHeadNorthwest = new Rectangle(384, 0, 64, 64);
        public Rectangle ZombieHeadSouthwest = new Rectangle(448, 0, 64, 64);
        public Rectangle ZombieHeadEast = new Rectangle(256, 64, 64, 64);
        public Rectangle ZombieHeadNorth = new Rectangle(320, 64, 64, 64);
        public Rectangle ZombieHeadSouth = new Rectangle(384, 64, 64, 64);
        public Rectangle ZombieHeadWest = new Rectangle(448, 64, 64, 64);

        /// <summary>
        /// These equal the Human rectangles shifted by (256, 128), as in HumanSprite's Zombie case.
        /// For example, HumanEast (0, 64) becomes (256, 192), which is ZombieEast.
        /// </summary>
        public Rectangle ZombieSoutheast = new Rectangle(256, 128, 64, 64);
        public Rectangle ZombieNortheast = new Rectangle(320, 128, 64, 64);
        public Rectangle ZombieNorthwest = new Rectangle(384, 128, 64, 64);
        public Rectangle ZombieSouthwest = new Rectangle(448, 128, 64, 64);
        public Rectangle ZombieEast = new Rectangle(256, 192, 64, 64);
        public Rectangle ZombieNorth = new Rectangle(320, 192, 64, 64);
        public Rectangle ZombieSouth = new Rectangle(384, 192, 64, 64);
        public Rectangle ZombieWest = new Rectangle(448, 192, 64, 64);

        #endregion

        #region Misc

        #region Shadow

        /// <summary>
        /// The shadow is a 32 x 32 cell, half the size of a character frame.
        /// </summary>
        public Rectangle Shadow = new Rectangle(336, 480, 32, 32);

        #endregion

        #region Arrow

        /// <summary>
        /// The arrow has the same bounds as RightSurface.
        /// </summary>
        public Rectangle Arrow = new Rectangle(256, 0, 128, 128);

        #endregion

        #endregion

        /// <summary>
        /// Calling this again is a no-op once colours exist. Without the guard, the repeated Add
        /// calls would throw on duplicate keys.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            // Any entry in the colour map counts as loaded. Clearing TileColors therefore makes
            // the next call reload every texture too.
            if (this.TileColors.Count == 0)
            {
                this.BlockTexture = content.Load<Texture2D>("Images\\Isometric\\Block");
                this.BrickTexture = content.Load<Texture2D>("Images\\Isometric\\Brick");
                this.TileColors.Add(Block.BlockType.Dirt, new Color(210, 153, 0));
                // Dirt and Grass share the same tint.
                this.TileColors.Add(Block.BlockType.Grass, new Color(210, 153, 0));
                // Multiplying by 0.5 scales all channels, alpha included, giving a
                // half-transparent premultiplied colour.
                this.TileColors.Add(Block.BlockType.Water, Color.LimeGreen * 0.5f);

                // If this Load throws, the colours have already been added, so later calls skip
                // the whole block and ObjectTexture stays null.
                this.ObjectTexture = content.Load<Texture2D>("Images\\Isometric\\Human");
            }
        }
    }
}
