/*
 * Classifies a five-card hand into a poker category and returns it with the cards that form it.
 * Flush and straight are checked first and take precedence; only when neither holds are the cards
 * grouped by value to find quads, full house, trips, two pair or a pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;



using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public static class Poker
    {
        public static PokerResult ScoreHand(List<Card> cards)
        {
            // Any count other than five is rejected, so the index-based checks below can assume
            // exactly five sorted values.
            if (cards.Count != 5)
                throw new ArgumentOutOfRangeException("cards");

            // These defaults are returned unchanged when nothing matches: Hand None and an empty
            // card list.
            var result = new PokerResult()
            {
                Hand = PokerHand.None,
                Cards = new List<Card>(0)
            };

            // determine if we have flush
            var flush = cards.All(c => c.Suit == cards[0].Suit);

            // determine if we have straight
            var ordered = (from c in cards orderby (int)c.Value select c.Value).ToArray();
            // A straight is either five sorted values each exactly one above the previous, e.g.
            // 3,4,5,6,7, or the special form where Ace sorts first followed by Ten, Jack, Queen,
            // King.
            var straight =
                ordered.Zip(ordered.Skip(1), (v1, v2) => (int)v1 == (int)v2 - 1).All(b => b)
                || (ordered[1] == CardValue.Ten
                    && ordered[2] == CardValue.Jack
                    && ordered[3] == CardValue.Queen
                    && ordered[4] == CardValue.King
                    && ordered[0] == CardValue.Ace);

            if (flush && straight)
            {
                result.Cards = cards.ToList();

                // A five-card run of consecutive values cannot span from 0 to King, so this only
                // matches the Ace-with-Ten-to-King form of the straight test.
                if ((int)ordered[0] == 0 && ordered[4] == CardValue.King)
                    result.Hand = PokerHand.RoyalFlush;
                else
                    result.Hand = PokerHand.StraightFlush;
            }
            else if (flush)
            {
                result.Cards = cards.ToList();
                result.Hand = PokerHand.Flush;
            }
            else if (straight)
            {
                result.Cards = cards.ToList();
                result.Hand = PokerHand.Straight;
            }
            else
            {
                // Groups of two or more same-value cards, largest first; e.g. 8,8,8,K,K gives
                // [{3,[8,8,8]},{2,[K,K]}].
                var idx = (from c in cards
                          group c by c.Value into k
                          let count = k.Count()
                          select new { k, count }).Where(a => a.count > 1).OrderByDescending(a => a.count).Select(a => new { Count = a.count, Cards = a.k.ToList() }).ToArray();

                if (idx.Length > 0)
                {
                    if (idx[0].Count == 4)
                    {
                        result.Cards = idx[0].Cards;
                        result.Hand = PokerHand.FourOfAKind;
                    }
                    else if (idx[0].Count == 3)
                    {
                        // Trips plus a second group of two is a full house; with five cards a
                        // second group can only be a pair.
                        if (idx.Length > 1 && idx[1].Count == 2)
                        {
                            result.Cards = idx[0].Cards.Concat(idx[1].Cards).ToList();
                            result.Hand = PokerHand.FullHouse;
                        }
                        else
                        {
                            result.Cards = idx[0].Cards;
                            result.Hand = PokerHand.ThreeOfAKind;
                        }
                    }
                    else if (idx[0].Count == 2)
                    {
                        if (idx.Length > 1 && idx[1].Count == 2)
                        {
                            result.Cards = idx[0].Cards.Concat(idx[1].Cards).ToList();
                            result.Hand = PokerHand.TwoPair;
                        }
                        else
                        {
                            result.Cards = idx[0].Cards;
                            // A lone pair qualifies as jacks or better when its value is 10 or
                            // above, or 0.
                            if ((int)result.Cards[0].Value >= 10 || (int)result.Cards[0].Value == 0)
                                result.Hand = PokerHand.JacksOrBetterPair;
                            else
                                result.Hand = PokerHand.Pair;
                        }
                    }
                }
            }

            return result;
        }
    }
}
