/*
 * Records one touch stroke and measures it against target shapes. A single touch id owns the
 * stroke. Moves add a point only after more than MinMoveDistance of travel. On touch end, the
 * stroke is resampled at unit spacing and binned into a 15×15 grid over an 800×480 area for
 * nearest-point lookups, and no further touches are taken. The scoring code can then ask for the
 * centroid, radius statistics, distance along a ray, variance from a circle, or variance from a
 * shape outline. The outline measure resamples the outline at spacing 3 and averages each sample's
 * squared distance to the nearest stroke point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class TouchLineDrawing : Sprite
    {
        /// <summary>
        /// Serves both as the minimum move between kept points and as the half-width of the ray
        /// test in IsPointOnRay.
        /// </summary>
        private const float MinMoveDistance = 2;

        /// <summary>
        /// Null until ComputeNormalizedPoints runs on touch end; all the Compute… measurements read
        /// it.
        /// </summary>
        private List<Vector2> _normalizedPoints;
        /// <summary>
        /// One bucket per grid cell, indexed row-major as x + y × ShWidth.
        /// </summary>
        private List<Vector2>[] _spatialHash;
        /// <summary>
        /// −1 means no touch owns the stroke.
        /// </summary>
        private int _touchId = -1;
        public static int ShWidth = 15;
        public static int ShHeight = 15;

        private readonly Stopwatch _sw = new Stopwatch();

        public TouchLineDrawing()
        {
            Points = new List<Vector2>();
            ResetSpatialHash();
        }

        /// <summary>
        /// Each resampled point goes into the bucket GetHashIndex picks for it.
        /// </summary>
        private void AddPointsToSpatialHash()
        {
            int sx, sy;

            foreach (var p in _normalizedPoints)
            {
                var i = GetHashIndex(p, out sx, out sy);
                _spatialHash[i].Add(p);
            }
        }

        /// <summary>
        /// Searches only the 3×3 block of cells around sp, clamped at the grid edges. Cells are
        /// about 53 × 32 units, so stroke points further away than that are not seen. The result is
        /// a squared distance.
        /// </summary>
        private float ClosestSquareDistance(Vector2 sp)
        {
            bool found = false;
            float minDist = float.MaxValue;
            int sx, sy;
            GetHashIndex(sp, out sx, out sy);

            for (int y = Math.Max(0, sy - 1); y <= Math.Min(ShHeight - 1, sy + 1); y++)
            {
                for (int x = Math.Max(0, sx - 1); x <= Math.Min(ShWidth - 1, sx + 1); x++)
                {
                    var spatial = _spatialHash[x + y * ShWidth];
                    var c = spatial.Count;

                    for (int i = 0; i < c; i++)
                    {
                        var v = spatial[i];
                        var len2 = (v - sp).LengthSquared();

                        if (len2 < minDist)
                        {
                            found = true;
                            minDist = len2;
                        }
                    }
                }
            }

            if (found)
            {
                return minDist;
            }

            // With no stroke point nearby, the result is a fixed (3360/15)² = 224² = 50176.
            return (float)Math.Pow(3360f / ShHeight, 2);
        }

        public float ComputeAverageRadius(Vector2 center)
        {
            // Mean distance of the resampled points from center; for example, distances 8 and 12
            // give 10.
            return _normalizedPoints.Sum(p => (p - center).Length()) / _normalizedPoints.Count;
        }

        public Vector2 ComputeCentroid()
        {
            // Mean of the resampled points; resampling keeps the first raw point, so the list is
            // not empty after a touch end.
            return _normalizedPoints.Aggregate((a, b) => (a + b)) / _normalizedPoints.Count;
        }

        public float ComputeDistanceAlongRay(Vector2 rayPoint, Vector2 rayDirection)
        {
            // A ray that meets no traced point, as through the gap of an open stroke, gives the
            // distance to the nearest point instead.
            return _normalizedPoints.Where(p => IsPointOnRay(p, rayPoint, rayDirection)).Select(p => (p - rayPoint).Length()).DefaultIfEmpty(ComputeMinRadius(rayPoint)).Min();
        }

        public float ComputeMaxRadius(Vector2 center)
        {
            // Largest distance from center to any resampled point.
            return _normalizedPoints.Max(p => (p - center).Length());
        }

        /// <summary>
        /// Keeps the farthest distance among points whose direction from center lies between the
        /// two angles by MathUtil.BetweenRotation; if no point qualifies, the result is 0.
        /// </summary>
        internal float ComputeMaxRadiusBetweenAngles(Vector2 center, float minAngle, float maxAngle)
        {
            float max = 0f;
            for (int i = 0; i < _normalizedPoints.Count; i++)
            {
                var p = _normalizedPoints[i];
                var diff = p - center;
                var len = diff.Length();
                var dir = diff / len;
                var rot = MathUtil.UnitVectorToRotation(dir);

                if (MathUtil.BetweenRotation(rot, minAngle, maxAngle))
                {
                    if (len > max)
                    {
                        max = len;
                    }
                }
            }
            return max;
        }

        public float ComputeMinRadius(Vector2 center)
        {
            // Smallest distance from center to any resampled point; it also serves as the fallback
            // of ComputeDistanceAlongRay.
            return _normalizedPoints.Min(p => (p - center).Length());
        }

        public void ComputeNormalizedPoints()
        {
            // Spacing 1 makes point density even, so slow and fast parts of the stroke weigh the
            // same in the averages.
            _normalizedPoints = SegmentShape(Points, 1);
            AddPointsToSpatialHash();
        }

        /// <summary>
        /// Resamples the target outline at spacing 3 and averages each sample's squared distance to
        /// the nearest stroke point; lower means a closer match. If every sample lies 2 units from
        /// the stroke, the result is 4.
        /// </summary>
        public float ComputeShapeVariance(List<Vector2> shape)
        {
            _sw.Reset();
            _sw.Start();
            var result = SegmentShape(shape, 3);

            var squared = result.Select(sp => ClosestSquareDistance(sp)).ToArray();
            var averageSquared = squared.Sum() / squared.Length;

            _sw.Stop();

            return averageSquared;
        }

        /// <summary>
        /// Mean squared gap between each point's distance from center and radius; with radius 10,
        /// points at distances 9 and 11 give (1 + 1)/2 = 1.
        /// </summary>
        public float ComputeVariance(Vector2 center, float radius)
        {
            return _normalizedPoints.Sum(p =>
            {
                var nd = p - center;
                var diff = nd.Length() - radius;
                return diff * ((p - center).Length() - radius);
            }) / _normalizedPoints.Count;
        }

        /// <summary>
        /// Draws the raw touch points, not the resampled ones, at width 5 before any children.
        /// </summary>
        protected override void DrawCore(DrawingContext context, ref Matrix global)
        {
            if (Points.Count > 0)
            {
                context.DrawLines(Points, Theme.CircleStrokeColor, 5f, ref global);
            }

            base.DrawCore(context, ref global);
        }

        /// <summary>
        /// Scales an 800×480 area onto the grid and clamps into range, so points outside it fall
        /// into edge cells. For example, (400, 240) gives x = 7 (7.5 truncated), y = 7 and index 7
        /// + 7 × 15 = 112.
        /// </summary>
        private static int GetHashIndex(Vector2 p, out int x, out int y)
        {
            x = Math.Max(0, Math.Min(ShWidth - 1, (int)(p.X / 800 * ShWidth)));
            y = Math.Max(0, Math.Min(ShHeight - 1, (int)(p.Y / 480 * ShHeight)));

            return x + y * ShWidth;
        }

        /// <summary>
        /// The dot product keeps points strictly ahead of rayPoint. The cross product equals the
        /// perpendicular distance × |rayDirection|, so this is a test for perpendicular distance
        /// under 2. For direction (1, 0), offset (5, 1.5) gives dot 5 and cross −1.5, so the point
        /// is on the ray.
        /// </summary>
        public bool IsPointOnRay(Vector2 point, Vector2 rayPoint, Vector2 rayDirection)
        {
            var offset = point - rayPoint;
            var temp = Vector2.Dot(offset, rayDirection);
            var side = offset.X * rayDirection.Y - offset.Y * rayDirection.X;
            return temp > 0 && Math.Abs(side) < MinMoveDistance * rayDirection.Length();
        }

        public void OnFreeDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            if (!IsComplete && _touchId != -1)
            {
                var dist = (position - Points[Points.Count - 1]).Length();
            }
        }

        /// <summary>
        /// Only the first touch is accepted; the stroke starts with its position, and true tells
        /// the caller the touch was taken.
        /// </summary>
        public bool OnTouchBegin(int id, Vector2 position)
        {
            if (!IsComplete && _touchId == -1)
            {
                _touchId = id;
                Points.Add(position);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the owning touch can end the stroke. Resampling and hashing happen here, before
        /// IsComplete is set. From then on all touch handlers return false.
        /// </summary>
        public bool OnTouchEnd(int id, Vector2 position)
        {
            if (!IsComplete && id == _touchId)
            {
                _touchId = -1;
                ComputeNormalizedPoints();

                IsComplete = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for other touches and for moves of 2 units or less from the last kept
        /// point, so small jitter adds no points.
        /// </summary>
        public bool OnTouchMove(int id, Vector2 position)
        {
            if (!IsComplete && id == _touchId)
            {
                if ((position - Points[Points.Count - 1]).Length() > MinMoveDistance)
                {
                    Points.Add(position);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Allocates one empty list for each of the ShWidth × ShHeight cells.
        /// </summary>
        private void ResetSpatialHash()
        {
            _spatialHash = new List<Vector2>[ShWidth * ShHeight];

            for (int i = 0; i < _spatialHash.Length; i++)
            {
                _spatialHash[i] = new List<Vector2>();
            }
        }

        /// <summary>
        /// Places samples along p1→p2, where initial is the distance still needed before the next
        /// sample. Then it recurses from each new sample with the full spacing. Spacing 1 on a
        /// segment of length 2.5 gives samples at 1 and 2, then returns 0.5 to carry into the next
        /// segment. Recursion depth equals the number of samples placed on the segment.
        /// </summary>
        private static float SegmentLine(float initial, float segmentLength, Vector2 p1, Vector2 p2, List<Vector2> list)
        {
            var diff = p2 - p1;
            var diffLength = diff.Length();

            if (diffLength < initial)
            {
                // The remaining distance carries over, so spacing stays even across the joints
                // between raw points.
                return initial - diffLength;
            }

            var samplePoint = p1 + diff * initial / diffLength;
            list.Add(samplePoint);

            return SegmentLine(segmentLength, segmentLength, samplePoint, p2, list);
        }

        /// <summary>
        /// Starts the output with the first raw point. The first pass goes from shape[0] to itself,
        /// has zero length and only passes the spacing on. The shape must hold at least one point.
        /// </summary>
        private static List<Vector2> SegmentShape(List<Vector2> shape, float segmentLength)
        {
            var list = new List<Vector2> { shape[0] };

            float seg = segmentLength;
            var prev = shape[0];

            int sc = shape.Count;
            for (int i = 0; i < sc; i++)
            {
                seg = SegmentLine(seg, segmentLength, prev, shape[i], list);

                if (seg <= 0)
                {
                    seg = segmentLength;
                }

                prev = shape[i];
            }
            return list;
        }

        /// <summary>
        /// Set once by OnTouchEnd; no shown code clears it, so each instance records one stroke.
        /// </summary>
        public bool IsComplete { get; private set; }

        /// <summary>
        /// Raw touch positions in the order they were accepted.
        /// </summary>
        public List<Vector2> Points { get; private set; }
    }
}
