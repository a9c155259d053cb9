/*
 * Animates a Vector3 along a straight line with Vector3.Lerp, so (0,0,0) to (2,4,6) at progress
 * 0.5 gives (1,2,3).
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Animation
{
    public class Vector3FromToAnimation : FromToAnimation<Vector3>
    {
        #region Constructors

        public Vector3FromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override Vector3 Lerp(Vector3 from, Vector3 to, float progress)
        {
            return Vector3.Lerp(from, to, progress);
        }

        #endregion
    }
}
