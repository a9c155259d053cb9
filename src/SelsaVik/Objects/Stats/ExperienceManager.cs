/*
 * Tracks experience points and an experience level for a wrapped ILevelable, forwarding every
 * level change to it. Points roll over into as many level-ups as they cover, and each level raises
 * the points needed by a factor of 1.5.
 */
using System;

namespace SelsaVik.Objects.Stats
{
    public class ExperienceManager : ILevelable, ILeveled
    {
        private const int baseXp2Lvl = 50;

        private ILevelable levelable;

        public ExperienceManager(ILevelable levelable)
        {
            this.levelable = levelable;
        }

        private int xp = 0;
        private int xpLevel = 1;
        private int xp2lvl = baseXp2Lvl;
        public int ExperienceLevel
        {
            get
            {
                return xpLevel;
            }
            set
            {
                int difference = value - xpLevel;
                xpLevel = value;
                xp = 0;
                // Setting the level directly clears the points and recomputes the threshold as 50
                // × 1.5^(level - 1), truncated. Level 3 gives 112. The signed difference is
                // reported, so lowering the level passes a negative amount.
                xp2lvl = (int)(baseXp2Lvl * Math.Pow(1.5, value - 1));
                OnLevelChanged(difference);
            }
        }
        public int Experience
        {
            get
            {
                return xp;
            }
            set
            {
                xp = value;
                // Overflow carries over. Starting at threshold 50 and assigning 130, the points go
                // to 80 at level 2 with threshold 75, then to 5 at level 3 with threshold 112,
                // with two +1 notifications. Each notification fires before xpLevel is
                // incremented.
                while (xp >= xp2lvl)
                {
                    OnLevelChanged(+1);
                    xp -= xp2lvl;
                    xpLevel++;
                    xp2lvl = (int)(1.5 * xp2lvl);
                }
            }
        }

        public virtual void OnLevelChanged(int amount)
        {
            this.levelable.OnLevelChanged(amount);
        }

        /// <summary>
        /// This is the total needed for the current level, not what remains; the remainder is
        /// ExperienceToLevel minus Experience.
        /// </summary>
        public int ExperienceToLevel
        {
            get
            {
                return xp2lvl;
            }
        }
    }
}
