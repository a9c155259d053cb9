/*
 * Holds paper-doll appearance settings: nullable rectangles for body, hair and facial hair, plus
 * the colors paired with them.
 */
using Microsoft.Xna.Framework;
using MiveNix;

namespace SelsaVik.PaperDolls
{
    class DollHelper
    {
        public Rectangle? BodyType = null;
        public Color SkinColor = Color.Tan;
        public Color EyeColor = Color.Black;
        public Rectangle? Hair = null;
        public Color HairColor = Color.Brown;
        public Rectangle? FacialHair = null;
        public Color FacialHairColor = Color.Brown;
    }
}
