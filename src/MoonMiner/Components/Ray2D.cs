using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using XnaEngine.Components;

using MiveNix.Util;

namespace MoonMiner.Components
{
    /// <summary>
    /// Ray casting helpers used to find the nearest impassable block along a segment in room
    /// coordinates.
    /// </summary>
    public struct Ray2D
    {
        public struct Intersection
        {
            public Entity Entity;
            public Vector2 Start;
            public Vector2 End;
            public float Distance;
        }

        /// <summary>
        /// Returns the closest impassable hit between start and end; if nothing is hit, End stays
        /// at end, Entity stays null and Distance is the full segment length. The list is filled by
        /// the grid query and is not cleared here, so callers should pass an empty list.
        /// </summary>
        public static Intersection GetIntersection(Vector2 start, Vector2 end, Entity room, List<Entity> list)
        {
            Ray2D.Intersection intersection = new Intersection();
            intersection.Start = start;
            intersection.End = end;

            // Distance starts as the full length so a miss still reports how far the ray went.
            Vector2 diff = end - start;
            intersection.Distance = diff.Length();

            // Only items inside the segment's axis-aligned box are tested. A perfectly horizontal
            // or vertical ray gives a zero-width or zero-height rectangle, and the casts truncate
            // toward zero.
            room.GetComponent<ItemGrid>().GetItems<Digable>(
                new Rectangle((int) Math.Min(start.X, end.X), (int) Math.Min(start.Y, end.Y),
                              (int) Math.Abs(start.X - end.X), (int) Math.Abs(start.Y - end.Y)), list);

            foreach (Entity t in list)
            {
                // Blocks that contain the ray's origin are skipped, so a ray cast from inside a
                // block never hits that block.
                if (t.GetComponent<BoundingBox>().Bounds.Contains((int)start.X, (int)start.Y))
                {
                    continue;
                }

                // Each of the four box edges is tested in turn against the segment.
                if (t.GetComponent<Collidable>().Type == Collidable.CollisionType.Impassable)
                {
                    BoundingBox bb = t.GetComponent<BoundingBox>();

                    Vector2? intersect = GetIntersection(start, end, bb.Bounds.GetTopLeft(), bb.Bounds.GetBottomLeft());
                    if (intersect != null)
                    {
                        // Squared lengths are compared to avoid a square root, and the real length
                        // is only computed for a closer hit.
                        if ((start - intersect.Value).LengthSquared() < (start - intersection.End).LengthSquared())
                        {
                            // Shortening end after each hit shrinks the segment, so later edges
                            // only register if they are nearer still.
                            intersection.End = end = intersect.Value;
                            intersection.Entity = t;
                            intersection.Distance = (start - intersect.Value).Length();
                        }
                    }

                    intersect = GetIntersection(start, end, bb.Bounds.GetBottomLeft(), bb.Bounds.GetBottomRight());
                    if (intersect != null)
                    {
                        if ((start - intersect.Value).LengthSquared() < (start - intersection.End).LengthSquared())
                        {
                            intersection.End = end = intersect.Value;
                            intersection.Entity = t;
                            intersection.Distance = (start - intersect.Value).Length();
                        }
                    }

                    intersect = GetIntersection(start, end, bb.Bounds.GetBottomRight(), bb.Bounds.GetTopRight());
                    if (intersect != null)
                    {
                        if ((start - intersect.Value).LengthSquared() < (start - intersection.End).LengthSquared())
                        {
                            intersection.End = end = intersect.Value;
                            intersection.Entity = t;
                            intersection.Distance = (start - intersect.Value).Length();
                        }
                    }

                    intersect = GetIntersection(start, end, bb.Bounds.GetTopRight(), bb.Bounds.GetTopLeft());
                    if (intersect != null)
                    {
                        if ((start - intersect.Value).LengthSquared() < (start - intersection.End).LengthSquared())
                        {
                            intersection.End = end = intersect.Value;
                            intersection.Entity = t;
                            intersection.Distance = (start - intersect.Value).Length();
                        }
                    }
                }
            }
            return intersection;
        }

        /// <summary>
        /// Segment–segment intersection: returns the crossing point of segment 1-2 with segment
        /// 3-4, or null. Both fractions must lie in [0, 1], so endpoints touching counts as a hit.
        /// </summary>
        public static Vector2? GetIntersection(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4)
        {
            Vector2 intersection = Vector2.Zero;
            bool result = false;

            // Denominator for ua and ub are the same, so store this calculation
            Single d =
            (point4.Y - point3.Y) * (point2.X - point1.X) - (point4.X - point3.X) * (point2.Y - point1.Y);

            // n_a and n_b are calculated as seperate values for readability
            Single n_a =
            (point4.X - point3.X) * (point1.Y - point3.Y) - (point4.Y - point3.Y) * (point1.X - point3.X);

            Single n_b =
            (point2.X - point1.X) * (point1.Y - point3.Y) - (point2.Y - point1.Y) * (point1.X - point3.X);

            // Make sure there is not a division by zero - this also indicates that
            // the lines are parallel.  
            // If n_a and n_b are both equal to zero the lines are on top of each 
            // other (coincidental).
            if (Math.Abs(d) <= 0.00001f)
            {
                // For collinear overlapping segments there is no single crossing point, so the
                // midpoint of the first segment is returned as the hit. This is not necessarily
                // the nearest point.
                if (Math.Abs(n_a) <= 0.00001f && Math.Abs(n_b) <= 0.00001f)
                {
                    result = true;
                    intersection = (point1 + point2) / 2;
                }
            }
            else
            {
                // Calculate the intermediate fractional point that the lines potentially intersect.	
                Single ua = n_a / d;
                Single ub = n_b / d;

                // The fractional point will be between 0 and 1 inclusive if the lines
                // intersect.  If the fractional calculation is larger than 1 the lines
                // would intersect only if extended beyond the end of the lines.  If the
                // fractional calculation is negative the lines would have to intersect
                // if extended rearward beyond the beginning of the line.

                if (ua >= 0.0f && ua <= 1.0f && ub >= 0.0f && ub <= 1.0f)
                {
                    // Calculate the point of intersection.
                    result = true;
                    // For example, from (0,0) to (10,0) with ua = 0.3, the hit is at (3,0).
                    intersection.X = point1.X + (ua * (point2.X - point1.X));
                    intersection.Y = point1.Y + (ua * (point2.Y - point1.Y));
                }
            }

            if (result)
            {
                return intersection;
            }
            else
            {
                return null;
            }
        }
    }
}
