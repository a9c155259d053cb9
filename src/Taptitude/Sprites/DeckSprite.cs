/*
 * Builds a 52-card deck of card sprites, shuffles it and lays the cards out as a slightly offset
 * pile. AddStandardCards adds the suits in a fixed order, Two through Ace, all with the same back
 * theme, and then calls Shuffle. Shuffle rebuilds the inherited _cards list in random order and
 * moves each card to the end of Children in that order. It then calls ArrangeCards, which
 * positions each card by its index, so the layout always follows the current list order.
 */
namespace Taptitude.Sprites {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	using MiveNix.Graphics;
	using MiveNix.Util;

	public class DeckSprite : CardContainerSprite {
		/// <summary>
		/// Per-card step for the pile. Card i sits at (i * 0.25, -i * 0.25), so the last of 52
		/// cards (i = 51) ends at (12.75, -12.75).
		/// </summary>
		private const float c_cardOffsets = 0.25f;
		/// <summary>
		/// Kept so AddStandardCards can hand the same content manager to every CardSprite it
		/// creates.
		/// </summary>
		private readonly ContentManager _content;

		public DeckSprite(ContentManager content) {
			_content = content;
			// The empty-deck image is this container's own frame and is loaded once, at
			// construction.
			Frame = new Frame(content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Images\Cards\emptyDeck"));
			Color = Theme.CircleColor;
		}

		/// <summary>
		/// Adds 13 new sprites per suit, in the order clubs, hearts, diamonds, spades, so the cards
		/// are in suit order until the Shuffle call at the end.
		/// </summary>
		public void AddStandardCards(CardBackTheme theme) {
			/* Clubs */
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Two, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Three, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Four, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Five, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Six, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Seven, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Eight, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Nine, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Ten, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Jack, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Queen, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.King, theme));
			AddCard(new CardSprite(_content, CardSuit.Club, CardValue.Ace, theme));

			/* Hearts */
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Two, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Three, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Four, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Five, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Six, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Seven, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Eight, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Nine, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Ten, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Jack, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Queen, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.King, theme));
			AddCard(new CardSprite(_content, CardSuit.Heart, CardValue.Ace, theme));

			/* Diamonds */
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Two, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Three, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Four, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Five, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Six, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Seven, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Eight, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Nine, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Ten, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Jack, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Queen, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.King, theme));
			AddCard(new CardSprite(_content, CardSuit.Diamond, CardValue.Ace, theme));

			/* Spades */
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Two, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Three, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Four, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Five, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Six, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Seven, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Eight, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Nine, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Ten, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Jack, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Queen, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.King, theme));
			AddCard(new CardSprite(_content, CardSuit.Spade, CardValue.Ace, theme));

			// Shuffle also re-runs ArrangeCards, so the positions match the random order and not
			// the order the cards were added in.
			Shuffle();
		}

		/// <summary>
		/// Y is negated so each later card steps up and to the right in XNA's y-down 2D space. For
		/// example, the third card (i = 2) lands at (0.5, -0.5).
		/// </summary>
		protected override void ArrangeCards() {
			var position = 0f;
			for (int i = 0, count = _cards.Count; i < count; ++i) {
				_cards[i].Position = new Vector2(position, -position);
				position += c_cardOffsets;
			}
		}

		#region Shuffle
		public void Shuffle() {
			// Each index 0..Count-1 gets a random float key, and LINQ orders the indices by those
			// keys. On an empty deck the sequence is empty, and _cards becomes an empty list.
			var randomized = from x in Enumerable.Range(0, _cards.Count)
							 orderby MathUtil.RandomFloat()
							 select x;

			// The shuffled list is built separately, because the loop still reads cards from the
			// old _cards by their original indices.
			var tempList = new List<CardSprite>();
			foreach (var index in randomized) {
				tempList.Add(_cards[index]);
				// Removing and re-adding each card moves it to the end of Children, so after the
				// loop the child order matches the shuffled card order.
				Children.Remove(_cards[index]);
				Children.Add(_cards[index]);
			}

			// Swapped in only after every index has been read from the old list.
			_cards = tempList;
			// Positions depend on list index, so they must be recomputed after the reorder.
			ArrangeCards();
		}
		#endregion
	}
}
