using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using Taptitude.Storage;
using Taptitude.Upgrades;
using MiveNix.Util;
using Taptitude.Tutorials;
using System.Text;

namespace Taptitude.Stats
{
    public partial class StatsService : GameEngineComponent,IDataContext
    {
        #region members
        //this is the dictionary of stats. Each stat has an id so do not overlap id's
        public Dictionary<string, Stat> Stats { get; private set; }
        /// <summary>
        /// Keyed by each entry's SerializeName; a duplicate name throws when the entry is added.
        /// </summary>
        public Dictionary<string, LeaderboardStat> LeaderboardStats { get; private set; }
        public bool IsLoaded { get; private set; }
        public TaptitudeGame TaptitudeGame { get; private set; }

#if REPEAT_OF_StatsService_cs // StatDeltas is declared in StatsService.cs
        private Dictionary<Stat, double> StatDeltas { get; set; }
#endif
        #endregion

        /// <summary>
        /// Builds the stat tables: the completion stats computed from the game's counts, each
        /// game's own stat set, and World, Weekly and Realtime leaderboard stats for every level.
        /// </summary>
        private void InitStats()
        {
            Stats = new Dictionary<string, Stat>();
            LeaderboardStats = new Dictionary<string, LeaderboardStat>();

            // Shown on the main menu's stats page, with the text of each as its description.
            AddCompletionStat("Stars Collected", "StarsCompletion", StatCurrentStars, StatTotalStars);
            AddCompletionStat("Upgrades Purchased", "UpgradesCompletion", StatCurrentUpgrades, StatTotalUpgrades);
            AddCompletionStat("Recipes Unlocked", "RecipesCompletion", StatRecipesUnlocked, StatRecipeTotal);
            AddCompletionStat("Gold Badges Earned", "StatsCompletion", StatGoldBadges, StatPackCount);

            Taptitude.Screens.VelraRiaStats.InitStats(this);
            Taptitude.Screens.MoonMinerStats.InitStats(this);
            Taptitude.Screens.NomMan.NomManStats.InitStats(this);
            Taptitude.Screens.Isometric.IsometricStats.InitStats(this);
            Taptitude.Screens.Shooter.ShooterStats.InitStats(this);
            Taptitude.Screens.Voltage.VoltageStats.InitStats(this);
            Taptitude.Screens.ParticleShooter.ParticleShooterStats.InitStats(this);

            foreach (var level in TaptitudeGame.LevelManager.AllLevels)
            {
                foreach (LeaderboardStat.LeaderboardStatType type in new[] { LeaderboardStat.LeaderboardStatType.World, LeaderboardStat.LeaderboardStatType.Weekly, LeaderboardStat.LeaderboardStatType.Realtime })
                    AddLeaderboardStat(new LeaderboardStat(this, level.ID, type) { SortDirection = level.SortDirection });
            }
        }

        private void AddCompletionStat(string displayName, string serializeName, System.Func<double> current, System.Func<double> total)
        {
            AddStat(new CompletionStat(this, displayName, serializeName, current, total)
            {
                Cost = 0,
                // Value is the fraction done: a quarter, a half, and gold for all of the set.
                BronzeValue = 0.25,
                SilverValue = 0.5,
                GoldValue = 1,
                Description = new string[] { displayName + "." },
                VisibleLevels = new List<string>() { "taptitude" },
            });
        }

        //you'll want to make an add you can use to add new stats to the service easily
        public void AddStat(Stat stat)
        {
            // Dictionary.Add throws ArgumentException if another stat already uses this
            // SerializeName.
            Stats.Add(stat.SerializeName, stat);
        }

        private void AddLeaderboardStat(LeaderboardStat stat)
        {
            LeaderboardStats.Add(stat.SerializeName, stat);
        }

        private void DumpStatsDebug()
        {
            foreach (var stat in Stats.Values)
            {
                foreach (var level in stat.VisibleLevels) { }
                foreach (var description in stat.Description)
                { }
            }
        }

        private void DumpLeaderboardStatsDebug()
        {
            var stats = new StringBuilder();
            // Builds "name,direction;" pairs, for example "stars,Descending;", one per leaderboard
            // entry.
            foreach (var stat in LeaderboardStats.Values)
            {
                stats.AppendFormat("{0},{1};", stat.SerializeName, stat.SortDirection.ToString());
            }
        }

        #region Stat callback functions
        private double StatCurrentStars()
        {
            return TaptitudeGame.CurrentStars;
        }

        private double StatTotalStars()
        {
            return TaptitudeGame.TotalStars;
        }

        private double StatCurrentUpgrades()
        {
            return TaptitudeGame.CurrentUpgradeCount;
        }

        private double StatTotalUpgrades()
        {
            return TaptitudeGame.TotalUpgradeCount;
        }

        /// <summary>
        /// Only badges completed at the gold colour are counted here.
        /// </summary>
        private double StatGoldBadges()
        {
            return GetBadgeCompletionCount(Color.Gold);
        }

        private double StatPackCount()
        {
            // Counts every registered key but one; with 12 stats registered this returns 11.
            return Stats.Keys.Count - 1; //do not include StatPackCount itself in the count
        }

        private double StatRecipesUnlocked()
        {
            return TaptitudeGame.RecipesUnlocked;
        }

        private double StatRecipeTotal()
        {
            return TaptitudeGame.TotalRecipes;
        }
        #endregion
    }
}
