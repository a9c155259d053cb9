using Microsoft.Xna.Framework;

namespace MoonMiner.Components
{
    /// <summary>
    /// Corner points of a rectangle; Right and Bottom are the edges just past the last pixel.
    /// </summary>
    static class RectangleCorners
    {
        public static Vector2 GetTopLeft(this Rectangle rect) { return new Vector2(rect.Left, rect.Top); }
        public static Vector2 GetTopRight(this Rectangle rect) { return new Vector2(rect.Right, rect.Top); }
        public static Vector2 GetBottomLeft(this Rectangle rect) { return new Vector2(rect.Left, rect.Bottom); }
        public static Vector2 GetBottomRight(this Rectangle rect) { return new Vector2(rect.Right, rect.Bottom); }
    }
}
