/*
 * Represents an axis-aligned 2D rectangle by its min and max corners, with Left/Top taken from min
 * and Right/Bottom from max. An empty rectangle is encoded as NaN corners. The merge operations
 * treat it as an identity, and Expand and Transform leave it untouched. The static helpers cover
 * merging, interpolation, inclusive intersection and containment tests, and splitting into
 * quadrants.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiveNix.Util {
    public struct BoundingRect
    {
        /// <summary>
        /// Every component is NaN. Test for it with IsEmpty, because NaN components make == false
        /// even for Empty == Empty.
        /// </summary>
        public static BoundingRect Empty = new BoundingRect(new Vector2(float.NaN), new Vector2 (float.NaN));

        private Vector2 min;
        private Vector2 max;

        public BoundingRect(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// Creates a zero-size rectangle. CreateMerged(br, pt) starts from one of these when br is
        /// empty.
        /// </summary>
        public BoundingRect(Vector2 point)
        {
            min = point;
            max = point;
        }

        /// <summary>
        /// Rectangle.Right and Bottom are X + Width and Y + Height, so the resulting size matches
        /// the rectangle's Width and Height.
        /// </summary>
        public BoundingRect(Rectangle rect)
        {
            min = new Vector2(rect.Left, rect.Top);
            max = new Vector2(rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Both corners are interpolated independently: progress 0 gives from and 1 gives to. If
        /// either input is empty, NaN carries into the result.
        /// </summary>
        public static BoundingRect Lerp(BoundingRect from, BoundingRect to, float progress) {
            return new BoundingRect(Vector2.Lerp(from.Min, to.Min, progress), Vector2.Lerp(from.Max, to.Max, progress));
        }

        public Vector2 Min {
            get { return min; } 
            set { min = value; }
        }
        public Vector2 Max {
            get { return max; } 
            set { max = value; }
        }

        public float Left {
            get { return min.X; }
        }
        public float Right {
            get { return max.X; }
        }
        public float Top {
            get { return min.Y; }
        }
        public float Bottom {
            get { return max.Y; }
        }

        public float Width {
            get { return max.X - min.X; }
            // The setter keeps min.X fixed and moves max.X. For example, with min.X = 2, setting
            // Width to 5 puts max.X at 7.
            set { max.X = min.X + value; }
        }
        public float Height {
            get { return max.Y - min.Y; }
            set { max.Y = min.Y + value; }
        }

        public Vector2 UpperRight { get { 
                return new Vector2 (max.X, min.Y);
            } 
        }
        public Vector2 LowerLeft { get { 
                return new Vector2 (min.X, max.Y);
            } 
        }

        /// <summary>
        /// For example, min (0,0) and max (10,4) give a center of (5,2).
        /// </summary>
        public Vector2 Center { get { 
                return (min + max) / 2;
            } 
        }
        public Vector2 Size { get { 
                return max - min;
            }
            set {
                max = min + value;
            }
        }

        /// <summary>
        /// A single NaN component is enough to count as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return float.IsNaN(min.X) ||
                       float.IsNaN(min.Y) ||
                       float.IsNaN(max.X) ||
                       float.IsNaN(max.Y);
            }
        }

        /// <summary>
        /// Each margin pushes its edge outward, and negative values pull it inward. For example,
        /// (0,0)-(10,10) expanded by (1,2,3,4) becomes (-1,-2)-(13,14).
        /// </summary>
        public void Expand(float left, float top, float right, float bottom)
        {
            if (IsEmpty)
            {
                return;
            }

            min.X -= left;
            min.Y -= top;

            max.X += right;
            max.Y += bottom;
        }

        public void Translate(Vector2 translation)
        {
            min += translation;
            max += translation;
        }

        /// <summary>
        /// An empty input acts as the identity, and when both inputs are empty the result is br2,
        /// which is still empty.
        /// </summary>
        public static BoundingRect CreateMerged(BoundingRect br1, BoundingRect br2)
        {
            if (br1.IsEmpty)
            {
                return br2;
            }
            else if (br2.IsEmpty)
            {
                return br1;
            }
            else
            {
                return new BoundingRect(Vector2.Min(br1.min, br2.min),
                                        Vector2.Max(br1.max, br2.max));
            }
        }
        public static BoundingRect CreateMerged(BoundingRect br, Vector2 pt)
        {
            if (br.IsEmpty)
            {
                return new BoundingRect(pt);
            }
            else
            {
                return new BoundingRect(Vector2.Min(br.min, pt),
                                        Vector2.Max(br.max, pt));
            }
        }

        /// <summary>
        /// The comparisons are inclusive, so rectangles that only share an edge count as
        /// intersecting; for example, a right edge of 10 against a left edge of 10 returns true.
        /// Any comparison involving NaN is false, so an empty rectangle never intersects.
        /// </summary>
        public static Boolean Intersect(BoundingRect eRect, BoundingRect e2Rect) {
            if (   (e2Rect.Left <= eRect.Right) 
                && (e2Rect.Right >= eRect.Left)
                && (e2Rect.Top <= eRect.Bottom) 
                && (e2Rect.Bottom >= eRect.Top)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The test is inclusive on all four edges, so a point lying exactly on the border is
        /// contained.
        /// </summary>
        public static bool ContainsPoint(BoundingRect rect, Vector2 point) {
            if ((rect.Left <= point.X && rect.Right >= point.X) 
                && (rect.Top <= point.Y && rect.Bottom >= point.Y))
                return true;
            return false;
        }

        /// <summary>
        /// Calculating World Space BoundingRect from Local Space BoundingRect
        /// </summary>
        /// <param name="transform">Transform matrix defining translation, rotation and scale of the Local Space BoundingRect</param>
        public void Transform(ref Matrix transform)
        {
            if (IsEmpty)
            {
                return;
            }

            // All four corners are transformed because a rotation can move any of them to an
            // extreme. The min and max of the results give the axis-aligned box around the rotated
            // shape. For example, (0,0)-(2,1) rotated by Pi/2 yields corners (0,0), (-1,0), (0,2)
            // and (-1,2), giving (-1,0)-(0,2).
            Vector2 LL = Vector2.Transform(Min, transform);
            Vector2 LR = Vector2.Transform(new Vector2(Min.X, Max.Y), transform);
            Vector2 UL = Vector2.Transform(new Vector2(Max.X, Min.Y), transform);
            Vector2 UR = Vector2.Transform(Max, transform);

            min = Vector2.Min(LL, Vector2.Min(LR, Vector2.Min(UL, UR)));
            max = Vector2.Max(LL, Vector2.Max(LR, Vector2.Max(UL, UR)));
        }
        /// <summary>
        /// An empty argument leaves this rectangle unchanged.
        /// </summary>
        public void MergeWith(ref BoundingRect boundingRect)
        {
            if (boundingRect.IsEmpty)
            {
                return;
            }
            Min = Vector2.Min(Min, boundingRect.Min);
            Max = Vector2.Max(Max, boundingRect.Max);
        }

        /// <summary>
        /// This compares both corners by exact float equality.
        /// </summary>
        public static bool operator ==(BoundingRect left, BoundingRect right)
        {
            return left.Min == right.Min && left.Max == right.Max;
        }
        public static bool operator !=(BoundingRect left, BoundingRect right)
        {
            return left.Min != right.Min || left.Max != right.Max;
        }

        /// <summary>
        /// Splits the rectangle at Center into four quadrants, returned in the order upper-left,
        /// upper-right, lower-right, lower-left. For example, (0,0)-(4,2) gives (0,0)-(2,1),
        /// (2,0)-(4,1), (2,1)-(4,2) and (0,1)-(2,2).
        /// </summary>
        public BoundingRect[] GetQuads() {
            var ul = new BoundingRect(min, Center);
            var ur = new BoundingRect(ul.UpperRight, new Vector2(Max.X, Center.Y));
            var lr = new BoundingRect(Center, max);
            var ll = new BoundingRect(ul.LowerLeft, lr.LowerLeft);
            return new[] { ul, ur, lr, ll };
        }
    }
}
