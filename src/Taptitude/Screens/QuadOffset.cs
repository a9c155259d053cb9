/*
 * An integer X and Y offset.
 */
namespace Taptitude.Screens
{
    public struct QuadOffset
    {
        public int X;
        public int Y;
    }
}
