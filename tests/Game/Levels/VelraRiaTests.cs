using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik;
using SelsaVik.Objects;
using Taptitude.Screens;
using Xunit;

namespace Tests.Game.Levels
{
    /// <summary>VelraRia, the dungeon game on SelsaVik: opened from the menu and played by touch.</summary>
    [Collection("game")]
    public class VelraRiaTests
    {
        private readonly StartedGame _game;
        public VelraRiaTests(StartedGame game) { _game = game; }

        // The play area is 432 px square at (24, 224); the hero stands at its centre, tiles are 32 px.
        private static readonly Vector2 Hero = new Vector2(240, 440);

        [Fact]
        public void VelraRia()
        {
            var screen = _game.OpenLevel("velraria");
            var engine = (GameWrapper)typeof(VelraRiaScreen).GetField("gameEngine", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
            var hero = engine.Player;
            var level = hero.Level;
            // A hero of level 5, as an earlier game saved it, one experience point short of level 6.
            hero.Statistics.Level = 5;
            hero.Statistics.ExperiencePoints.Current = hero.Statistics.ExperiencePoints.Max - 1;

            var start = new Point(hero.TileX, hero.TileY);
            var free = Neighbours(start).First(n => level.Tiles[n.X, n.Y].Object == null && !hero.CollidesWith(level.Tiles[n.X, n.Y].Type));
            Act(hero, free);
            Assert.Equal(free, new Point(hero.TileX, hero.TileY));
            Assert.Equal(level.GetTileLocation(free.X, free.Y), hero.Position);

            // Walks toward the nearest monster and strikes it until one dies.
            for (int turn = 0; turn < 300 && engine.MonstersKilled == 0; turn++)
                Act(hero, NextStep(level, hero));
            Assert.Equal(1, engine.MonstersKilled);
            Assert.Equal(6, hero.Statistics.Level);
            Assert.True(hero.IsAlive);

            // The menu button above the play area, the Quit row of the menu, then Okay.
            _game.Tap(new Vector2(88, 142));
            _game.Run(1);
            _game.Tap(new Vector2(240, 296));
            _game.Run(1);
            _game.Tap(new Vector2(144, 430));
            _game.RunUntil(() => screen.IsComplete, 10);
            Assert.Equal(1, screen.Score);
            _game.Finish(screen, "velraria");
        }

        /// <summary>A finger held toward a tile beside the hero until the hero takes its turn, lifted, and the turn played out.</summary>
        private void Act(Player hero, Point tile)
        {
            _game.RunUntil(() => hero.Energy.HasEnergy && hero.DoneMoving, 5);
            var at = Hero + new Vector2(tile.X - hero.TileX, tile.Y - hero.TileY) * 64;
            TouchScreen.Touch(0, TouchLocationState.Pressed, at);
            _game.RunUntil(() => !hero.Energy.HasEnergy, 3);
            TouchScreen.Touch(0, TouchLocationState.Released, at);
            _game.RunUntil(() => hero.Energy.HasEnergy && hero.DoneMoving, 5);
        }

        private static IEnumerable<Point> Neighbours(Point c)
        {
            return new[] { new Point(c.X + 1, c.Y), new Point(c.X - 1, c.Y), new Point(c.X, c.Y + 1), new Point(c.X, c.Y - 1) };
        }

        /// <summary>The first tile on a shortest walk to a monster; closed doors open on the way, monsters in it are fought.</summary>
        private static Point NextStep(Level level, Player hero)
        {
            var start = new Point(hero.TileX, hero.TileY);
            var from = new Dictionary<Point, Point> { { start, start } };
            var queue = new Queue<Point>();
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (level.Tiles[c.X, c.Y].Object is Monster)
                {
                    while (from[c] != start)
                        c = from[c];
                    return c;
                }
                foreach (var n in Neighbours(c))
                {
                    if (n.X < 0 || n.Y < 0 || n.X >= level.Width || n.Y >= level.Height || from.ContainsKey(n))
                        continue;
                    var tile = level.Tiles[n.X, n.Y];
                    if (tile.Type != TileType.ClosedDoor && hero.CollidesWith(tile.Type) || tile.Object != null && !(tile.Object is Monster))
                        continue;
                    from[n] = c;
                    queue.Enqueue(n);
                }
            }
            return start;
        }
    }
}
