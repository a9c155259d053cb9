/*
 * Lays out a tile grid from room templates loaded from text files, then connects the rooms with
 * corridors. Rooms are placed at random spots where every covered cell is still Unknown, and a
 * skeleton enemy goes at each placed room's centre. A path finder over a shared static cost map
 * then carves floor from already connected points to each room centre in turn. Any remaining
 * Unknown cells become walls. Templates load once in the static constructor, and the static
 * unseeded Random makes layouts vary between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.AI;

namespace SelsaVik
{
    public class LevelGenerator
    {
        class RoomDefinition
        {
            public int Width;
            public int Height;
            public byte[,] Cost;
            public TileType[,] Tiles;

            /// <summary>
            /// The file holds tile rows up to a blank line, then cost rows of the same width, one
            /// per tile row. Each cost character must be a digit, which is scaled by ten, so '5'
            /// gives 50. Characters with no case become Unknown, which BlitRoom leaves unwritten.
            /// </summary>
            public RoomDefinition(string roomName)
            {
                List<string> lines = new List<string>();
                List<string> costs = new List<string>();

                using (Stream theStream = TitleContainer.OpenStream(String.Format("Content/Rooms/{0}.txt", roomName))) {
                    using (StreamReader theReader = new StreamReader(theStream)) {
                        String lineOfText = theReader.ReadLine();
                        Width = lineOfText.Length;
                        while (lineOfText != null && lineOfText.Length > 0) {
                            if (lineOfText.Length != Width) {
                                throw new Exception(String.Format("The length of tile line {0} is different from all preceeding lines.", lines.Count));
                            }
                            lines.Add(lineOfText);
                            lineOfText = theReader.ReadLine();
                        }
                        Height = lines.Count;
                        // The first loop has already consumed the blank separator line, so this
                        // read returns the first cost row.
                        lineOfText = theReader.ReadLine();
                        while (lineOfText != null && lineOfText.Length > 0) {
                            if (lineOfText.Length != Width) {
                                throw new Exception(String.Format("The length of cost line {0} is different from all preceeding lines.", costs.Count));
                            }
                            costs.Add(lineOfText);
                            lineOfText = theReader.ReadLine();
                        }              
                    }
                    Tiles = new TileType[Width, Height];
                    Cost = new byte[Width, Height];
                    for (int i = 0; i < lines.Count; i++) {
                        for (int j = 0; j < Width; j++) {
                            char c = lines[i][j];
                            switch(c) {
                                case '.':
                                    Tiles[j, i] = TileType.Floor;
                                    break;
                                case '#':
                                    Tiles[j, i] = TileType.Wall;
                                    break;
                                case '_':
                                    Tiles[j, i] = TileType.Floor;
                                    break;
                                case '=':
                                    Tiles[j, i] = TileType.Lava;
                                    break;
                                case '~':
                                    Tiles[j, i] = TileType.Water;
                                    break;
                                case 'p':
                                    Tiles[j, i] = TileType.Pit;
                                    break;
                                case '\\':
                                    Tiles[j, i] = TileType.UpStairs;
                                    break;
                                case '|':
                                    Tiles[j, i] = TileType.Wall;
                                    break;
                                default:
                                    Tiles[j, i] = TileType.Unknown;
                                    break;
                            }
                            Cost[j, i] = (byte) (int.Parse("" + costs[i][j]) * 10);
                        }
                    }
                }
            } 
        }

        static Random random;
        static byte[,] costMap;

        static List<RoomDefinition> rooms;
        /// <summary>
        /// Runs on first use of the class. A missing or malformed room file fails type
        /// initialization.
        /// </summary>
        static LevelGenerator()
        {
            random = new Random();
            rooms = new List<RoomDefinition>();
            rooms.Add(new RoomDefinition("3x5hallway"));
            rooms.Add(new RoomDefinition("lake"));
        }


        /// <summary>
        /// Copies every non-Unknown template cell and its cost at the offset, with no bounds check.
        /// The caller must keep the room inside the grid.
        /// </summary>
        private static void BlitRoom(TileType[,] data, byte[,] cost, RoomDefinition room, Point location)
        {
            for (int i = 0; i < room.Width; i++) {
                for (int j = 0; j < room.Height; j++) {
                    TileType type = room.Tiles[i, j];
                    if (type != TileType.Unknown) {
                        data[location.X + i, location.Y + j] = type;
                        cost[location.X + i, location.Y + j] = room.Cost[i, j];
                    }
                }
            }
        }

        /// <summary>
        /// Every cell starts Unknown at cost 100. The entrance destination becomes floor at cost 1
        /// and is the first connected point in map.
        /// </summary>
        public static void GenerateLevel(TileType[,] initial, LevelExit entrance, Level level)
        {
            List<Point> map = new List<Point>();
            List<Point> possibleRooms = new List<Point>();
            int width = initial.GetLength(0);
            int height = initial.GetLength(1);
            costMap = new byte[width, height];
            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    initial[i, j] = TileType.Unknown;
                    costMap[i, j] = 100;
                }
            }
            
            map.Add(new Point(entrance.DestX, entrance.DestY));
            costMap[entrance.DestX, entrance.DestY] = 1;
            initial[entrance.DestX, entrance.DestY] = TileType.Floor;

            for (int i = 0; i < 100; i++) {
                RoomDefinition room = rooms[random.Next(0, rooms.Count)];
                // Positions keep a border: with width 64 and a room 5 wide, X lies in 1..57, so
                // the room ends by column 61. The overlap test rejects a spot if any covered cell
                // is already set, including the entrance floor.
                Point location = new Point(random.Next(1, width - 1 - room.Width), random.Next(2, height - 2- room.Height));
                bool good = true;
                for (int x = location.X; x < location.X + room.Width && good != false; x++) {
                    for (int y = location.Y; y < location.Y + room.Height && good != false; y++) {
                        if (initial[x, y] != TileType.Unknown) {
                            good = false;
                        }
                    }
                }
                if (good) {
                    BlitRoom(initial, costMap, room, location);
                    possibleRooms.Add(new Point(location.X + room.Width / 2, location.Y + room.Height / 2));

                    int xMid = location.X + room.Width / 2, yMid = location.Y + room.Height / 2;

                    // Each placed room gets a skeleton at its centre, added directly to the live
                    // Enemies and Objects lists rather than through AddObject.
                    Skeleton skelly = new Skeleton(true, false);
                    skelly.Initialize(level, xMid, yMid);
                    level.Enemies.Add(skelly);
                    level.Objects.Add(skelly);
                    skelly.Input = new AStarInput(skelly);
                }
            }



            // Carved cells get cost 20 against 100 for untouched cells, so later paths tend to
            // reuse existing corridors. PunishChangeDirection favours straighter paths.
            Algorithms.PathFinder pf = new Algorithms.PathFinder(costMap);
            pf.PunishChangeDirection = true;

            // Each pass joins a random unconnected room centre to a random connected point. It
            // then moves that centre into map, so every room links back toward the entrance.
            while (possibleRooms.Count > 0) {
                int i = random.Next(0, possibleRooms.Count);
                Point start = map[random.Next(0, map.Count)];
                Point goal = possibleRooms[i];
                List<Algorithms.PathFinderNode> path = pf.FindPath(start.X, start.Y, goal.X, goal.Y);
                foreach (Algorithms.PathFinderNode path1 in path) {
                    costMap[path1.PX, path1.PY] = 20;
                    initial[path1.PX, path1.PY] = TileType.Floor;
                }
                possibleRooms.RemoveAt(i);
                map.Add(goal);
            }


            // Wall placement:

            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    if (initial[i, j] == TileType.Unknown) {
                        initial[i, j] = TileType.Wall;
                    }
                }
            }
        }
    }
}
