/*
 * Builds a heart outline from two circular arcs plus a bottom tip, and splits it into halves that
 * ShapeNinjaSprite can cut apart. Setting Radius rebuilds both vertex arrays. Each array is filled
 * and stroked as its own convex half. The same pass fills the inherited Left, Right, Top, Bottom
 * and Vertices lists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class HeartSprite : ShapeNinjaSprite
    {
        /// <summary>
        /// 21 points each: the shared bottom tip plus 20 arc samples.
        /// </summary>
        public Vector2[] LeftVertices = new Vector2[21];
        public Vector2[] RightVertices = new Vector2[21];

        private float _radius;

        public HeartSprite()
        {
            StrokeColor = Color.Transparent;
            StrokeThickness = 1f;
        }

        public float Radius
        {
            get { return _radius; }
            set { _radius = value; InvalidateVertices(); }
        }

        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            context.DrawConvexPolygon(LeftVertices, Color, Color.Transparent, 0, false, ref transform);
            context.DrawConvexPolygon(RightVertices, Color, Color.Transparent, 0, false, ref transform);

            context.DrawLines(LeftVertices, StrokeColor, StrokeThickness, ref transform);
            context.DrawLines(RightVertices, StrokeColor, StrokeThickness, ref transform);
        }

        private void InvalidateVertices()
        {
            // Each lobe is a circle of radius Radius/2. Its centre has y = −Radius/2 + r = 0, so
            // Radius 100 puts the lobes at (−50, 0) and (50, 0), with the tip at (0, 100).
            float r = Radius / 2;
            // Each arc sweeps 5π/4 (225 degrees) in 19 equal steps, so 20 samples cover both ends.
            float sweep = MathHelper.Pi * 5 / 4;
            float rotStart = -sweep;
            var center = new Vector2(-r, -Radius / 2 + r);

            // The left half starts at the tip and then follows its arc, from −5π/4 up to angle 0.
            LeftVertices[0] = new Vector2(0, Radius);

            for (int i = 0; i < LeftVertices.Length - 1; i++)
            {
                var normalized = i / (float)(LeftVertices.Length - 2);
                var rot = rotStart + normalized * sweep;

                LeftVertices[i + 1] = center + MathUtil.RotationToUnitVector(rot) * r;
            }

            var rotStart2 = -MathHelper.Pi;
            var center2 = new Vector2(r, -Radius / 2 + r);

            // The right arc runs from −π to π/4, and the tip is added last, so the right half ends
            // where the left half begins.
            for (int i = 0; i < RightVertices.Length - 1; i++)
            {
                var normalized2 = i / (float)(RightVertices.Length - 2);
                var rot2 = rotStart2 + normalized2 * sweep;

                RightVertices[i] = center2 + MathUtil.RotationToUnitVector(rot2) * r;
            }

            RightVertices[RightVertices.Length - 1] = new Vector2(0, Radius);

            // Copies are handed out, so later edits to one piece's lists do not touch the arrays.
            Left = new List<Vector2>(LeftVertices);
            Right = new List<Vector2>(RightVertices);

            // The full outline is the left half followed by the right half without its first point
            // and the tip; the tip already opens the list.
            base.Vertices = new List<Vector2>(LeftVertices);

            for (int i = 1; i < RightVertices.Length - 1; i++)
            {
                Vertices.Add(RightVertices[i]);
            }

            // A horizontal cut reuses the left and right halves as its two pieces.
            Top = Left;
            Bottom = Right;
        }
    }
}
