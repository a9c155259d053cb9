/*
 * Builds the in-between pose for a from–to animation. The base animation supplies the progress,
 * and Lerp returns a new pose whose head offset and four limb angles each lie that fraction of the
 * way between the two poses.
 */
using Microsoft.Xna.Framework;
using MiveNix.Animation;

namespace Taptitude.Sprites
{
    /// <summary>
    /// Blends every offset and angle of a LittleDudePose from one pose to another.
    /// </summary>
    public class LittleDudePoseFromToAnimation : FromToAnimation<LittleDudePose>
    {
        public LittleDudePoseFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        /// <summary>
        /// Each member is a straight linear blend. For example, a left foot angle going from 0 to 1
        /// at progress 0.25 gives 0.25. Progress is used as given, with no clamping in this method.
        /// </summary>
        protected override LittleDudePose Lerp(LittleDudePose from, LittleDudePose to, float progress)
        {
            // A new pose is built on every call, and neither the from nor the to pose is assigned
            // to.
            return new LittleDudePose()
            {
                HeadOffset = Vector2.Lerp(from.HeadOffset, to.HeadOffset, progress),
                LeftFootAngle = MathHelper.Lerp(from.LeftFootAngle, to.LeftFootAngle, progress),
                RightFootAngle = MathHelper.Lerp(from.RightFootAngle, to.RightFootAngle, progress),
                LeftHandAngle = MathHelper.Lerp(from.LeftHandAngle, to.LeftHandAngle, progress),
                RightHandAngle = MathHelper.Lerp(from.RightHandAngle, to.RightHandAngle, progress),
            };
        }
    }
}
