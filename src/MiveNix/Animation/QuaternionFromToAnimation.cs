/*
 * Animates a rotation with Quaternion.Lerp, a linear component blend rather than the spherical
 * path that Quaternion.Slerp takes.
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Animation
{
    public class QuaternionFromToAnimation : FromToAnimation<Quaternion>
    {
        #region Constructors

        public QuaternionFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override Quaternion Lerp(Quaternion @from, Quaternion to, float progress)
        {
            return Quaternion.Lerp(from, to, progress);
        }

        #endregion
    }
}
