/*
 * Feeds results into the stats service and registers the four stats those results update. Each
 * report reaches a stat only through its key string. The keys in the report methods must therefore
 * match the ones passed to AddStat in InitStats.
 */
using System.Collections.Generic;
using MiveNix.Util;
using Taptitude.Stats;

namespace Taptitude.Screens.Isometric
{
    public class IsometricStats
    {
        public static void LevelReached(TaptitudeGame game, int level)
        {
            // The service is looked up through ServiceCache on each call rather than held.
            ServiceCache<StatsService>.Get(game).SetValueIfBetter("IsometricHighestLevel", level);
        }

        public static void LevelComplete(TaptitudeGame game, int level, double score, double timeScore)
        {
        }

        public static void ReportDropBonus(TaptitudeGame game, int level, double score)
        {
            // One drop score feeds two stats: the comparison kept under IsometricHighestLootScore
            // and the running sum under IsometricLootTotal, which grows by the full score on each
            // call.
            ServiceCache<StatsService>.Get(game).SetValueIfBetter("IsometricHighestLootScore", score);
            ServiceCache<StatsService>.Get(game).AddStatValue("IsometricLootTotal", score);
        }


        public static void ClearSlimeKilled(TaptitudeGame game)
        {
            // Each popped clear slime adds exactly 1 to the count.
            ServiceCache<StatsService>.Get(game).AddStatValue("IsometricClearSlimes", 1);
        }

        public static void InitStats(StatsService service)
        {
            // Medals come at levels 2, 4 and 6, and VisibleLevels ties the stat to the isometric
            // level.
            service.AddStat(new Stat(service, "Highest Level Reached", "IsometricHighestLevel")
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 2,
                SilverValue = 4,
                GoldValue = 6,
                Description = new string[]
                {
                    "The highest level reached in Pyramid Raider."
                },
                VisibleLevels = new List<string>() { "isometric" }
            });

            // Both loot stats display their values and changes as counts; the medal thresholds
            // here are 100, 1000 and 2500.
            service.AddStat(new Stat(service, "Most Valuable Loot Collected", "IsometricHighestLootScore")
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 100,
                SilverValue = 1000,
                GoldValue = 2500,
                Description = new string[]
                {
                    "The most valuable loot collected, in any level of Pyramid Raider."
                },
                VisibleLevels = new List<string>() { "isometric" }
            });

            // Unlike the first two stats, this one and the clear slime count carry a Cost of 5000.
            service.AddStat(new Stat(service, "Total Value of Loot Collected", "IsometricLootTotal")
            {
                Cost = 5000,
                ValueToTextConverter = Stat.CountConverter,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 1000,
                SilverValue = 10000,
                GoldValue = 25000,
                Description = new string[]
                {
                    "The total value of all loot collected in Pyramid Raider."
                },
                VisibleLevels = new List<string>() { "isometric" }
            });

            // A single popped clear slime already reaches bronze; silver needs 10 and gold 20.
            service.AddStat(new Stat(service, "Total Clear Slimes Popped", "IsometricClearSlimes")
            {
                Cost = 5000,
                ValueToTextConverter = Stat.CountConverter,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 1,
                SilverValue = 10,
                GoldValue = 20,
                Description = new string[]
                {
                    "The total number of clear slimes popped by the Pyramid Raider."
                },
                VisibleLevels = new List<string>() { "isometric" }
            });
        }
    }
}
