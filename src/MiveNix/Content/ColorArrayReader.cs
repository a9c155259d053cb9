/*
 * Deserializes a ColorArray from compiled content by reading the width, then the height, then an
 * element count, then that many colors one at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace MiveNix.Content
{
    public class ColorArray
    {
        public int Width;
        public int Height;
        public Color[] Data;
    }

    public class ColorArrayReader : ContentTypeReader<ColorArray>
    {
        protected override ColorArray Read(ContentReader input, ColorArray existingInstance)
        {
            var arr = new ColorArray();
            arr.Width = input.ReadInt32();
            arr.Height = input.ReadInt32();

            // The element count is stored on its own and never checked against Width * Height; a
            // count of 0 yields an empty Data array.
            var count = input.ReadInt32();
            arr.Data = new Color[count];
            for (int i = 0; i < count; i++)
            {
                arr.Data[i] = input.ReadColor();
            }

            return arr;
        }
    }
}
