/*
 * Records moon-mining results under two stat keys and registers those stats with their tier
 * thresholds. The setters and InitStats use the same key constants, so values and stat definitions
 * stay linked only while both use these constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taptitude.Stats;
using MiveNix.Core;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class MoonMinerStats
    {
        /// <summary>
        /// Shared by SetMineScore and the first stat in InitStats, so renaming it separates stored
        /// scores from their stat.
        /// </summary>
        public const string MINE_SCORE = "MoonMinerMineScore";
        public const string DEPTH_RETURNED = "MoonMinerDepthReturned";

        public static void SetMineScore(TaptitudeGame game, long score)
        {
            var statSet = ServiceCache<StatsService>.Get(game);
            statSet.SetValueIfBetter(MINE_SCORE, score);
        }

        public static void SetDepthReturned(TaptitudeGame game, int depth)
        {
            var statSet = ServiceCache<StatsService>.Get(game);
            statSet.SetValueIfBetter(DEPTH_RETURNED, depth);
        }

        public static void InitStats(StatsService service)
        {
            // Thresholds grow tenfold per tier; a score of 150000 is at least SilverValue but
            // below GoldValue.
            service.AddStat(new Stat(service, "Score From One Mine", MINE_SCORE)
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 10000,
                SilverValue = 100000,
                GoldValue = 1000000,
                Description = new String[] { "Value of gems mined from a single moon." },
                VisibleLevels = new List<String>() {"moonminer"},
            });

            // These thresholds, from 250 up to 5000, use the same depth units that
            // SetDepthReturned receives.
            service.AddStat(new Stat(service, "Deepest Gem Collected", DEPTH_RETURNED)
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 250,
                SilverValue = 1000,
                GoldValue = 5000,
                Description = new String[] {"Deepest gem found, collected, and returned to the ship."},
                VisibleLevels = new List<String>(){"moonminer"},
            });
        }
    }
}
