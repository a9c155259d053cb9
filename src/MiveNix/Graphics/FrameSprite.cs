/*
 * Draws one Frame in the sprite's colour, applying the sprite's horizontal and vertical flip flags
 * on top of the frame's own FlipMode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    /// <summary>
    /// フレームを表示するスプライト。
    /// </summary>
    public class FrameSprite : Sprite
    {
        /// <summary>フレーム。</summary>
        public Frame Frame { get; set; }

        public FrameSprite()
        {
        }

        public FrameSprite(Frame frame)
            :this()
        {
            this.Frame = frame;
        }
        
        #region 描画

        /// <summary>
        /// 描画処理。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="transform">変形行列</param>
        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            Frame frame = this.Frame;
            // XOR toggles rather than sets. A frame already flipped horizontally ends up unflipped
            // when FlipHorizontal is also set, and the two flags combine independently.
            if ((_spriteFlags & SpriteFlags.FlipHorizontal) == SpriteFlags.FlipHorizontal)
            {
                frame.FlipMode ^= SpriteEffects.FlipHorizontally;
            }
            if ((_spriteFlags & SpriteFlags.FlipVertical) == SpriteFlags.FlipVertical)
            {
                frame.FlipMode ^= SpriteEffects.FlipVertically;
            }

            context.Draw(ref frame, this.Color, ref transform);
        }

        #endregion

        #region 境界矩形計算

        /// <summary>
        /// 境界矩形を取得。
        /// </summary>
        /// <returns>境界矩形</returns>
        public override BoundingRect GetCoreBoundingRect()
        {
            // Bounds start at -CenterPoint and extend by the source size, so the centre point
            // lands on the local origin. For example, CenterPoint (8,8) with a 16x16 source gives
            // (-8,-8) to (8,8).
            Vector2 min = -this.Frame.CenterPoint;
            return new BoundingRect(min, min + new Vector2(this.Frame.SourceRect.Width, this.Frame.SourceRect.Height));
        }

        #endregion

    }
}
