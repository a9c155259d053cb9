/*
 * Six hex directions, listed clockwise starting from Left.
 */
namespace Taptitude.Screens
{
    public enum HexplosionDirection
    {
        Left,
        UpperLeft,
        UpperRight,
        Right,
        LowerRight,
        LowerLeft
    }
}
