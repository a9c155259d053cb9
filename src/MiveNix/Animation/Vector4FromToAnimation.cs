/*
 * Animates a Vector4 componentwise with Vector4.Lerp, so (0,0,0,0) to (4,4,4,4) at progress 0.25
 * gives (1,1,1,1).
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Animation
{
    public class Vector4FromToAnimation : FromToAnimation<Vector4>
    {
        #region Constructors

        public Vector4FromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override Vector4 Lerp(Vector4 from, Vector4 to, float progress)
        {
            return Vector4.Lerp(from, to, progress);
        }

        #endregion
    }
}
