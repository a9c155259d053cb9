// Stand-in for Box2D.XNA (not served by NuGet), written for this project: the shapes
// (circle, convex polygon, edge), with only the members the game calls.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public static class Settings
    {
        public const int b2_maxPolygonVertices = 8;
    }

    public enum ShapeType { Unknown = -1, CircleShape, PolygonShape, EdgeShape }

    public abstract class Shape
    {
        public ShapeType ShapeType { get; internal set; }
        public float _radius;

        internal abstract Shape Clone();
        internal abstract void ComputeMass(float density, out float mass, out Vector2 center, out float inertia);
        /// <summary>Polygon and edge vertices and normals in world space; circles give none.</summary>
        internal virtual int GetWorldPolygon(ref Transform xf, Vector2[] verts, Vector2[] normals) { return 0; }
        internal abstract void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper);
    }

    public class CircleShape : Shape
    {
        public Vector2 _p;

        public CircleShape() { ShapeType = ShapeType.CircleShape; }

        internal override Shape Clone() { return new CircleShape { _p = _p, _radius = _radius }; }

        internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
        {
            mass = density * MathHelper.Pi * _radius * _radius;
            center = _p;
            inertia = mass * (0.5f * _radius * _radius + _p.LengthSquared());
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            Vector2 c = xf.Apply(_p), r = new Vector2(_radius);
            lower = c - r; upper = c + r;
        }
    }

    public class PolygonShape : Shape
    {
        public Vector2[] _vertices = new Vector2[Settings.b2_maxPolygonVertices];
        internal Vector2[] _normals = new Vector2[Settings.b2_maxPolygonVertices];
        public int _vertexCount;

        /// <summary>
        /// The radius stays 0 here; Box2D sets a polygon's radius to its polygon radius setting in
        /// the constructor.
        /// </summary>
        public PolygonShape() { ShapeType = ShapeType.PolygonShape; }

        /// <summary>A box of the given half-extents centred on the body origin.</summary>
        public void SetAsBox(float hx, float hy)
        {
            Set(new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) }, 4);
        }

        /// <summary>Takes a convex polygon given counter-clockwise.</summary>
        private void Set(Vector2[] vertices, int count)
        {
            _vertexCount = count;
            for (int i = 0; i < count; i++) _vertices[i] = vertices[i];
            for (int i = 0; i < count; i++)
            {
                Vector2 edge = _vertices[(i + 1) % count] - _vertices[i];
                _normals[i] = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
            }
        }

        internal override Shape Clone()
        {
            var p = new PolygonShape { _radius = _radius, _vertexCount = _vertexCount };
            Array.Copy(_vertices, p._vertices, _vertexCount);
            Array.Copy(_normals, p._normals, _vertexCount);
            return p;
        }

        internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
        {
            // Sums triangles fanned from the origin; inertia is about the body origin.
            float area = 0f, I = 0f;
            Vector2 c = Vector2.Zero;
            for (int i = 0; i < _vertexCount; i++)
            {
                Vector2 e1 = _vertices[i], e2 = _vertices[(i + 1) % _vertexCount];
                float d = MathUtils.Cross(e1, e2), triArea = 0.5f * d;
                area += triArea;
                c += triArea / 3f * (e1 + e2);
                float intx2 = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
                float inty2 = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
                I += (0.25f / 3f * d) * (intx2 + inty2);
            }
            mass = density * area;
            center = area != 0f ? c / area : Vector2.Zero;
            inertia = density * I;
        }

        internal override int GetWorldPolygon(ref Transform xf, Vector2[] verts, Vector2[] normals)
        {
            for (int i = 0; i < _vertexCount; i++)
            {
                verts[i] = xf.Apply(_vertices[i]);
                normals[i] = xf.Rotate(_normals[i]);
            }
            return _vertexCount;
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            // The box is the bare vertex bounds; Box2D widens a polygon's box by its radius on
            // every side.
            lower = upper = xf.Apply(_vertices[0]);
            for (int i = 1; i < _vertexCount; i++)
            {
                Vector2 v = xf.Apply(_vertices[i]);
                lower = Vector2.Min(lower, v); upper = Vector2.Max(upper, v);
            }
        }
    }

    /// <summary>A line segment; it collides as a two-sided polygon of two vertices and has no mass.</summary>
    public class EdgeShape : Shape
    {
        public Vector2 _vertex1, _vertex2;

        /// <summary>
        /// The radius stays 0 and ComputeAABB adds none; Box2D gives edges the polygon radius and
        /// widens their boxes by it.
        /// </summary>
        public EdgeShape() { ShapeType = ShapeType.EdgeShape; }

        public void Set(Vector2 v1, Vector2 v2) { _vertex1 = v1; _vertex2 = v2; }

        internal override Shape Clone() { return new EdgeShape { _vertex1 = _vertex1, _vertex2 = _vertex2, _radius = _radius }; }

        internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
        {
            mass = 0f; center = 0.5f * (_vertex1 + _vertex2); inertia = 0f;
        }

        internal override int GetWorldPolygon(ref Transform xf, Vector2[] verts, Vector2[] normals)
        {
            verts[0] = xf.Apply(_vertex1);
            verts[1] = xf.Apply(_vertex2);
            Vector2 e = verts[1] - verts[0];
            normals[0] = Vector2.Normalize(new Vector2(e.Y, -e.X));
            normals[1] = -normals[0];
            return 2;
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            Vector2 a = xf.Apply(_vertex1), b = xf.Apply(_vertex2);
            lower = Vector2.Min(a, b); upper = Vector2.Max(a, b);
        }
    }

    /// <summary>A position and a rotation.</summary>
    internal struct Transform
    {
        public Vector2 Position;
        public float Cos, Sin;

        public Transform(Vector2 position, float angle)
        {
            Position = position; Cos = (float)Math.Cos(angle); Sin = (float)Math.Sin(angle);
        }

        public Vector2 Rotate(Vector2 v) { return new Vector2(Cos * v.X - Sin * v.Y, Sin * v.X + Cos * v.Y); }
        public Vector2 Apply(Vector2 v) { return Position + Rotate(v); }
        public Vector2 InverseApply(Vector2 v)
        {
            Vector2 d = v - Position;
            return new Vector2(Cos * d.X + Sin * d.Y, -Sin * d.X + Cos * d.Y);
        }
    }

    internal static class MathUtils
    {
        public static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }
        public static Vector2 Cross(float s, Vector2 v) { return new Vector2(-s * v.Y, s * v.X); }
    }
}
