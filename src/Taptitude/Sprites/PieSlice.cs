/*
 * Builds a wedge-shaped polygon whose angular width is Ratio of a full turn, symmetric about the
 * rotation-zero direction, and rebuilds its outline each time Radius is set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class PieSlice : ConvexPolygonSprite
    {
        private float _radius;
        private List<Vector2> _verticesScratch = new List<Vector2>();
        public PieSlice(float ratio)
        {
            Ratio = ratio;
            IsSelectable = true;
        }

        public Color SelectedColor { get; set; }
        public float Ratio { get; protected set; }
        public bool IsSelectable { get; set; }
        public float Radius { get { return _radius; } set { _radius = value; SetVertices(); } }

        /// <summary>
        /// The outline runs center, five points from -π·Ratio to 0, five from 0 to +π·Ratio, then
        /// center again. Ratio 0.25 gives a 90° wedge with a point every 11.25°, and the 0° point
        /// appears twice.
        /// </summary>
        private void SetVertices()
        {
            _verticesScratch.Clear();
            _verticesScratch.Add(Vector2.Zero);
            const int steps = 4;
            for (int i = steps; i >= 0; i--)
                _verticesScratch.Add(Radius * MathUtil.RotationToUnitVector(-(i / (float) steps)*MathHelper.TwoPi*Ratio/2));
            for (int i = 0; i <= steps; i++)
                _verticesScratch.Add(Radius * MathUtil.RotationToUnitVector((i / (float)steps) * MathHelper.TwoPi * Ratio / 2));
            _verticesScratch.Add(Vector2.Zero);

            Vertices = _verticesScratch;
        }
    }
}
