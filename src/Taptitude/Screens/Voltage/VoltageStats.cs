/*
 * Registers four Firewall stats with StatsService and offers static helpers that update them by
 * the same key strings. Loot, virus and connection counts are added to, while the highest level is
 * updated through SetValueIfBetter. Each stat has bronze, silver and gold thresholds, a cost and a
 * text converter, and is visible only for the "voltage" level.
 */
using System.Collections.Generic;
using Taptitude.Stats;
using MiveNix.Util;
using MiveNix.Core;

namespace Taptitude.Screens.Voltage
{
    public class VoltageStats
    {
        /// <summary>
        /// These keys link each helper below to the stat registered under the same key in
        /// InitStats.
        /// </summary>
        public static string LootCollected   = "VoltageLootCollected";
        public static string EnemiesDestroyed = "VoltageVirusesKilled";
        public static string ConnectionsMade  = "VoltageConnectionsMade";
        public static string LevelReached = "VoltageMaxLevel";

        /// <summary>
        /// Adds the given amount to the running total; it does not replace it.
        /// </summary>
        public static void OnLootCollected(TaptitudeGame game, int loot)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.AddStatValue(LootCollected, loot);
        }

        public static void OnEnemiesDestroyed(TaptitudeGame game, int enemies)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.AddStatValue(EnemiesDestroyed, enemies);
        }

        public static void OnConnectionsMade(TaptitudeGame game, int connections)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.AddStatValue(ConnectionsMade, connections);
        }

        /// <summary>
        /// Unlike the other helpers, this one does not accumulate; it goes through
        /// SetValueIfBetter.
        /// </summary>
        public static void OnLevelReached(TaptitudeGame game, int level)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.SetValueIfBetter(LevelReached, level);
        }


        public static void InitStats(StatsService service)
        {
            // The medal thresholds rise from bronze to silver to gold; this stat has no delta
            // converter, unlike the other three.
            service.AddStat(new Stat(service, "Power-Ups Collected", LootCollected)
            {
                Cost = 5000,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 25,
                SilverValue = 50,
                GoldValue = 100,
                Description = new string[] { "The number of powerups collected in Firewall." },
                VisibleLevels = new List<string> { "voltage" }
            });
            service.AddStat(new Stat(service, "Viruses Destroyed", EnemiesDestroyed)
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 10,
                SilverValue = 100,
                GoldValue = 1000,
                Description = new string[] { "The number of viruses you have destroyed in Firewall."},
                VisibleLevels = new List<string> { "voltage" }
            });
            service.AddStat(new Stat(service, "Circuit Connections Made", ConnectionsMade)
            {
                Cost = 5000,
                ValueToTextConverter = Stat.CountConverter,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 20,
                SilverValue = 200,
                GoldValue = 2000,
                Description = new string[] { "The number of connections formed in Firewall."},
                VisibleLevels = new List<string> { "voltage" }
            });
            // Values are shown through LevelToString, while changes to them use the plain count
            // format.
            service.AddStat(new Stat(service, "Highest Level Reached", LevelReached)
            {
                Cost = 10000,
                ValueToTextConverter = LevelToString,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 3,
                SilverValue = 6,
                GoldValue = 9,
                Description = new string[] { "The highest level you have reached in Firewall." },
                VisibleLevels = new List<string> { "voltage" }
            });
        }
        private static string LevelToString(double score)
        {
            // A stored 0 displays as "None". Any other value is cut to an int and shown one
            // higher, so 2 displays as "3".
            if (score == 0)
                return "None";
            return ((int)score + 1).ToString();
        }
    }
}
