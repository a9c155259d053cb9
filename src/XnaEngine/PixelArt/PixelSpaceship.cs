/*
 * Turns a SpaceshipSeed into a drawable pixel ship. Rebuild is the entry point. It resets the
 * grid, colour arrays and mount lists, then generate fills the cells from the seed's style and
 * shape bits, mirrors the left half onto the right, and scans the grid for thruster mounts and
 * then weapon mounts. Next, color paints each cell from its type and the seed's hue bytes, and the
 * colours become a texture through the PixelScreen. Neither constructor calls Rebuild, so Texture,
 * Colors, isSolid and Draw need one call first; ToggleLocation rebuilds by itself after changing
 * the seed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VelraRia;

namespace XNAEngine.PixelArt
{
    public class PixelSpaceship
    {
        #region Instance Members

        /// <summary>
        /// Side length in pixels of one grid cell; the stored texture and the weapon and thruster
        /// rectangles are measured in it.
        /// </summary>
        private static int pixelSize = 4;

        #endregion

        /// <summary>
        /// Cell types indexed [column, row]; generate fills it, and color and the mount searches
        /// read it.
        /// </summary>
        private SpaceshipStyle.CellType[,] grid;
        /// <summary>
        /// One colour per cell, with the same indexing as grid; wipe sets every cell transparent,
        /// and color overwrites only non-empty cells.
        /// </summary>
        Color[,] colors;
        /// <summary>
        /// generate zeroes and recounts both. Each cockpit cell left closed or hull cell switched
        /// on adds 2 to Mass, and each cockpit cell opened adds 2 to Sensors, counted per style
        /// coordinate before mirroring.
        /// </summary>
        public int Mass;
        public int Sensors;


        public Color[,] Colors
        {
            get { return colors; }
        }

        /// <summary>
        /// Returns whether a cell holds anything other than EMPTY; the first argument indexes
        /// grid's first dimension, which generate uses for columns.
        /// </summary>
        public bool isSolid(int r, int c)
        {
            bool answer = true;
            if (grid[r, c] == SpaceshipStyle.CellType.EMPTY)
            {
                answer = false;
            }
            return answer;
        }

        /// <summary>
        /// Speeds are size over Mass: with Width 6 and Mass 12, strafing gives 6 × 4 / 12 = 2. The
        /// division is in float, so a Mass of 0, its value before any Rebuild, gives infinity
        /// rather than an exception.
        /// </summary>
        public float StrafeSpeed
        {
            get { return Width * 4.0f / Mass; }
        }

        /// <summary>
        /// Uses the full length, front plus back: with FrontLength 3, BackLength 4 and Mass 14, the
        /// result is (3 + 4) × 4 / 14 = 2.
        /// </summary>
        public float ThrustSpeed
        {
            get { return (FrontLength + BackLength) * 4.0f / Mass; }
        }

        /// <summary>
        /// Same expression as ThrustSpeed with half the factor, so braking is always half the
        /// thrust speed.
        /// </summary>
        public float BrakeSpeed
        {
            get { return (FrontLength + BackLength) * 2.0f / Mass; }
        }

        /// <summary>
        /// Rebuild clears both lists before generate appends to them; rectangles are in pixels,
        /// relative to the centre of the grid.
        /// </summary>
        public List<Weapon> Weapons = new List<Weapon>();

        public List<Thruster> Thrusters = new List<Thruster>();

        /// <summary>
        /// Extents in cells, measured from column 7 and the boundary between rows 6 and 7; generate
        /// raises them to cover the outermost cells it considers, and the speed properties read
        /// them.
        /// </summary>
        public int FrontLength = 2;
        public int BackLength = 2;
        public int Width = 2;

        Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
        }

        private SpaceshipSeed seed;
        public SpaceshipSeed Seed
        {
            get { return seed; }
        }

        /// <summary>
        /// Looks the style up on every call, so a changed seed.Style or seed.Class takes effect at
        /// once.
        /// </summary>
        public bool IsEditable(int c, int r)
        {
            SpaceshipStyle style = StyleManager.GetStyle(seed.Style, seed.Class);
            return style.IsEditable(c, r);
        }

        /// <summary>
        /// Flips the shape bit that the style maps to this cell, e.g. index 5 toggles 1 &lt;&lt; 5
        /// = 32, then rebuilds so grid, colours and texture match. Cells without an index are
        /// ignored. The seed is changed in place, so any other holder of it sees the new Shape.
        /// </summary>
        public void ToggleLocation(int c, int r)
        {
            SpaceshipStyle style = StyleManager.GetStyle(seed.Style, seed.Class);
            int? index = style.getIndexFor(new SpaceshipStyle.Coordinates(c, r));
            if (index.HasValue)
            {
                uint temp = 1U << index.Value;
                seed.Shape = seed.Shape ^ temp;
                Rebuild();
            }
        }

        /// <summary>
        /// Starts from a random seed: shape, colour and style are random, and Class stays at its
        /// default, Normal.
        /// </summary>
        public PixelSpaceship(PixelScreen pixelScreen)
        {
            _pixelScreen = pixelScreen;
            seed = new SpaceshipSeed();

            SpaceshipSeedHelper.RandomizeSeed(seed);
        }

        /// <summary>
        /// Keeps the caller's seed object itself, not a copy, so ToggleLocation changes that same
        /// object.
        /// </summary>
        public PixelSpaceship(PixelScreen pixelScreen, SpaceshipSeed seed)
        {
            _pixelScreen = pixelScreen;
            this.seed = seed;
        }

        private PixelScreen _pixelScreen;

        /// <summary>
        /// Order matters: generate must fill grid before color reads it, and color must fill colors
        /// before the texture is built from them. New arrays are sized from SpaceshipStyle.Columns
        /// and Rows on each call, and the lists are cleared because the mount searches only append.
        /// </summary>
        public void Rebuild()
        {
            grid = new SpaceshipStyle.CellType[SpaceshipStyle.Columns, SpaceshipStyle.Rows];
            colors = new Color[SpaceshipStyle.Columns, SpaceshipStyle.Rows];

            this.Weapons.Clear();
            this.Thrusters.Clear();
            

            generate();
            color();

            texture = GetTexture(pixelSize);
        }

        #region Texture
        /// <summary>
        /// Builds a new texture from the current colors on each call; Rebuild keeps the pixelSize
        /// one in Texture.
        /// </summary>
        public Texture2D GetTexture(int size)
        {
            return _pixelScreen.LoadPixelSprite(colors, size, true);
        }

        public Texture2D GetTexture(int size, int scale)
        {
            return _pixelScreen.LoadPixelSprite(colors, size, scale, true);
        }

        /// <summary>
        /// Hands the colours to the PixelScreen tile loader with a fixed size of 8 and the back
        /// flag.
        /// </summary>
        public Texture2D GetTileTexture(bool back)
        {
            return _pixelScreen.LoadTileTexture(colors, 8, back);
        }
        #endregion

        #region Generate
        /// <summary>
        /// Sets every cell to EMPTY and every colour to transparent, so generate starts from a
        /// blank grid.
        /// </summary>
        private void wipe()
        {
            for (int c = 0; c < SpaceshipStyle.Columns; c++)
            {
                for (int r = 0; r < SpaceshipStyle.Rows; r++)
                {
                    grid[c, r] = SpaceshipStyle.CellType.EMPTY;
                    colors[c, r] = Color.Transparent;
                }
            }
        }

        private void generate()
        {
            wipe();
            
            // Zeroed here because the loop below only adds to them.
            this.Mass = 0;
            this.Sensors = 0;

            // The style supplies up to three fixed solid cells and maps each shape bit index to a
            // cell.
            SpaceshipStyle style = StyleManager.GetStyle(seed.Style, seed.Class);

            //Step 1: Set up solid outlines
            for (int i = 0; i < 3; i++)
            {
                // A null coordinate means the style has nothing in this slot, and it is skipped.
                SpaceshipStyle.Coordinates coord = style.getSolidCell(i);
                if (coord != null)
                {
                    grid[coord.X, coord.Y] = SpaceshipStyle.CellType.SOLID;

                    // Width grows to twice a cell's distance left of column 7: a cell in column 4
                    // with Width 2 gives 7 − 4 = 3 > 2 / 2, so Width becomes 6. Cells right of
                    // column 7 give a negative distance and never widen it.
                    if (7 - coord.X > Width / 2)
                    {
                        Width = (7 - coord.X) * 2;
                    }

                    // Rows above 6 count toward FrontLength as row − 6 (row 10 gives 4); every
                    // other row counts toward BackLength as 7 − row (row 3 gives 4).
                    if (coord.Y > 6)
                    {
                        if (coord.Y - 6 > FrontLength)
                        {
                            FrontLength = coord.Y - 6;
                        }
                    }
                    else if (coord.Y < 7)
                    {
                        if (7 - coord.Y > BackLength)
                        {
                            BackLength = 7 - coord.Y;
                        }
                    }
                }
            }


            // The centre is made a cockpit before the shape bits are applied, so a bit that the
            // style maps to this cell can still overwrite it.
            grid[7, 7] = SpaceshipStyle.CellType.COKPT;

            //Step-ish 2: calculate!
            uint temp = 1;
            // Each of the 32 shape bits sets the cell the style assigns to it; indexes without a
            // coordinate are skipped.
            for (int i = 0; i < 32; i++)
            {
                temp = 1U << i;
                SpaceshipStyle.Coordinates coord = style.getCoordinatesFor(i);
                if (coord != null)
                {
                    SpaceshipStyle.CellType type = style.getCellType(coord);
                    if (type == SpaceshipStyle.CellType.COKPT)
                    {
                        // A set bit opens the cockpit cell (Sensors + 2). A clear bit fills it as
                        // hull on Mini ships and as solid otherwise, adding 2 to Mass.
                        if ((seed.Shape & temp) != 0)
                        {
                            grid[coord.X, coord.Y] = SpaceshipStyle.CellType.COKPT;
                            Sensors += 2;
                        }
                        else
                        {
                            if (seed.Class == SpaceshipSeed.SeedClass.Mini)
                            {
                                grid[coord.X, coord.Y] = SpaceshipStyle.CellType.HULL;
                            }
                            else
                            {
                                grid[coord.X, coord.Y] = SpaceshipStyle.CellType.SOLID;
                            }

                            Mass += 2;
                        }
                    }
                    else if (type == SpaceshipStyle.CellType.HULL)
                    {
                        // A hull cell exists only when its bit is set, which adds 2 to Mass;
                        // otherwise it stays empty.
                        if ((seed.Shape & temp) != 0)
                        {
                            grid[coord.X, coord.Y] = SpaceshipStyle.CellType.HULL;
                            Mass += 2;
                        }
                        else
                        {
                            grid[coord.X, coord.Y] = SpaceshipStyle.CellType.EMPTY;
                        }
                    }
                    else
                    {
                        // A style may map shape bits only to cockpit or hull cells; any other type
                        // stops generation with an exception.
                        throw new Exception("Bad configuration");
                    }

                    // Extents are updated for every mapped coordinate whatever its bit, so even
                    // cells left empty widen and lengthen the ship.
                    if (7 - coord.X > Width / 2)
                    {
                        Width = (7 - coord.X) * 2;
                    }

                    if (coord.Y > 6)
                    {
                        if (coord.Y - 6 > FrontLength)
                        {
                            FrontLength = coord.Y - 6;
                        }
                    }
                    else if (coord.Y < 7)
                    {
                        if (7 - coord.Y > BackLength)
                        {
                            BackLength = 7 - coord.Y;
                        }
                    }
                }
            }

            //Step 3: Left/Right symmetry!
            for (int c = 0; c < SpaceshipStyle.Columns / 2; c++)
            {
                for (int r = 0; r < SpaceshipStyle.Rows; r++)
                {
                    // Copies each left-half column onto its mirror column, so the right half is
                    // fully overwritten and only cells left of Columns / 2 matter above. With an
                    // odd column count, the middle column keeps its own value.
                    grid[SpaceshipStyle.Columns - 1 - c, r] = grid[c, r];
                }
            }

            //Step 4: Thrusters!
            findThrusters();
            // Runs after findThrusters because a weapon candidate whose rectangle equals an
            // existing thruster rectangle is dropped.
            findWeapons();
        }

        /// <summary>
        /// Searches the left half for forward edges. For each column from 1 to below the centre, it
        /// takes the first filled cell met scanning down from the last row to row 2. The cell is a
        /// candidate when the cells above it, to its left and up-right of it are empty. The mount
        /// is then extended right along hull cells. It is rejected if any cell above the run is
        /// filled or if the run hits a solid or cockpit cell. If no column yields a weapon, one
        /// centred weapon is placed on the centre column.
        /// </summary>
        private void findWeapons()
        {
            bool weapon_found = false;
            bool done = false;
            for (int c = 1; c < SpaceshipStyle.Columns / 2; c++)
            {
                done = false;

                for (int r = SpaceshipStyle.Rows - 1; r > 1 && !done; r--)
                {
                    if (grid[c, r] != SpaceshipStyle.CellType.EMPTY)
                    {
                        // Only the first filled cell of each column is considered, whether or not
                        // it becomes a weapon.
                        done = true;

                        bool found = true;

                        //Cockpit Top
                        if (grid[c, r + 1] != SpaceshipStyle.CellType.EMPTY)
                        {
                            found = false;
                        }
                        else if (grid[c - 1, r] != SpaceshipStyle.CellType.EMPTY) //Cockpit Left
                        {
                            found = false;
                        }
                        else if (grid[c + 1, r + 1] != SpaceshipStyle.CellType.EMPTY) //Up/Right Diagonal
                        {
                            found = false;
                        }

                        if (found)
                        {
                            int width = 0;
                            int height = pixelSize;

                            int start = c;
                            int end = c + 1;
                            bool endDone = false;
                            bool edge = false;
                            while (!endDone)
                            {
                                // Every cell above the current end column, up to the last row,
                                // must be empty, or the mount is rejected.
                                for (int i = 1; r + i < SpaceshipStyle.Rows && !endDone; i++)
                                {
                                    if (grid[end, r + i] != SpaceshipStyle.CellType.EMPTY)
                                    {
                                        endDone = true;
                                        found = false;
                                    }
                                }
                                if (endDone)
                                {
                                    break;
                                }

                                // Once the run passes the centre, end becomes Columns − start, so
                                // one symmetric rectangle spans both halves and no mirrored copy
                                // is made.
                                if (end > SpaceshipStyle.Columns / 2)
                                {
                                    endDone = true;
                                    end = SpaceshipStyle.Columns - start;
                                    break;
                                }

                                // An empty cell ends the run at the ship's outline; edge records
                                // that the right half needs a mirrored copy.
                                if (grid[end, r] == SpaceshipStyle.CellType.EMPTY)
                                {
                                    endDone = true;
                                    edge = true;
                                    break;
                                }
                                else if (grid[end, r] == SpaceshipStyle.CellType.HULL)
                                {
                                    end++;
                                    continue;
                                }
                                else
                                {
                                    endDone = true;
                                    found = false;
                                    break;
                                }
                            }

                            if (found)
                            {
                                // Converts cells to pixels relative to the grid centre: start 3
                                // and end 5 give a width of (5 − 3) × 4 = 8, and left = 3 × 4 −
                                // Columns × 4 / 2.
                                width = (end - start) * pixelSize;

                                int top = r * pixelSize - SpaceshipStyle.Rows * pixelSize / 2;
                                int left = start * pixelSize - SpaceshipStyle.Columns * pixelSize / 2;

                                // A zero-width span becomes 4 pixels wide and moves 2 left, so it
                                // stays centred on the same x.
                                if (width == 0)
                                {
                                    left -= 2;
                                    width = 4;
                                }

                                Rectangle Location = new Rectangle(left, top, width, height);
                                bool thiswill = false;
                                // A rectangle identical to any thruster's is not used as a weapon.
                                for (int i = 0; i < Thrusters.Count; i++)
                                {
                                    if (Thrusters[i].Location.Equals(Location))
                                    {
                                        thiswill = true;
                                    }
                                }
                                if (!thiswill)
                                {
                                    Weapons.Add(new Weapon(Location));

                                    if (edge)
                                    {
                                        // Mirrors the rectangle across x = 0: left −20 with width
                                        // 8, covering −20 to −12, becomes left 12, covering 12 to
                                        // 20.
                                        Location = new Rectangle(-left - width, top, width, height);
                                        Weapons.Add(new Weapon(Location));
                                    }

                                    weapon_found = true;
                                }
                            }
                        }
                        else
                        {
                            done = true;
                        }
                    }
                }
            }

            // Fallback: the first filled cell on the centre column, scanning down from the last
            // row, gets one weapon. The run extends right over hull cells. Stopping on any other
            // cell steps end back one and sets start to Columns − end, mirroring the span about
            // the centre. Reaching column Columns − 1 sets start to 1 instead. This weapon is not
            // compared with thrusters.
            if (!weapon_found)
            {
                int c = SpaceshipStyle.Columns / 2;
                for (int r = SpaceshipStyle.Rows - 1; r > 1 && !weapon_found; r--)
                {
                    if (grid[c, r] != SpaceshipStyle.CellType.EMPTY)
                    {
                        int width = 0;
                        int height = pixelSize;

                        int start = c;
                        int end = c + 1;
                        bool endDone = false;
                        while (!endDone)
                        {
                            if (end == SpaceshipStyle.Columns - 1)
                            {
                                endDone = true;
                                start = 1;
                                break;
                            }

                            if (grid[end, r] == SpaceshipStyle.CellType.EMPTY)
                            {
                                endDone = true;
                                end -= 1;
                                start = SpaceshipStyle.Columns - end;
                                break;
                            }

                            if (grid[end, r] != SpaceshipStyle.CellType.HULL)
                            {
                                endDone = true;
                                end -= 1;
                                start = SpaceshipStyle.Columns - end;
                                break;
                            }

                            end++;
                            continue;
                        }

                        width = (end - start) * pixelSize;

                        int top = r * pixelSize - SpaceshipStyle.Rows * pixelSize / 2;
                        int left = start * pixelSize - SpaceshipStyle.Columns * pixelSize / 2;

                        if (width == 0)
                        {
                            left -= 2;
                            width = 4;
                        }

                        Rectangle Location = new Rectangle(left, top, width, height);

                        Weapons.Add(new Weapon(Location));
                        weapon_found = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches for rear edges the way findWeapons searches for forward ones. For each
        /// left-half column, it takes the first filled cell scanning up from row 1. The cells below
        /// it, to its left and down-right of it must be empty, and the mount is extended right
        /// along hull cells. No check against existing mounts is made. The fallback puts one
        /// thruster on the lowest filled cell of the centre column, found the same way.
        /// </summary>
        private void findThrusters()
        {
            bool found = false;
            bool done = false;
            for (int c = 1; c < SpaceshipStyle.Columns / 2; c++)
            {
                done = false;

                for (int r = 1; r < SpaceshipStyle.Rows - 1 && !done; r++)
                {
                    if (grid[c, r] != SpaceshipStyle.CellType.EMPTY)
                    {
                        done = true;

                        bool iwillright = true;

                        //Cockpit Bottom
                        if (grid[c, r - 1] != SpaceshipStyle.CellType.EMPTY)
                        {
                            iwillright = false;
                        }
                        else if (grid[c - 1, r] != SpaceshipStyle.CellType.EMPTY) //Cockpit Left
                        {
                            iwillright = false;
                        }
                        else if (grid[c + 1, r - 1] != SpaceshipStyle.CellType.EMPTY) //Down/Right Diagonal
                        {
                            iwillright = false;
                        }

                        if (iwillright)
                        {
                            int width = 0;
                            int height = pixelSize;

                            int start = c;
                            int end = c + 1;
                            bool endDone = false;
                            bool edge = false;
                            while (!endDone)
                            {
                                // Only the single cell just below each run column is checked here,
                                // not the whole column as for weapons.
                                if (grid[end, r - 1] != SpaceshipStyle.CellType.EMPTY)
                                {
                                    endDone = true;
                                    iwillright = false;
                                    break;
                                }
                                // Past the centre, the mount becomes one rectangle from start to
                                // Columns − start, covering both halves.
                                if (end > SpaceshipStyle.Columns / 2)
                                {
                                    endDone = true;
                                    end = SpaceshipStyle.Columns - start;
                                    break;
                                }

                                if (grid[end, r] == SpaceshipStyle.CellType.EMPTY)
                                {
                                    endDone = true;
                                    edge = true;
                                    break;
                                }
                                else if (grid[end, r] == SpaceshipStyle.CellType.HULL)
                                {
                                    end++;
                                    continue;
                                }
                                else
                                {
                                    endDone = true;
                                    iwillright = false;
                                    break;
                                }
                            }

                            if (iwillright)
                            {
                                width = (end - start) * pixelSize;

                                int top = r * pixelSize - SpaceshipStyle.Rows * pixelSize / 2;
                                int left = start * pixelSize - SpaceshipStyle.Columns * pixelSize / 2;

                                if (width == 0)
                                {
                                    left -= 2;
                                    width = 4;
                                }

                                Rectangle Location = new Rectangle(left, top, width, height);
                                Thrusters.Add(new Thruster(Location));

                                // A run that ends at the outline gets a copy mirrored across x = 0
                                // for the right half.
                                if (edge)
                                {
                                    Location = new Rectangle(-left - width, top, width, height);
                                    Thrusters.Add(new Thruster(Location));
                                }

                                found = true;
                            }
                        }
                        else
                        {
                            done = true;
                        }
                    }
                }
            }

            if (!found)
            {
                int c = SpaceshipStyle.Columns / 2;
                for (int r = 1; r < SpaceshipStyle.Rows - 1 && !found; r++)
                {
                    if (grid[c, r] != SpaceshipStyle.CellType.EMPTY)
                    {
                        int width = 0;
                        int height = pixelSize;

                        int start = c;
                        int end = c + 1;
                        bool endDone = false;
                        while (!endDone)
                        {
                            if (end == SpaceshipStyle.Columns - 1)
                            {
                                endDone = true;
                                start = 1;
                                break;
                            }

                            if (grid[end, r] == SpaceshipStyle.CellType.EMPTY)
                            {
                                endDone = true;
                                end -= 1;
                                start = SpaceshipStyle.Columns - end;
                                break;
                            }

                            if (grid[end, r] != SpaceshipStyle.CellType.HULL)
                            {
                                endDone = true;
                                end -= 1;
                                start = SpaceshipStyle.Columns - end;
                                break;
                            }

                            end++;
                            continue;
                        }

                        width = (end - start) * pixelSize;

                        int top = r * pixelSize - SpaceshipStyle.Rows * pixelSize / 2;
                        int left = start * pixelSize - SpaceshipStyle.Columns * pixelSize / 2;

                        if (width == 0)
                        {
                            left -= 2;
                            width = 4;
                        }

                        Rectangle Location = new Rectangle(left, top, width, height);

                        Thrusters.Add(new Thruster(Location));
                        found = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Paints each cell from its type. Solid cells are dark grey. Hull and cockpit cells are
        /// converted from HSL, with saturation and lightness looked up per row and column and the
        /// hue taken from one byte of seed.Color. Empty cells keep the transparent colour that wipe
        /// gave them.
        /// </summary>
        private void color()
        {
            // Saturation per row and lightness per column, in units of 0–255; each table needs an
            // entry for every index used to read it.
            float[] HSL_rows = { 60, 80, 60, 40, 60, 80, 100, 60, 60, 100, 80, 60, 40, 60, 80, 60 };

            float[] HSL_cols = { 40, 70, 100, 130, 160, 190, 220, 220, 190, 190, 220, 220, 190, 160, 130, 100, 70, 40 };

            for (int c = 0; c < SpaceshipStyle.Columns; c++)
            {
                for (int r = 0; r < SpaceshipStyle.Rows; r++)
                {
                    SpaceshipStyle.CellType type = grid[c, r];
                    switch (type)
                    {
                        case SpaceshipStyle.CellType.SOLID:
                            {
                                float HSL_s = HSL_rows[r];
                                float HSL_l = HSL_cols[c];
                                // Cells on the grid border or beside an empty cell get the darker
                                // outline grey 16, and inner solid cells get 32. The border tests
                                // come first, so the neighbour lookups are reached only for cells
                                // inside the border.
                                if (r == 0 || c == 0 || r == SpaceshipStyle.Rows - 1 || c == SpaceshipStyle.Columns - 1
                                    || grid[c - 1, r] == SpaceshipStyle.CellType.EMPTY
                                    || grid[c + 1, r] == SpaceshipStyle.CellType.EMPTY
                                    || grid[c, r - 1] == SpaceshipStyle.CellType.EMPTY
                                    || grid[c, r + 1] == SpaceshipStyle.CellType.EMPTY)
                                {
                                    colors[c, r] = new Color(16, 16, 16);
                                }
                                else
                                {
                                    colors[c, r] = new Color(32, 32, 32);
                                }
                                break;
                            }
                        case SpaceshipStyle.CellType.HULL:
                            {
                                float HSL_s = HSL_rows[r];
                                // Hull is 30 darker than the column's table value, e.g. column 2
                                // gives 100 − 30 = 70, passed as 70 / 255.
                                float HSL_l = HSL_cols[c] - 30;
                                int HSL_h = 0;
                                // The hue depends on the row band: rows 0–5 use bits 8–15 of
                                // seed.Color, rows 6–8 use bits 16–23, and rows from 9 up use the
                                // top byte. With Color 0x11223344, row 4 gets hue 0x33 = 51,
                                // passed as 51 / 255 = 0.2.
                                if (r < 6)
                                {
                                    HSL_h = (int)(seed.Color & 0x0000FF00) >> 8;
                                }
                                else if (r < 9)
                                {
                                    HSL_h = (int)(seed.Color & 0x00FF0000) >> 16;

                                }
                                else
                                {
                                    HSL_h = (int)((seed.Color & 0xFF000000) >> 24);
                                }
                                colors[c, r] = ColorConverter.HSL_to_RGB(HSL_h / 255.0, HSL_s / 255.0, HSL_l / 255.0);
                                break;
                            }
                        case SpaceshipStyle.CellType.COKPT:
                            {
                                // The cockpit reads the row table by column and the column table
                                // by row, adds 40 to lightness, and takes its hue from the low
                                // byte of seed.Color.
                                float HSL_s = HSL_rows[c];
                                float HSL_l = HSL_cols[r] + 40;
                                int HSL_h = (int)(seed.Color & 0x000000FF);
                                colors[c, r] = ColorConverter.HSL_to_RGB(HSL_h / 255.0, HSL_s / 255.0, HSL_l / 255.0);
                                break;
                            }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Draws the built texture unscaled, centred on position and rotated about its middle, at
        /// layer depth 0.9; texture is null until Rebuild has run.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float gameTime, Vector2 position, float rotation)
        {
            spriteBatch.Draw(texture, new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height), new Rectangle(0, 0, texture.Width, texture.Height), Color.White, rotation, new Vector2((float)(texture.Width / 2), (float)(texture.Height / 2)), SpriteEffects.None, 0.9f);

        }
    }
}
