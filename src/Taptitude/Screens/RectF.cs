using Microsoft.Xna.Framework;

namespace Taptitude.Screens
{
    /// <summary>A float rectangle from (X, Y) spanning Width by Height.</summary>
    public struct RectF
    {
        public float X, Y, Width, Height;

        public RectF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>True when the point lies inside or on the edge.</summary>
        public bool ContainsInclusive(Vector2 point)
        {
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }
    }
}
