/*
 * Provides SpriteBatch helpers. One draws through a transform matrix split into position, rotation
 * and scale. Another maps a source region of a texture onto a destination rectangle while the
 * viewport is temporarily narrowed to that rectangle. A third intersects two integer rectangles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveNix.Util {
    public static class GraphicsUtil {

        /// <summary>
        /// Draws a texture region through a 2D transform: the matrix is split into translation,
        /// rotation and scale, and the origin is the point of the region that the transform places.
        /// </summary>
        public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Rectangle sourceRect, Color color, Vector2 origin, ref Matrix transform, SpriteEffects effects, float layerDepth) {
            Vector2 position;
            float rotation;
            Vector2 scale;
            // The rotation is the angle of the unit X axis after the decomposed quaternion is
            // applied. The Z parts of translation and scale are dropped.
            MathUtil.DecomposeMatrix(ref transform, out position, out rotation, out scale);
            spriteBatch.Draw(texture, position, sourceRect, color, rotation, origin, scale, effects, layerDepth);
        }

        /// <summary>
        /// Scales the whole texture so that the source region lands exactly on dest, and relies on
        /// the viewport set to dest to confine the visible result to that area.
        /// </summary>
        public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Rectangle dest, BoundingRect? sourceRect, Color color) {

            BoundingRect srcRect;

            if (!sourceRect.HasValue) {
                // When no source region is given, the whole texture is used.
                srcRect = new BoundingRect(Vector2.Zero, new Vector2 (texture.Width, texture.Height));
            } else {
                srcRect = sourceRect.Value;
            }

            var viewport = spriteBatch.GraphicsDevice.Viewport;
            var vp = viewport;

            vp.X = dest.X;
            vp.Y = dest.Y;
            vp.Width = dest.Width;
            vp.Height = dest.Height;

            spriteBatch.GraphicsDevice.Viewport = vp;

            // Dividing the int size of dest by the float size of the source gives float scales.
            // For example, dest 200x100 with a 50x50 source gives (4,2).
            var scale = new Vector2 (dest.Width / srcRect.Width, dest.Height / srcRect.Height);

            // The position is shifted so that the source's Left/Top corner lands on dest. For
            // example, dest.X 100, source Left 10 and scale 4 give an X of 60.
            spriteBatch.Draw (
                texture,
                new Vector2(dest.X - srcRect.Left * scale.X, dest.Y - srcRect.Top * scale.Y),
                null,
                color,
                0f,
                Vector2.Zero,
                scale,
                SpriteEffects.None,
                0f
            );

            // The caller's viewport is put back after the draw call.
            spriteBatch.GraphicsDevice.Viewport = viewport;

        }

        /// <summary>
        /// Computes the overlap from the larger left/top edges and the smaller right/bottom edges.
        /// Because the test uses &gt;=, rectangles that only touch still return true with zero
        /// width or height. For example, (0,0,10,10) and (10,0,5,5) give (10,0,0,5).
        /// </summary>
        public static bool IntersectRectangles(ref Rectangle r1, ref Rectangle r2, out Rectangle rintersection) {
            int num = Math.Max(r1.X, r2.X);
            int num2 = Math.Min(r1.X + r1.Width, r2.X + r2.Width);
            int num3 = Math.Max(r1.Y, r2.Y);
            int num4 = Math.Min(r1.Y + r1.Height, r2.Y + r2.Height);

            if ((num2 >= num) && (num4 >= num3)) {
                rintersection = new Rectangle(num, num3, num2 - num, num4 - num3);
                return true;
            }

            rintersection = Rectangle.Empty;
            return false;
        }
    }
}
