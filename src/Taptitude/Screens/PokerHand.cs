/*
 * Poker hands listed from weakest to strongest, with JacksOrBetterPair placed above a plain Pair.
 */
namespace Taptitude.Screens
{
    public enum PokerHand
    {
        None,
        Pair, 
        JacksOrBetterPair,
        TwoPair,  
        ThreeOfAKind,
        Straight,
        Flush,
        FullHouse,
        FourOfAKind,
        StraightFlush,
        RoyalFlush
    }

}
