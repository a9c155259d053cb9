/*
 * Animates a BoundingRect between From and To, handing each tick's already transformed progress to
 * BoundingRect.Lerp.
 */
using MiveNix.Util;

namespace MiveNix.Animation
{
    public class BoundingRectFromToAnimation : FromToAnimation<BoundingRect>
    {
        #region Constructors

        public BoundingRectFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods
        
        protected override BoundingRect Lerp(BoundingRect from, BoundingRect to, float progress)
        {
            return BoundingRect.Lerp(from, to, progress);
        }

        #endregion
    }
}
