using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveNix.Graphics
{
    /// <summary>
    /// A region of a texture with the point it is drawn around and how it is flipped. A frame made
    /// from a whole texture covers all of it and is centred.
    /// </summary>
    public struct Frame
    {
        public Frame(Texture2D texture)
            : this(texture, texture == null ? Vector2.Zero : new Vector2(texture.Width / 2f, texture.Height / 2f), SpriteEffects.None)
        {
        }

        public Frame(Texture2D texture, Vector2 centerPoint, SpriteEffects flipMode = SpriteEffects.None)
            : this(texture, texture == null ? Rectangle.Empty : texture.Bounds, centerPoint, flipMode)
        {
        }

        public Frame(Texture2D texture, Rectangle sourceRect, Vector2 centerPoint, SpriteEffects flipMode = SpriteEffects.None)
        {
            Texture = texture;
            SourceRect = sourceRect;
            CenterPoint = centerPoint;
            FlipMode = flipMode;
            SamplerState = null;
        }

        public Texture2D Texture;
        public Rectangle SourceRect;
        public Vector2 CenterPoint;
        public SpriteEffects FlipMode;
        public SamplerState SamplerState;
    }
}
