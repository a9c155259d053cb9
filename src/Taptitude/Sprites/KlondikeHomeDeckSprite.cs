/*
 * Foundation pile for a solitaire screen. It accepts an ace on an empty pile, then cards of the
 * same suit one rank higher, or any card when forced. A successful attach plays a gleam and an
 * explosion, plays a hit sound unless forced, and adds to the ace stat for aces. The column
 * overload moves only the column's card at index 0 and returns it if refused.
 */
namespace Taptitude.Sprites {
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	using Screens;

	using MiveNix.Audio;
	using MiveNix.Util;

	using Stats;
	using MiveNix.Screens;
	using MiveNix.Graphics;

	public class KlondikeHomeDeckSprite : DeckSprite {
		public KlondikeHomeDeckSprite(SolitaireScreen screen, ContentManager content)
			: base(content) {
			Screen = screen;
		}

		public SolitaireScreen Screen { get; private set; }

		#region TryAttach
		public bool CanAttach(CardSprite card) {
			if (_cards.Count > 0) {
				CardSprite lastCard = _cards[_cards.Count - 1];
				// Relies on consecutive CardValue values, so that Two + 1 equals Three.
				if (lastCard.Suit == card.Suit && lastCard.Value + 1 == card.Value)
					return true;
			} else if (card.Value == CardValue.Ace) {
				return true;
			}

			return false;
		}

		public override bool TryAttach(CardSprite card, bool forceAttach) {
			bool attached = false;
			if (CanAttach(card) || forceAttach) {
				AddCard(card);
				attached = true;
			}

			if (attached) {
				card.DoGleam(Screen.ClockManager, 0f);
				card.Explode(Screen.TaptitudeGame.Content, Screen.ClockManager);
				if (!forceAttach) {
					// Chooses one of eight sounds from the rank value. For example, a value of 10
					// gives 1 + 10 % 8 = 3, so the path becomes "Sounds\hitbeep3".
					int val = 1 + ((int)card.Value) % 8;
					SoundManager sndMan = ServiceCache<SoundManager>.Get(Screen.TaptitudeGame);
					sndMan.PlayEffect(@"Sounds\hitbeep" + val, SoundEffectPlayFlags.None);
				}

				if (card.Value == CardValue.Ace) {
					StatsService stats = ServiceCache<StatsService>.Get(Screen.TaptitudeGame);
					stats.AddStatValue("AceInTheHole", 1);
				}
			}

			return attached;
		}

		public int TryAttach(KlondikeStackSprite stack, bool forceAttach) {
			int removed = 0;

			if (stack.CardCount > 0) {
				// We can only move the top card of the stack onto home deck
				CardSprite card = stack.GetCard(0);
				stack.RemoveCard(card);
				++removed;
				// If the card is refused, the count drops back and the card returns to the column,
				// so the result is always 0 or 1.
				if (!TryAttach(card, forceAttach)) {
					--removed;
					stack.AddCard(card);
				}
			}

			return removed;
		}
		#endregion
	}
}
