/*
 * Interpolates doubles as from + (to - from) * progress, so 10 to 20 at progress 0.25 yields 12.5,
 * and progress outside 0 to 1 extrapolates.
 */
namespace MiveNix.Animation
{
    public class DoubleFromToAnimation : FromToAnimation<double>
    {
        #region Constructors

        public DoubleFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override double Lerp(double from, double to, float progress)
        {
            return from + (to - from) * progress;
        }

        #endregion
    }
}
