/*
 * Draws a 3D mesh from vertex and index buffers with a BasicEffect. The mesh is placed through the
 * sprite's 2D transform after an extra 3D rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveNix.Graphics
{
    /// <summary>
    /// 3Dモデル描画用スプライト。
    /// </summary>
    public class ModelSprite : Sprite
    {
        /// <summary>3次元回転行列。</summary>
        public Matrix Rotation3d { get; set; }

        /// <summary>頂点バッファ。</summary>
        public VertexBuffer VertexBuffer { get; set; }

        /// <summary>頂点インデックスバッファ。</summary>
        public IndexBuffer IndexBuffer { get; set; }

        /// <summary>基本エフェクト。</summary>
        public BasicEffect Effect { get; set; }

        public ModelSprite()
        {
            this.Rotation3d = Matrix.Identity;
        }

        /// <summary>
        /// 描画処理。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="transform">変形行列</param>
        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            // In XNA's row-vector order the model is rotated by Rotation3d first and then carried
            // by the sprite transform. The rotation therefore stays about the model's own origin.
            Matrix localTransform = this.Rotation3d * transform;
            context.DrawModel(this.VertexBuffer, this.IndexBuffer, this.Effect, ref localTransform);
        }
    }
}
