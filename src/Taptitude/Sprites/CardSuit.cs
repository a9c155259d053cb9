/*
 * The four card suits: hearts, diamonds, spades and clubs.
 */
namespace Taptitude.Sprites
{
    public enum CardSuit
    {
        Heart,
        Diamond,
        Spade,
        Club
    }
}
