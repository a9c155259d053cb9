/*
 * Holds a 2D position, scale and rotation and builds the matching XNA matrix, applied as scale,
 * then rotation about Z, then translation.
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Graphics
{
    /// <summary>
    /// 変形情報を表す２次元変形構造体。
    /// ローカルスケーリング、ローカルローテーション、グローバル変位からなる。
    /// </summary>
    public struct Transform2
    {
        /// <summary>グローバル変位。</summary>
        public Vector2 Position;

        /// <summary>ローカルスケーリング。</summary>
        public Vector2 Scale;

        /// <summary>ローカルローテーション。</summary>
        public float Rotation;

        public static void ToMatrix(ref Transform2 transform, out Matrix matrix)
        {
            Matrix rotation;
            Matrix.CreateRotationZ(transform.Rotation, out rotation);
            Matrix scale;
            Matrix.CreateScale(transform.Scale.X, transform.Scale.Y, 1, out scale);
            Matrix translation;
            Matrix.CreateTranslation(transform.Position.X, transform.Position.Y, 0.0f, out translation);
            Matrix localTransform;
            Matrix.Multiply(ref scale, ref rotation, out localTransform);
            // In row-vector order, Position (10,0), Scale (2,1) and Rotation π/2 map (1,0) to
            // (2,0), then to (0,2), then to (10,2).
            Matrix.Multiply(ref localTransform, ref translation, out matrix);
        }
    }
}
