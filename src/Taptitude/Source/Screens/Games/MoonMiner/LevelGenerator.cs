/*
 * Fills a caller-supplied byte array with a generated tile level that wraps horizontally, using
 * two bytes per tile. GenerateLevel builds 1D noise profiles by midpoint displacement and lays
 * bands of dirt, stone, ore, metal and lava whose lower edges follow those profiles. It then seeds
 * gems with a depth-weighted chance, carves tunnels with queued miners and clears solid tiles left
 * with no solid orthogonal neighbour. Every pass shares the Width, Height, level and random fields
 * set at the start of GenerateLevel, and every step draws from the same Random. A given seed
 * therefore reproduces the level only while the order and number of draws stay unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Taptitude.Source.Screens.Games.MoonMiner
{
    class LevelGenerator
    {
        /// <summary>
        /// Level size in tiles, set by GenerateLevel and used by getIndex for the row stride and
        /// the horizontal wrap.
        /// </summary>
        private int Width;
        private int Height;
        /// <summary>
        /// The array being filled, holding the same reference the caller passed, so all writes land
        /// in the caller's array.
        /// </summary>
        private byte[] level;
        private Random random;

        /// <summary>
        /// Band thicknesses in rows. The band thresholds in GenerateLevel use the same numbers as
        /// literals, and GetGemType compares depth directly against StoneBand, OreBand and
        /// MetalBand as row numbers.
        /// </summary>
        private const int AirBand = 15;
        private const int DirtBand = 15;
        private const int StoneBand = 30;
        private const int OreBand = 60;
        private const int MetalBand = 120;
        private const int LavaBand = 60;

        //index
        private int getIndex(int x, int y, bool type)
        {
            //get tile
            if (y < 0 || y >= Height)
                return -1;


            // y does not wrap (rows outside the level return -1 above), but x wraps so the level
            // is a horizontal loop: x = -1 maps to Width - 1 and x = Width maps to 0.
            while (x < 0)
                x += Width;
            while (x >= Width)
                x -= Width;

            // Tiles are stored row-major with two bytes each, the type byte first and then the
            // flag byte. With Width 300, tile (5, 2) has its type at 2*300*2 + 5*2 = 1210 and its
            // flags at 1211.
            int index = y * Width * 2 + x * 2;

            // type == false selects the flag byte, which every pass except band placement reads
            // and writes.
            if (type == false)
                index++;

            return index;
        }

        private int getIndex(Point p, bool type)
        {
            return getIndex(p.X, p.Y, type);
        }

        /// <summary>
        /// data must hold at least width * height * 2 bytes and is filled in place. A null seed
        /// uses an unseeded Random.
        /// </summary>
        public void GenerateLevel(int width, int height, ref byte[] data, int? seed)
        {
            this.Width = width;
            this.Height = height;

            if (seed.HasValue)
                random = new Random(seed.Value);
            else
                random = new Random();

            this.level = data;

            //Make noises
            float[] surface = new float[width];
            float[] stone = new float[width];
            float[] metal = new float[width];
            float[] lava = new float[width];
            float[] background = new float[width];
            // The profiles are drawn in this order from the shared Random. The surface uses the
            // Top variant, which pins its first seven entries and its last entry to zero.
            midpointDisplacementTop(surface, 0.6f);
            midpointDisplacement(stone, 0.65f);
            midpointDisplacement(metal, 0.7f);
            midpointDisplacement(lava, 0.75f);
            midpointDisplacement(background, 0.8f);

            //Place Rough Bands
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Shifts the surface profile by half the width plus two columns so its flat
                    // zero stretch (entries 0..6) lands mid-level. With width 300, columns x =
                    // 148..154 read entries 0..6.
                    int offset = (x + width / 2 + 2) % width;

                    // Rows from 298 down are lava whatever the noise says; for Height 300 that is
                    // the last two rows. The remaining tests run deepest first, so a tile takes
                    // the deepest band whose boundary lies above it.
                    if (y >= 298)
                    {
                        data[getIndex(x, y, true)] = (byte)TileData.TileType.Lava;
                        // 0x80 is TileData.MASK_IMPASSIBLE, which marks every band tile solid.
                        // Later passes test this bit, not the type byte, to tell rock from open
                        // space.
                        data[getIndex(x, y, false)] = 0x80;
                    }
                    else if ((lava[x] + 1) / 2 * 120 + 60 + 30 + 15 + 15 < y)
                    {
                        // Each boundary maps its profile value v (about -1..1) to (v + 1) / 2 *
                        // bandThickness, plus the thicknesses of the bands above it, and fills the
                        // tile when y is greater than that row. With v = 0 the boundaries fall at
                        // rows 180 (metal), 90 (ore), 45 (stone) and 22.5 (dirt), so dirt starts
                        // at row 23 under the flat surface stretch.
                        data[getIndex(x, y, true)] = (byte)TileData.TileType.Metal;
                        data[getIndex(x, y, false)] = 0x80;
                    }
                    else if ((metal[x] + 1) / 2 * 60 + 30 + 15 + 15 < y)
                    {
                        data[getIndex(x, y, true)] = (byte)TileData.TileType.Ore;
                        data[getIndex(x, y, false)] = 0x80;
                    }
                    else if ((stone[x] + 1) / 2 * 30 + 15 + 15 < y)
                    {
                        data[getIndex(x, y, true)] = (byte)TileData.TileType.Stone;
                        data[getIndex(x, y, false)] = 0x80;
                    }
                    else if ((surface[offset] + 1) / 2 * 15 + 15 < y)
                    {
                        // Rows above the dirt boundary are not written, so they keep whatever the
                        // array held; for a freshly allocated array that is type 0 (Space) and no
                        // flags.
                        data[getIndex(x, y, true)] = (byte)TileData.TileType.Dirt;
                        data[getIndex(x, y, false)] = 0x80;
                    }
                }
            }

            // Gem pass with a per-tile chance of 1 - 0.998^y, followed by 50000 random re-checks
            // against a limit of 4 gem-free neighbours.
            PlaceOre(0.998, 4, 50000);

            //make holes
            for (int x = 0; x < width; x += 75)
                buildCaves(new Point(x, random.Next(100) + 100));

            // Caves start every 75 columns at a random row from 100 to 199 (for width 300, at x =
            // 0, 75, 150 and 225). This cleanup runs once after all of them.
            cleanCaves();
        }

        /// <summary>
        /// Picks a gem from one uniform draw r using cumulative thresholds, with tables that shift
        /// toward rarer stones as depth grows. At y = 10, r = 0.65 falls in 0.6..0.7 and gives
        /// Emerald. Diamond first appears at row 30 with a 20 percent share, rising to 40 percent
        /// at rows 120..179 and 60 percent below that.
        /// </summary>
        private TileData.GemType GetGemType(int y)
        {
            // The draw happens before the depth checks, so even lava rows that return None consume
            // one value from the shared Random.
            double r = random.NextDouble();

            if (y >= 298)
                return TileData.GemType.None;
            else if(y < StoneBand)
            {
                if(r < 0.4)
                    return TileData.GemType.Amber;
                else if (r < 0.6)
                    return TileData.GemType.Pearl;
                else if (r < 0.7)
                    return TileData.GemType.Emerald;
                else if (r < 0.8)
                    return TileData.GemType.Amethyst;
                else if (r < 0.9)
                    return TileData.GemType.Ruby;
                else
                    return TileData.GemType.Sapphire;
            }
            else if (y < OreBand)
            {
                if (r < 0.2)
                    return TileData.GemType.Amber;
                else if (r < 0.4)
                    return TileData.GemType.Pearl;
                else if (r < 0.5)
                    return TileData.GemType.Emerald;
                else if (r < 0.6)
                    return TileData.GemType.Amethyst;
                else if (r < 0.7)
                    return TileData.GemType.Ruby;
                else if (r < 0.8)
                    return TileData.GemType.Sapphire;
                else
                    return TileData.GemType.Diamond;
            }
            else if (y < MetalBand)
            {
                if (r < 0.2)
                    return TileData.GemType.Emerald;
                else if (r < 0.4)
                    return TileData.GemType.Amethyst;
                else if (r < 0.6)
                    return TileData.GemType.Ruby;
                else if (r < 0.8)
                    return TileData.GemType.Sapphire;
                else
                    return TileData.GemType.Diamond;
            }
            else if(y < 180)
            {
                if (r < 0.15)
                    return TileData.GemType.Emerald;
                else if (r < 0.3)
                    return TileData.GemType.Amethyst;
                else if (r < 0.45)
                    return TileData.GemType.Ruby;
                else if (r < 0.6)
                    return TileData.GemType.Sapphire;
                else
                    return TileData.GemType.Diamond;
            }
            else
            {
                if (r < 0.1)
                    return TileData.GemType.Emerald;
                else if (r < 0.2)
                    return TileData.GemType.Amethyst;
                else if (r < 0.3)
                    return TileData.GemType.Ruby;
                else if (r < 0.4)
                    return TileData.GemType.Sapphire;
                else
                    return TileData.GemType.Diamond;
            }

        }

        /// <summary>
        /// p is the base whose powers set the per-row gem chance, n is the limit on gem-free
        /// neighbours in the second phase, and i is the number of random samples in that phase.
        /// </summary>
        private void PlaceOre(double p, int n, int i)
        {
            for(int x = 0; x < Width; x++)
            {
                for(int y = 0; y < Height; y++)
                {
                    // The chance grows with depth: for p = 0.998, y = 0 gives 0, y = 100 gives
                    // about 0.18 and y = 298 gives about 0.45.
                    double p2 = 1 - Math.Pow(p, y);
                    

                    int index = getIndex(x, y, false);

                    // Only solid tiles can get gems, and open tiles skip the random draw because
                    // && short-circuits.
                    if(TileData.HasFlag(level[index],(byte)0x80) && random.NextDouble() < p2)
                    {
                        // At this point the flag byte holds only 0x80, so ORing in the gem value
                        // makes the low four bits exactly the chosen gem.
                        TileData.SetFlag(ref level[index], (byte)GetGemType(y));
                        
                        // The chance of a large (non-small) gem is 0.003 * y, which is 0.3 at row
                        // 100 and about 0.89 at row 298.
                        if(random.NextDouble() < 0.003 * y) TileData.UnsetFlag(ref level[index], (byte)TileData.FLAG_SMALL);
                        else TileData.SetFlag(ref level[index], (byte)TileData.FLAG_SMALL);
                        
                    }
                }
            }

            //'Glitters'
            for (int _i = 0; _i < i; _i++)
            {
                int x = random.Next(Width);
                int y = random.Next(Height);

                // Each sample picks a random tile and acts only if it is solid. The same tile can
                // be picked again, and earlier samples change the neighbour counts seen by later
                // ones.
                if(TileData.HasFlag(level[getIndex(x, y, false)], (byte)0x80))
                {
                    int neighbors = getOreNeighbors(x, y);

                    // getOreNeighbors counts gem-free neighbours, including open tiles. With n =
                    // 4, a tile with five or more gem-free neighbours loses its gem, while a tile
                    // with at most four gets one, so sparse gems are thinned and clusters fill in.
                    if(neighbors > n) TileData.UnsetFlag(ref level[getIndex(x, y, false)], (byte)(TileData.MASK_GEM));
                    else
                    {
                        TileData.SetFlag(ref level[getIndex(x, y, false)], (byte)GetGemType(y));

                        if (random.NextDouble() < 0.003 * y)
                            TileData.UnsetFlag(ref level[getIndex(x, y, false)], (byte)TileData.FLAG_SMALL);
                        else
                            TileData.SetFlag(ref level[getIndex(x, y, false)], (byte)TileData.FLAG_SMALL);
                    }
                }
                
            }
        }

        /// <summary>
        /// Carves one connected tunnel system from center by clearing the impassable bit in flag
        /// bytes, leaving the type and gem bits as they were. Miners take turns in a FIFO queue:
        /// each turn a miner steps into a random solid orthogonal neighbour and is requeued, with
        /// an 8 percent chance of spawning another miner at its new cell.
        /// </summary>
        private void buildCaves(Point center)
        {
            System.Collections.Generic.Queue<Miner> q = new System.Collections.Generic.Queue<Miner>();

            Miner m = new Miner(center);
            q.Enqueue(m);
            TileData.UnsetFlag(ref level[getIndex(m.Point, false)], 0x80);


            List<Point> p = new List<Point>();

            // Counts the miners created, starting at 1 for the first. This count is the only exit
            // condition, so the loop runs until sprouts bring it to 500, which takes about 499 /
            // 0.08 ≈ 6,200 steps on average.
            int processed = 1;

            while(processed < 500)
            {
                m = q.Dequeue();

                bool a = TileData.HasFlag(level[getIndex(m.Point.X - 1, m.Point.Y, false)], 0x80)
                      || TileData.HasFlag(level[getIndex(m.Point.X + 1, m.Point.Y, false)], 0x80)
                      || TileData.HasFlag(level[getIndex(m.Point.X, m.Point.Y - 1, false)], 0x80)
                      || TileData.HasFlag(level[getIndex(m.Point.X, m.Point.Y + 1, false)], 0x80);

                // When other miners are still queued, a miner with no solid neighbour is dropped
                // here. The last queued miner is always kept working, so the queue is never empty
                // at the next Dequeue.
                if (a || q.Count == 0)
                {
                    //choose random
                    p.Clear();
                    // Horizontal candidates are added twice, so a sideways step is twice as likely
                    // as a vertical one and tunnels stretch sideways.
                    if(TileData.HasFlag(level[getIndex(m.Point.X - 1, m.Point.Y, false)], 0x80))
                    {
                        p.Add(new Point(m.Point.X - 1, m.Point.Y));
                        p.Add(new Point(m.Point.X - 1, m.Point.Y));
                    }

                    if (TileData.HasFlag(level[getIndex(m.Point.X + 1, m.Point.Y, false)], 0x80))
                    {
                        p.Add(new Point(m.Point.X + 1, m.Point.Y));
                        p.Add(new Point(m.Point.X + 1, m.Point.Y));
                    }
                    
                    // Upward moves need y > 0 and downward moves need y < Height - 2, so a
                    // vertical step never enters the last row.
                    if (m.Point.Y > 0 && TileData.HasFlag(level[getIndex(m.Point.X, m.Point.Y - 1, false)], 0x80))
                        p.Add(new Point(m.Point.X, m.Point.Y - 1));
                    
                    if (m.Point.Y < Height - 2 && TileData.HasFlag(level[getIndex(m.Point.X, m.Point.Y + 1, false)], 0x80))
                        p.Add(new Point(m.Point.X, m.Point.Y + 1));

                    // When the only miner has no solid neighbour, it is forced left or right
                    // through open space, wrapping through getIndex, until it meets rock again.
                    if (p.Count == 0 && q.Count == 0)
                    {
                        p.Clear();
                        p.Add(new Point(m.Point.X - 1, m.Point.Y));
                        p.Add(new Point(m.Point.X + 1, m.Point.Y));
                    }
                        

                    if(p.Count > 0)
                    {
                        // The same Miner object is moved and requeued, so its position carries
                        // over to its next turn.
                        m.Point = p[random.Next(p.Count)];
                        TileData.UnsetFlag(ref level[getIndex(m.Point, false)], (byte)0x80);
                        
                   
                        //continue level at another point
                        q.Enqueue(m);

                        //sprout
                        if (random.NextDouble() <= 0.08)
                        {
                            // processed counts spawned miners, not steps, and only this branch
                            // moves the loop toward its end.
                            processed++;
                            q.Enqueue(new Miner(m.Point));
                        }
                    }
                }

            }


        }

        /// <summary>
        /// Clears the impassable bit of any solid tile whose four orthogonal neighbours are all
        /// open, removing single floating blocks left between tunnels. Solid tiles that touch at
        /// least one other solid tile are kept.
        /// </summary>
        private void cleanCaves()
        {
            for(int x = 0; x < Width; x++)
            {
                for(int y = 0; y < Height; y++)
                {
                    if (TileData.HasFlag(level[getIndex(x, y, false)], 0x80) && getNeighbors(x, y) == 0)
                        TileData.UnsetFlag(ref level[getIndex(x, y, false)], 0x80);
                }
            }
        }

        /// <summary>
        /// Counts the surrounding tiles whose four gem bits are all zero, up to eight. Rows above
        /// are checked only when y &gt; 0 and rows below only when y &lt; Height - 2, so the first
        /// row and the last two rows count fewer tiles. Left and right neighbours wrap.
        /// </summary>
        private int getOreNeighbors(int x, int y)
        {
            int count = 0;
            //above
            if (y > 0 && !TileData.HasFlag(level[getIndex(x, y - 1, false)], TileData.MASK_GEM)) count++;
            //below
            if (y < Height - 2 && !TileData.HasFlag(level[getIndex(x, y + 1, false)], TileData.MASK_GEM)) count++;
            //left
            if (!TileData.HasFlag(level[getIndex(x - 1, y , false)], TileData.MASK_GEM)) count++;
            //right
            if (!TileData.HasFlag(level[getIndex(x + 1, y , false)], TileData.MASK_GEM)) count++;

            //left
            if (y > 0 && !TileData.HasFlag(level[getIndex(x - 1, y - 1, false)], TileData.MASK_GEM)) count++;
            //left
            if (y < Height - 2 && !TileData.HasFlag(level[getIndex(x - 1, y + 1, false)], TileData.MASK_GEM)) count++;
            //right
            if (y > 0 && !TileData.HasFlag(level[getIndex(x + 1, y - 1, false)], TileData.MASK_GEM)) count++;
            //right
            if (y < Height - 2 && !TileData.HasFlag(level[getIndex(x + 1, y + 1, false)], TileData.MASK_GEM)) count++;

            return count;
        }

        /// <summary>
        /// Counts solid orthogonal neighbours, from 0 to 4. Rows outside the level are skipped and
        /// so count as open, and x wraps.
        /// </summary>
        private int getNeighbors(int x, int y)
        {
            int count = 0;
            if (y > 0 && TileData.HasFlag(level[getIndex(x, y - 1, false)], 0x80)) count++;
            if (y < Height - 1 && TileData.HasFlag(level[getIndex(x, y + 1, false)], 0x80)) count++;
            if (TileData.HasFlag(level[getIndex(x - 1, y, false)], 0x80)) count++;
            if (TileData.HasFlag(level[getIndex(x + 1, y, false)], 0x80)) count++;

            return count;
        }

        /// <summary>
        /// As a reference type, one Miner instance keeps its updated position across dequeue and
        /// requeue.
        /// </summary>
        private class Miner
        {
            public Point Point;

            public Miner(Point p)
            {
                this.Point = p;
            }
        }

        private float RandomFloat(float min, float max)
        {
            // Uniform in [min, max), because NextDouble never returns 1.
            return min + (max - min) * (float)random.NextDouble();
        }

        /// <summary>
        /// Fills vals with 1D fractal noise. Both ends share one random value so the profile meets
        /// itself across the horizontal wrap, and the middle gets another. Segments are then split
        /// breadth-first: each midpoint is the mean of its ends plus jitter whose range shrinks by
        /// the smoothness factor at every level. With 0.65 the first splits vary by up to ±0.65 and
        /// the next by ±0.4225, so values can drift somewhat past -1..1.
        /// </summary>
        private void midpointDisplacement(float[] vals, float smoothness)
        {
            // Set Endpoints
            vals[0] = vals[vals.Length - 1] = RandomFloat(-1f, 1f);
            vals[vals.Length / 2] = RandomFloat(-1, 1);

            // Arrays shorter than four keep only the fixed points.
            if (vals.Length < 4)
                return;

            //Make queue
            Queue<Segment> Segments = new Queue<Segment>();
            Segments.Enqueue(new Segment(0, vals.Length / 2, smoothness));
            Segments.Enqueue(new Segment(vals.Length / 2, vals.Length - 1, smoothness));

            int midpoint;
            float newsmoothness;
            Segment seg;
            while (Segments.Count > 0)
            {
                seg = Segments.Dequeue();
                // A segment of length 1 has no interior index and is dropped, so the loop ends
                // once every index is filled.
                if (seg.End - seg.Start > 1)
                {
                    midpoint = (seg.Start + seg.End) / 2;
                    newsmoothness = seg.Smoothness * smoothness;

                    vals[midpoint] = ((vals[seg.Start] + vals[seg.End]) / 2 + RandomFloat(-newsmoothness, newsmoothness));
                    Segments.Enqueue(new Segment(seg.Start, midpoint, newsmoothness));
                    Segments.Enqueue(new Segment(midpoint, seg.End, newsmoothness));
                }
            }
        }

        /// <summary>
        /// Uses the same scheme, but entries 0..6 and the last entry are pinned to zero, giving a
        /// flat seven-tile stretch that meets the far end at zero across the wrap. The random
        /// midpoint sits at (6 + length) / 2, which is 153 for length 300, and subdivision starts
        /// from index 6.
        /// </summary>
        void midpointDisplacementTop(float[] vals, float smoothness)
        {
            for (int i = 0; i < 7; i++)
                vals[i] = 0;

            vals[vals.Length - 1] = 0;
            vals[(6 + vals.Length) / 2] = RandomFloat(-1f, 1f);
            

            // Below nine entries only the pinned values and the midpoint are set.
            if (vals.Length < 9)
                return;

            //Make queue
            Queue<Segment> Segments = new Queue<Segment>();
            Segments.Enqueue(new Segment(6, (6 + vals.Length) / 2, smoothness));
            Segments.Enqueue(new Segment((6 + vals.Length) / 2, vals.Length - 1, smoothness));


            int midpoint;
            float newsmoothness;
            Segment seg;
            while (Segments.Count > 0)
            {
                seg = Segments.Dequeue();
                if (seg.End - seg.Start > 1)
                {
                    midpoint = (seg.Start + seg.End) / 2;
                    newsmoothness = seg.Smoothness * smoothness;

                    vals[midpoint] = ((vals[seg.Start] + vals[seg.End]) / 2 + RandomFloat(-newsmoothness, newsmoothness));
                    Segments.Enqueue(new Segment(seg.Start, midpoint, newsmoothness));
                    Segments.Enqueue(new Segment(midpoint, seg.End, newsmoothness));
                }
            }
        }

        /// <summary>
        /// One pending span of the subdivision: its end indices and the jitter range used for its
        /// midpoint.
        /// </summary>
        class Segment
        {
            public int Start, End;
            public float Smoothness;

            public Segment(int start, int end, float smoothness)
            {
                this.Start = start;
                this.End = end;
                this.Smoothness = smoothness;
            }
        }
    }
}
