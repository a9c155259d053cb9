/*
 * Four joiner directions; None is the zero value and so the default.
 */
namespace Taptitude.Screens
{
    public enum JoinerDirection
    {
        None,

        Left,
        Up,
        Right,
        Down
    }
}
