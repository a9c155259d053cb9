/*
 * A stat whose current value is its base plus bonuses, clamped to a total range that defaults to
 * the base range of 0 to 12.
 */
namespace SelsaVik.Objects.Stats
{
    public class FixedStat : StatBase
    {
        public int Current
        {
            get
            {
                // With Base 10 and BonusTotal 5, the sum 15 clamps to 12. A negative bonus total
                // that goes below 0 clamps to 0. Subclasses can widen the total range on its own
                // by overriding GetTotalMin or GetTotalMax.
                int tot = Base + BonusTotal;
                tot = MathExtensions.Clamp(tot, GetTotalMin(), GetTotalMax());
                return tot;
            }
        }

        protected virtual int GetTotalMin()
        {
            return GetBaseMin();
        }
        protected virtual int GetTotalMax()
        {
            return GetBaseMax();
        }

        protected override int GetBaseMax()
        {
            return 12;
        }

        protected override int GetBaseMin()
        {
            return 0;
        }

        public FixedStat(int baseValue)
            : base(baseValue)
        { }
    }
}
