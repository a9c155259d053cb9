/*
 * Draws a filled circle of Radius centred on the sprite's local origin, with an optional stroke
 * that starts transparent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    /// <summary>
    /// 円スプライト
    /// </summary>
    public class CircleSprite : Sprite
    {
        /// <summary>半径。</summary>
        public float Radius { get; set; }
        
        /// <summary>縁の色。</summary>
        public Color StrokeColor { get; set; }

        /// <summary>縁の太さ。</summary>
        public float StrokeThickness { get; set; }

        public CircleSprite()
        {
            this.StrokeColor = Color.Transparent;
        }

        #region 描画

        /// <summary>
        /// 描画処理。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="transform">変形行列</param>
        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            context.DrawCircle(Vector2.Zero, this.Radius, this.Color, this.StrokeColor, this.StrokeThickness, ref transform);
        }

        #endregion

        #region 境界矩形計算

        /// <summary>
        /// 境界矩形を取得。
        /// </summary>
        /// <returns>境界矩形</returns>
        public override BoundingRect GetCoreBoundingRect()
        {
            // This is the square of side 2·Radius around the origin; StrokeThickness does not
            // enter it.
            return new BoundingRect(new Vector2(-this.Radius, -this.Radius), new Vector2(Radius, Radius));
        }

        public override void SetDestinationRect(BoundingRect dest)
        {
            // Uses the centre of dest, because the circle is drawn around the origin.
            this.Position = (dest.Max + dest.Min) / 2.0f;
            // Takes the smaller half side so the circle fits inside dest. For example, a 100x60
            // rect gives radius 30 and leaves 20 units empty on each side horizontally.
            this.Radius = Math.Min(dest.Width / 2.0f, dest.Height / 2.0f);
        }

        #endregion

    }
}
