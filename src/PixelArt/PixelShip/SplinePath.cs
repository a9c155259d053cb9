/*
 * Models a path as a chain of Catmull-Rom cubic pieces through control points, where the first and
 * last points only shape the ends, so n points give n - 3 pieces. Every lookup maps a global
 * percentage in [0, 1] to a piece index i and a local t in [0, 1], then evaluates a cubic or its
 * derivative on points[i - 1] through points[i + 2]. GetEvenPoints samples the whole curve into an
 * array, and PercentToAdd turns a speed into a percentage step for advancing along it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PixelArt.PixelShip
{
    public class SplinePath : Path
    {
        private Vector2[] points;

        public SplinePath(Vector2[] points) { 
            this.points = points; 
        }

        /// <summary>
        /// Measures the length as the sum of 800 chords between samples at i / 800, then takes
        /// ceil(length / stepSize) samples at equal percentage steps, so spacing equals stepSize
        /// only where the curve moves at constant speed. Example: length 100 and stepSize 10 give
        /// 10 points at 0, 0.1, ... 0.9.
        /// </summary>
        public Vector2[] GetEvenPoints(float stepSize) {
            float length = 0;
            Vector2? last = null;
            for (int i = 0; i < 800; i++) {
                Vector2 current = GetCatmullRomLocation(i / 800.0f);
                if (last.HasValue) {
                    length += Vector2.Distance(last.Value, current);
                }
                last = current;
            }
            int totalPoints = (int)Math.Ceiling(length / stepSize);
            Vector2[] points = new Vector2[totalPoints];
            // From here stepSize is a fraction of the percentage range, not a distance.
            stepSize /= length;
            for (int i = 0; i < totalPoints; i++) {
                float percent = (float)Math.Min(i * stepSize, 1);
                points[i] = GetCatmullRomLocation(percent);
            }
            return points;
        }

        /// <summary>
        /// The global percentage is (piece + t) / numCurves, so position moves |dP/dt| * numCurves
        /// per unit of percentage; dividing speed * elapsed by that gives the step. Example: 2
        /// pieces, |dP/dt| 50, speed 100 and elapsed 0.5 give 50 / 100 = 0.5.
        /// </summary>
        public float PercentToAdd(float percentage, float speed, float elapsed) {
            Vector2 derivative = GetCatmullRomDerivative(percentage);
            float length = (float)Math.Sqrt(derivative.X * derivative.X + derivative.Y * derivative.Y);
            int numCurves = points.Length - 3;
            return elapsed * speed / (length * numCurves);
        }
        public Vector2 GetCatmullRomLocation(float percentage) {
            // The strict > leaves exactly seg in the current piece, so 1 lands at t = 1 of the
            // last piece. Example: 5 points give seg 0.5, and 0.7 becomes i = 2, t = 0.2 / 0.5 =
            // 0.4.
            float seg = 1.0f / (points.Length - 3);
            int i = 1;
            while (percentage > seg) {
                percentage -= seg;
                i++;
            }

            percentage /= seg;

            Vector2 point = PointOnCurve(points[i - 1], points[i], points[i + 1], points[i + 2], percentage);
            return point;
        }

        /// <summary>
        /// Same piece lookup, but the tangent is with respect to local t, which PercentToAdd
        /// rescales.
        /// </summary>
        public Vector2 GetCatmullRomDerivative(float percentage) {
            int numPoints = points.Length - 3;
            float seg = 1.0f / numPoints;
            int i = 1;
            while (percentage > seg) {
                percentage -= seg;
                i++;
            }

            percentage /= seg;

            Vector2 derivative = DerivativeOnCurve(points[i - 1], points[i], points[i + 1], points[i + 2], percentage);
            return derivative;
        }

        /// <summary>
        /// Passes through p1 at t = 0 and p2 at t = 1 with end tangents (p2 - p0) / 2 and (p3 - p1)
        /// / 2, so neighbouring pieces meet with matching slope.
        /// </summary>
        private static Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t) {
            float t2 = t * t;
            float t3 = t2 * t;

            Vector2 point = new Vector2(0.5f * ((2.0f * p1.X) + (p2.X - p0.X) * t + (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * t2 + (3.0f * p1.X - p0.X - 3.0f * p2.X + p3.X) * t3),
                                 0.5f * ((2.0f * p1.Y) + (p2.Y - p0.Y) * t + (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * t2 + (3.0f * p1.Y - p0.Y - 3.0f * p2.Y + p3.Y) * t3));


            return point;
        }

        private static Vector2 DerivativeOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t) {
            float t2 = t * t;

            Vector2 point = new Vector2(0.5f * ((p2.X - p0.X) + (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * 2.0f * t + (3.0f * p1.X - p0.X - 3.0f * p2.X + p3.X) * 3.0f * t2),
                                 0.5f * ((p2.Y - p0.Y) + (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * 2.0f * t + (3.0f * p1.Y - p0.Y - 3.0f * p2.Y + p3.Y) * 3.0f * t2));

            return point;
        }


        /// <summary>
        /// Same piece lookup with cubic_interpolate per axis, which also hits points[i] and
        /// points[i + 1] but starts with slope y2 - y0, twice the Catmull-Rom tangent.
        /// </summary>
        public Vector2 GetCubicLocation(float percentage) {
            float seg = 1.0f / (points.Length - 3);
            int i = 1;
            while (percentage > seg) {
                percentage -= seg;
                i++;
            }

            percentage /= seg;
            float xPos = cubic_interpolate(points[i - 1].X, points[i].X, points[i + 1].X, points[i + 2].X, percentage);
            float yPos = cubic_interpolate(points[i - 1].Y, points[i].Y, points[i + 1].Y, points[i + 2].Y, percentage);

            return new Vector2(xPos, yPos);

        }

        private static float cubic_interpolate(float y0, float y1, float y2, float y3, float mu) {
            float a, b, c, d;
            float mu2 = mu * mu;

            a = y3 - y2 - y0 + y1;
            b = y0 - y1 - a;
            c = y2 - y0;
            d = y1;

            return a * mu * mu2 + b * mu2 + c * mu + d;
        }
    }
}
