/*
 * Snakey instructions: four moves and Dead, with None as the zero default.
 */
namespace Taptitude.Sprites
{
    public enum SnakeyInstruction
    {
        None,

        Dead,
        Left,
        Right,
        Up,
        Down,
    }
}
