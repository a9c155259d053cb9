using System;

namespace Algorithms
{
    /// <summary>
    /// Field of view by recursive shadowcasting: the eight octants around the viewer are scanned
    /// row by row outward, and an opaque cell shades the slopes behind it. Opaque cells that are
    /// seen are reported too, so walls facing the viewer show.
    /// </summary>
    public static class ShadowCaster
    {
        // Per octant, how a (column, row) offset maps onto x and y.
        private static readonly int[] xx = { 1, 0, 0, -1, -1, 0, 0, 1 };
        private static readonly int[] xy = { 0, 1, -1, 0, 0, -1, 1, 0 };
        private static readonly int[] yx = { 0, 1, 1, 0, 0, -1, -1, 0 };
        private static readonly int[] yy = { 1, 0, 0, 1, -1, 0, 0, -1 };

        /// <summary>
        /// Calls setFoV for the viewer's cell and for every cell within radius (squared distance up
        /// to radius squared) that a line from the viewer reaches without crossing an opaque cell.
        /// A cell may be reported more than once.
        /// </summary>
        public static void ComputeFieldOfViewWithShadowCasting(int x, int y, int radius, Func<int, int, bool> isOpaque, Action<int, int> setFoV)
        {
            setFoV(x, y);
            for (int octant = 0; octant < 8; octant++)
            {
                CastLight(x, y, 1, 1.0, 0.0, radius, octant, isOpaque, setFoV);
            }
        }

        /// <summary>
        /// Scans rows from row outward between the slopes start (high) and end (low).
        /// </summary>
        private static void CastLight(int cx, int cy, int row, double start, double end, int radius, int octant, Func<int, int, bool> isOpaque, Action<int, int> setFoV)
        {
            if (start < end)
            {
                return;
            }
            int radiusSquared = radius * radius;
            double newStart = 0.0;
            for (int distance = row; distance <= radius; distance++)
            {
                int dy = -distance;
                bool blocked = false;
                for (int dx = -distance; dx <= 0; dx++)
                {
                    // Slopes of the cell's two far corners.
                    double leftSlope = (dx - 0.5) / (dy + 0.5);
                    double rightSlope = (dx + 0.5) / (dy - 0.5);
                    if (start < rightSlope)
                    {
                        continue;
                    }
                    if (end > leftSlope)
                    {
                        break;
                    }

                    int mapX = cx + dx * xx[octant] + dy * xy[octant];
                    int mapY = cy + dx * yx[octant] + dy * yy[octant];
                    if (dx * dx + dy * dy <= radiusSquared)
                    {
                        setFoV(mapX, mapY);
                    }

                    bool opaque = isOpaque(mapX, mapY);
                    if (blocked)
                    {
                        if (opaque)
                        {
                            newStart = rightSlope;
                        }
                        else
                        {
                            blocked = false;
                            start = newStart;
                        }
                    }
                    else if (opaque && distance < radius)
                    {
                        // The rows beyond are lit only above this cell; go on scanning below it.
                        blocked = true;
                        CastLight(cx, cy, distance + 1, start, leftSlope, radius, octant, isOpaque, setFoV);
                        newStart = rightSlope;
                    }
                }
                if (blocked)
                {
                    break;
                }
            }
        }
    }
}
