/*
 * Generates a 12x12 left-right symmetric alien sprite from a SpaceshipSeed and renders it through
 * PixelScreen. Bits 0–27 of seed.Shape switch 28 listed left-half cells between coloured hull and
 * empty, bits 28–31 pick solid or cockpit for four centre cells, and the four bytes of seed.Color
 * hold the hues for the cockpit, front, mid and back bands. generate builds a cell-type grid,
 * color turns it into colours, and GetTexture renders them. The editing methods only change the
 * seed, so Rebuild has to follow them before Texture reflects the change.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNAEngine.PixelArt
{
    public class PixelAlien
    {
        private Texture2D texture;

        private SpaceshipSeed seed;

        /// <summary>
        /// Any cell that isn't EMPTY counts, including hull, border and cockpit cells; the grid is
        /// indexed [column, row], so the arguments are swapped here.
        /// </summary>
        public bool isSolid(int r, int c)
        {
            return grid[c, r] != EMPTY;
        }

        public Texture2D Texture { get { return texture; } }

        public SpaceshipSeed Seed { get { return seed; } }
        public void SetCockpitColor(int hue)
        {
            // Byte 0 is the cockpit hue; hue is OR'd in unmasked, so it has to stay within 0–255
            // to keep out of the front-band byte.
            seed.Color = (seed.Color & 0xFF_FF_FF_00) | ((uint)hue);
        }

        public void SetFrontColor(int hue)
        {
            // Byte 1 is the hue that color uses for hull cells in rows 0–5.
            uint h = (uint)(hue << 8);
            seed.Color = (seed.Color & 0xFF_FF_00_FF) | h;
        }

        public void SetMidColor(int hue)
        {
            // Byte 2 is the hue for hull cells in rows 6–7.
            uint h = (uint)(hue << 16);
            seed.Color = (seed.Color & 0xFF_00_FF_FF) | h;
        }

        public void SetBackColor(int hue)
        {
            // Byte 3 is the hue for hull cells in rows 8–11.
            uint h = (uint)(hue << 24);
            seed.Color = (seed.Color & 0x00_FF_FF_FF) | h;
        }

        public void Mutate()
        {
            // Get position of bit to mutate.
            int bit = SpaceshipSeedHelper.RandomNumberGenerator.Next(32);
            // Next(32) yields 0–31, so any of the 28 hull bits or the 4 centre bits can flip;
            // Texture is unchanged until Rebuild.
            uint p = (uint)1 << bit;

            // Bit-flip the designated bit.
            seed.Shape = seed.Shape ^ p;
        }

        /// <summary>
        /// True only for the listed left-half cells (columns 2–5); their mirror images on the right
        /// are regenerated from them and aren't editable themselves.
        /// </summary>
        public bool IsEditable(int r, int c)
        {
            int _c, _r;
            for (int i = 0; i < avoidcs.Length; i++)
            {
                _c = avoidcs[i]; _r = avoidrs[i];
                if (r == _r && c == _c)
                    return true;
            }
            for (int i = 0; i < emptycs.Length; i++)
            {
                _c = emptycs[i]; _r = emptyrs[i];
                if (r == _r && c == _c)
                    return true;
            }
            return false;
        }

        public void ToggleLocation(int r, int c)
        {
            // pos tracks the bit that matches list index i: hull index i uses bit i, centre index
            // i uses bit 28 + i. E.g. row 10, column 3 is hull index 1, so bit 1 flips; an
            // unlisted cell changes nothing.
            uint pos = 1;
            int _c, _r;
            for (int i = 0; i < avoidcs.Length; i++)
            {
                _c = avoidcs[i]; _r = avoidrs[i];
                if (r == _r && c == _c)
                {
                    seed.Shape = seed.Shape ^ pos;
                    return;
                }
                pos <<= 1;
            }
            pos = (uint)1 << 28;
            for (int i = 0; i < emptycs.Length; i++)
            {
                _c = emptycs[i]; _r = emptyrs[i];
                if (r == _r && c == _c)
                {
                    seed.Shape = seed.Shape ^ pos;
                    return;
                }
                pos <<= 1;
            }
        }

        /// <summary>
        /// Both arrays are indexed [column, row]; the static cols and rows are set before any
        /// instance exists, so both are 12 by 12.
        /// </summary>
        private int[,] grid = new int[cols, rows];
        private Color[,] colors = new Color[cols, rows];
        private static readonly int cols = 12;
        private static readonly int rows = 12;
        private static readonly int EMPTY = 0, AVOID = 1, SOLID = 2, COKPT = 3;
        private static readonly int[] solidcs = { }, solidrs = { };
        /// <summary>
        /// Column and row pairs in Shape bit order, bits 0–27; the two arrays must keep equal
        /// length, and at most 28 entries so the shifted bit stays clear of the centre bits.
        /// </summary>
        private static readonly int[] avoidcs = { 2, 3, 4, 5, 3, 4, 5, 4, 5, 2, 3, 4, 5, 2, 3, 4, 5, 5, 3, 4, 5, 2, 3, 2, 3, 3, 4, 5 };
        private static readonly int[] avoidrs = { 10, 10, 10, 10, 9, 9, 9, 8, 8, 7, 7, 7, 7, 6, 6, 6, 6, 5, 4, 4, 4, 3, 3, 2, 2, 1, 1, 1 };
        /// <summary>
        /// Four centre cells driven by Shape bits 28–31.
        /// </summary>
        private static readonly int[] emptycs = { 4, 5, 4, 5 };
        private static readonly int[] emptyrs = { 2, 2, 3, 3 };

        private PixelScreen _pixelScreen;

        public PixelAlien(PixelScreen pixelScreen)
        {
            _pixelScreen = pixelScreen;
            seed = new SpaceshipSeed();
            Rebuild();
        }

        public PixelAlien(PixelScreen pixelScreen, SpaceshipSeed seed)
        {
            _pixelScreen = pixelScreen;
            this.seed = seed;
            Rebuild();
        }

        /// <summary>
        /// Order matters: color reads the grid that generate builds, and the texture is drawn from
        /// the colours color fills. At 4 pixels per cell with an outline, the target is 52x52.
        /// </summary>
        public void Rebuild()
        {
            generate();
            color();
            texture = GetTexture(4);
        }

        public Texture2D GetTexture(int size)
        {
            return _pixelScreen.LoadPixelSprite(colors, size, true);
        }

        private void wipe()
        {
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    grid[c, r] = EMPTY;
                    colors[c, r] = Color.Transparent;
                }
            }
        }

        private void generate()
        {
            int c, r;
            wipe();

            // Solid sections.
            for (int i = 0; i < solidcs.Length; i++)
            {
                c = solidcs[i]; r = solidrs[i];
                grid[c, r] = SOLID;
            }

            // Avoid shape.
            uint pos = 1;
            for (int i = 0; i < avoidcs.Length; i++)
            {
                c = avoidcs[i]; r = avoidrs[i];
                if ((seed.Shape & pos) != 0)
                    grid[c, r] = AVOID;
                else
                    grid[c, r] = EMPTY;
                pos <<= 1;
            }

            // Empty shape.
            pos = (uint)1 << 28;
            for (int i = 0; i < emptycs.Length; i++)
            {
                c = emptycs[i]; r = emptyrs[i];
                if ((seed.Shape & pos) != 0)
                    grid[c, r] = SOLID;
                else
                    grid[c, r] = COKPT;
                pos <<= 1;
            }

            // Guarantee that avoid shapes in middle are bordered.
            for (r = 0; r < rows; r++)
            {
                for (c = 0; c < cols; c++)
                {
                    int current = grid[c, r];
                    if (current == EMPTY)
                    {
                        bool mandated = false;
                        if (c > 0 && grid[c - 1, r] == AVOID)
                            mandated = true;
                        if (c < cols - 1 && grid[c + 1, r] == AVOID)
                            mandated = true;
                        if (r > 0 && grid[c, r - 1] == AVOID)
                            mandated = true;
                        if (r < rows - 1 && grid[c, r + 1] == AVOID)
                            mandated = true;
                        if (mandated)
                        {
                            grid[c, r] = SOLID;
                        }
                    }
                }
            }

            // Mirror the ship.
            for (r = 0; r < rows; r++)
            {
                for (c = 0; c < cols / 2; c++)
                {
                    grid[cols - 1 - c, r] = grid[c, r];
                }
            }
        }

        private void color()
        {
            // Lookup tables for the HSL inputs. Hull cells index xWeight by row and yWeight by
            // column; cockpit cells index them the other way round and add 40 to the yWeight
            // value.
            float[] xWeight = {40f,60f,80f,100f,80f,60f,80f,100f,120f,100f,80f,60f};
            float[] yWeight = { 40f, 70f, 100f, 130f, 160f, 190f, 220f, 220f, 190f, 160f, 130f, 100f, 70f, 40f };
            int c, r;
            // Fill spaceship texture with colors.
            for (r = 0; r < rows; r++)
            {
                for (c = 0; c < cols; c++)
                {
                    int type = grid[c, r];
                    if (type == SOLID)
                    {
                        colors[c, r] = new Color(32, 32, 32);
                    }
                    else if (type == AVOID)
                    {
                        float l = xWeight[r];
                        float s = yWeight[c];
                        int h = 0;
                        // Hue band by row: rows 0–5 use byte 1, rows 6–7 byte 2, rows 8–11 byte 3.
                        // E.g. the hull cell at row 10, column 3 gets 80 and 130 from the tables
                        // and byte 3 as hue, each divided by 255.
                        if (r < 6)
                            h = (int)(seed.Color & 0x0000_ff00) >> 8;
                        else if (r < 8)
                            h = (int)(seed.Color & 0x00ff_0000) >> 16;
                        else
                            h = (int)((seed.Color & 0xff00_0000) >> 24);
                        colors[c, r] = ColorConverter.HSL_to_RGB(h / 255.0, l / 255.0, s / 255.0);
                    }
                    else if (type == COKPT)
                    {
                        float l = xWeight[c];
                        float s = yWeight[r] + 40;
                        int h = (int)((seed.Color & 0x0000_00ff));
                        colors[c, r] = ColorConverter.HSL_to_RGB(h / 255.0, l / 255.0, s / 255.0);
                    }
                }
            }
            // Cell types are already mirrored, but the column-indexed weights differ across the
            // seam (yWeight[3] = 130 against yWeight[8] = 190). Replacing each mirrored pair with
            // its channel average makes the colours symmetric too, and transparent pairs stay at
            // alpha 0.
            for (r = 0; r < rows; r++)
            {
                for (c = 0; c < cols / 2; c++)
                {
                    Color left = colors[c, r];
                    Color right = colors[cols - 1 - c, r];
                    Color avg = new Color(
                            (byte)((left.R + right.R) / 2.0f),
                            (byte)((left.G + right.G) / 2.0f),
                            (byte)((left.B + right.B) / 2.0f),
                            (byte)((left.A + right.A) / 2.0f));
                    colors[c, r] = avg;
                    colors[cols - 1 - c, r] = avg;
                }
            }
        }
    }
}
