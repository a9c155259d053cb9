/*
 * Animates a Vector2 along a straight line with Vector2.Lerp; Vector2Arc90Animation derives from
 * it to curve that path.
 */
using Microsoft.Xna.Framework;
using MiveNix.Util;

namespace MiveNix.Animation
{
    public class Vector2FromToAnimation : FromToAnimation<Vector2>
    {
        #region Constructors

        public Vector2FromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override Vector2 Lerp(Vector2 @from, Vector2 to, float progress)
        {
            return Vector2.Lerp(from, to, progress);
        }

        #endregion
    }
}
