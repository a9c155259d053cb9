using System;

namespace SelsaVik.Objects.Stats
{
    /// <summary>
    /// A value that is spent and refilled, such as hit points, up to a maximum worked out from
    /// other stats. Current reads within 0..Max unless the pool reads and writes elsewhere.
    /// </summary>
    public class PoolStat
    {
        private int current;
        private Func<int> getMax;
        private Func<int> getCurrent;
        private Action<int> setCurrent;

        public PoolStat(Func<int> getMax)
        {
            this.getMax = getMax;
        }

        /// <summary>
        /// A pool whose value lives elsewhere, such as experience in an ExperienceManager.
        /// </summary>
        public PoolStat(Func<int> getCurrent, Action<int> setCurrent, Func<int> getMax)
        {
            this.getCurrent = getCurrent;
            this.setCurrent = setCurrent;
            this.getMax = getMax;
        }

        public int Max { get { return getMax(); } }

        public int Current
        {
            get { return getCurrent != null ? getCurrent() : Math.Min(current, Max); }
            set
            {
                if (setCurrent != null)
                    setCurrent(value);
                else
                    current = MathExtensions.Clamp(value, 0, Max);
            }
        }

        /// <summary>
        /// Fills the pool: it reads as Max, even where Max grows afterwards.
        /// </summary>
        public void Refill()
        {
            current = int.MaxValue;
        }
    }
}
