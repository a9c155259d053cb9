using SelsaVik;
using SelsaVik.Objects;
using SelsaVik.Objects.Stats;
using Xunit;

namespace Tests.SelsaVik
{
    /// <summary>A creature's stats: experience and levels, fixed stats with bonuses, the pools they derive, turn energy.</summary>
    public class StatsTests
    {
        [Fact]
        public void ExperienceLevelsUpAtThresholdsHalfAgainTheLastAndRefillsThePools()
        {
            var stats = new Statistics(null);
            Assert.Equal(50, stats.ExperiencePoints.Max);
            stats.HitPoints.Current = 3;
            stats.ExperiencePoints.Current = 49;
            Assert.Equal(1, stats.Level);
            Assert.Equal(3, stats.HitPoints.Current);

            // 50 reaches level 2; the rest of a gain carries over, across several levels at once.
            stats.ExperiencePoints.Current += 1 + 75 + 10;
            Assert.Equal(3, stats.Level);
            Assert.Equal(10, stats.ExperiencePoints.Current);
            Assert.Equal(112, stats.ExperiencePoints.Max);
            Assert.Equal(10 + 3 * 6, stats.HitPoints.Current);
            Assert.Equal(stats.HitPoints.Max, stats.HitPoints.Current);
            Assert.Equal(5 + 3 * 4, stats.SkillPoints.Current);

            // A level set outright starts it afresh, with that level's threshold.
            stats.Level = 5;
            Assert.Equal(0, stats.ExperiencePoints.Current);
            Assert.Equal(253, stats.ExperiencePoints.Max);
            Assert.Equal(10 + 5 * 6, stats.HitPoints.Current);
        }

        [Fact]
        public void FixedStatsKeepToTheirLimitsAndPoolsFollowThem()
        {
            var stat = new FixedStat(4);
            stat.Base = 20;
            Assert.Equal(12, stat.Base);
            stat.Base = -3;
            Assert.Equal(0, stat.Base);

            // Bonuses add up by source, a source's new bonus replaces its old one, zero removes it,
            // and the total stays within 0..12.
            stat.Base = 4;
            stat.SetBonus("ring", 3);
            stat.SetBonus("hat", -1);
            Assert.Equal(6, stat.Current);
            stat.SetBonus("ring", 1);
            Assert.Equal(4, stat.Current);
            stat.SetBonus("hat", 0);
            stat.SetBonus("ring", 20);
            Assert.Equal(12, stat.Current);
            stat.SetBonus("ring", -20);
            Assert.Equal(0, stat.Current);

            // Worn items give their bonuses to the stats, and the pools derived from them follow.
            var mob = new Mobile();
            mob.Statistics.Level = 2;
            Assert.Equal(10 + 2 * 6, mob.Statistics.HitPoints.Max);
            mob.AddItemToInventory("neck", new Item(Item.ItemType.NeckAmuletVitality, null));
            mob.AddItemToInventory("body", new Item(Item.ItemType.ArmorPlate, null));
            Assert.Equal(10 + 2 * 7, mob.Statistics.HitPoints.Max);
            Assert.Equal(mob.Statistics.HitPoints.Max, mob.Statistics.HitPoints.Current);
            Assert.Equal(4 + 3, mob.Defense);
            Assert.Equal(5 - 2, mob.Speed);
            Assert.Equal(5 + 2 * 2, mob.Statistics.SkillPoints.Max);
            mob.Statistics.HitPoints.Current = 100;
            Assert.Equal(mob.Statistics.HitPoints.Max, mob.Statistics.HitPoints.Current);
            mob.Statistics.HitPoints.Current = -5;
            Assert.Equal(0, mob.Statistics.HitPoints.Current);

            mob.ClearInventory();
            Assert.Equal(10 + 2 * 6, mob.Statistics.HitPoints.Max);
            Assert.Equal(4, mob.Defense);
            Assert.Equal(5, mob.Speed);
        }

        private class Runner : ISpeed
        {
            public int Speed { get; set; }
        }

        /// <summary>Rounds of the level's turn loop: a creature with the energy acts and spends it, one without gains.</summary>
        private static int Actions(int speed, int rounds)
        {
            var energy = new Energy(new Runner { Speed = speed });
            int acted = 0;
            for (int i = 0; i < rounds; i++)
            {
                if (energy.HasEnergy)
                {
                    energy.Spend();
                    acted++;
                }
                else
                    energy.Gain();
            }
            return acted;
        }

        [Fact]
        public void FasterCreaturesActMoreOftenAndTheSlowestStillActs()
        {
            Assert.Equal(12, Actions(12, 24));
            Assert.Equal(8, Actions(6, 24));
            Assert.Equal(6, Actions(4, 24));
            Assert.Equal(1, Actions(0, 13));
        }
    }
}
