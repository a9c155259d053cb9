/*
 * Tests what a slime's AI returns from Input.Update(0) on its turn, playing each returned move or
 * attack and checking where the slime ends up. An enemy does nothing until the tile under it is
 * made visible, so tests set Visibility there to start the chase.
 */
using SelsaVik.Actions;
using SelsaVik.Objects;
using Tests.Game;
using Xunit;

namespace Tests.SelsaVik
{
    /// <summary>What a creature's AI chooses on its turn.</summary>
    [Collection("game")]
    public class EnemyInputTests
    {
        private readonly StartedGame _game;
        public EnemyInputTests(StartedGame game) { _game = game; }

        [Fact]
        public void AnEnemyWaitsUnseenThenFollowsThePathToTheHeroAndAttacksBesideIt()
        {
            var d = new Dungeon(_game,
                "######",
                "#@...#",
                "####.#",
                "####M#");
            var slime = d.Mobs[0];
            // While its tile is unseen, the enemy returns no action at all.
            Assert.Null(slime.Input.Update(0));

            d.Tile(4, 3).Visibility = 1;
            // The path runs up the corridor and then west along the row, stopping at (2, 1) beside
            // the hero.
            foreach (var step in new[] { (4, 2), (4, 1), (3, 1), (2, 1) })
            {
                var move = Assert.IsType<MoveAction>(slime.Input.Update(0));
                Dungeon.Play(move);
                Assert.Equal(step, (slime.TileX - 1, slime.TileY - 1));
            }

            slime.Strength = 12;
            int hp = d.Player.Statistics.HitPoints.Current;
            Dungeon.Play(Assert.IsType<AttackAction>(slime.Input.Update(0)));
            Assert.True(d.Player.Statistics.HitPoints.Current < hp);
            // Attacking does not move the slime off its tile.
            Assert.Equal((2, 1), (slime.TileX - 1, slime.TileY - 1));
        }

        [Fact]
        public void AnEnemyChasesTheNearerOfHeroAndAllyTheHeroOnATieAndIdlesWithNoWay()
        {
            var d = new Dungeon(_game,
                "#######",
                "#@...M#",
                "#####.#",
                "#####A#");
            d.Tile(5, 1).Visibility = 1;
            // The hero is 4 steps away and the ally 2, so the enemy steps down toward the ally.
            var move = Assert.IsType<MoveAction>(d.Mobs[0].Input.Update(0));
            Dungeon.Play(move);
            Assert.Equal((5, 2), (d.Mobs[0].TileX - 1, d.Mobs[0].TileY - 1));

            d = new Dungeon(_game,
                "#####",
                "#@.M#",
                "###.#",
                "###A#");
            d.Tile(3, 1).Visibility = 1;
            // The hero and the ally are both 2 steps away; on this tie the enemy goes for the
            // hero.
            Dungeon.Play(Assert.IsType<MoveAction>(d.Mobs[0].Input.Update(0)));
            Assert.Equal((2, 1), (d.Mobs[0].TileX - 1, d.Mobs[0].TileY - 1));

            d = new Dungeon(_game,
                "#####",
                "#@#M#");
            d.Tile(3, 1).Visibility = 1;
            // With a wall in the way and no path, a seen enemy idles rather than returning null.
            Assert.IsType<IdleAction>(d.Mobs[0].Input.Update(0));
        }

        [Fact]
        public void AnAllyGoesForASeenEnemyElseFollowsTheHeroAndRestsBesideIt()
        {
            var d = new Dungeon(_game,
                "########",
                "#@A...M#");
            var ally = d.Mobs[0];
            d.Tile(6, 1).Visibility = 1;
            // The seen enemy draws the ally one step east, away from the hero.
            Dungeon.Play(Assert.IsType<MoveAction>(ally.Input.Update(0)));
            Assert.Equal((3, 1), (ally.TileX - 1, ally.TileY - 1));

            // With no enemy in sight, an ally already beside the hero rests; one two tiles off
            // steps toward the hero.
            Assert.IsType<IdleAction>(new Dungeon(_game, "#####", "#@A.#").Mobs[0].Input.Update(0));
            var far = new Dungeon(_game, "######", "#@..A#");
            Dungeon.Play(Assert.IsType<MoveAction>(far.Mobs[0].Input.Update(0)));
            Assert.Equal((3, 1), (far.Mobs[0].TileX - 1, far.Mobs[0].TileY - 1));
        }
    }
}
