/*
 * Animates an XNA Rectangle by interpolating X, Y, Width and Height separately in float and
 * truncating each toward zero.
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Animation
{
    public class RectangleFromToAnimation : FromToAnimation<Rectangle>
    {
        #region Constructors

        public RectangleFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override Rectangle Lerp(Rectangle @from, Rectangle to, float progress)
        {
            // For example, X from 0 to 10 at progress 0.35 gives 3.5, stored as 3, and Width from
            // 100 to 50 at 0.5 gives 75.
            int x = (int)(from.X + (to.X - from.X)*progress);
            int y = (int)(from.Y + (to.Y - from.Y)*progress);
            int width = (int)(from.Width + (to.Width - from.Width)*progress);
            int height = (int)(from.Height + (to.Height - from.Height)*progress);

            return new Rectangle(x, y, width, height);
        }

        #endregion
    }
}
