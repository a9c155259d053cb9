/*
 * Brick breaker block colors; None is the zero value, so a default-initialized block is None.
 */
namespace Taptitude.Screens
{
    public enum BrickBreakerBlockType
    {
        None,

        Cyan,
        Blue,
        Green,
        Yellow,
        Magenta,
        Red,
    }
}
