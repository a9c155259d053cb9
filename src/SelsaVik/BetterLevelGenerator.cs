/*
 * Builds one dungeon floor on a grid of tile types, then fills it with monsters, chests, stairs, a
 * map, a locked door with its key, and a guarded big chest. CreateDungeon seals the border and
 * carves a starting room at the entrance. It then grows rooms and corridors off random walls that
 * touch floor, until the feature target is met or the tries run out. Stair placement, decoration,
 * tile cleanup, the map, the key and the boss or dragon room then run in a fixed order. Each of
 * these steps reads the tiles, the occupied grid, the rooms list and the chest list left by the
 * steps before it. If any required step cannot be placed, CreateDungeon returns false; on success
 * the tiles and stair positions are handed to the Level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SelsaVik.Objects;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.AI;
using Algorithms;

namespace SelsaVik
{
    /// <summary>
    /// Keeps its grids and lists in fields, so an instance produces one floor per CreateDungeon
    /// call; rooms and chests are emptied at the start of each call.
    /// </summary>
    public class BetterLevelGenerator
    {
        /// <summary>
        /// Threshold on getRand(0, 100) in CreateDungeon: rolls 0..75 build a room, which gives
        /// rooms 76 of the 101 possible rolls.
        /// </summary>
        private const int chanceRoom = 75;
        private const int chanceCorridor = 25;
        /// <summary>
        /// Defaults only; CreateDungeon replaces both with its width and height before any tile is
        /// written.
        /// </summary>
        private int xsize = 64;
        private int ysize = 64;
        /// <summary>
        /// Feature target for CreateDungeon, counting rooms and corridors, with the starting room
        /// included as the first.
        /// </summary>
        private int objects;
        /// <summary>
        /// Bounds of each room built by makeRoom, in build order, so index 0 is the starting room.
        /// Left, Top, Right and Bottom all lie on wall cells, so the floor spans Left+1..Right-1 by
        /// Top+1..Bottom-1.
        /// </summary>
        private List<Rectangle> rooms = new List<Rectangle>();
        /// <summary>
        /// Every chest on this floor. AddDragonRoom and AddBossRoom remove upgraded chests and
        /// append the BigChest at the end.
        /// </summary>
        private List<Chest> chests = new List<Chest>();
        /// <summary>
        /// Room each chest from AddChest was placed in, so AddKey can find the monsters that share
        /// the key chest's room.
        /// </summary>
        private Dictionary<Chest, Rectangle> chestToRoom = new Dictionary<Chest, Rectangle>();

        /// <summary>
        /// Indexed [x, y]; Unknown marks space not yet claimed by any room or corridor.
        /// </summary>
        private TileType[,] tiles;
        /// <summary>
        /// Object standing on each cell, used to keep monsters and chests from stacking and to find
        /// them again when a room is scanned.
        /// </summary>
        private PhysicalObject[,] occupied;
        /// <summary>
        /// Set by CreateDungeon; every random choice in this class draws from it, including the
        /// coin values passed to GetCoinsForDepth.
        /// </summary>
        private Random random;

        public BetterLevelGenerator()
        {
        }

        /// <summary>
        /// Writes outside the grid are dropped silently, so callers may step past the edges without
        /// their own check.
        /// </summary>
        private void setCell(int x, int y, TileType celltype)
        {
            if (x < 0 || y < 0 || x >= xsize || y >= ysize)
                return;

            tiles[x, y] = celltype;
        }

        /// <summary>
        /// Reads outside the grid return Unknown, the same value makeRoom and makeCorridor require
        /// for free space.
        /// </summary>
        private TileType getCell(int x, int y)
        {
            if (x < 0 || y < 0 || x >= xsize || y >= ysize)
                return TileType.Unknown;

            return tiles[x, y];
        }

        /// <summary>
        /// Inclusive on both ends: getRand(4, 8) is 4 + Next(5), giving 4 to 8. With max equal to
        /// min it always returns min.
        /// </summary>
        public int getRand(int min, int max)
        {
            return min + random.Next(max - min + 1);
        }

        /// <summary>
        /// Carves a one-cell-wide straight run of Floor starting at (x, y). Direction 0 goes up (y
        /// falling), 1 right, 2 down and 3 left; any other value counts as 0. Returns false with
        /// nothing written when the run is blocked.
        /// </summary>
        private bool makeCorridor(int x, int y, int length, int direction, Level level)
        {
            // Length falls between 2 and length: with length 6, Next(5) gives 0..4, plus 2 is
            // 2..6.
            int len = random.Next(length - 1) + 2;
            int dir = 0;

            if (direction > 0 && direction < 4)
                dir = direction;

            // Iterator.
            int xtmp = 0;
            int ytmp = 0;

            // Check if there's enough space.
            switch (dir)
            {
                // Upward: column x from row y down to row y-len+1.
                case 0:
                    if (x < 0 || x > xsize)
                        return false;

                    xtmp = x;
                    ytmp = y;

                    // Each case checks first and writes second, so one used cell anywhere in the
                    // run (wall, floor or door) aborts before anything is written.
                    for (; ytmp > (y - len); ytmp--)
                    {
                        if (ytmp < 0 || ytmp > ysize)
                            return false;
                        if (getCell(xtmp, ytmp) != TileType.Unknown)
                            return false;
                    }
                    // Build it.
                    ytmp = y;
                    for (; ytmp > (y - len); ytmp--)
                    {
                        setCell(xtmp, ytmp, TileType.Floor);
                    }
                    break;

                // Rightward: row y from column x to x+len-1.
                case 1:
                    if (y < 0 || y > ysize)
                        return false;

                    ytmp = y;
                    xtmp = x;

                    for (; xtmp < (x + len); xtmp++)
                    {
                        if (xtmp < 0 || xtmp > xsize)
                            return false;
                        if (getCell(xtmp, ytmp) != TileType.Unknown)
                            return false;
                    }
                    // Build it.
                    xtmp = x;
                    for (; xtmp < (x + len); xtmp++)
                    {
                        setCell(xtmp, ytmp, TileType.Floor);
                    }
                    break;

                // Downward: column x from row y to y+len-1.
                case 2:
                    if (x < 0 || x > xsize)
                        return false;

                    xtmp = x;
                    ytmp = y;

                    for (; ytmp < (y + len); ytmp++)
                    {
                        if (ytmp < 0 || ytmp > ysize)
                            return false;
                        if (getCell(xtmp, ytmp) != TileType.Unknown)
                            return false;
                    }
                    // Build it.
                    ytmp = y;
                    for (; ytmp < (y + len); ytmp++)
                    {
                        setCell(xtmp, ytmp, TileType.Floor);
                    }
                    break;

                // Leftward: row y from column x back to x-len+1.
                case 3:
                    if (ytmp < 0 || ytmp > ysize)
                        return false;

                    ytmp = y;
                    xtmp = x;

                    for (; xtmp > (x - len); xtmp--)
                    {
                        if (xtmp < 0 || xtmp > xsize)
                            return false;
                        if (getCell(xtmp, ytmp) != TileType.Unknown)
                            return false;
                    }
                    // Build it.
                    xtmp = x;
                    for (; xtmp > (x - len); xtmp--)
                    {
                        setCell(xtmp, ytmp, TileType.Floor);
                    }
                    break;
            }
            return true;
        }

        // Same as makeCorridor, but for rooms
        private bool makeRoom(int x, int y, int xlength, int ylength, int direction, Level level)
        {
            // Width and height are each drawn from 4 up to the given maximum and include the wall
            // ring, so the smallest room has a 2 by 2 floor.
            int xlen = getRand(4, xlength);
            int ylen = getRand(4, ylength);

            // (x, y) lies on the new room's wall ring. For directions 0 and 2 it is the middle of
            // the near horizontal wall; for 1 and 3 it is the middle of the near vertical wall.
            // The room grows away from it in the given direction.
            int dir = 0;
            if (direction > 0 && direction < 4)
                dir = direction;

            switch (dir)
            {
                case 0:
                    // Columns run from x - xlen/2 up to x + (xlen+1)/2 exclusive, which is exactly
                    // xlen cells: xlen 5 gives x-2..x+2, xlen 6 gives x-3..x+2.
                    for (int ytmp = y; ytmp > (y - ylen); ytmp--)
                    {
                        if (ytmp < 0 || ytmp > ysize)
                            return false;
                        for (int xtmp = (x - xlen / 2); xtmp < (x + (xlen + 1) / 2); xtmp++)
                        {
                            if (xtmp < 0 || xtmp > xsize)
                                return false;

                            if (getCell(xtmp, ytmp) != TileType.Unknown)
                                return false;
                        }
                    }
                    // Added only after the whole area passed the check, and before drawing. Width
                    // and height are xlen-1 and ylen-1, so Right and Bottom land on the far wall
                    // cells rather than one past them.
                    rooms.Add(new Rectangle(x - xlen / 2, y - ylen + 1, xlen - 1, ylen - 1));

                    for (int ytmp = y; ytmp > (y - ylen); ytmp--)
                    {
                        for (int xtmp = (x - xlen / 2); xtmp < (x + (xlen + 1) / 2); xtmp++)
                        {
                            // Outer ring becomes Wall and the inside Floor. x + (xlen-1)/2 is the
                            // last column, for example x+2 for both xlen 5 and xlen 6.
                            if (xtmp == (x - xlen / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (xtmp == (x + (xlen - 1) / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == y)
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == (y - ylen + 1))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else
                                setCell(xtmp, ytmp, TileType.Floor);
                        }
                    }
                    break;

                case 1:
                    // Rightward room: rows centred on y the same way columns are centred for
                    // directions 0 and 2, columns x..x+xlen-1.
                    for (int ytmp = y - ylen / 2; ytmp < (y + (ylen + 1) / 2); ytmp++)
                    {
                        if (ytmp < 0 || ytmp > ysize)
                            return false;
                        for (int xtmp = x; xtmp < (x + xlen); xtmp++)
                        {
                            if (xtmp < 0 || xtmp > xsize)
                                return false;
                            if (getCell(xtmp, ytmp) != TileType.Unknown)
                                return false;
                        }
                    }

                    rooms.Add(new Rectangle(x, y - ylen / 2, xlen - 1, ylen - 1));

                    for (int ytmp = y - ylen / 2; ytmp < (y + (ylen + 1) / 2); ytmp++)
                    {
                        for (int xtmp = x; xtmp < (x + xlen); xtmp++)
                        {
                            if (xtmp == x)
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (xtmp == (x + xlen - 1))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == (y - ylen / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == (y + (ylen - 1) / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else
                                setCell(xtmp, ytmp, TileType.Floor);
                        }
                    }
                    break;

                case 2:
                    // Downward room: rows y..y+ylen-1 with columns centred on x; row y is the top
                    // wall.
                    for (int ytmp = y; ytmp < (y + ylen); ytmp++)
                    {
                        if (ytmp < 0 || ytmp > ysize)
                            return false;
                        for (int xtmp = (x - xlen / 2); xtmp < (x + (xlen + 1) / 2); xtmp++)
                        {
                            if (xtmp < 0 || xtmp > xsize)
                                return false;
                            if (getCell(xtmp, ytmp) != TileType.Unknown)
                                return false;
                        }
                    }

                    rooms.Add(new Rectangle(x - xlen / 2, y, xlen - 1, ylen - 1));

                    for (int ytmp = y; ytmp < (y + ylen); ytmp++)
                    {
                        for (int xtmp = (x - xlen / 2); xtmp < (x + (xlen + 1) / 2); xtmp++)
                        {
                            if (xtmp == (x - xlen / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (xtmp == (x + (xlen - 1) / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == y)
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == (y + ylen - 1))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else
                                setCell(xtmp, ytmp, TileType.Floor);
                        }
                    }
                    break;

                case 3:
                    // Leftward room: columns from x back to x-xlen+1, rows centred on y.
                    for (int ytmp = y - ylen / 2; ytmp < (y + (ylen + 1) / 2); ytmp++)
                    {
                        if (ytmp < 0 || ytmp > ysize)
                            return false;
                        for (int xtmp = x; xtmp > (x - xlen); xtmp--)
                        {
                            if (xtmp < 0 || xtmp > xsize)
                                return false;
                            if (getCell(xtmp, ytmp) != TileType.Unknown)
                                return false;
                        }
                    }

                    // Left is x-xlen+1, so the rectangle starts at its smallest column even though
                    // this room grows toward smaller x.
                    rooms.Add(new Rectangle(x - xlen + 1, y - ylen / 2, xlen - 1, ylen - 1));

                    for (int ytmp = y - ylen / 2; ytmp < (y + (ylen + 1) / 2); ytmp++)
                    {
                        for (int xtmp = x; xtmp > (x - xlen); xtmp--)
                        {
                            if (xtmp == x)
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (xtmp == (x - xlen + 1))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == (y - ylen / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else if (ytmp == (y + (ylen - 1) / 2))
                                setCell(xtmp, ytmp, TileType.Wall);
                            else
                                setCell(xtmp, ytmp, TileType.Floor);
                        }
                    }
                    break;
            }
            return true;
        }

        // Add enemies, items, and other things to the rooms
        private void DecorateRooms(Level level)
        {
            // Starts at 1 to skip the starting room at the entrance, so that room gets no monsters
            // or chests from here.
            for (int i = 1; i < rooms.Count; i++)
            {
                Rectangle r = rooms[i];
                
                // Each other room gets one monster attempt, then a chest on a coin flip, then a
                // second monster whose chance grows with difficulty.
                AddMonster(r, level);
                
                if (random.Next(2) == 0)
                    AddChest(r, level);

                // Next(100) gives 0..99, so the test passes on monsterChance+1 of 100 rolls.
                // Difficulty 2 gives 20, which is 21 in 100; difficulty 18 or more gives 100 or
                // more, which makes the second monster certain.
                int monsterChance = 10 + level.Difficulty * 5;
                if (random.Next(100) <= monsterChance)
                    AddMonster(r, level);
            }
        }

        /// <summary>
        /// Tries up to 1000 random interior cells of the room. It places one monster on the first
        /// cell that is unoccupied and not orthogonally next to an up or down staircase, and
        /// returns false if none is found. Room walls sit inside the border, so the neighbour reads
        /// stay in range.
        /// </summary>
        private bool AddMonster(Rectangle room, Level level)
        {
            bool free;
            for (int attempts = 0; attempts < 1000; attempts++)
            {
                // Get a random location in the room and check it
                int x = getRand(room.Left + 1, room.Right - 1);
                int y = getRand(room.Top + 1, room.Bottom - 1);
                // The stair tiles must already be on the grid for this test to mean anything;
                // CreateDungeon writes both before calling DecorateRooms.
                free =  tiles[x, y - 1] != TileType.UpStairs && // and that it is not near the stairs
                        tiles[x, y + 1] != TileType.UpStairs &&
                        tiles[x - 1, y] != TileType.UpStairs &&
                        tiles[x + 1, y] != TileType.UpStairs &&
                        tiles[x, y - 1] != TileType.DownStairs &&
                        tiles[x, y + 1] != TileType.DownStairs &&
                        tiles[x - 1, y] != TileType.DownStairs &&
                        tiles[x + 1, y] != TileType.DownStairs;

                if (occupied[x, y] == null && free) // If the spot is free
                {
                    // Add an enemy
                    Monster enemy;
                    // rnd is 0..3. Below difficulty 2 it gives half slimes and half bats. Below 20
                    // each of the four kinds has one chance in four. From 20 up it gives half
                    // zombies and half skeletons.
                    int rnd = getRand(0, 3);
                    if (level.Difficulty < 2)
                    {
                        if (rnd <= 1)
                            enemy = new Slime();
                        else enemy = new Bat();
                    }
                    else if (level.Difficulty < 20)
                    {
                        if (rnd == 0)
                            enemy = new Slime();
                        else if (rnd == 1)
                            enemy = new Bat();
                        else if (rnd == 2)
                            enemy = new Zombie(true, false);
                        else enemy = new Skeleton(true, false);
                    }
                    else
                    {
                        if (rnd <= 1)
                            enemy = new Zombie(true, false);
                        else enemy = new Skeleton(true, false);
                    }
                    // The monster is initialized at its cell and given EnemyInput. It is recorded
                    // in occupied so later placements skip the cell, then added to the level.
                    enemy.Initialize(level, x, y);
                    enemy.Input = new EnemyInput(enemy);
                    occupied[x, y] = enemy;
                    level.AddObject(enemy);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search as AddMonster, but the wall layout around the cell must also fit
        /// spaceForBig. The placed chest is recorded in chests and chestToRoom.
        /// </summary>
        private bool AddChest(Rectangle room, Level level)
        {
            bool free;
            bool spaceForBig;
            for (int attempts = 0; attempts < 1000; attempts++)
            {
                // Get a spot
                int x = getRand(room.Left + 1, room.Right - 1);
                int y = getRand(room.Top + 1, room.Bottom - 1);
                free =  tiles[x, y - 1] != TileType.UpStairs &&  // and that it is not near the stairs
                        tiles[x, y + 1] != TileType.UpStairs &&
                        tiles[x - 1, y] != TileType.UpStairs &&
                        tiles[x + 1, y] != TileType.UpStairs &&
                        tiles[x, y - 1] != TileType.DownStairs &&
                        tiles[x, y + 1] != TileType.DownStairs &&
                        tiles[x - 1, y] != TileType.DownStairs &&
                        tiles[x + 1, y] != TileType.DownStairs;

                // Accepts nine layouts: a wall directly on one side (below, left, above or right)
                // with the other sides open, one of four corner shapes that also look two cells to
                // the left, or no walls among the eight neighbours. Rooms never touch the border
                // walls, so interior x is at least 2 and x-2 stays in range.
                spaceForBig =   (tiles[x - 1, y] != TileType.Wall && tiles[x - 1, y - 1] != TileType.Wall && tiles[x, y - 1] != TileType.Wall && tiles[x + 1, y - 1] != TileType.Wall && tiles[x + 1, y] != TileType.Wall && tiles[x, y + 1] == TileType.Wall)
                            ||  (tiles[x, y - 1] != TileType.Wall && tiles[x + 1, y - 1] != TileType.Wall && tiles[x + 1, y] != TileType.Wall && tiles[x + 1, y + 1] != TileType.Wall && tiles[x, y + 1] != TileType.Wall && tiles[x - 1, y] == TileType.Wall)
                            ||  (tiles[x - 1, y] != TileType.Wall && tiles[x - 1, y + 1] != TileType.Wall && tiles[x, y + 1] != TileType.Wall && tiles[x + 1, y + 1] != TileType.Wall && tiles[x + 1, y] != TileType.Wall && tiles[x, y - 1] == TileType.Wall)
                            ||  (tiles[x, y - 1] != TileType.Wall && tiles[x - 1, y - 1] != TileType.Wall && tiles[x - 1, y] != TileType.Wall && tiles[x - 1, y + 1] != TileType.Wall && tiles[x, y + 1] != TileType.Wall && tiles[x + 1, y] == TileType.Wall)
                            ||  (tiles[x - 2, y] == TileType.Wall && tiles[x - 1, y + 1] == TileType.Wall && tiles[x, y + 1] == TileType.Wall && tiles[x - 1, y - 1] != TileType.Wall && tiles[x, y - 1] != TileType.Wall && tiles[x + 1, y - 1] != TileType.Wall && tiles[x + 1, y] != TileType.Wall)
                            ||  (tiles[x + 1, y] == TileType.Wall && tiles[x, y + 1] == TileType.Wall && tiles[x - 1, y + 1] == TileType.Wall && tiles[x, y - 1] != TileType.Wall && tiles[x - 1, y - 1] != TileType.Wall && tiles[x - 2, y - 1] != TileType.Wall && tiles[x - 2, y] != TileType.Wall)
                            ||  (tiles[x - 2, y] == TileType.Wall && tiles[x - 1, y - 1] == TileType.Wall && tiles[x, y - 1] == TileType.Wall && tiles[x - 1, y + 1] != TileType.Wall && tiles[x, y + 1] != TileType.Wall && tiles[x + 1, y + 1] != TileType.Wall && tiles[x + 1, y] != TileType.Wall)
                            ||  (tiles[x + 1, y] == TileType.Wall && tiles[x, y - 1] == TileType.Wall && tiles[x - 1, y - 1] == TileType.Wall && tiles[x - 1, y + 1] != TileType.Wall && tiles[x, y + 1] != TileType.Wall && tiles[x - 2, y + 1] != TileType.Wall && tiles[x - 2, y] != TileType.Wall)
                            ||  (tiles[x - 1, y - 1] != TileType.Wall && tiles[x, y - 1] != TileType.Wall && tiles[x + 1, y - 1] != TileType.Wall && tiles[x - 1, y] != TileType.Wall && tiles[x + 1, y] != TileType.Wall && tiles[x - 1, y + 1] != TileType.Wall && tiles[x, y + 1] != TileType.Wall && tiles[x + 1, y + 1] != TileType.Wall);
                if (occupied[x, y] == null && free && spaceForBig) // If the spot is free
                {
                    // Add a chest
                    Chest newChest;
                    // getRand(0, 100) has 101 values; 0..50 (51 of them) make a consumable and the
                    // rest make coins. Both carry a value from GetCoinsForDepth.
                    if (getRand(0, 100) <= 50)
                    {
                        newChest = new Chest(new Item(Item.ItemType.Consumable, GetCoinsForDepth(level.Difficulty, random) , level.Game));
                    }
                    else newChest = new Chest(new Item(Item.ItemType.Coin, GetCoinsForDepth(level.Difficulty, random), level.Game));
                    newChest.Initialize(level, x, y);
                    occupied[x, y] = newChest;
                    level.AddObject(newChest);

                    // and record its location
                    chests.Add(newChest);
                    // Dictionary.Add throws on a duplicate key, but each chest here is a newly
                    // created object.
                    chestToRoom.Add(newChest, room);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The base is 50 times 1.07 to the power depth, truncated and capped at 500, and the
        /// result lies in [base, 3*base - 1]. Depth 0 gives base 50 and a result of 50..149. Depth
        /// 10 gives 1.07^10 ≈ 1.967, base 98, result 98..293. From depth 35 the cap holds and the
        /// range is 500..1499.
        /// </summary>
        public static int GetCoinsForDepth(int depth, Random rng)
        {
            int baseValue = (int)(Math.Pow((double)1.07, (double)depth) * 50);
            if (baseValue > 500)
                baseValue = 500;

            return rng.Next(baseValue * 2) + baseValue;
        }

        /// <summary>
        /// Final-floor boss room. It picks random rooms whose centre is at least 10 path nodes from
        /// the entrance (sx, sy) and upgrades qualifying chests there to a BigChest holding an
        /// Upgrade of value 10000. It then swaps the first monster found in that room for the boss.
        /// Returns true once a monster is swapped, and false after 100 room picks.
        /// </summary>
        private bool AddDragonRoom(int sx, int sy, Level level)
        {
            int size = this.tiles.GetLength(0);
            int maxY = this.tiles.GetLength(1);
            byte[,] pfMap = new byte[size, size];
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    // In the PathFinder grid walls are 0 and every other tile, doors and stairs
                    // included, is 1.
                    pfMap[x, y] = (byte)(this.tiles[x, y] == TileType.Wall ? 0 : 1);
                }
            }
            PathFinder pf = new PathFinder(pfMap);
            for (int i = 0; i < 100; i++)
            {
                Rectangle room = rooms[getRand(0, rooms.Count - 1)];
                // Path length counts nodes, so the test measures distance along walkable cells
                // rather than straight-line distance.
                List<PathFinderNode> path = pf.FindPath(room.Center.X, room.Center.Y, sx, sy);

                if (path.Count >= 10)
                {
                    bool addedChest = false;
                    for (int x = room.Left; x < room.Right; x++)
                    {
                        for (int y = room.Top; y < room.Bottom; y++)
                        {
                            // A chest qualifies only if it does not hold the key, its left
                            // neighbour (x-1, y) is empty Floor, the two diagonal cells checked
                            // are not stairs, and spaceForBigChest accepts the surrounding layout.
                            if (occupied[x, y] is Chest)
                            {
                                Chest chest = occupied[x, y] as Chest;
                                if (chest.Contents.Type != Item.ItemType.Key &&
                                    occupied[x - 1, y] == null &&
                                    this.tiles[x - 1, y] == TileType.Floor &&
                                    this.tiles[x - 1, y + 1] != TileType.UpStairs &&
                                    this.tiles[x - 1, y - 1] != TileType.DownStairs &&
                                    spaceForBigChest(x, y, this.tiles))
                                {
                                    // The old chest leaves the level and chests, and the BigChest
                                    // takes its cell and goes to the end of chests. The scan does
                                    // not stop, so several chests in one room can be upgraded.
                                    level.RemoveObject(occupied[x, y]);
                                    chests.Remove(occupied[x, y] as Chest);
                                    occupied[x, y] = new BigChest(new Item(Item.ItemType.Upgrade, 10000, level.Game));
                                    occupied[x, y].Initialize(level, x, y);
                                    chests.Add(occupied[x, y] as Chest);
                                    level.AddObject(occupied[x, y]);
                                    addedChest = true;
                                }
                            }
                        }
                    }

                    // If a chest was upgraded but the room has no monster, the method moves on to
                    // another room pick and the BigChest stays.
                    if (addedChest)
                    {
                        for (int x = room.Left; x < room.Right; x++)
                        {
                            for (int y = room.Top; y < room.Bottom; y++)
                            {
                                if (occupied[x, y] is Monster)
                                {
                                    level.RemoveObject(occupied[x, y]);
                                    Monster newMonster = null;
                                    // CreateDungeon calls this method only on the last floor,
                                    // where this test holds and a dragon is made.
                                    if (level.Depth + 1 == Level.MaxFloors)
                                    {
                                        // getRand(0, 5) gives 0..5. Values 0 to 4 select one of
                                        // five damage types, and 5 leaves it Unknown.
                                        int randomDragon = getRand(0, 5);
                                        Damage.DamageType dt = Damage.DamageType.Unknown;
                                        if (randomDragon == 0)
                                            dt = Damage.DamageType.Acid;
                                        if (randomDragon == 1)
                                            dt = Damage.DamageType.Fire;
                                        if (randomDragon == 2)
                                            dt = Damage.DamageType.Ice;
                                        if (randomDragon == 3)
                                            dt = Damage.DamageType.Lightning;
                                        if (randomDragon == 4)
                                            dt = Damage.DamageType.Weapon;

                                        newMonster = new Dragon(dt);
                                    }
                                    else newMonster = new Minotaur();
                                    newMonster.Initialize(level, x, y);
                                    newMonster.Input = new EnemyInput(newMonster);
                                    occupied[x, y] = newMonster;
                                    level.AddObject(occupied[x, y]);
                                    // Only one monster is replaced; the method returns at the
                                    // first one.
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads walls in a block four wide and three tall, from x-2 to x+1 and y-1 to y+1, around
        /// the cell pair (x-1, y) and (x, y). a..d are the top row, e and i are left and right of
        /// the pair, and f, g, h, j are the bottom row.
        /// </summary>
        private bool spaceForBigChest(int x, int y, TileType[,] tiles)
        {
                    bool a = (tiles[x - 2, y - 1] == TileType.Wall);        bool b = (tiles[x - 1, y - 1] == TileType.Wall);        bool c = (tiles[x, y - 1] == TileType.Wall);        bool d = (tiles[x + 1, y - 1] == TileType.Wall);
                    bool e = (tiles[x - 2, y ] == TileType.Wall);           bool i = (tiles[x + 1, y] == TileType.Wall);
                    bool f = (tiles[x - 2, y + 1] == TileType.Wall);        bool g = (tiles[x - 1, y + 1] == TileType.Wall);        bool h = (tiles[x, y + 1] == TileType.Wall);            bool j = (tiles[x + 1, y + 1] == TileType.Wall);

                    // True for nine layouts: a wall along the bottom, left, top or right of the
                    // pair with the rest open; one of four L-shaped corners (top-left, top-right,
                    // bottom-right, bottom-left); or no walls at all among the ten cells.
                    return (!e && !a && !b && !c && !d && !i && g && h) || (e && !b && !c && !d && !i && !j && !h && !g) || (!e && b && c && !i && !j && !h && !g && !f) || (!e && !a && !b && !c && i && !h && !g && !f) || (e && a && b && c && !i && !j && !h && !g) || (!e && b && c && d && i && !h && !g && !f) || (!e && !a && !b && !c && i && j && h && g) || (e && !b && !c && !d && !i && h && g && f) || (!e && !a && !b && !c && !d && !i && !j && !h && !g && !f);
        }

        /// <summary>
        /// Like AddDragonRoom, but for floors where Depth+1 is a multiple of BossFloors. The chosen
        /// room must also lie off the direct route between the exit (ex, ey) and the entrance, and
        /// its BigChest holds an Upgrade of value 2000.
        /// </summary>
        private bool AddBossRoom(int sx, int sy, int ex, int ey, Level level)
        {
            
            int size = this.tiles.GetLength(0);
            int maxY = this.tiles.GetLength(1);
            byte[,] pfMap = new byte[size, size];
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    pfMap[x, y] = (byte)(this.tiles[x,y]==TileType.Wall ? 0 : 1);
                }
            }

            PathFinder pf = new PathFinder(pfMap);

            // Direct route from the down stairs to the entrance, the baseline for measuring how
            // far the room is off the way.
            List<PathFinderNode> downStairPath = pf.FindPath(ex, ey, sx, sy);

            for (int i = 0; i < 100; i++)
            {
                Rectangle room = rooms[getRand(0, rooms.Count - 1)];

                // Same rule as the dragon room: at least 10 nodes from the entrance.
                List<PathFinderNode> firstPath = pf.FindPath(room.Center.X, room.Center.Y, sx, sy);

                if (firstPath.Count >= 10)
                {
                    List<PathFinderNode> secondPath = pf.FindPath(ex, ey, room.Center.X, room.Center.Y);

                    // Extra length of going entrance to room to exit compared with the direct
                    // route. With 15 and 20 nodes against a 22-node direct path the detour is 13,
                    // which passes. A room on the direct path gives close to 0 and is rejected.
                    if (firstPath.Count + secondPath.Count - downStairPath.Count >= 10)
                    {
                        bool addedChest = false;
                        for (int x = room.Left; x < room.Right; x++)
                        {
                            for (int y = room.Top; y < room.Bottom; y++)
                            {
                                if (occupied[x, y] is Chest)
                                {
                                    Chest chest = occupied[x, y] as Chest;
                                    if (chest.Contents.Type != Item.ItemType.Key &&
                                        occupied[x - 1, y] == null &&
                                        this.tiles[x - 1, y] == TileType.Floor &&
                                        this.tiles[x - 1, y + 1] != TileType.UpStairs &&
                                        this.tiles[x - 1, y - 1] != TileType.DownStairs &&
                                        spaceForBigChest(x, y, this.tiles))
                                    {
                                        level.RemoveObject(occupied[x, y]);
                                        chests.Remove(occupied[x, y] as Chest);
                                        occupied[x, y] = new BigChest(new Item(Item.ItemType.Upgrade, 2000, level.Game));
                                        occupied[x, y].Initialize(level, x, y);
                                        chests.Add(occupied[x, y] as Chest);
                                        level.AddObject(occupied[x, y]);
                                        addedChest = true;
                                    }
                                }
                            }
                        }
                        if (addedChest)
                        {
                            for (int x = room.Left; x < room.Right; x++)
                            {
                                for (int y = room.Top; y < room.Bottom; y++)
                                {
                                    if (occupied[x, y] is Monster)
                                    {
                                        level.RemoveObject(occupied[x, y]);
                                        Monster newMonster = null;
                                        // CreateDungeon calls this only when the floor is not the
                                        // last, so this test fails there and a Minotaur is made.
                                        if (level.Depth + 1 == Level.MaxFloors)
                                        {
                                            int randomDragon = getRand(0, 5);
                                            Damage.DamageType dt = Damage.DamageType.Unknown;
                                            if (randomDragon == 0)
                                                dt = Damage.DamageType.Acid;
                                            if (randomDragon == 1)
                                                dt = Damage.DamageType.Fire;
                                            if (randomDragon == 2)
                                                dt = Damage.DamageType.Ice;
                                            if (randomDragon == 3)
                                                dt = Damage.DamageType.Lightning;
                                            if (randomDragon == 4)
                                                dt = Damage.DamageType.Weapon;

                                            newMonster = new Dragon(dt);
                                        }
                                        else newMonster = new Minotaur();
                                        newMonster.Initialize(level, x, y);
                                        newMonster.Input = new EnemyInput(newMonster);
                                        occupied[x, y] = newMonster;
                                        level.AddObject(occupied[x, y]);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Locks one door on the route between the down stairs (ex, ey) and the entrance (sx, sy).
        /// It then turns a coin chest that is still reachable from the entrance without that door
        /// into the key chest. It does nothing if there is no path, no door on the path, or no such
        /// chest.
        /// </summary>
        private void AddKey(int sx, int sy, int ex, int ey, Level level)
        {
            bool foundDoor = false;
            int doorX = 0;
            int doorY = 0;
            Chest keyChest = null;
            //Find a door that connects to the UpStairs
            int size = this.tiles.GetLength(0);
            int maxY = this.tiles.GetLength(1);
            byte[,] pMap = new byte[size, size];
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    pMap[x, y] = (byte)(this.tiles[x, y] == TileType.Wall ? 0 : 1);
                }
            }

            PathFinder pf = new PathFinder(pMap);
            List<PathFinderNode> path = pf.FindPath(ex, ey, sx, sy);
            // With no path, or a single node, there is nothing to walk through, so no door can lie
            // on it.
            if (path == null || path.Count <= 1)
                return;
            // Walks the node list from its last entry backwards and stops at the first ClosedDoor
            // it meets, so at most one door is chosen.
            for (int i = path.Count - 1; i >= 0; i--)
            {
                PathFinderNode node = path[i];
                if (this.tiles[node.X, node.Y] == TileType.ClosedDoor)
                {
                    foundDoor = true;
                    doorX = node.X;
                    doorY = node.Y;
                    break;
                }
            }

            //Block that door
            if (foundDoor)
            {
                // Marking the door cell 0 makes it a wall for the new PathFinder. Any chest it
                // still reaches can be reached without passing that door, so the key is never
                // placed behind the door it opens.
                pMap[doorX, doorY] = 0;
                pf = new PathFinder(pMap);
                for (int i = chests.Count - 1; i >= 0; i--)
                {
                    keyChest = chests[i];
                    // Only coin chests qualify, which leaves the map chest, consumable chests and
                    // upgraded chests alone. Chests are tried from the end of the list.
                    if (keyChest.Contents.Type == Item.ItemType.Coin)
                    {
                        path = pf.FindPath(sx, sy, keyChest.TileX, keyChest.TileY);
                        if (path != null && path.Count > 1)
                        {
                            //Put a key here
                            keyChest.Contents = new Item(Item.ItemType.Key, 1, level.Game);

                            this.tiles[doorX, doorY] = TileType.LockedDoor;
                            level.Locations.Add("door-lock", new Vector2(doorX, doorY));
                            level.Locations.Add("door-key", new Vector2(keyChest.TileX, keyChest.TileY));
                            // Every monster in the key chest's room is replaced one for one by a
                            // Skeleton or Zombie built with both flags true, chosen half and half.
                            Rectangle keyRoom = chestToRoom[keyChest];
                            for (int x = keyRoom.Left; x < keyRoom.Right; x++)
                            {
                                for (int y = keyRoom.Top; y < keyRoom.Bottom; y++)
                                {
                                    if (occupied[x, y] is Monster)
                                    {

                                        level.RemoveObject(occupied[x, y]);
                                        if (getRand(0, 1) == 0)
                                        {
                                            Monster newMonster = new Skeleton(true, true);
                                            newMonster.Initialize(level, x, y);
                                            newMonster.Input = new EnemyInput(newMonster);
                                            occupied[x, y] = newMonster;
                                            level.AddObject(occupied[x, y]);
                                        }
                                        else
                                        {
                                            Monster newMonster = new Zombie(true, true);
                                            newMonster.Initialize(level, x, y);
                                            newMonster.Input = new EnemyInput(newMonster);
                                            occupied[x, y] = newMonster;
                                            level.AddObject(occupied[x, y]);
                                        }
                                    }
                                }
                            }
                            // Stops after the first key, so a floor gets at most one lock and key.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With fewer than three chests the floor gets no map. This runs before AddKey, which only
        /// picks coin chests, so the map and the key never share a chest.
        /// </summary>
        private void AddMap(Level level)
        {
            if (chests.Count < 3)
                return;
            // getRand is inclusive, so every index 0..Count-1 can be picked.
            int randomMapChest = getRand(0, chests.Count - 1);
            Chest mapChest = chests[randomMapChest];

            mapChest.Contents = new Item(Item.ItemType.Map, 1, level.Game);
            level.Locations.Add("map", new Vector2(mapChest.TileX, mapChest.TileY));
        }

        /// <summary>
        /// Generates a floor into level, with (inx, iny) as the entrance cell. The entrance must
        /// sit at least one cell inside the left, right and top edges, because its neighbours are
        /// written directly. An inobj below 1 means 10 features. Returns false when no down stair
        /// fits or the boss or dragon room can't be placed, and hands tiles to the level only on
        /// success.
        /// </summary>
        public bool CreateDungeon(Random random, int inx, int iny, int width, int height, int inobj, Level level)
        {
            this.random = random;

            if (inobj < 1)
                objects = 10;
            else
                objects = inobj;

            xsize = width;
            ysize = height;

            // Fresh grids on every call; occupied starts all null.
            tiles = new TileType[xsize, ysize]; 
            occupied = new PhysicalObject[xsize, ysize];

            level.Reset();

            // Emptied so room indexes and chest lookups refer only to this floor.
            rooms.Clear();
            chests.Clear();

            // Border cells become Wall and everything inside starts Unknown, ready to be claimed.
            for (int y = 0; y < ysize; ++y)
            {
                for (int x = 0; x < xsize; ++x)
                {
                    // seal borders
                    if (y == 0)
                        setCell(x, y, TileType.Wall);
                    else if (y == ysize - 1)
                        setCell(x, y, TileType.Wall);
                    else if (x == 0)
                        setCell(x, y, TileType.Wall);
                    else if (x == xsize - 1)
                        setCell(x, y, TileType.Wall);

                    // fill with "blackness"
                    else
                        setCell(x, y, TileType.Unknown);
                }
            }

            // Row iny-1 above the entrance and its two diagonals becomes Wall. Rooms and corridors
            // are only built over Unknown, so nothing can be carved directly above the entrance.
            tiles[inx, iny - 1] = TileType.Wall;
            tiles[inx - 1, iny - 1] = TileType.Wall;
            tiles[inx + 1, iny - 1] = TileType.Wall;
            // Marks the entrance cell as taken by the player so nothing else is placed on it.
            occupied[inx, iny] = level.Game.Player;

            // Starting room grows downward with its top wall row on iny, centred on inx, 4..8 wide
            // and 4..6 tall. Its result is not checked, and it becomes rooms[0].
            makeRoom(inx, iny, 8, 6, 2, level);

            // Start making rooms and corridors
            int currentFeatures = 1; // start with inroom

            int newx = 0;
            int newy = 0;
            int xdir = 0;
            int ydir = 0;
            int roomdir = 0;
            bool validTile = false;

            // At most 1000 rounds. A feature counts only when the room or corridor is actually
            // built, so a floor can end with fewer than objects features.
            for (int testing = 0; testing < 1000; testing++)
            {
                // Iterate through the each feature
                if (currentFeatures == objects)
                    break;

                newx = 0;
                xdir = 0;
                newy = 0;
                ydir = 0;

                validTile = false;

                // Up to 1000 random cells per round. If none qualifies, validTile stays false and
                // the round passes without building.
                for (int i = 0; i < 1000; i++)
                {
                    // A candidate is a Wall cell with Floor on one of its four sides. The first
                    // Floor side found, in the order below, left, above, right, sets the build
                    // direction away from that side.
                    newx = getRand(1, xsize - 1);
                    newy = getRand(1, ysize - 1);
                    
                    validTile = false;

                    if (getCell(newx, newy) == TileType.Wall)
                    {
                        // Example: a wall at (20, 10) with Floor at (20, 11) gives roomdir 0 and
                        // (xdir, ydir) = (0, -1), so the new feature starts at (20, 9) and grows
                        // upward.
                        if (getCell(newx, newy + 1) == TileType.Floor)
                        {
                            validTile = true;
                            roomdir = 0;
                            xdir = 0;
                            ydir = -1;
                        }
                        else if (getCell(newx - 1, newy) == TileType.Floor)
                        {
                            validTile = true;
                            roomdir = 1;
                            xdir = 1;
                            ydir = 0;
                        }
                        else if (getCell(newx, newy - 1) == TileType.Floor)
                        {
                            validTile = true;
                            roomdir = 2;
                            xdir = 0;
                            ydir = 1;
                        }
                        else if (getCell(newx + 1, newy) == TileType.Floor)
                        {
                            validTile = true;
                            roomdir = 3;
                            xdir = -1;
                            ydir = 0;
                        }

                        if (validTile)
                        {
                            // A wall next to any existing door is rejected, which keeps doors from
                            // being placed side by side.
                            if (getCell(newx, newy + 1) == TileType.ClosedDoor)
                                validTile = false;
                            else if (getCell(newx - 1, newy) == TileType.ClosedDoor)
                                validTile = false;
                            else if (getCell(newx, newy - 1) == TileType.ClosedDoor)
                                validTile = false;
                            else if (getCell(newx + 1, newy) == TileType.ClosedDoor)
                                validTile = false;
                        }

                        if (validTile)
                            break;
                    }
                }

                if (validTile)
                {
                    // The roll is 0..100: up to 75 builds a room and above 75 a corridor, since a
                    // roll of exactly 75 is already taken by the first test.
                    int feature = getRand(0, 100);
                    if (feature <= chanceRoom)
                    {
                        if (makeRoom(newx + xdir, newy + ydir, 8, 6, roomdir, level))
                        {
                            currentFeatures++;
                            // The wall becomes a door. The cell just past it, which makeRoom drew
                            // as part of the new room's wall ring, is opened to Floor so the door
                            // leads inside.
                            setCell(newx, newy, TileType.ClosedDoor);
                            setCell(newx + xdir, newy + ydir, TileType.Floor);
                        }
                    }
                    else if (feature >= chanceRoom)
                    {
                        // Corridors of up to 6 cells start on the cell past the wall. No extra
                        // opening is needed because the corridor's first cell is already Floor.
                        if (makeCorridor(newx + xdir, newy + ydir, 6, roomdir, level))
                        {
                            currentFeatures++; // increment

                            setCell(newx, newy, TileType.ClosedDoor);
                        }
                    }
                }
            }

            newx = 0;
            newy = 0;
            bool stairs = false;

            // The last floor has no down stairs; it is marked as placed so generation continues.
            if (level.Depth + 1 == Level.MaxFloors)
            {
                stairs = true;
            }
            else
            {
                //Put a down staircase somewhere near a wall and away from the upstair and edges of the level
                for (int i = rooms.Count - 1; i >= 0 & !stairs; i--)
                {
                    // Rooms are tried from the newest back to the starting room, with up to 100
                    // picks each. The candidate sits on the room's bottom wall row at a random
                    // interior column.
                    for (int j = 0; j < 100 && !stairs; j++)
                    {
                        Rectangle r = rooms[i];
                        newy = r.Bottom;
                        newx = getRand(r.Left + 1, r.Right - 1);
                        if (newx >= 6 && newx <= 58 && newy <= 56) //Away from the edges of the level
                        {
                            //If the spot I want to put the staircase to does not neighbor a wall then mark it to be reevaluated
                            stairs = true;
                            // Accepted only with Wall to the left, right and below and room Floor
                            // above. That is a spot in the middle of a solid bottom wall with no
                            // door or corridor under it.
                            if (getCell(newx - 1, newy) != TileType.Wall ||
                                getCell(newx + 1, newy) != TileType.Wall ||
                                getCell(newx, newy + 1) != TileType.Wall ||
                                getCell(newx, newy - 1) != TileType.Floor)
                            {
                                stairs = false;
                            }
                            //Otherwise create it and take note of the location
                            if (stairs)
                            {
                                setCell(newx, newy, TileType.DownStairs);
                                level.DownX = newx;
                                level.DownY = newy;
                                // Leaves only the inner loop; the outer loop's !stairs test then
                                // ends the search.
                                break;
                            }
                        }
                    }
                }
            }

            // If no room offers a stair spot, the whole floor fails.
            if (!stairs)
                return false;

            // Written here, before DecorateRooms, so the stair-adjacency checks in AddMonster and
            // AddChest see it. Depth 0 gets the dungeon entrance instead of up stairs.
            tiles[inx, iny] = (TileType)((level.Depth == 0) ?  TileType.DungeonEntrance : TileType.UpStairs);
            
            // Order matters: decoration creates the chests, FixTiles settles walls before any
            // pathfinding, AddMap claims a chest before AddKey, and AddKey runs before the boss
            // room, which then skips the key chest.
            DecorateRooms(level);

            FixTiles();

            AddMap(level);

            if (!(level.Depth + 1 == Level.MaxFloors))
            {
                AddKey(inx, iny, level.DownX, level.DownY, level);

                // Boss room on every floor where Depth+1 is a multiple of BossFloors; failing to
                // place it fails the floor.
                if ((level.Depth + 1) % Level.BossFloors == 0 && !AddBossRoom(inx, iny, level.DownX, level.DownY, level))
                {
                    // Attempt to add a boss room
                    return false;
                }
            }
            else //Final dungeon
            {
                if (!AddDragonRoom(inx, iny, level))
                    return false;
            }

            // Only now does the level receive the tile grid and the up-stair position; monsters
            // and chests were added to it along the way.
            level.LoadTiles(tiles);
            level.UpX = inx;
            level.UpY = iny;

            return true;
        }

        /// <summary>
        /// Three passes. Floor touching Unknown on any of four sides becomes Unknown, then doors
        /// touching Unknown become Wall, then every Unknown becomes Wall. The first pass edits in
        /// place, so a cell turned Unknown can change neighbours scanned later in the same pass. A
        /// one-wide corridor with void on both sides is removed entirely.
        /// </summary>
        private void FixTiles()
        {
            for (int x = 0; x < xsize; x++)
            {
                for (int y = 0; y < ysize; y++)
                {
                    if (getCell(x, y) == TileType.Floor)
                    {
                        if (getCell(x, y - 1) == TileType.Unknown ||
                            getCell(x - 1, y) == TileType.Unknown ||
                            getCell(x + 1, y) == TileType.Unknown ||
                            getCell(x, y + 1) == TileType.Unknown)
                        {
                            setCell(x, y, TileType.Unknown);
                        }
                    }
                }
            }

            for (int x = 0; x < xsize; x++)
            {
                for (int y = 0; y < ysize; y++)
                {
                    // Runs after the floor pass, so a door whose corridor was just removed becomes
                    // Wall instead of opening onto void.
                    if (getCell(x, y) == TileType.ClosedDoor)
                    {
                        if (getCell(x, y - 1) == TileType.Unknown ||
                            getCell(x - 1, y) == TileType.Unknown ||
                            getCell(x + 1, y) == TileType.Unknown ||
                            getCell(x, y + 1) == TileType.Unknown)
                        {
                            setCell(x, y, TileType.Wall);
                        }
                    }
                }
            }

            // Unclaimed space becomes solid wall, leaving no Unknown tiles in the finished grid.
            for (int x = 0; x < xsize; x++)
            {
                for (int y = 0; y < ysize; y++)
                {
                    if (getCell(x, y) == TileType.Unknown)
                        setCell(x, y, TileType.Wall);
                }
            }
        }
    }
}
