/*
 * Draws a filled convex polygon from the Vertices list in local coordinates. Stroke colour,
 * thickness and the rounded-stroke flag go straight to DrawingContext.DrawConvexPolygon.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    /// <summary>
    /// 凸多角形スプライト。
    /// </summary>
    public class ConvexPolygonSprite : Sprite
    {
        /// <summary>頂点配列。</summary>
        public IList<Vector2> Vertices { get; set; }

        /// <summary>縁の色。</summary>
        public Color StrokeColor { get; set; }

        /// <summary>縁の太さ。</summary>
        public float StrokeThickness { get; set; }

        /// <summary>
        /// Passed to DrawConvexPolygon as its rounded-stroke argument; it defaults to true.
        /// </summary>
        public bool HasRoundedStroke { get; set; }

        public ConvexPolygonSprite()
        {
            // With these defaults no stroke shows until StrokeColor is set, though a thickness of
            // 1 is already in place.
            this.StrokeColor = Color.Transparent;
            this.StrokeThickness = 1.0f;
            this.HasRoundedStroke = true;
        }

        #region 描画

        /// <summary>
        /// 描画処理。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="transform">変形行列</param>
        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            // Vertices starts unset, so nothing is drawn until a list is assigned.
            if (this.Vertices != null)
            {
                context.DrawConvexPolygon(this.Vertices, this.Color, this.StrokeColor, StrokeThickness, this.HasRoundedStroke, ref transform);
            }
        }

        #endregion

        #region 境界矩形計算

        /// <summary>
        /// 境界矩形を取得。
        /// </summary>
        /// <returns>境界矩形</returns>
        public override BoundingRect GetCoreBoundingRect()
        {
            return new BoundingRect(Vector2.Zero, Vector2.Zero);
        }

        #endregion

    }
}
