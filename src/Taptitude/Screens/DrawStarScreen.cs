/*
 * Holds the one-star drawing level and a five-pointed star sprite. The screen scores a single
 * drawn star, shows the result and completes the level. StarSprite computes ten points alternating
 * between outer tips and inner corners whenever Radius is set, and keeps them cached. To draw, it
 * fills the star as five convex quads that meet at the centre. It then strokes a pentagram outline
 * through the tips.
 */
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using MiveNix.Util;
using System;

namespace Taptitude.Screens
{
    public class DrawStarScreen : DrawShapeScreen
    {
        public DrawStarScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {

        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            ScoreShape(ShapeType.Star, (score, shape) =>
            {
                ShowResult(score, shape, null);
                OnLevelComplete();
            });
        }
    }

    public class StarSprite : Sprite
    {
        private float _radius;
        /// <summary>
        /// Even indices are outer tips at Radius and odd indices are inner corners; all are zero
        /// until Radius is first set.
        /// </summary>
        private readonly Vector2[] _allVertices = new Vector2[10];
        /// <summary>
        /// Six entries so the last repeats the first and DrawLines closes the outline.
        /// </summary>
        private readonly List<Vector2> _outerVertices = new List<Vector2>(new Vector2[6]);
        /// <summary>
        /// Reused quad buffer (centre, inner corner, tip, inner corner) so DrawCore allocates
        /// nothing per frame.
        /// </summary>
        private readonly List<Vector2> _tempVertices = new List<Vector2>(new Vector2[4]);

        public StarSprite()
        {
            StrokeColor = Color.Transparent;
            StrokeThickness = 1f;
        }

        public float Radius
        {
            get { return _radius; }
            set { _radius = value; InvalidateVertices(); }
        }

        public Color StrokeColor { get; set; }
        public float StrokeThickness { get; set; }

        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            // Each quad starts at the centre, so each star arm becomes a convex piece even though
            // the whole star is concave.
            _tempVertices[0] = Vector2.Zero;
            var length = _allVertices.Length;

            for (int i = 0; i < 5; i++)
            {
                // Wraps backwards: for i = 0 this picks index 9, the inner corner before tip 0.
                _tempVertices[1] = _allVertices[(i * 2 - 1 + length) % length];
                _tempVertices[2] = _allVertices[i * 2];
                _tempVertices[3] = _allVertices[(i * 2 + 1) % length];

                context.DrawConvexPolygon(_tempVertices, Color, Color.Transparent, 0, false, ref transform);
            }

            context.DrawLines(_outerVertices, StrokeColor, StrokeThickness, ref transform);
        }

        private void InvalidateVertices()
        {
            for (int i = 0; i < 10; i++)
            {
                // Inner corners sit at Radius × (3 − √5)/2, about 0.382 × Radius, so a radius of
                // 100 gives inner corners at about 38.2.
                float r = i % 2 == 0 ? Radius : Radius * (3 - (float)Math.Sqrt(5)) / 2;
                // The ten points are 36 degrees apart, starting from −π/2.
                var angle = -MathHelper.PiOver2 + i * MathHelper.TwoPi / 10;

                _allVertices[i] = MathUtil.RotationToUnitVector(angle) * r;
            }

            for (int i = 0; i < 6; i++)
            {
                // Indices (i × 4) mod 10 give 0, 4, 8, 2, 6, 0, so the outline jumps to every
                // second tip and traces a pentagram back to its start.
                _outerVertices[i] = _allVertices[(i * 4) % _allVertices.Length];
            }
        }
    }
}
