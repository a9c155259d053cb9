/*
 * Thirteen card ranks from Ace to King; Ace is zero, so Two is 1.
 */
namespace Taptitude.Sprites
{
    public enum CardValue
    {
        Ace,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King,
    }
}
