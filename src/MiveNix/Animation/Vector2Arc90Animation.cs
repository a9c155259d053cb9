/*
 * Moves a Vector2 along a curved quarter-arc path. The X blend follows 1 - cos and the Y blend
 * follows sin of progress times pi/2, so Y moves quickly early and X late. IsBackwards swaps which
 * axis leads.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Util;

namespace MiveNix.Animation
{
    public class Vector2Arc90Animation : Vector2FromToAnimation
    {
        #region Constructors

        public Vector2Arc90Animation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override Vector2 Lerp(Vector2 @from, Vector2 to, float progress)
        {
            float angle = MathHelper.PiOver2*progress;

            // At progress 0.5 the angle is pi/4, giving an X factor of about 0.29 and a Y factor
            // of about 0.71; both factors reach 1 at progress 1.
            float speedX = 1f - (float) Math.Cos(angle);
            float speedY = (float) Math.Sin(angle);
            if (IsBackwards)
                MathUtil.Swap(ref speedX, ref speedY);


            float x = from.X + (to.X - from.X)*speedX;
            float y = from.Y + (to.Y - from.Y)*speedY;

            return new Vector2(x, y);
        }

        #endregion

        #region Properties

        public Boolean IsBackwards { get; set; }

        #endregion
    }
}
