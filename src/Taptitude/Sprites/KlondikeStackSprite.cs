/*
 * A solitaire tableau column. Cards step downward, with a smaller gap after face-down cards, and
 * selecting the column marks only its face-up cards. TryAttach takes a king on an empty column, or
 * a non-ace card of the other color one rank lower onto a face-up, non-ace last card; forceAttach
 * skips every check. DetatchFaceUp moves face-up cards into a new column placed where it would
 * attach here. The column overload moves cards one by one and puts refused ones back at their old
 * index.
 */
namespace Taptitude.Sprites {
	using System;

	using Microsoft.Xna.Framework;

	using MiveNix;
	using MiveNix.Graphics;

	using MiveNix.Util;

	public class KlondikeStackSprite : CardContainerSprite, ISelectable {
		private const float c_cardOffsets = 35f;
		private const float c_cardOffsetsFaceDown = 20f;

		#region ISelectable Members
		private bool _isSelected;

		public bool IsSelected {
			get { return _isSelected; }
			set {
				if (value != _isSelected) {
					for (int i = 0, count = _cards.Count; i < count; ++i) {
						// Face-down cards never show as selected, even in a selected column.
						_cards[i].IsSelected = value && !_cards[i].IsFacingDown;
					}
				}
				_isSelected = value;
			}
		}
		#endregion

		public override void AddCard(CardSprite card) {
			base.AddCard(card);
			// A new card takes on the column's current selection state.
			card.IsSelected = IsSelected && !card.IsFacingDown;
		}

		protected override void ArrangeCards() {
			var position = 0f;
			for (int i = 0, count = _cards.Count; i < count; ++i) {
				// Example: two face-down cards and then one face-up card sit at y = 0, 20 and 40,
				// and the next card would go at 75.
				_cards[i].Position = new Vector2(0, position);
				if (_cards[i].IsFacingDown)
					position += c_cardOffsetsFaceDown;
				else
					position += c_cardOffsets;
			}
		}

		#region Detatch



		public KlondikeStackSprite DetatchFaceUp() {
			KlondikeStackSprite stack = new KlondikeStackSprite();
			int count = _cards.Count;
			if (count > 0) {
				CardSprite[] cards = new CardSprite[count];
				_cards.CopyTo(cards);
				for (int i = 0, len = cards.Length; i < len; ++i) {
					if (!cards[i].IsFacingDown) {
						RemoveCard(cards[i]);
						stack.AddCard(cards[i]);
					}
				}
			}
			// Measured after the removal, so only the remaining cards count. With three face-down
			// cards left, the new stack goes to Position + (0, 60).
			stack.Position = GetAttachPosition(stack);

			return stack;
		}
		#endregion

		#region Attach
		public override Vector2 GetAttachPosition(Sprite sprite) {
			var position = 0f;
			for (var i = 0; i < _cards.Count; ++i) {
				if (_cards[i].IsFacingDown)
					position += c_cardOffsetsFaceDown;
				else
					position += c_cardOffsets;
			}

			return Position + new Vector2(0, position);
		}

		public override void RemoveCard(CardSprite card) {
			base.RemoveCard(card);
			// A card leaving a column always loses its selection mark.
			card.IsSelected = false;
		}

		public override bool TryAttach(CardSprite card, bool forceAttach) {
			bool attached = false;
			if (_cards.Count > 0) {
				CardSprite lastCard = _cards[this._cards.Count - 1];
				// Without forceAttach, aces can neither be placed nor covered here, and a
				// face-down last card blocks every attach.
				if ((forceAttach ||
						 (
							!lastCard.IsFacingDown &&
							lastCard.Value != CardValue.Ace &&
							card.Value != CardValue.Ace &&
							lastCard.SuitColor != card.SuitColor &&
							lastCard.Value - 1 == card.Value
						 )
				    )) {
					this.AddCard(card);
					attached = true;
				}
			} else if (forceAttach || card.Value == CardValue.King) {
				this.AddCard(card);
				attached = true;
			}

			return attached;
		}

		public int TryAttach(KlondikeStackSprite stack, bool forceAttach) {
			// Move as many cards as possible onto this column, returning the
			//   count of removed cards
			int removed = 0;

			for (int i = 0, count = stack.CardCount; i < count; ++i) {
				// If the removal process fails the order of the cards may change. 
				//   So, keep track of the index to ensure that if the card being 
				//   worked on changes index we can still attach to the destination
				//   stack
				int actualIndex = i - removed;
				// actualIndex accounts for cards already moved. With [A, B, C], after A and B
				// move, removed is 2, so at i = 2 index 0 holds C. If A is refused, it is
				// reinserted at 0 and i = 1 reads B.
				CardSprite card = stack._cards[actualIndex];
				stack.RemoveCard(card);
				++removed;
				if (!TryAttach(card, forceAttach)) {
					--removed;
					stack.InsertCard(card, actualIndex);
				}
			}

			return removed;
		}
		#endregion

		public bool IsAnyCardFacingDown {
			get {
				for (int i = 0; i < _cards.Count; ++i) {
					if (_cards[i].IsFacingDown) {
						return true;
					}
				}

				return false;
			}
		}
	}
}
