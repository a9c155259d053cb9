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
