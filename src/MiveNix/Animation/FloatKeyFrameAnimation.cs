/*
 * Supplies linear float blending between neighbouring key frames, so frames valued 2 and 6 at
 * local progress 0.5 give 4.
 */
namespace MiveNix.Animation
{
    public class FloatKeyFrameAnimation : KeyFrameAnimation<float>
    {
        #region Constructors

        public FloatKeyFrameAnimation(ClockManager manager) : base(manager)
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
