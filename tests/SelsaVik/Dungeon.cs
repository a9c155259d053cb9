using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SelsaVik;
using SelsaVik.AI;
using SelsaVik.Actions;
using SelsaVik.Objects;
using Tests.Game;

namespace Tests.SelsaVik
{
    /// <summary>
    /// A SelsaVik game on the started game's content whose floor is replaced by a drawn room:
    /// '#' wall, '.' floor, '+' closed door, 'L' locked door, '@' the hero, 'M' an enemy slime,
    /// 'A' an allied slime. The room's first row and column lie at tile (1, 1).
    /// </summary>
    internal class Dungeon : IScoreboardHandler
    {
        public readonly GameWrapper Game = new GameWrapper();
        public readonly List<Score.Type> Scores = new List<Score.Type>();
        public readonly List<Mobile> Mobs = new List<Mobile>();

        public Dungeon(StartedGame started, params string[] rows)
        {
            Game.Scoreboard = this;
            Game.LoadContent(started.Game.Content, started.Xna.GraphicsDevice, new Rectangle(24, 224, 432, 432));
            var types = new TileType[64, 64];
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 64; y++)
                    types[x, y] = TileType.Wall;
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    types[x + 1, y + 1] = rows[y][x] == '#' ? TileType.Wall : rows[y][x] == '+' ? TileType.ClosedDoor : rows[y][x] == 'L' ? TileType.LockedDoor : TileType.Floor;
            Level.Objects.Clear();
            Level.Enemies.Clear();
            Level.Allies.Clear();
            Level.Reset();
            Level.LoadTiles(types);
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                {
                    if (rows[y][x] == '@')
                        Player.Reset(Level.GetTileLocation(x + 1, y + 1));
                    else if (rows[y][x] == 'M' || rows[y][x] == 'A')
                    {
                        var slime = new Slime();
                        slime.Input = rows[y][x] == 'M' ? new EnemyInput(slime) : new AllyInput(slime);
                        slime.Initialize(Level, x + 1, y + 1);
                        Level.AddObject(slime);
                        Mobs.Add(slime);
                    }
                }
            Level.Initialize();
        }

        public Level Level { get { return Game.Player.Level; } }
        public Player Player { get { return Game.Player; } }

        /// <summary>The tile at a room position.</summary>
        public Tile Tile(int x, int y) { return Level.Tiles[x + 1, y + 1]; }

        /// <summary>Runs an action to its end, as the level's action queue does.</summary>
        public static void Play(IGameAction action)
        {
            for (int i = 0; i < 600 && !action.IsComplete; i++)
                action.Update(1 / 30f);
        }

        public void IncreaseScore(Score.Type score, double amount) { Scores.Add(score); }
        public void SetTotalScore(Score.Type score, double amount) { Scores.Add(score); }
    }
}
