/*
 * Builds a procedurally generated, left-right symmetric pixel spaceship from a seed, whose style
 * and class choose a template, whose shape bits choose the template cells kept, and whose colour
 * bytes supply the hues. Rebuild is the entry point: it allocates the grid and colours, then runs
 * generate and color, then has the PixelScreen render a texture. generate fills and mirrors the
 * cell grid, derives the size, mass and sensor figures, and then finds thruster and then weapon
 * rectangles. Neither constructor calls Rebuild, so the grid, colours and texture stay null until
 * it runs. ToggleLocation flips one shape bit and rebuilds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace XNAEngine.PixelArt
{

    public class PixelMiniship
    {
        /// <summary>
        /// Used as the cell size of the texture built in Rebuild, and as the pixels per cell and
        /// the fixed height of every weapon and thruster rectangle.
        /// </summary>
        private static int pixelSize = 4;

        /// <summary>
        /// Cell type per cell, indexed [column, row] as allocated in Rebuild; generate writes it,
        /// and color and the two locators read it.
        /// </summary>
        private SpaceshipStyle.CellType[,] grid;
        /// <summary>
        /// Parallel to grid; EMPTY cells stay transparent, and the whole array is what PixelScreen
        /// turns into textures.
        /// </summary>
        private Color[,] colors;

        /// <summary>
        /// Rectangles in pixels relative to the ship centre; Rebuild clears both lists before
        /// generate refills them.
        /// </summary>
        public List<Weapon> Weapons = new List<Weapon>();
        public List<Thruster> Thrusters = new List<Thruster>();

        /// <summary>
        /// Extents measured from row 7 and column 7; generate compares each cell against the
        /// current values and only ever raises them.
        /// </summary>
        public int FrontLength = 2;
        public int BackLength = 2;
        public int Width = 2;
        /// <summary>
        /// generate resets both and adds 2 per hull cell kept, and 2 per cockpit-template cell that
        /// became solid (Mass) or stayed cockpit (Sensors).
        /// </summary>
        public int Mass;
        public int Sensors;


        private Texture2D texture;

        public Color[,] Colors
        {
            get { return this.colors; }
        }

        /// <summary>
        /// Any non-empty type (solid, hull or cockpit) counts; the first argument indexes grid's
        /// first dimension.
        /// </summary>
        public bool isSolid(int r, int c)
        {
            return grid[r, c] != SpaceshipStyle.CellType.EMPTY;
        }

        public float StrafeSpeed
        {
            get
            {
                // Example: Width 8 and Mass 16 give 32 / 16 = 2.0; the float cast makes a zero
                // Mass yield infinity rather than an exception.
                return (this.Width * 4 / (float)this.Mass);
            }
        }

        public float ThrustSpeed
        {
            get
            {
                // Example: FrontLength 5, BackLength 5 and Mass 16 give 10 * 4 / 16 = 2.5.
                return ((FrontLength + BackLength) * 4 / (float)this.Mass);
            }
        }

        public float BrakeSpeed
        {
            get
            {
                // Same ratio as ThrustSpeed with factor 2 instead of 4, so always half of it.
                return ((FrontLength + BackLength) * 2 / (float)this.Mass);
            }
        }

        public Texture2D Texture
        {
            get { return this.texture; }
        }

        public SpaceshipSeed Seed
        {
            get { return this.seed; }
        }

        public bool IsEditable(int c, int r)
        {
            // The style is looked up afresh from the seed on each call, so a changed seed Style or
            // Class takes effect at once.
            SpaceshipStyle style = StyleManager.GetStyle(this.seed.Style, this.seed.Class);
            return (style.IsEditable(c, r));
        }

        public void ToggleLocation(int c, int r)
        {
            SpaceshipStyle style = StyleManager.GetStyle(this.seed.Style, this.seed.Class);
            // The index is the bit position in seed.Shape for that cell; null means the cell maps
            // to no bit and nothing changes.
            int? index = style.getIndexFor(new SpaceshipStyle.Coordinates(c, r));
            if (index.HasValue)
            {
                // Example: index 3 gives mask 8, so Shape 0b0101 becomes 0b1101 and a second call
                // restores it.
                uint mask = (uint) 1 << index.Value;
                this.seed.Shape = this.seed.Shape ^ mask;
                // Regenerates grid, stats, fittings, colours and texture so they match the new
                // shape.
                this.Rebuild();
            }
        }

        private SpaceshipSeed seed;
        private PixelScreen _pixelScreen;

        /// <summary>
        /// Starts from a randomised seed; Rebuild must still be called before the ship is drawn.
        /// </summary>
        public PixelMiniship(PixelScreen pixelScreen)
        {
            this._pixelScreen = pixelScreen;
            this.seed = new SpaceshipSeed();
            SpaceshipSeedHelper.RandomizeSeed(this.seed);
        }

        /// <summary>
        /// Keeps the given seed object, so ToggleLocation writes its Shape changes onto it.
        /// </summary>
        public PixelMiniship(PixelScreen pixelScreen, SpaceshipSeed seed)
        {
            this._pixelScreen = pixelScreen;
            this.seed = seed;
        }

        public void Rebuild()
        {
            // Fresh arrays each time, sized from the style's column and row counts.
            this.grid = new SpaceshipStyle.CellType[SpaceshipStyle.Columns, SpaceshipStyle.Rows];
            this.colors = new Color[SpaceshipStyle.Columns, SpaceshipStyle.Rows];
            // Cleared here because the locators only append.
            this.Weapons.Clear();
            this.Thrusters.Clear();
            // generate must come first since color reads the grid, and the texture is made last
            // from the finished colours.
            this.generate();
            this.color();
            this.texture = this.GetTexture(pixelSize);
        }

        /// <summary>
        /// Renders the current colours at the given cell size; the colours are null before the
        /// first Rebuild.
        /// </summary>
        public Texture2D GetTexture(int size)
        {
            return this._pixelScreen.LoadPixelSprite(this.colors, size, true);
        }

        public Texture2D GetTexture(int size, int scale)
        {
            return this._pixelScreen.LoadPixelSprite(this.colors, size, scale, true);
        }

        public Texture2D GetTileTexture(bool back)
        {
            // Uses a fixed cell size of 8, with the back flag passed through to the screen.
            return this._pixelScreen.LoadTileTexture(this.colors, 8, back);
        }

        /// <summary>
        /// Sets every cell to EMPTY and transparent so no cell survives from an earlier shape.
        /// </summary>
        private void wipe()
        {
            // wipe grid
            for (int c = 0; c < SpaceshipStyle.Columns; c++)
            {
                for (int r = 0; r < SpaceshipStyle.Rows; r++)
                {
                    this.grid[c, r] = SpaceshipStyle.CellType.EMPTY;
                    this.colors[c, r] = Color.Transparent;
                }
            }

        }

        /// <summary>
        /// Generate the shape of the ship (grid)
        /// assumes symmetry
        /// </summary>
        private void generate() 
        {
            wipe();

            // Reset because the bit loop below only adds to them.
            this.Mass = 0;
            this.Sensors = 0;

            // Get a style template
            SpaceshipStyle style = StyleManager.GetStyle(this.seed.Style, this.seed.Class);
            SpaceshipStyle.Coordinates coordinates;

            // generate solid items in the grid (conduits are predefined)
            for (int i = 0; i < 3; i++ )
            {
                // Always there
                coordinates = style.getSolidCell(i);
                // These three template cells are always solid whatever the shape bits, and add no
                // mass.
                this.grid[coordinates.X, coordinates.Y] = SpaceshipStyle.CellType.SOLID;
                // Example: X = 3 gives 7 - 3 = 4 > 2 / 2, so Width becomes 8, double the distance
                // from column 7 because of the mirroring.
                if (7 - coordinates.X > this.Width / 2)
                {
                    this.Width = (7 - coordinates.X) * 2;
                }
                // Example: Y = 11 makes FrontLength 5 and Y = 2 makes BackLength 5; rows 6 and 7
                // change neither.
                if (coordinates.Y > 6 && coordinates.Y - 6 > this.FrontLength)
                {
                    this.FrontLength = (coordinates.Y - 6);
                }
                else if (coordinates.Y < 7 && 7 - coordinates.Y > this.BackLength)
                {
                    this.BackLength = (7 - coordinates.Y);
                }
            }
            // COKPT is always at the same place
            this.grid[7,7] = SpaceshipStyle.CellType.COKPT;


            // Get the shape number in order to generate the rest
            SpaceshipStyle.Coordinates templateCoordinate;
            uint mask = 1;
            // Each of the 32 shape bits maps to one template cell; its template type decides what
            // a set or cleared bit produces.
            for (int i = 0; i < 32; i++)
            {
                mask = ((uint)1 << i);

                templateCoordinate = style.getCoordinatesFor(i);
                SpaceshipStyle.CellType type = style.getCellType(templateCoordinate);

                // Cockpit-template cells stay cockpit and add sensors when the bit is set, and
                // become solid hull and add mass when it is clear.
                if (type == SpaceshipStyle.CellType.COKPT)
                {
                    if ((this.seed.Shape & mask) != 0)
                    {
                        this.grid[templateCoordinate.X, templateCoordinate.Y] = SpaceshipStyle.CellType.COKPT;
                        this.Sensors += 2;
                    }
                    else
                    {
                        this.grid[templateCoordinate.X, templateCoordinate.Y] = SpaceshipStyle.CellType.SOLID;
                        this.Mass += 2;
                    }

                }
                else if (type == SpaceshipStyle.CellType.HULL)
                {

                    // Hull-template cells exist only when their bit is set; a cleared bit leaves
                    // the cell empty and adds no mass.
                    if ((this.seed.Shape & mask) != 0)
                    {
                        this.grid[templateCoordinate.X, templateCoordinate.Y] = SpaceshipStyle.CellType.HULL;
                        this.Mass += 2;
                    }
                    else
                    {
                        this.grid[templateCoordinate.X, templateCoordinate.Y] = SpaceshipStyle.CellType.EMPTY;
                    }
                }
                else
                {
                    // Any template type other than cockpit or hull stops generation with an
                    // exception.
                    throw new Exception("Bad configuration");
                }

                // Extents are updated for every template cell whether or not its bit is set, so
                // clearing bits never shrinks Width or the lengths.
                if (7 - templateCoordinate.X > this.Width / 2)
                {
                    this.Width = (7 - templateCoordinate.X) * 2;
                }
                if (templateCoordinate.Y > 6 && templateCoordinate.Y - 6 > this.FrontLength)
                {
                    this.FrontLength = (templateCoordinate.Y - 6);
                }
                else if (templateCoordinate.Y < 7 && 7 - templateCoordinate.Y > this.BackLength)
                {
                    this.BackLength = (7 - templateCoordinate.Y);
                }
                

            }    
            
            // Copy the left side to the right
            for (int x = 0; x < SpaceshipStyle.Columns / 2; x++)
            {
                // Column x is copied to Columns - 1 - x for the first Columns / 2 columns; only
                // the left half is ever generated, and the middle column of an odd count is left
                // as is.
                for (int y = 0; y < SpaceshipStyle.Rows; y++)
                {
                    this.grid[SpaceshipStyle.Columns - 1 - x, y] = this.grid[x, y];
                }
            }

            // What now remains is to find the best places for stuff (especially: thrusters)
            findThrusters();
            // Runs after findThrusters because findWeapons skips any span whose rectangle equals a
            // thruster's.
            findWeapons();

        }

        /// <summary>
        /// Looks for weapon spans along the front edge (the high rows) of each left-half column,
        /// then falls back to a single span in the centre column when none is found.
        /// </summary>
        private void findWeapons()
        {
            // First: find if there is weapon space at the front!
            bool foundWeapon = false;


            bool prevWasFree = false;
            // Starts at column 1 so the left-neighbour check at x - 1 stays in range.
            for (int x = 1; x < SpaceshipStyle.Columns / 2; x++)
            {
                prevWasFree = false;
                // Scans from the last row downward; prevWasFree is set at the first occupied cell,
                // so only the front-most cell of each column is examined.
                for (int y = SpaceshipStyle.Rows - 1; y > 1 && !prevWasFree; y--)
                {
                    if (this.grid[x, y] != SpaceshipStyle.CellType.EMPTY)
                    {
                        prevWasFree = true;
                        // The cell is usable only if the cell in front, the left neighbour and the
                        // front-right diagonal are all empty.
                        bool useful = true;
                        // Next column must be open space as well
                        if (this.grid[x, y + 1] != SpaceshipStyle.CellType.EMPTY)
                        {
                            useful = false;
                        }
                        else if (this.grid[x - 1, y] != SpaceshipStyle.CellType.EMPTY)
                        {
                            // It should also have an empty space if the neighbouring piece has the weapon
                            useful = false;
                        }
                        else if (this.grid[x + 1, y + 1] != SpaceshipStyle.CellType.EMPTY)
                        {
                            // Grab space should also be remaining
                            useful = false;
                        }


                        // The weapon space is considered useful if:
                        // - there is a row of empty space behind it
                        // - there is a at least one adjecent cell free
                        // - an adjecent cell has space for a weapon
                        if (useful)
                        {
                            // The actual weapon
                            int width = 0;
                            int height = pixelSize;

                            int left = x;
                            int right = x + 1;

                            bool foundLimit = false;
                            bool split = false;

                            // Extends the span rightward through hull cells while the row in front
                            // stays clear.
                            while (!foundLimit)
                            {
                                if (this.grid[right, y + 1] != SpaceshipStyle.CellType.EMPTY)
                                {
                                    // No space for a weapon
                                    foundLimit = true;
                                    useful = false;
                                    break;
                                }
                                else if (right > SpaceshipStyle.Columns / 2)
                                {
                                    foundLimit = true;
                                    // The span reached the centre, so right is mirrored to Columns
                                    // - left and one rectangle covers both halves.
                                    right = SpaceshipStyle.Columns - left;
                                    break;
                                    
                                }
                                else if (this.grid[right, y] == SpaceshipStyle.CellType.EMPTY)
                                {
                                    foundLimit = true;
                                    // An empty cell ends the span inside the left half, so a
                                    // mirrored copy is added on the right.
                                    split = true;
                                    break;
                                }
                                else if (this.grid[right, y] != SpaceshipStyle.CellType.HULL)
                                {
                                    foundLimit = true;
                                    useful = false;
                                    // A solid or cockpit cell in the row ends the span as
                                    // unusable.
                                    break;
                                }
                                right = right + 1;
                                
                            }

                            if (useful)
                            {
                                // FOUND ONE!
                                width = (right - left) * pixelSize;
                                // Cell coordinates become pixels centred on the ship: left 3,
                                // right 5 and pixelSize 4 give width 8 and cx = 12 minus half the
                                // grid width in pixels.
                                int cy = y * pixelSize - (SpaceshipStyle.Rows * pixelSize) / 2;
                                int cx = left * pixelSize - (SpaceshipStyle.Columns * pixelSize) / 2;

                                // A zero-width span is widened to 4 pixels and shifted left by 2
                                // so it stays centred.
                                if (width == 0)
                                {
                                    cx -= 2;
                                    width = 4;
                                }

                                Rectangle location = new Rectangle(cx, cy, width, height);

                                // Already in the list of thrusters?
                                bool found = false;
                                // A cell that is both the front-most and back-most in its column
                                // can give the same rectangle as a thruster; such a span stays a
                                // thruster only.
                                for (int i = 0; i < this.Thrusters.Count; i++)
                                {
                                    if (this.Thrusters[i].Location.Equals(location))
                                    {
                                        found = true;
                                    }
                                }


                                if (!found)
                                {
                                    this.Weapons.Add(new Weapon(location));
                                    if (split)
                                    {
                                        // Reflects the rectangle across x = 0: cx -20 and width 8
                                        // cover -20..-12, so the copy starts at 20 - 8 = 12 and
                                        // covers 12..20.
                                        location = new Rectangle(-cx - width, cy, width, height);
                                        this.Weapons.Add(new Weapon(location));
                                    }
                                    foundWeapon = true;
                                }
                            }


                        }
                        else
                        {
                            // Stops the scan of this column at its first occupied cell even when
                            // that cell is unusable.
                            prevWasFree = true;

                        }
                    }
                }
            }

            // Fallback: the first occupied cell from the front in the centre column gets one
            // symmetric weapon, then the method returns.
            if (!foundWeapon)
            {
                // Try to find a location for a weapon at the center
                int x = SpaceshipStyle.Columns / 2;
                for (int y = SpaceshipStyle.Rows - 1; y > 1 && !foundWeapon; y--)
                {
                    if (this.grid[x, y] != SpaceshipStyle.CellType.EMPTY)
                    {
                        // The weapon is large
                        int width = 0;
                        int height = pixelSize;

                        int left = x;
                        int right = x + 1;

                        bool foundLimit = false;

                        while (!foundLimit)
                        {
                            if (right == SpaceshipStyle.Columns - 1)
                            {
                                foundLimit = true;
                                left = 1;
                                break;
                            }
                            else if (this.grid[right, y] == SpaceshipStyle.CellType.EMPTY || this.grid[right, y] != SpaceshipStyle.CellType.HULL)
                            {
                                // The test above amounts to "not hull"; right steps back to the
                                // last hull column, and left is set to its mirror so the span is
                                // symmetric about the centre.
                                foundLimit = true;
                                right--;
                                // If the cell right of the centre is not hull, right falls back to
                                // the centre column; with an even column count left then equals
                                // right, and the zero-width fallback applies.
                                left = SpaceshipStyle.Columns - right;
                                break;
                            }
                            right = right + 1;
                        }

                        width = (right - left) * pixelSize;
                        int cy = y * pixelSize - (SpaceshipStyle.Rows * pixelSize) / 2;
                        int cx = left * pixelSize - (SpaceshipStyle.Columns * pixelSize) / 2;

                        if (width == 0)
                        {
                            cx -= 2;
                            width = 4;
                        }

                        Rectangle location = new Rectangle(cx, cy, width, height);

                        // Located
                        this.Weapons.Add(new Weapon(location));
                        foundWeapon = true;

                        // Only one centre weapon is placed, at the front-most occupied row.
                        return;

                    }

                }
            }



        }

        /// <summary>
        /// Mirror image of findWeapons for the back edge: it scans each column upward from row 1
        /// and requires empty cells behind (y - 1), not in front.
        /// </summary>
        private void findThrusters()
        {
            // First: find if there is thruster space at the back!
            bool foundThruster = false;


            bool prevWasFree = false;
            for (int x = 1; x < SpaceshipStyle.Columns / 2; x++)
            {
                prevWasFree = false;
                // Starting at row 1 keeps y - 1 in range; only the back-most occupied cell of each
                // column is tested.
                for (int y = 1; y < SpaceshipStyle.Rows - 1 && !prevWasFree; y++)
                {
                    if (this.grid[x, y] != SpaceshipStyle.CellType.EMPTY)
                    {
                        prevWasFree = true;
                        bool useful = true;
                        // Next column must be open space as well
                        if (this.grid[x, y-1] != SpaceshipStyle.CellType.EMPTY)
                        {
                            // The cell behind, the left neighbour and the back-right diagonal must
                            // all be empty for the cell to hold a thruster.
                            useful = false;
                        } else if (this.grid[x-1, y] != SpaceshipStyle.CellType.EMPTY)
                        {
                            // It should also have an empty space if the neighbouring piece has the thruster
                            useful = false;
                        } else if (this.grid[x + 1, y - 1] != SpaceshipStyle.CellType.EMPTY)
                        {
                            // Grab space should also be remaining
                            useful = false;
                        }

                        
                        // The thruster space is considered useful if:
                        // - there is a row of empty space behind it
                        // - there is a at least one adjecent cell free
                        // - an adjecent cell has space for a thruster
                        if (useful)
                        {

                            // The actual thruster
                            int width = 0;
                            int height = pixelSize;
                            
                            int left = x;
                            int right = x + 1;

                            bool foundLimit = false;
                            bool split = false;
                            
                            while (!foundLimit)
                            {
                                // A blocked cell behind any part of the span makes the whole span
                                // unusable.
                                if (this.grid[right, y - 1] != SpaceshipStyle.CellType.EMPTY)
                                {
                                    // No space for a thruster
                                    foundLimit = true;
                                    useful = false;
                                    break;
                                } else if (right > SpaceshipStyle.Columns / 2)
                                {
                                    foundLimit = true;
                                    // The span reached the centre and is mirrored into one
                                    // rectangle spanning both halves.
                                    right = SpaceshipStyle.Columns - left;
                                    break;
                                }

                                
                                else if (this.grid[right, y] == SpaceshipStyle.CellType.EMPTY)
                                {
                                    // The span ends inside the left half, so a reflected twin is
                                    // added below.
                                    foundLimit = true;
                                    split = true;
                                    break;
                                    
                                }
                                else if (this.grid[right, y] != SpaceshipStyle.CellType.HULL)
                                {
                                    foundLimit = true;
                                    useful = false;
                                    break;
                                }
                                right = right + 1;
                            }                            

                            if (useful)
                            {
                                // FOUND ONE!
                                width = (right - left) * pixelSize;
                                // Same centred pixel conversion as for weapons, measured from the
                                // grid's middle.
                                int cy = y * pixelSize - (SpaceshipStyle.Rows * pixelSize) / 2;
                                int cx = left * pixelSize - (SpaceshipStyle.Columns * pixelSize) / 2;

                                if (width == 0)
                                {
                                    cx -= 2;
                                    width = 4;
                                }

                                Rectangle location = new Rectangle(cx, cy, width, height);
                                this.Thrusters.Add(new Thruster(location));

                                if (split)
                                {
                                    // Reflection across x = 0, so paired thrusters sit
                                    // symmetrically left and right.
                                    location = new Rectangle(-cx - width, cy, width, height);
                                    this.Thrusters.Add(new Thruster(location));
                                }
                                foundThruster = true;
                            }


                        } else
                        {
                            prevWasFree = true;

                        }
                    }
                }
            }

            // Fallback: one thruster in the centre column at the back-most occupied row, so a ship
            // with no side spans still gets a thruster.
            if (!foundThruster)
            {
                // Try to find a location for a thruster at the center
                int x = SpaceshipStyle.Columns / 2;
                for (int y = 1; y < SpaceshipStyle.Rows - 1 && !foundThruster; y++)
                {
                    if (this.grid[x,y] != SpaceshipStyle.CellType.EMPTY)
                    {
                        // The thruster is large
                        int width = 0;
                        int height = pixelSize;

                        int left = x;
                        int right = x + 1;

                        bool foundLimit = false;

                        while (!foundLimit)
                        {
                            if (right == SpaceshipStyle.Columns - 1)
                            {
                                foundLimit = true;
                                left = 1;
                                break;
                            }
                            else if (this.grid[right, y] == SpaceshipStyle.CellType.EMPTY || this.grid[right, y] != SpaceshipStyle.CellType.HULL)
                            {
                                foundLimit = true;
                                right--;
                                // Mirrors the last hull column to the left so the centre thruster
                                // is symmetric.
                                left = SpaceshipStyle.Columns - right;
                                break;
                            }
                            right = right + 1;
                        }

                        width = (right - left) * pixelSize;
                        int cy = y * pixelSize - (SpaceshipStyle.Rows * pixelSize) / 2;
                        int cx = left * pixelSize - (SpaceshipStyle.Columns * pixelSize) / 2;

                        if (width == 0)
                        {
                            cx -= 2;
                            width = 4;
                        }

                        Rectangle location = new Rectangle(cx, cy, width, height);
                        
                        // Located
                        this.Thrusters.Add(new Thruster(location));
                        foundThruster = true;

                        // Returns after the first centre thruster; later rows are not examined.
                        return;

                    }
                    
                }
            }
        

            
        }

        /// <summary>
        /// Colours each cell by type: solid cells get fixed greys, while hull and cockpit cells get
        /// HSL colours whose hue comes from a byte of seed.Color and whose other two inputs come
        /// from the position arrays.
        /// </summary>
        private void color()
        {
            // brightArray has 16 entries and satArray 18; hull cells index them by row and column
            // and cockpit cells by column and row, so the grid must fit those lengths.
            float[] brightArray = new float[] { 60, 80, 60, 40, 60, 80, 100, 60, 60, 100, 80, 60, 40, 60, 80, 60 };
            float[] satArray = new float[] { 40, 70, 100, 130, 160, 190, 220, 220, 190, 190, 220, 220, 190, 160, 130, 100, 70, 40 };


            // Colorize highlights (implicit based on shape)
            float bright = 0f;
            float sat = 0f;
            for (int x = 0; x < SpaceshipStyle.Columns; x++)
            {
                for (int y = 0; y < SpaceshipStyle.Rows; y++)
                {
                    SpaceshipStyle.CellType type = this.grid[x, y];

                    // Solid cells on the grid edge or beside an empty cell are drawn darker as an
                    // outline; the edge tests come first, so the short-circuit keeps the neighbour
                    // lookups in range.
                    if (type == SpaceshipStyle.CellType.SOLID)
                    {
                        bright = brightArray[y];
                        sat = satArray[x];

                        // Check for boundaries
                        if (y == 0 || x == 0 || y == SpaceshipStyle.Rows - 1 || x == SpaceshipStyle.Columns - 1 ||
                            this.grid[x - 1, y] == SpaceshipStyle.CellType.EMPTY || this.grid[x + 1, y] == SpaceshipStyle.CellType.EMPTY
                            || this.grid[x, y - 1] == SpaceshipStyle.CellType.EMPTY || this.grid[x, y + 1] == SpaceshipStyle.CellType.EMPTY)
                        {
                            // Outline
                            this.colors[x, y] = new Color(16, 16, 16);
                        }
                        else
                        {
                            // Non-outline
                            this.colors[x, y] = new Color(32, 32, 32);
                        }
                    }
                    if (type == SpaceshipStyle.CellType.HULL)
                    {
                        bright = brightArray[y];
                        // Hull cells take 30 off the column's satArray value, so column 0 gives 40
                        // - 30 = 10.
                        sat = satArray[x] - 30;

                        // Use color based on byte value
                        int hue = 0;
                        // The hue byte depends on the row band: rows 0-5 use bits 8-15, rows 6-8
                        // use bits 16-23 and the rest use bits 24-31. Example: Color 0x11223344
                        // gives hues 0x33, 0x22 and 0x11.
                        if (y < 6)
                        {
                            hue = ((int)this.seed.Color & 0x0000FF00) >> 8;
                        }
                        else if (y < 9)
                        {
                            hue = ((int)this.seed.Color & 0x00FF0000) >> 16;
                        }
                        else
                        {
                            // Casting to uint keeps the mask and the shift unsigned, so the top
                            // byte comes out as 0-255.
                            hue = (int)(((uint)(int)this.seed.Color & 0xFF000000) >> 24);
                        }

                        // Passes hue, bright and sat in that order, each divided by 255.
                        this.colors[x, y] = ColorConverter.HSL_to_RGB((double)hue / 255, (double)bright / 255, (double)sat / 255);

                    }

                    if (type == SpaceshipStyle.CellType.COKPT)
                    {
                        // Cockpit cells swap the array axes relative to hull cells, add 40 to sat
                        // and take their hue from the lowest byte (0x44 in the example above).
                        bright = brightArray[x];
                        sat = satArray[y] + 40;
                            
                        // Use color based on byte value
                        int hue = ((int)this.seed.Color & 0x000000FF); // LSB

                        this.colors[x, y] = ColorConverter.HSL_to_RGB((double)hue / 255, (double)bright / 255, (double)sat / 255);
                    }

                }
            }
        }


        /// <summary>
        /// Draws the texture built by Rebuild with a white tint, the full texture as the source, an
        /// origin at its centre so rotation turns about that point, and layer depth 0.9.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float gameTime, Vector2 position, float rotation)
        {
            spriteBatch.Draw(this.texture, new Rectangle((int)position.X - texture.Width / 2, (int)position.Y - texture.Height / 2, texture.Width, texture.Height), new Rectangle(0, 0, texture.Width, texture.Height), Color.White, rotation, new Vector2(texture.Width / 2, texture.Height / 2), SpriteEffects.None, 0.9f);
        }



    }




}
