/*
 * Plays rounds of video poker on top of the CoinBetScreen betting controls. The play button that
 * AddBetting sets up calls Deal in the Betting state and Draw in the Holding state; Deal takes the
 * bet, shuffles a fresh deck and deals five cards, and a timer then moves the state to Holding,
 * where taps toggle holds. Draw replaces the unheld cards from the same deck, and a timer calls
 * Settle, which scores the hand, pays the bet times PayTable and returns to Betting. While
 * Dealing, CanPlay is false and taps on cards are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	/// <summary>
	/// Video Poker, Jacks or Better, played with the player's own coins. Bet one to five units,
	/// Deal takes the bet and deals five cards, tapping a card holds it, Draw replaces the others,
	/// and the hand pays its bet times the pay table.
	/// </summary>
	public class VideoPokerScreen : CoinBetScreen
	{
		private enum PokerState { Betting, Dealing, Holding }

		/// <summary>Coins paid per coin bet, stake included, indexed by PokerHand.</summary>
		private static readonly int[] PayTable = { 0, 0, 1, 2, 3, 4, 6, 9, 25, 50, 250 };

		private readonly CardSprite[] _hand = new CardSprite[5];
		private readonly bool[] _held = new bool[5];
		private readonly TextSprite[] _heldText = new TextSprite[5];
		private List<Card> _deck = new List<Card>();
		private PokerState _state = PokerState.Betting;
		private ScreenLayer _cardLayer;

		public VideoPokerScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		protected override int Step
		{
			get { return _unit; }
		}

		protected override bool IsBetting
		{
			get { return _state == PokerState.Betting; }
		}

		protected override string PlayLabel
		{
			get { return _state == PokerState.Holding ? "Draw" : "Deal"; }
		}

		protected override bool CanPlay(long coins)
		{
			// Drawing costs nothing, so Holding needs no coins; Betting needs enough coins for the
			// bet, and Dealing never allows play.
			return _state == PokerState.Holding || (IsBetting && coins >= _bet);
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			var overlay = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
			_uiLayer = AddLayer(overlay);
			// Both layers share the same overlay camera.
			_cardLayer = AddLayer(overlay);

			var font = TaptitudeGame.ZoomUIFont;
			for (int i = 0; i < 5; i++)
			{
				_heldText[i] = new TextSprite(font) { Position = new Vector2(CardX(i), 500), Scale = new Vector2(0.45f), Color = Color.Gold, Text = "" };
				_uiLayer.SpriteManager.Root.Children.Add(_heldText[i]);
			}

			AddBetting(250, 0.8f, () =>
			{
				if (_state == PokerState.Betting)
					Deal();
				else if (_state == PokerState.Holding)
					Draw();
			});
		}

		private static float CardX(int i)
		{
			// Card centres at 60, 150, 240, 330 and 420.
			return 60 + i * 90;
		}

		private void Deal()
		{
			// The bet is taken as the cards are dealt, so a hand that wins nothing has already
			// paid.
			UpdateCoins(-_bet);
			_resultText.Text = "";

			// A fresh shuffled deck every hand.
			_deck = (from suit in Enum.GetValues(typeof(CardSuit)).Cast<CardSuit>()
					 from value in Enum.GetValues(typeof(CardValue)).Cast<CardValue>()
					 select new Card() { Suit = suit, Value = value }).OrderBy(c => MathUtil.RandomFloat()).ToList();

			for (int i = 0; i < 5; i++)
			{
				_held[i] = false;
				_heldText[i].Text = "";
				// Cards turn over 0.1 s apart, one slot after another.
				ReplaceCard(i, i * 0.1f);
			}
			_state = PokerState.Dealing;
			// Holding starts only after the deal animation has had time to play.
			new Timer(ClockManager, 0.8f, true, (s, e) => { _state = PokerState.Holding; UpdateUI(); });
		}

		private void Draw()
		{
			_state = PokerState.Dealing;
			float delay = 0;
			for (int i = 0; i < 5; i++)
			{
				if (_held[i])
					continue;
				ReplaceCard(i, delay);
				// The delay grows only for replaced cards, so their flips follow each other
				// without gaps; replacing three cards gives delays 0, 0.1 and 0.2, and Settle runs
				// at 0.9 s.
				delay += 0.1f;
			}
			new Timer(ClockManager, delay + 0.6f, true, (s, e) => Settle());
		}

		/// <summary>Puts the deck's next card face down in slot i and turns it over after delay.</summary>
		private void ReplaceCard(int i, float delay)
		{
			// The old card's sprite is taken out of its layer before its slot is refilled.
			if (_hand[i] != null && _hand[i].Parent != null)
				_hand[i].Parent.Children.Remove(_hand[i]);

			// Takes the top card of the deck; a deal and a draw use at most ten cards between
			// them.
			var card = _deck[0];
			_deck.RemoveAt(0);
			var sprite = new CardSprite(Content, card.Suit, card.Value, CardBackTheme.Blue) { Position = new Vector2(CardX(i), 400) };
			_cardLayer.SpriteManager.Root.Children.Add(sprite);
			_hand[i] = sprite;
			new Timer(ClockManager, delay + 0.05f, true, (s, e) =>
			{
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
				sprite.Flip(ClockManager);
			});
		}

		/// <summary>Scores the final hand and pays it.</summary>
		private void Settle()
		{
			// Scores copies of the final sprites' suits and values.
			var result = Poker.ScoreHand(_hand.Select(c => new Card() { Suit = c.Suit, Value = c.Value }).ToList());
			int won = _bet * PayTable[(int)result.Hand];
			if (won > 0)
			{
				// Four of a Kind and every hand ranked above it play the jackpot sound.
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(result.Hand >= PokerHand.FourOfAKind ? "Sounds\\slotjackpot" : "Sounds\\slotbeep", SoundEffectPlayFlags.None);
				UpdateCoins(won);
				// Only the cards that make up the scored hand gleam, matched by suit and value.
				foreach (var sprite in _hand.Where(c => result.Cards.Any(r => r.Suit == c.Suit && r.Value == c.Value)))
					sprite.DoGleam(ClockManager, 0);
				_resultText.Text = HandName(result.Hand) + "  +" + won.ToString("n0");
			}
			else
			{
				_resultText.Text = "No win";
			}

			_state = PokerState.Betting;
			UpdateUI();
		}

		private static string HandName(PokerHand hand)
		{
			switch (hand)
			{
				case PokerHand.JacksOrBetterPair: return "Jacks or Better";
				case PokerHand.TwoPair: return "Two Pair";
				case PokerHand.ThreeOfAKind: return "Three of a Kind";
				case PokerHand.FullHouse: return "Full House";
				case PokerHand.FourOfAKind: return "Four of a Kind";
				case PokerHand.StraightFlush: return "Straight Flush";
				case PokerHand.RoyalFlush: return "Royal Flush";
				// Hands without a name of their own show their enum name.
				default: return hand.ToString();
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (!IsComplete && !IsPaused && !UpgradeHudHandledInput && _state == PokerState.Holding)
			{
				var sprite = _cardLayer.SpriteManager.Root.HitTestPoint<CardSprite>(position);
				// IndexOf ties the touched sprite to its slot and passes over any card sprite that
				// is no longer in the hand.
				int i = Array.IndexOf(_hand, sprite);
				if (sprite != null && i >= 0)
				{
					_held[i] = !_held[i];
					sprite.IsSelected = _held[i];
					_heldText[i].Text = _held[i] ? "HELD" : "";
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\click", SoundEffectPlayFlags.None);
				}
			}
			UpgradeHudHandledInput = false;
		}
	}
}
