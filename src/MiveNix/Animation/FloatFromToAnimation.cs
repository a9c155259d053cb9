/*
 * Interpolates floats linearly, so from 0 to 8 at progress 0.75 gives 6, and progress beyond 1
 * overshoots past To.
 */
namespace MiveNix.Animation
{
    public class FloatFromToAnimation : FromToAnimation<float>
    {
        #region Constructors

        public FloatFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override float Lerp(float from, float to, float progress)
        {
            return from + (to - from) * progress;
        }

        #endregion
    }
}
