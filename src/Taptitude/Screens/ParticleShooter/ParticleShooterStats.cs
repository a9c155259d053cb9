/*
 * Records Particle Shooter progress in the shared stats service and registers the four stats that
 * show it. The On... methods are called during play with a TaptitudeGame. Each one looks up the
 * StatsService through ServiceCache and then either adds to a running count or, for sectors, hands
 * over the level reached through SetValueIfBetter. InitStats must run against that service before
 * those keys are updated, because it creates the Stat entries they name. The sector value is
 * stored one above the cleared level index, so LevelToString can keep zero for "None" and print
 * every other value as a major-minor pair.
 */
using System.Collections.Generic;
using MiveNix.Util;
using Taptitude.Stats;
using MiveNix.Core;

namespace Taptitude.Screens.ParticleShooter
{
    public class ParticleShooterStats
    {
        /// <summary>
        /// These keys link the update methods to the Stat definitions in InitStats, so both places
        /// must use the same string.
        /// </summary>
        public static string BitsCollected = "ParticleShooterBitsCollected";
        public static string EnemiesDestroyed = "EnemiesDestroyed";
        public static string BossesDestroyed = "BossesDestroyed";
        public static string LevelCleared = "ParticlesShooterLevelCleared";

        public static void OnBitsCollected(TaptitudeGame game, int bits)
        {
            ServiceCache<StatsService>.Get(game).AddStatValue(BitsCollected, bits);
        }

        public static void OnEnemiesDestroyed(TaptitudeGame game, int enemies)
        {
            ServiceCache<StatsService>.Get(game).AddStatValue(EnemiesDestroyed, enemies);
        }

        public static void OnBossDestroyed(TaptitudeGame game)
        {
            ServiceCache<StatsService>.Get(game).AddStatValue(BossesDestroyed, 1);
        }

        public static void OnLevelCleared(TaptitudeGame game, int level)
        {
            // Stores level + 1. Clearing level index 0 saves 1, which LevelToString shows as
            // "1-1", and a stored 0 stays free for "None".
            ServiceCache<StatsService>.Get(game).SetValueIfBetter(LevelCleared, level + 1);
        }

        public static void InitStats(StatsService service)
        {
            service.AddStat(new Stat(service, "Ship Bits Absorbed", BitsCollected)
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                BronzeValue = 5000,
                SilverValue = 50000,
                GoldValue = 100000,
                Description = new string[] { "The number of ship bits you have absorbed."},
                VisibleLevels = new List<string>()
                {
                    "particleshooter"
                }
            });

            service.AddStat(new Stat(service, "Enemy Ships Destroyed", EnemiesDestroyed)
            {
                Cost = 0,
                ValueToTextConverter = Stat.CountConverter,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 10,
                SilverValue = 100,
                GoldValue = 1000,
                Description = new string[] { "The number of enemy ships you have destroyed." },
                VisibleLevels = new List<string>()
                {
                    "particleshooter"
                }
                
            });

            service.AddStat(new Stat(service, "Enemy Boss Ships Destroyed", BossesDestroyed)
            {
                Cost = 5000,
                ValueToTextConverter = Stat.CountConverter,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 1,
                SilverValue = 5,
                GoldValue = 10,
                Description = new string[] { "The number of boss ships you have destroyed." },
                VisibleLevels = new List<string>()
                {
                    "particleshooter"
                }
            });

            // Bronze, silver and gold are given as raw stored numbers, so through LevelToString 3,
            // 6 and 9 read as "1-3", "2-3" and "3-3".
            service.AddStat(new Stat(service, "Maximum Sector Cleared", LevelCleared.ToString())
            {
                Cost = 10000,
                ValueToTextConverter = LevelToString,
                DeltaValueToTextConverter = Stat.CountConverter,
                BronzeValue = 3,
                SilverValue = 6,
                GoldValue = 9,
                Description = new string[] { "The farthest level you have reached." },
                VisibleLevels = new List<string>()
                {
                    "particleshooter"
                }
            });
        }

        /// <summary>
        /// Turns a stored sector value into "major-minor" with three minor stages per major. For
        /// example, 5 becomes 4 after the decrement, major is 4 / 3 = 1 and minor is 4 - 3 = 1, so
        /// it prints "2-2".
        /// </summary>
        private static string LevelToString(double score)
        {
            if (score == 0)
            {
                return "None";
            }

            score--;
            int major = (int)(score / 3);
            int minor = (int)score - major * 3;
            return (major + 1) + "-" + (minor + 1);
        }
    }
}
