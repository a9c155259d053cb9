using System;

namespace SelsaVik.Objects.Stats
{
    /// <summary>
    /// The stats of one creature: six fixed stats (0 to 12 before bonuses), hit points and skill
    /// points whose maxima grow with level, and experience. Setting Level, or levelling up through
    /// experience, refills hit and skill points.
    /// </summary>
    public class Statistics : ILevelable
    {
        private ExperienceManager experience;

        public FixedStat Defense = new FixedStat(4);
        public FixedStat Intellect = new FixedStat(4);
        public FixedStat Luck = new FixedStat(2);
        public FixedStat Speed = new FixedStat(5);
        public FixedStat Strength = new FixedStat(4);
        public FixedStat Vitality = new FixedStat(4);

        public PoolStat HitPoints { get; private set; }
        public PoolStat SkillPoints { get; private set; }
        /// <summary>
        /// Current is the experience gained toward the next level and Max the amount needed for it.
        /// </summary>
        public PoolStat ExperiencePoints { get; private set; }

        public Statistics(Mobile owner)
        {
            experience = new ExperienceManager(this);
            // Level 1 with Vitality 4 gives 16 hit points; each level adds Vitality + 2.
            HitPoints = new PoolStat(() => 10 + Level * (Vitality.Current + 2));
            // Level 1 with Intellect 4 gives 9 skill points; each level adds Intellect.
            SkillPoints = new PoolStat(() => 5 + Level * Intellect.Current);
            ExperiencePoints = new PoolStat(() => experience.Experience, v => experience.Experience = v, () => experience.ExperienceToLevel);
            HitPoints.Refill();
            SkillPoints.Refill();
        }

        public int Level
        {
            get { return experience.ExperienceLevel; }
            set { experience.ExperienceLevel = value; }
        }

        int ILevelable.Experience
        {
            get { return experience.Experience; }
            set { experience.Experience = value; }
        }

        int ILevelable.ExperienceToLevel
        {
            get { return experience.ExperienceToLevel; }
        }

        /// <summary>
        /// Called by the experience manager whenever the level is set or gained: hit and skill
        /// points are refilled, to the new maxima once the level has gone up.
        /// </summary>
        public void OnLevelChanged(int amount)
        {
            HitPoints.Refill();
            SkillPoints.Refill();
        }

        /// <summary>
        /// Power (Strength for weapons, Intellect for spells) plus the attacker's level, rolled
        /// between half and full, plus up to Luck, less the target's Defense. Zero or less is a
        /// miss.
        /// </summary>
        public static int CalculateDamage(Mobile attacker, int power, Mobile target)
        {
            Random random = Rng.Random;
            int attack = power + attacker.Statistics.Level;
            int roll = random.Next(attack / 2, attack + 1) + random.Next(attacker.Statistics.Luck.Current + 1);
            return Math.Max(0, roll - target.Statistics.Defense.Current);
        }

        /// <summary>
        /// Five times the enemy's level squared, divided by the hero's level: a level 1 hero gets 5
        /// from a level 1 enemy.
        /// </summary>
        public int GetExperienceFromEnemy(Mobile player, Mobile enemy)
        {
            int enemyLevel = enemy.Statistics.Level;
            return Math.Max(1, 5 * enemyLevel * enemyLevel / Math.Max(1, player.Statistics.Level));
        }
    }
}
