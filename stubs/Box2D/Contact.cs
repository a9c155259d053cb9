// Stand-in for Box2D.XNA (not served by NuGet), written for this project: contacts, manifolds,
// the contact listener and the narrow phase (circles, convex polygons and edges), with only the
// members the game calls.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public interface IContactListener
    {
        void BeginContact(Contact contact);
        void EndContact(Contact contact);
        void PreSolve(Contact contact, ref Manifold oldManifold);
        void PostSolve(Contact contact, ref ContactImpulse impulse);
    }

    public struct FixedArray2<T>
    {
        private T _value0, _value1;

        public T this[int index]
        {
            get { return index == 0 ? _value0 : _value1; }
            set { if (index == 0) _value0 = value; else _value1 = value; }
        }
    }

    /// <summary>The touching points of two shapes, kept in world space here.</summary>
    public struct Manifold
    {
        public int _pointCount;
        internal Vector2 _normal;                 // from fixture A to fixture B
        internal FixedArray2<Vector2> _points;    // midway between the two surfaces
        internal FixedArray2<float> _separations; // negative when overlapping
    }

    public struct WorldManifold
    {
        public Vector2 _normal;
        public FixedArray2<Vector2> _points;
    }

    public struct ContactImpulse
    {
        public FixedArray2<float> normalImpulses;
        public FixedArray2<float> tangentImpulses;
    }

    public class ContactEdge
    {
        public Body Other;
        public Contact Contact;
        public ContactEdge Prev;
        public ContactEdge Next;
    }

    /// <summary>Two fixtures whose shapes touch; it lives from BeginContact to EndContact.</summary>
    public class Contact
    {
        internal Fixture _fixtureA, _fixtureB;
        internal Manifold _manifold;
        internal ContactEdge _nodeA = new ContactEdge(), _nodeB = new ContactEdge();
        internal ContactImpulse _impulse;
        internal FixedArray2<float> _velocityBias;
        internal bool _removed;

        internal Contact(Fixture a, Fixture b)
        {
            _fixtureA = a;
            _fixtureB = b;
        }

        public Fixture GetFixtureA() { return _fixtureA; }
        public Fixture GetFixtureB() { return _fixtureB; }

        public void GetManifold(out Manifold manifold) { manifold = _manifold; }

        public void GetWorldManifold(out WorldManifold worldManifold)
        {
            // The points are returned as the last Collide call stored them; Box2D instead rebuilds
            // world points from local manifold points and the bodies' current transforms.
            worldManifold = new WorldManifold { _normal = _manifold._normal, _points = _manifold._points };
        }
    }

    internal static class Collision
    {
        private static readonly Vector2[] s_vertsA = new Vector2[Settings.b2_maxPolygonVertices];
        private static readonly Vector2[] s_normsA = new Vector2[Settings.b2_maxPolygonVertices];
        private static readonly Vector2[] s_vertsB = new Vector2[Settings.b2_maxPolygonVertices];
        private static readonly Vector2[] s_normsB = new Vector2[Settings.b2_maxPolygonVertices];

        /// <summary>Fills the manifold of the two fixtures at their bodies' current transforms.</summary>
        public static void Collide(Fixture fa, Fixture fb, out Manifold m)
        {
            m = new Manifold();
            Shape a = fa._shape, b = fb._shape;
            ref Transform xa = ref fa._body._xf;
            ref Transform xb = ref fb._body._xf;
            int na = a.GetWorldPolygon(ref xa, s_vertsA, s_normsA);
            int nb = b.GetWorldPolygon(ref xb, s_vertsB, s_normsB);
            if (na == 0 && nb == 0)
            {
                var ca = (CircleShape)a; var cb = (CircleShape)b;
                CircleCircle(xa.Apply(ca._p), ca._radius, xb.Apply(cb._p), cb._radius, ref m);
            }
            else if (nb == 0)
            {
                var cb = (CircleShape)b;
                PolygonCircle(s_vertsA, s_normsA, na, xb.Apply(cb._p), cb._radius, ref m);
            }
            else if (na == 0)
            {
                var ca = (CircleShape)a;
                PolygonCircle(s_vertsB, s_normsB, nb, xa.Apply(ca._p), ca._radius, ref m);
                m._normal = -m._normal;
            }
            else
            {
                // Polygon and edge radii are never read here, so polygons touch only when they
                // actually meet; Box2D adds each polygon's radius and starts contact within that
                // margin.
                PolygonPolygon(s_vertsA, s_normsA, na, s_vertsB, s_normsB, nb, ref m);
            }
        }

        private static void AddPoint(ref Manifold m, Vector2 p, float separation)
        {
            m._points[m._pointCount] = p;
            m._separations[m._pointCount] = separation;
            m._pointCount++;
        }

        private static void CircleCircle(Vector2 ca, float ra, Vector2 cb, float rb, ref Manifold m)
        {
            Vector2 d = cb - ca;
            float dist = d.Length();
            if (dist > ra + rb) return;
            // Coincident centres give the normal (0, 1) here, where Box2D uses (1, 0).
            m._normal = dist > 1e-6f ? d / dist : Vector2.UnitY;
            AddPoint(ref m, 0.5f * (ca + ra * m._normal + cb - rb * m._normal), dist - ra - rb);
        }

        /// <summary>Normal points from the polygon to the circle.</summary>
        private static void PolygonCircle(Vector2[] v, Vector2[] n, int count, Vector2 c, float r, ref Manifold m)
        {
            int face = 0;
            float s = float.MinValue;
            for (int i = 0; i < count; i++)
            {
                float si = Vector2.Dot(n[i], c - v[i]);
                if (si > r) return;
                if (si > s) { s = si; face = i; }
            }
            Vector2 v1 = v[face], v2 = v[(face + 1) % count];
            Vector2 normal = n[face], surface;
            float separation = s - r;
            if (s > 1e-6f && Vector2.Dot(c - v1, v2 - v1) <= 0f)
            {
                if (!VertexRegion(v1, c, r, out normal, out separation)) return;
                surface = v1;
            }
            else if (s > 1e-6f && Vector2.Dot(c - v2, v1 - v2) <= 0f)
            {
                if (!VertexRegion(v2, c, r, out normal, out separation)) return;
                surface = v2;
            }
            else
            {
                surface = c - s * normal;
            }
            m._normal = normal;
            AddPoint(ref m, 0.5f * (surface + c - r * normal), separation);
        }

        private static bool VertexRegion(Vector2 vertex, Vector2 c, float r, out Vector2 normal, out float separation)
        {
            Vector2 d = c - vertex;
            float dist = d.Length();
            normal = dist > 1e-6f ? d / dist : Vector2.UnitY;
            separation = dist - r;
            return dist <= r;
        }

        /// <summary>Largest gap along A's face normals, and the face that gives it.</summary>
        private static float MaxSeparation(Vector2[] va, Vector2[] na, int ca, Vector2[] vb, int cb, out int edge)
        {
            edge = 0;
            float max = float.MinValue;
            for (int i = 0; i < ca; i++)
            {
                float min = float.MaxValue;
                for (int j = 0; j < cb; j++) min = Math.Min(min, Vector2.Dot(na[i], vb[j] - va[i]));
                if (min > max) { max = min; edge = i; }
            }
            return max;
        }

        /// <summary>Separating axis test, then the incident edge is clipped to the reference face.</summary>
        private static void PolygonPolygon(Vector2[] va, Vector2[] na, int ca, Vector2[] vb, Vector2[] nb, int cb, ref Manifold m)
        {
            float sepA = MaxSeparation(va, na, ca, vb, cb, out int edgeA);
            if (sepA > 0f) return;
            float sepB = MaxSeparation(vb, nb, cb, va, ca, out int edgeB);
            if (sepB > 0f) return;

            bool flip = sepB > 0.98f * sepA + 0.001f;
            Vector2[] rv = flip ? vb : va, rn = flip ? nb : na, iv = flip ? va : vb, inn = flip ? na : nb;
            int rc = flip ? cb : ca, ic = flip ? ca : cb, edge = flip ? edgeB : edgeA;
            Vector2 refNormal = rn[edge];

            int inc = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < ic; i++)
            {
                float d = Vector2.Dot(refNormal, inn[i]);
                if (d < minDot) { minDot = d; inc = i; }
            }
            Vector2 p0 = iv[inc], p1 = iv[(inc + 1) % ic];
            Vector2 r1 = rv[edge], r2 = rv[(edge + 1) % rc];
            Vector2 tangent = Vector2.Normalize(r2 - r1);

            if (!Clip(ref p0, ref p1, -tangent, -Vector2.Dot(tangent, r1))) return;
            if (!Clip(ref p0, ref p1, tangent, Vector2.Dot(tangent, r2))) return;

            m._normal = flip ? -refNormal : refNormal;
            foreach (Vector2 p in new[] { p0, p1 })
            {
                float sep = Vector2.Dot(refNormal, p - r1);
                if (sep <= 0f) AddPoint(ref m, p - 0.5f * sep * refNormal, sep);
            }
        }

        /// <summary>Keeps the part of segment p0-p1 where dot(normal, p) &lt;= offset.</summary>
        private static bool Clip(ref Vector2 p0, ref Vector2 p1, Vector2 normal, float offset)
        {
            float d0 = Vector2.Dot(normal, p0) - offset, d1 = Vector2.Dot(normal, p1) - offset;
            if (d0 > 0f && d1 > 0f) return false;
            if (d0 > 0f) p0 = p0 + d0 / (d0 - d1) * (p1 - p0);
            else if (d1 > 0f) p1 = p0 + d0 / (d0 - d1) * (p1 - p0);
            return true;
        }
    }
}
