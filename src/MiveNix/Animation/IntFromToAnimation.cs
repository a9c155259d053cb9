/*
 * Interpolates ints in float arithmetic and casts toward zero, so 0 to 5 at progress 0.5 gives
 * 2.5, stored as 2.
 */
namespace MiveNix.Animation
{
    public class IntFromToAnimation : FromToAnimation<int>
    {
        #region Constructors

        public IntFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override int Lerp(int from, int to, float progress)
        {
            return (int)(from + (to - from) * progress);
        }

        #endregion
    }
}
