/*
 * Keeps the latest points of a swipe, draws them as a tapered stroke, tests them against a shape
 * sprite's outline, and tracks the shapes hit in one combo. AddPoint feeds a rolling window of at
 * most five points. Draw and HitTest both walk consecutive pairs of points from that window, and
 * HitTest classifies a hit by the window's overall direction. AddCombo and ClearCombos manage the
 * combo list and its timer apart from the points.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    internal class SwipeData
    {
        /// <summary>
        /// Shapes added by AddCombo since the last ClearCombos, in hit order; exposed read-only
        /// through ComboList.
        /// </summary>
        List<ShapeNinjaSprite> _comboList = new List<ShapeNinjaSprite>();
        /// <summary>
        /// Rolling window of swipe points, oldest first, capped by AddPoint at c_pointCount + 1
        /// entries.
        /// </summary>
        List<Vector2> _points = new List<Vector2>();

        public SwipeData()
        {
            Color = Color.White;
        }

        /// <summary>
        /// AddPoint trims only when the list already holds more than this many points, so the
        /// window settles at five.
        /// </summary>
        const int c_pointCount = 4;

        public Color Color { get; set; }

        public void Draw(DrawingContext context)
        {
            float lineWidth = 8;
            int count = _points.Count;
            float midPoint = count / 2.0f;
            Vector2 lastPoint = Vector2.Zero;
            float lastRad = lineWidth;

            for (int i = 0; i < count; i++)
            {
                // The last point pairs with itself, so its segment collapses to one spot and every
                // step stamps a circle there.
                int nextIndex = i < count - 1 ? i + 1 : i;
                Vector2 currPoint = _points[i];
                Vector2 nextPoint = _points[nextIndex];

                float minRadius = 0.125f;

                // The radius rises from lineWidth * minRadius (1) to lineWidth (8) up to the
                // middle index, then falls. With five points midPoint is 2.5, so indices 0 to 4
                // get radii of 1, 3.8, 6.6, 6.6 and 3.8.
                float currRadius = i < midPoint 
                    ? MathHelper.Lerp(lineWidth * minRadius, lineWidth, i / midPoint)
                    : MathHelper.Lerp(lineWidth, lineWidth * minRadius, (i - midPoint) / (count - midPoint));

                float nextRadius = nextIndex < midPoint
                    ? MathHelper.Lerp(lineWidth * minRadius, lineWidth, nextIndex / midPoint)
                    : MathHelper.Lerp(lineWidth, lineWidth * minRadius, (nextIndex - midPoint) / (count - midPoint));

                const int c_steps = 8;

                // Each segment is split into eight steps. Every step stamps a circle at the
                // interpolated point and radius, and all but the last step join it to the next
                // with a line twice the radius wide.
                for (int j = 0; j < c_steps; j++)
                {
                    Vector2 p1 = Vector2.Lerp(currPoint, nextPoint, j / (float)c_steps);
                    Matrix localTransform = Matrix.CreateTranslation(new Vector3(p1.X, p1.Y, 0.0f));
                    float currStepRad = MathHelper.Lerp(currRadius, nextRadius, j / (float)c_steps);
                    context.DrawCircle(Vector2.Zero, currStepRad, Color, Color.Transparent, 0.0f, ref localTransform);

                    if (j < c_steps - 1)
                    {
                        Vector2 p2 = Vector2.Lerp(currPoint, nextPoint, (j + 1) / (float)c_steps);
                        Matrix identity = Matrix.Identity;
                        context.DrawLine(p1, p2, Color, currStepRad * 2.0f, ref identity);
                    }

                    // Holds the final step, at 7/8 of the segment, so the gap to the next point
                    // can be bridged below.
                    lastPoint = p1;
                    lastRad = currStepRad;
                }

                // The inner loop never draws a line from its final step, so this closes the gap to
                // the next point; it is skipped for the final point, which has no successor.
                if (i < count - 1)
                {
                    Matrix identity = Matrix.Identity;
                    context.DrawLine(lastPoint, nextPoint, Color, lastRad * 2.0f, ref identity);
                }
            }
        }

        public void AddPoint(Vector2 point)
        {
            // When the window already holds five points, the oldest is dropped before appending,
            // so the count never exceeds five.
            if (_points.Count > c_pointCount)
            {
                _points.RemoveAt(0);
            }

            _points.Add(point);
        }

        /// <summary>
        /// Crosses each consecutive pair of swipe points with each edge between consecutive sprite
        /// vertices, moved into world space by the sprite's local transform, and returns on the
        /// first crossing. Fewer than two points always gives None.
        /// </summary>
        public HitTestResult HitTest(ShapeNinjaSprite sprite)
        {
            HitTestResult result = HitTestResult.None;
            int count = _points.Count;
            if (count > 1)
            {
                int numSegments = sprite.Vertices.Count;
                Matrix local;
                sprite.GetLocalTransform(out local);

                // For bombs, testing starts at the second-to-last index, so only the newest
                // movement of the swipe can set one off; other shapes test the whole window.
                int startIndex = sprite.IsBomb ? count - 2 : 0;
                for (int i = startIndex; i < count; i++)
                {
                    int nextIndex = i < count - 1 ? i + 1 : i;
                    var point1 = _points[i];
                    var point2 = _points[nextIndex];

                    for (int j = 0; j < numSegments; j++)
                    {
                        if (j < numSegments - 1)
                        {
                            Vector2 point3 = Vector2.Transform(sprite.Vertices[j], local);
                            Vector2 point4 = Vector2.Transform(sprite.Vertices[j + 1], local);

                            if (Intersects(point1, point2, point3, point4))
                            {
                                Vector2 startPoint = _points[0];
                                Vector2 lastPoint = _points[count - 1];
                                // The hit is classified by the net move from oldest to newest
                                // point, not by the crossing segment. From (0,0) to (30,10), X
                                // dominates and gives Horizontal; equal magnitudes fall to
                                // Vertical.
                                Vector2 componentSpeed = lastPoint - startPoint;
                                if (Math.Abs(componentSpeed.X) > Math.Abs(componentSpeed.Y))
                                {
                                    result = HitTestResult.Horizontal;
                                }
                                else
                                {
                                    result = HitTestResult.Vertical;
                                }
                                return result;
                            }
                        }
                    }
                }
            }
            return result;
        }

        public TimeSpan ComboTime { get; set; }

        public IEnumerable<ShapeNinjaSprite> ComboList
        {
            get { return _comboList; }
        }

        /// <summary>
        /// Each added shape restarts ComboTime at 500 ms, and the return value is the combo length
        /// including this shape, e.g. 3 for the third hit since ClearCombos.
        /// </summary>
        public int AddCombo(ShapeNinjaSprite shape)
        {
            ComboTime = TimeSpan.FromMilliseconds(500);
            _comboList.Add(shape);
            return _comboList.Count;
        }

        public void ClearCombos()
        { 
            _comboList.Clear();
        }

        /// <summary>
        /// denom1/denom3 and denom2/denom3 are the fractions along point1→point2 and point3→point4
        /// where the lines meet, and a hit needs both in [0, 1]. For (0,0)-(2,2) against
        /// (0,2)-(2,0), denom1 = -4, denom2 = -4 and denom3 = -8, so both fractions are 0.5.
        /// </summary>
        bool Intersects(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4)
        {
            float denom1 = (point4.X - point3.X) * (point1.Y - point3.Y) - (point4.Y - point3.Y) * (point1.X - point3.X);
            float denom2 = (point2.X - point1.X) * (point1.Y - point3.Y) - (point2.Y - point1.Y) * (point1.X - point3.X);
            float denom3 = (point4.Y - point3.Y) * (point2.X - point1.X) - (point4.X - point3.X) * (point2.Y - point1.Y);

            bool result = false;

            // denom3 is the cross product of the two directions. Near zero the lines are parallel,
            // and the pair counts as a hit only when both numerators are near zero too, meaning
            // the lines are collinear.
            if (Math.Abs(denom3) <= 1e-5)
            {
                if (Math.Abs(denom1) <= 1e-5 && Math.Abs(denom2) <= 1e-5)
                {
                    result = true;
                }
            }
            else
            {
                denom1 = denom1 / denom3;
                denom2 = denom2 / denom3;
                if ((denom1 >= 0) && (denom1 <= 1) && (denom2 >= 0) && (denom2 <= 1))
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
