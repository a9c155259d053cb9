/*
 * Wraps a texture as a sprite sheet of Width x Height frames, Steps across and Number down, and
 * draws one frame rotated and scaled about TextureCenter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PixelArt
{
    public class PixelSprite
    {
        public Texture2D Texture;
        public Vector2 TextureCenter;
        public int Width, Height;
        //vertical textures.
        public int Number;
        //horizontal
        public int Steps;

        /// <summary>
        /// The whole texture is one frame; integer division means a 7 x 5 texture gets origin (3,
        /// 2).
        /// </summary>
        public PixelSprite(Texture2D tex)
        {
            Texture = tex;
            Width = tex.Width;
            Height = tex.Height;
            Number = 1;
            Steps = 1;
            TextureCenter = new Vector2(Texture.Width / 2, Texture.Height / 2);
        }

        public PixelSprite(Texture2D tex, int width, int height)
        {
            Texture = tex;
            Width = width;
            Height = height;
            // Integer division drops any partial row or column; a 64-pixel-tall sheet with height
            // 24 gives Number 2.
            Number = tex.Height / height;
            Steps = tex.Width / width;
            TextureCenter = new Vector2(width / 2, height / 2);
        }
        public PixelSprite(Texture2D tex, int width, int height, Vector2 center)
        {
            Texture = tex;
            Width = width;
            Height = height;
            Number = tex.Height / height;
            Steps = tex.Width / width;
            TextureCenter = center;
        }

        public void Draw(SpriteBatch batch, Vector2 position, float rotation, float scale, float depth)
        {
            Draw(batch, position, Color.White, rotation, scale, SpriteEffects.None, depth, 0, 0);
        }

        /// <summary>
        /// number picks the frame row and steps the column; the short overload always draws frame
        /// (0, 0) untinted with no effects.
        /// </summary>
        public void Draw(SpriteBatch batch, Vector2 position, Color color, float rotation, float scale, SpriteEffects effects, float depth, int number, int steps)
        {
            batch.Draw(Texture, position, new Rectangle(steps * Width, number * Height, Width, Height), color, rotation, TextureCenter, scale, effects, depth);
        }

        public void SetData(UInt32[] array)
        {
            Texture.SetData(array);
        }
    }
}
