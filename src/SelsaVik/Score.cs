/*
 * Lists the kinds of statistic the game can count, grouped by hero, dungeon, monster, item and
 * faction. Score holds no state and only scopes the nested enum, so values are written as
 * Score.Type.MonstersKilled. The order of the members fixes their underlying integers, starting at
 * 0.
 */
using System;

namespace SelsaVik
{
    public class Score
    {
        #region Types

        public enum Type
        {
            // _ Hero Statistics _________________________________________
            HeroDeaths, HeroLevels,

            // _ Dungeon Statistics ______________________________________
            DungeonFloorsExplored, DungeonFloorsCleared, DungeonsCleared, DeepestDungeonFloorExplored,

            // _ Monster Statistics ______________________________________
            MonstersKilled, SlimesKilled, BatsKilled, ZombiesKilled, SkeletonsKilled, MinotaursKilled, DragonsKilled,

            // _ Items Statistics ________________________________________
            VelraRiaChestsOpened, LargeChestsOpened, ElixirsQuaffed, ScrollsRead,
            
            // _ Faction Statistics ______________________________________
            CreaturesSummoned, GoldElementalsSummoned, DragonsSummoned
        }
        #endregion
    }
}
