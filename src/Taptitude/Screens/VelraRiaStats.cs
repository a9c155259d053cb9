/*
 * Registers the statistics shown in the velraria level with a stats service. Each Stat gets a
 * display name, a score key, a cost, bronze, silver and gold thresholds, a description and a
 * converter that turns the raw value into text. InitStats builds each Stat with an object
 * initializer and hands it straight to service.AddStat, so after the call the stats live in the
 * service rather than in this class. Only the deepest-floor stat swaps in the private
 * DungeonFloorToString formatter for its shown value; every other stat uses the shared count
 * format.
 */
using System;
using System.Collections.Generic;
using Taptitude.Stats;
using SelsaVik;

namespace Taptitude.Screens
{
	/// <summary>
	/// Holds no fields; both members are static, so registration depends only on the service passed
	/// to InitStats.
	/// </summary>
	public class VelraRiaStats
	{
        /// <summary>
        /// Registers every velraria statistic with the service. Each stat is keyed by the name of
        /// its Score.Type value, and every one is visible only in the "velraria" level. Each stat
        /// object holds the service passed in here.
        /// </summary>
        public static void InitStats(Taptitude.Stats.StatsService service)
        {
            // The key passed to the constructor is the enum member's name from ToString(), so
            // renaming a Score.Type member changes the key string while the display name stays the
            // same. In every stat below BronzeValue < SilverValue < GoldValue, and Cost is either
            // 0 or a whole multiple of Stat.EASY_COST from 1 to 10 times.
            service.AddStat(new Taptitude.Stats.Stat(service, "Hero Level", Score.Type.HeroLevels.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 20,
                GoldValue = 40,
                Description = new string[] { "The highest level the hero has attained." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // Deaths use tenfold medal steps, 5, 50 and 500, the same pattern as the per-species
            // kill counts further down.
            service.AddStat(new Taptitude.Stats.Stat(service, "Hero Deaths", Score.Type.HeroDeaths.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 50,
                GoldValue = 500,
                Description = new string[] { "The total number of deaths the hero has suffered." },
                VisibleLevels = new List<string> { "velraria" },
            });

            // The overall kill count has thresholds ten times those of the single-species counts,
            // 50, 500 and 5000. The code here does not tie it to the species stats, since each
            // reads its own score key.
            service.AddStat(new Taptitude.Stats.Stat(service, "Monsters Killed", Score.Type.MonstersKilled.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 50,
                SilverValue = 500,
                GoldValue = 5000,
                Description = new string[] { "The total number of monsters killed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // Slimes, bats, zombies and skeletons share the 5, 50, 500 thresholds and differ only
            // in cost, which rises by one EASY_COST each: 1, 2, 3 and 4 times.
            service.AddStat(new Taptitude.Stats.Stat(service, "Slimes Killed", Score.Type.SlimesKilled.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 50,
                GoldValue = 500,
                Description = new string[] { "The total number of slimes killed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            service.AddStat(new Taptitude.Stats.Stat(service, "Bats Killed", Score.Type.BatsKilled.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 2,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 50,
                GoldValue = 500,
                Description = new string[] { "The total number of bats killed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            service.AddStat(new Taptitude.Stats.Stat(service, "Zombies Killed", Score.Type.ZombiesKilled.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 3,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 50,
                GoldValue = 500,
                Description = new string[] { "The total number of zombies killed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            service.AddStat(new Taptitude.Stats.Stat(service, "Skeletons Killed", Score.Type.SkeletonsKilled.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 4,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 50,
                GoldValue = 500,
                Description = new string[] { "The total number of skeletons killed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // Minotaurs and dragons use tripling thresholds starting at one kill: 1, 3 and 9. They
            // cost 0, unlike the cheaper species above.
            service.AddStat(new Taptitude.Stats.Stat(service, "Minotaurs Killed", Score.Type.MinotaursKilled.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 1,
                SilverValue = 3,
                GoldValue = 9,
                Description = new string[] { "The total number of minotaurs killed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            service.AddStat(new Taptitude.Stats.Stat(service, "Dragons Killed", Score.Type.DragonsKilled.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 1,
                SilverValue = 3,
                GoldValue = 9,
                Description = new string[] { "The total number of dragons killed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });

            // The display name is "Chests Opened" but the key comes from VelraRiaChestsOpened, so
            // the key string carries the level prefix while the shown text does not.
            service.AddStat(new Taptitude.Stats.Stat(service, "Chests Opened", Score.Type.VelraRiaChestsOpened.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 5,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 10,
                SilverValue = 100,
                GoldValue = 1000,
                Description = new string[] { "The total number of chests looted by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // This stat has the highest cost in the method, EASY_COST * 10, with tripling
            // thresholds of 2, 6 and 18.
            service.AddStat(new Taptitude.Stats.Stat(service, "Large Chests Opened", Score.Type.LargeChestsOpened.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 10,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 2,
                SilverValue = 6,
                GoldValue = 18,
                Description = new string[] { "The total number of large chests looted by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });

            // The shown name and description say elixirs, but the value comes from
            // Score.Type.ElixirsQuaffed. Renaming the text does not change which score is tracked.
            service.AddStat(new Taptitude.Stats.Stat(service, "Elixirs Quaffed", Score.Type.ElixirsQuaffed.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 1,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 10,
                SilverValue = 100,
                GoldValue = 1000,
                Description = new string[] { "The total number of elixirs quaffed by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // As with elixirs, "Scrolls Read" reads from Score.Type.ScrollsRead.
            service.AddStat(new Taptitude.Stats.Stat(service, "Scrolls Read", Score.Type.ScrollsRead.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 2,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 10,
                SilverValue = 100,
                GoldValue = 1000,
                Description = new string[] { "The total number of scrolls read by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });

            // Explored and cleared floors are separate scores. Explored costs 0 and uses the 10,
            // 100, 1000 steps, while cleared, registered next, costs EASY_COST * 5 and has lower
            // thresholds.
            service.AddStat(new Taptitude.Stats.Stat(service, "Dungeon Floors Explored", Score.Type.DungeonFloorsExplored.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 10,
                SilverValue = 100,
                GoldValue = 1000,
                Description = new string[] { "The total number of dungeon floors explored by the hero." },
                VisibleLevels = new List<string> { "velraria" },
            });
            service.AddStat(new Taptitude.Stats.Stat(service, "Dungeon Floors Cleared", Score.Type.DungeonFloorsCleared.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 5,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 50,
                GoldValue = 500,
                Description = new string[] { "The total number of dungeon levels that the hero cleared by killing every monster and opening every chest." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // Thresholds here are 1, 5 and 10, which is neither the tenfold nor the tripling
            // pattern used elsewhere.
            service.AddStat(new Taptitude.Stats.Stat(service, "Dungeons Cleared", Score.Type.DungeonsCleared.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 1,
                SilverValue = 5,
                GoldValue = 10,
                Description = new string[] { "The total number of dungeons that the hero cleared by killing every monster and opening every chest in a single game." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // The stored value is a flat floor index, and ValueToTextConverter shows it as
            // "level-floor" through DungeonFloorToString. DeltaValueToTextConverter keeps the
            // plain count, so a change in the value is shown as a number of floors. The medal
            // thresholds 6, 18 and 36 are compared against that raw index, not against the
            // formatted text.
            service.AddStat(new Taptitude.Stats.Stat(service, "Deepest Dungeon Floor", Score.Type.DeepestDungeonFloorExplored.ToString())
            {
                Cost = 0,
                ValueToTextConverter = DungeonFloorToString,
                DeltaValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 6,
                SilverValue = 18,
                GoldValue = 36,
                Description = new string[] { "The farthest the hero has progressed on his quest." },
                VisibleLevels = new List<string> { "velraria" },
            });

            // General summons use thresholds of 20, 40 and 100. The two summon stats that follow
            // use 5, 10 and 25 and carry a cost.
            service.AddStat(new Taptitude.Stats.Stat(service, "Creatures Summoned", Score.Type.CreaturesSummoned.ToString())
            {
                Cost = 0,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 20,
                SilverValue = 40,
                GoldValue = 100,
                Description = new string[] { "The number of creatures the hero has summoned to assist him." },
                VisibleLevels = new List<string> { "velraria" },
            });
            service.AddStat(new Taptitude.Stats.Stat(service, "Gold Elementals Summoned", Score.Type.GoldElementalsSummoned.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 2,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 10,
                GoldValue = 25,
                Description = new string[] { "The number of gold elementals the hero has summoned to assist him." },
                VisibleLevels = new List<string> { "velraria" },
            });
            // The name says adult dragons, but the value is whatever Score.Type.DragonsSummoned
            // holds. The description's exclusion of hatchlings is not enforced here.
            service.AddStat(new Taptitude.Stats.Stat(service, "Adult Dragons Summoned", Score.Type.DragonsSummoned.ToString())
            {
                Cost = Taptitude.Stats.Stat.EASY_COST * 5,
                ValueToTextConverter = Taptitude.Stats.Stat.CountConverter,
                BronzeValue = 5,
                SilverValue = 10,
                GoldValue = 25,
                Description = new string[] { "The number of adult dragons the hero has summoned to assist him. Hatchlings don't count!" },
                VisibleLevels = new List<string> { "velraria" },
            });
        }

        /// <summary>
        /// Splits a flat floor index into a level number and a floor within that level, both shown
        /// 1-based. For example, if MaxFloors were 10, a score of 23 gives levels 2 and floors 3
        /// and returns "3-4". A score of 0 returns "1-1".
        /// </summary>
        private static string DungeonFloorToString(double score)
        {
            // Dividing as double and then casting to int drops the fraction. For non-negative
            // scores this equals integer division, and any fractional part of score is ignored.
            int levels = (int)(score / (double)SelsaVik.Level.MaxFloors);
            // Subtracting whole levels leaves the remainder, so floors stays in 0 to MaxFloors - 1
            // for non-negative scores. The cast (int)score truncates the same way as the line
            // above.
            int floors = (int)score - levels * SelsaVik.Level.MaxFloors;
            // Adding 1 to both parts turns the zero-based values into the 1-based "level-floor"
            // text shown to the player.
            return (levels + 1) + "-" + (floors + 1);
        }
	}
}
