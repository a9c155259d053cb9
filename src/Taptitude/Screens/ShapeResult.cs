/*
 * Pairs a drawn sprite with the variance score measured for it.
 */
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    public class ShapeResult
    {
        public Sprite Sprite { get; set; }
        public float Variance { get; set; }
    }
}
