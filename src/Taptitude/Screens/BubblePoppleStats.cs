using MiveNix.Util;
using Taptitude.Stats;

namespace Taptitude.Screens
{
    /// <summary>
    /// Bubble Popple's reports to the stats service. StatsService keeps a value only for a stat
    /// registered under the same key; others are discarded.
    /// </summary>
    public class BubblePoppleStats
    {
        public static void LevelReached(TaptitudeGame game, int level)
        {
            ServiceCache<StatsService>.Get(game).SetValueIfBetter("BubblePoppleHighestLevel", level);
        }

        public static void LevelComplete(TaptitudeGame game, int level, double score, double timeScore)
        {
            var service = ServiceCache<StatsService>.Get(game);
            service.SetValueIfBetter("BubblePoppleHighestLevelScore", score);
            service.AddStatValue("BubblePoppleSpeedBonusTotal", timeScore);
        }

        public static void ReportPopBonus(TaptitudeGame game, double bonus)
        {
            ServiceCache<StatsService>.Get(game).SetValueIfBetter("BubblePoppleHighestPopBonus", bonus);
        }

        public static void ReportDropBonus(TaptitudeGame game, int level, double dropped)
        {
            var service = ServiceCache<StatsService>.Get(game);
            service.SetValueIfBetter("BubblePoppleHighestDrop", dropped);
            service.AddStatValue("BubblePoppleDroppedTotal", dropped);
        }
    }
}
