using System;
using Microsoft.Xna.Framework;

namespace SelsaVik
{
    /// <summary>
    /// Extensions to the Microsoft.Xna.Framework.Rectangle class for simplicity of implementation.
    /// </summary>
    public static class RectangleExtensions
    {
        /// <summary>
        /// Calculates the signed depth of intersection between two rectangles.
        /// </summary>
        /// <param name="rectA">
        /// A <see cref="Rectangle"/>
        /// </param>
        /// <param name="rectB">
        /// A <see cref="Rectangle"/>
        /// </param>
        /// <returns>
        /// A <see cref="Vector2"/>, or zero if the rectangles do not intersect.
        /// </returns>
        public static Vector2 GetIntersectionDepth(this Rectangle rectA, Rectangle rectB)
        {
            // Calculate half sizes.
            float halfWidthA = rectA.Width / 2.0f;
            float halfHeightA = rectA.Height / 2.0f;
            float halfWidthB = rectB.Width / 2.0f;
            float halfHeightB = rectB.Height / 2.0f;

            // Calculate centers.
            Vector2 centerA = new Vector2(rectA.Left + halfWidthA, rectA.Top + halfHeightA);
            Vector2 centerB = new Vector2(rectB.Left + halfWidthB, rectB.Top + halfHeightB);

            // Calculate current and minimum-non-intersecting distances between centers.
            float distanceX = centerA.X - centerB.X;
            float distanceY = centerA.Y - centerB.Y;
            float minDistanceX = halfWidthA + halfWidthB;
            // Edges that only touch, where the distance equals the minimum, count as not
            // intersecting below.
            float minDistanceY = halfHeightA + halfHeightB;

            // If we are not intersecting at all, return (0, 0).
            if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
                return Vector2.Zero;

            // Calculate and return intersection depths.
            float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            // Example: A at (0,0,10,10) and B at (6,0,10,10) give distanceX -6 and depthX -10 + 6
            // = -4, so moving A 4 px left separates them. A distance of exactly 0 takes the
            // negative branch, giving -10 for Y here.
            float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;

            return new Vector2(depthX, depthY);
        }

        /// <summary>
        /// Gets the position of the center of the bottom edge of a rectangle.
        /// No pun intended.
        /// </summary>
        /// <param name="rect">
        /// A <see cref="Rectangle"/>
        /// </param>
        /// <returns>
        /// A <see cref="Vector2"/>
        /// </returns>
        public static Vector2 GetBottomCenter(this Rectangle rect)
        {
            // Bottom is the edge just past the last row. The half pixel on odd widths is kept.
            return new Vector2(rect.X + rect.Width / 2.0f, rect.Bottom);
        }

        public static Vector2 GetCenter(this Rectangle rect)
        {
            // Center uses integer division, so odd sizes round down, unlike GetBottomCenter.
            return new Vector2(rect.Center.X, rect.Center.Y);
        }
    }
}
