using System.Collections.Generic;

namespace SelsaVik.Objects.Stats
{
    /// <summary>
    /// A base value kept within the base limits, plus named bonuses. A source sets its bonus under
    /// its own key, and setting 0 clears it.
    /// </summary>
    public abstract class StatBase
    {
        private int baseValue;
        private Dictionary<string, int> bonuses = new Dictionary<string, int>();

        protected StatBase(int baseValue)
        {
            Base = baseValue;
        }

        /// <summary>
        /// Writes are clamped to GetBaseMin..GetBaseMax.
        /// </summary>
        public int Base
        {
            get { return baseValue; }
            set { baseValue = MathExtensions.Clamp(value, GetBaseMin(), GetBaseMax()); }
        }

        /// <summary>
        /// Sum of all bonuses; can be negative.
        /// </summary>
        public int BonusTotal
        {
            get
            {
                int total = 0;
                foreach (int bonus in bonuses.Values)
                {
                    total += bonus;
                }
                return total;
            }
        }

        public void SetBonus(string key, int value)
        {
            if (value == 0)
            {
                bonuses.Remove(key);
            }
            else
            {
                bonuses[key] = value;
            }
        }

        protected abstract int GetBaseMin();
        protected abstract int GetBaseMax();
    }
}
