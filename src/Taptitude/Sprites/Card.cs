/*
 * A playing card made of a suit and a value.
 */
namespace Taptitude.Sprites
{
    public struct Card
    {
        public CardSuit Suit;
        public CardValue Value;
    }
}
