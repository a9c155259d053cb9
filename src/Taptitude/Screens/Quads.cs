/*
 * Builds four-tile piece shapes. A Quad creates four bordered tile sprites in one color, and any
 * of them may carry an upgrade loot item. Each subclass supplies the four grid offsets of its
 * shape. GetOffsets takes a new offset array from GetBaseOffets and turns it in quarter steps by a
 * rotation index, giving cell positions relative to a pivot at (0,0). OQuad replaces GetOffsets
 * entirely, because turning a square about one of its corner cells would shift it.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class Quad
    {
        /// <summary>
        /// Holds four tiles, set once in the constructor. Every shape's offset table also has four
        /// entries, one per index.
        /// </summary>
        public QuadTileSprite[] Tiles
        {
            get;
            private set;
        }

        public Quad(TaptitudeGameScreen screen, ContentManager contentManager, Color color)
        {
            this.Tiles = new QuadTileSprite[4];

            for (int i = 0; i < this.Tiles.Length; i++)
            {
                // The stroke color is halfway between white and the fill, so the outline is a
                // lighter shade of the same color.
                this.Tiles[i] = new QuadTileSprite(contentManager)
                {
                    Width = 34,
                    Height = 34,
                    StrokeThickness = 4,
                    Color = color,
                    StrokeColor = Color.Lerp(Color.White, color, .5f)
                };

                // Each tile rolls separately, so a piece can carry loot on none, some or all of
                // its four tiles.
                if (MathUtil.RandomBool(0.1f))
                {
                    // The upgrade is picked by GetRandomCraftableUpgrade on the
                    // UpgradeInventoryService cached for the screen's game. The null and
                    // Vector2.Zero arguments are passed through as given.
                    this.Tiles[i].Loot = new UpgradeLoot(screen, ServiceCache<UpgradeInventoryService>.Get(screen.TaptitudeGame).GetRandomCraftableUpgrade(), null, Vector2.Zero);
                }
            }
        }

        /// <summary>
        /// Rotation 1 maps (x,y) to (y,-x), 2 maps it to (-x,-y) and 3 to (-y,x). A value of 0, or
        /// any other value, leaves the base offsets unchanged. For example, the T shape's (0,-1)
        /// cell becomes (-1,0) at rotation 1 and (0,1) at rotation 2, while the pivot (0,0) stays
        /// put.
        /// </summary>
        public virtual QuadOffset[] GetOffsets(int rotation)
        {
            // This array is modified in place below, which is why each override builds a new array
            // on every call instead of sharing one.
            QuadOffset[] offets = this.GetBaseOffets();

            for (int i = 0; i < offets.Length; i++)
            {
                // Holds the old X, because cases 1 and 3 overwrite X before the new Y is computed
                // from it.
                int x;

                switch (rotation)
                {
                    case 1:
                        x = offets[i].X;
                        offets[i].X = offets[i].Y;
                        offets[i].Y = -x;
                        break;
                    case 2:
                        offets[i].X *= -1;
                        offets[i].Y *= -1;
                        break;
                    case 3:
                        x = offets[i].X;
                        offets[i].X = -offets[i].Y;
                        offets[i].Y = x;
                        break;
                    default:
                        break;
                }
            }

            return offets;
        }

        /// <summary>
        /// Returning null means a shape must override this or GetOffsets itself, since GetOffsets
        /// reads the array's Length.
        /// </summary>
        protected virtual QuadOffset[] GetBaseOffets()
        {
            return null;
        }
    }

    public class TQuad : Quad
    {
        public TQuad(TaptitudeGameScreen screen, ContentManager contentManager)
            : base(screen, contentManager, Color.DeepSkyBlue)
        {
        }

        /// <summary>
        /// The pivot, its left and right neighbours, and one cell above it (negative Y).
        /// </summary>
        protected override QuadOffset[] GetBaseOffets()
        {
            return new QuadOffset[]{
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=-1,Y=0},
                        new QuadOffset(){X=1,Y=0},
                        new QuadOffset(){X=0,Y=-1}
                        };
        }
    }

    public class IQuad : Quad
    {
        public IQuad(TaptitudeGameScreen screen, ContentManager contentManager)
            : base(screen, contentManager, Color.Goldenrod)
        {
        }

        /// <summary>
        /// Four cells in a row from -2 to 1, so the pivot is the third cell and rotation swings the
        /// line about it.
        /// </summary>
        protected override QuadOffset[] GetBaseOffets()
        {
            return new QuadOffset[]{
                        new QuadOffset(){X=-2,Y=0},
                        new QuadOffset(){X=-1,Y=0},
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=1,Y=0}
                        };
        }
    }

    public class LQuad : Quad
    {
        public LQuad(TaptitudeGameScreen screen, ContentManager contentManager)
            : base(screen, contentManager, Color.DarkGreen)
        {
        }

        /// <summary>
        /// A row of three with an extra cell above the right end. L2Quad mirrors this with the
        /// extra cell above the left end.
        /// </summary>
        protected override QuadOffset[] GetBaseOffets()
        {
            return new QuadOffset[]{
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=1,Y=0},
                        new QuadOffset(){X=-1,Y=0},
                        new QuadOffset(){X=1,Y=-1}
                        };
        }
    }

    public class L2Quad : Quad
    {
        public L2Quad(TaptitudeGameScreen screen, ContentManager contentManager)
            : base(screen, contentManager, Color.SaddleBrown)
        {
        }

        protected override QuadOffset[] GetBaseOffets()
        {
            return new QuadOffset[]{
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=1,Y=0},
                        new QuadOffset(){X=-1,Y=0},
                        new QuadOffset(){X=-1,Y=-1}
                        };
        }
    }

    public class OQuad : Quad
    {
        public OQuad(TaptitudeGameScreen screen, ContentManager contentManager)
            : base(screen, contentManager, Color.Purple)
        {
        }

        /// <summary>
        /// Every case returns the same four cells, (0,0), (1,0), (1,-1) and (0,-1), cycled by one
        /// position per step. The square stays in place while each array index moves to the next
        /// corner. An angle of 3, or any value outside 0 to 2, falls to the default order.
        /// </summary>
        public override QuadOffset[] GetOffsets(int angle)
        {
            switch (angle)
            {
                case 0:
                    return new QuadOffset[]{
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=1,Y=0},
                        new QuadOffset(){X=1,Y=-1},
                        new QuadOffset(){X=0,Y=-1}
                        };
                case 1:
                    return new QuadOffset[]{
                        new QuadOffset(){X=1,Y=0},
                        new QuadOffset(){X=1,Y=-1},
                        new QuadOffset(){X=0,Y=-1},
                        new QuadOffset(){X=0,Y=0}
                        };
                case 2:
                    return new QuadOffset[]{
                        new QuadOffset(){X=1,Y=-1},
                        new QuadOffset(){X=0,Y=-1},
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=1,Y=0}
                        };
                default:
                    return new QuadOffset[]{
                        new QuadOffset(){X=0,Y=-1},
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=1,Y=0},
                        new QuadOffset(){X=1,Y=-1}
                        };
            }
        }
    }

    public class SQuad : Quad
    {
        public SQuad(TaptitudeGameScreen screen, ContentManager contentManager)
            : base(screen, contentManager, Color.Maroon)
        {
        }

        /// <summary>
        /// Two staggered rows: (-1,-1) and (0,-1) on top, (0,0) and (1,0) below. ZQuad uses the
        /// mirrored stagger.
        /// </summary>
        protected override QuadOffset[] GetBaseOffets()
        {
            return new QuadOffset[]{
                        new QuadOffset(){X=-1,Y=-1},
                        new QuadOffset(){X=0,Y=-1},
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=1,Y=0}
                        };
        }
    }

    public class ZQuad : Quad
    {
        public ZQuad(TaptitudeGameScreen screen, ContentManager contentManager)
            : base(screen, contentManager, Color.Teal)
        {
        }

        protected override QuadOffset[] GetBaseOffets()
        {
            return new QuadOffset[]{
                        new QuadOffset(){X=-1,Y=0},
                        new QuadOffset(){X=0,Y=0},
                        new QuadOffset(){X=0,Y=-1},
                        new QuadOffset(){X=1,Y=-1}
                        };
        }
    }
}
