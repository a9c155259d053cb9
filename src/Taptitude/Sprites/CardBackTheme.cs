/*
 * Card back colors: red or blue.
 */
namespace Taptitude.Sprites
{
    public enum CardBackTheme
    {
        Red,
        Blue,
    }
}
