/*
 * Records Nom-Man progress in the shared stats service and defines those stats. Each report helper
 * looks the service up through ServiceCache on every call and updates one keyed value. Its key
 * string must therefore match a key registered in InitStats. InitStats registers the five stats
 * those keys name, each with a cost, medal thresholds, a description and the nomman level as the
 * only place it is shown.
 */
using System.Collections.Generic;
using Taptitude.Stats;
using MiveNix.Util;

namespace Taptitude.Screens.NomMan
{
    public class NomManStats
    {
        /// <summary>
        /// Stores the level only when the service judges it better than the value already recorded,
        /// so reaching a lower level later leaves the record alone.
        /// </summary>
        public static void LevelReached(TaptitudeGame game, int level)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.SetValueIfBetter("NomManHighestLevel", level);
        }

        /// <summary>
        /// Adds one per call, so every eaten dot has to be reported separately.
        /// </summary>
        public static void ReportDotEaten(TaptitudeGame game)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.AddStatValue("NomManDotsEaten", 1);
        }

        public static void ReportEnergizerEaten(TaptitudeGame game)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.AddStatValue("NomManEnergizersEaten", 1);
        }

        public static void ReportGhostEaten(TaptitudeGame game)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.AddStatValue("NomManGhostsEaten", 1);
        }

        public static void ReportBonusSymbolEaten(TaptitudeGame game)
        {
            StatsService service = ServiceCache<StatsService>.Get(game);
            service.AddStatValue("NomManBonusSymbolsEaten", 1);
        }

        /// <summary>
        /// Display names differ from the keys: dots are shown as coins, energizers as diamonds,
        /// ghosts as squares and bonus symbols as upgrades. Bronze, silver and gold thresholds rise
        /// with each tier. For example, the dot counter uses 100, 1000 and 10000.
        /// </summary>
        public static void InitStats(StatsService service)
        {
            // This is the only one of the five stats with a cost of zero; the rest cost 1000.
            service.AddStat(new Stat(service, "Highest Level Reached", "NomManHighestLevel")
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 2,
                SilverValue = 4,
                GoldValue = 6, 
                Description = new string[] { "The highest level reached in Nom-Man." },
                VisibleLevels = new List<string> { "nomman" }
            });

            service.AddStat(new Stat(service, "Number of Coins Nom'd", "NomManDotsEaten")
            {
                Cost = 1000,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 100,
                SilverValue = 1000,
                GoldValue = 10000,
                Description = new string[] { "The total number of coins nom'd by Nom-Man." },
                VisibleLevels = new List<string> { "nomman" }
            });

            service.AddStat(new Stat(service, "Number of Diamonds Nom'd", "NomManEnergizersEaten")
            {
                Cost = 1000,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 10,
                SilverValue = 100,
                GoldValue = 1000,
                Description = new string[] { "The total number of diamonds nom'd by Nom-Man." },
                VisibleLevels = new List<string> { "nomman" }
            });

            service.AddStat(new Stat(service, "Number of Squares Nom'd", "NomManGhostsEaten")
            {
                Cost = 1000,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 4,
                SilverValue = 8,
                GoldValue = 32,
                Description = new string[] { "The total number of squares nom'd by Nom-Man." },
                VisibleLevels = new List<string> { "nomman" }
            });

            service.AddStat(new Stat(service, "Upgrades Nom'd", "NomManBonusSymbolsEaten")
            {
                Cost = 1000,
                BronzeValue = 4,
                SilverValue = 8,
                GoldValue = 32,
                Description = new string[] { "The total number of upgrades nom'd by Nom-Man." },
                VisibleLevels = new List<string> { "nomman" }
            });
        }
    }
}
