/*
 * Draws an axis-aligned rectangle centred on the local origin as a four-vertex convex polygon. The
 * vertex list is kept in step with Width and Height each time either is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    /// <summary>
    /// 矩形スプライト。
    /// </summary>
    public class RectangleSprite : Sprite
    {
        private float _width;
        private float _height;
        /// <summary>
        /// The constructor adds exactly four entries, so InvalidateVertices can overwrite them by
        /// index.
        /// </summary>
        private IList<Vector2> _vertices = new List<Vector2>(4);

        /// <summary>縁の色。</summary>
        public Color StrokeColor { get; set; }

        /// <summary>縁の太さ。</summary>
        public float StrokeThickness { get; set; }

        public float Width
        {
            get
            {
                return _width;
            }

            set
            {
                _width = value;
                InvalidateVertices();
            }
        }

        public float Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
                InvalidateVertices();
            }
        }

        /// <summary>
        /// Rebuilds the corners in the order top-left, top-right, bottom-right, bottom-left. For
        /// example, Width 40 and Height 20 give (-20,-10), (20,-10), (20,10), (-20,10).
        /// </summary>
        private void InvalidateVertices()
        {
            _vertices[0] = new Vector2(-_width / 2, -_height / 2);
            _vertices[1] = new Vector2(_width / 2, -_height / 2);
            _vertices[2] = new Vector2( _width / 2,  _height / 2);
            _vertices[3] = new Vector2(-_width / 2,  _height / 2);
        }

        public RectangleSprite()
        {
            _vertices.Add(Vector2.Zero);
            _vertices.Add(Vector2.Zero);
            _vertices.Add(Vector2.Zero);
            _vertices.Add(Vector2.Zero);
            // The stroke is invisible by default; a thickness of 1 applies once a colour is set.
            this.StrokeColor = Color.Transparent;
            this.StrokeThickness = 1.0f;
        }

        #region 描画

        /// <summary>
        /// 描画処理。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="transform">変形行列</param>
        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            if (_vertices != null)
            {
                // The stroke is always drawn rounded here, unlike ConvexPolygonSprite, where
                // rounding is a property.
                context.DrawConvexPolygon(_vertices, this.Color, this.StrokeColor, this.StrokeThickness, true, ref transform);
            }
        }

        #endregion

        #region 境界矩形計算

        public override BoundingRect GetCoreBoundingRect()
        {
            return new BoundingRect(new Vector2(-_width / 2, -_height / 2), new Vector2(_width / 2, _height / 2));
        }

        public override void SetDestinationRect(BoundingRect dest)
        {
            // Position is the centre of dest because the vertices surround the origin. Rotation is
            // reset so the rectangle matches the axis-aligned dest.
            this.Position = (dest.Max + dest.Min) / 2.0f;
            this.Width = dest.Width;
            this.Height = dest.Height;
            this.Rotation = 0;
        }

        #endregion
    }
}
