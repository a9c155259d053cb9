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
	/// Video Poker, Jacks or Better, played with the player's own coins. Bet one to five units
	/// (the stake upgrades make a unit 10, 100 or 1,000 coins), Deal takes the bet and deals five
	/// cards, tapping a card holds it, Draw replaces the others, and the hand pays its bet times
	/// the pay table. The score is the coins won over the session; Cash Out ends it.
	/// </summary>
	public class VideoPokerScreen : TaptitudeGameScreen
	{
		private enum PokerState { Betting, Dealing, Holding }

		/// <summary>Coins paid per coin bet, stake included, indexed by PokerHand.</summary>
		private static readonly int[] PayTable = { 0, 0, 1, 2, 3, 4, 6, 9, 25, 50, 250 };
		private const int MaxUnits = 5;

		private readonly CardSprite[] _hand = new CardSprite[5];
		private readonly bool[] _held = new bool[5];
		private readonly TextSprite[] _heldText = new TextSprite[5];
		private List<Card> _deck = new List<Card>();
		private PokerState _state = PokerState.Betting;
		private ScreenLayer _uiLayer;
		private ScreenLayer _cardLayer;
		private TextSprite _resultText;
		private GameButton _cashOut, _betOne, _betMax, _deal;
		private int _unit = 1;
		private int _bet = 1;
		private int _totalWinnings;

		public VideoPokerScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		public override void UpdateScore()
		{
			Score = _totalWinnings;
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			// The richest stake enabled sets the unit; a bet in play keeps its size.
			_unit = EnabledUpgrades.ContainsKey("TheWhale") ? 1000 : EnabledUpgrades.ContainsKey("HighRoller") ? 100 : EnabledUpgrades.ContainsKey("UpTheStakes") ? 10 : 1;
			if (_state == PokerState.Betting)
				_bet = _unit;
			UpdateUI();
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			var overlay = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
			_uiLayer = AddLayer(overlay);
			_cardLayer = AddLayer(overlay);

			var font = TaptitudeGame.ZoomUIFont;
			_resultText = new TextSprite(font) { Position = new Vector2(240, 250), Scale = new Vector2(0.8f), Color = Theme.CircleStrokeColor, Text = "" };
			_uiLayer.SpriteManager.Root.Children.Add(_resultText);
			for (int i = 0; i < 5; i++)
			{
				_heldText[i] = new TextSprite(font) { Position = new Vector2(CardX(i), 500), Scale = new Vector2(0.45f), Color = Color.Gold, Text = "" };
				_uiLayer.SpriteManager.Root.Children.Add(_heldText[i]);
			}

			var stack = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Bottom,
				Margin = new Thickness(0, 0, 0, 40)
			};
			_uiLayer.LayoutManager.RootElement.Children.Add(stack);

			_cashOut = AddButton(stack, () => OnLevelComplete());
			_betOne = AddButton(stack, () => _bet = _bet >= MaxUnits * _unit ? _unit : _bet + _unit);
			_betMax = AddButton(stack, () => _bet = MaxUnits * _unit);
			_deal = AddButton(stack, () =>
			{
				if (_state == PokerState.Betting)
					Deal();
				else if (_state == PokerState.Holding)
					Draw();
			});

			// A player with no coins is given a starting balance so a bet can be made.
			var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			if (inventory.GetCoinCount() < 1)
				inventory.AddCoins(100);

			UpdateUI();
		}

		private GameButton AddButton(StackPanel stack, Action pressed)
		{
			var button = new GameButton(this, _uiLayer) { Margin = new Thickness(5) };
			button.Pressed += (s, e) =>
			{
				if (!IsPaused && !IsComplete)
				{
					pressed();
					UpdateUI();
				}
			};
			stack.Children.Add(button);
			return button;
		}

		private static float CardX(int i)
		{
			return 60 + i * 90;
		}

		private void Deal()
		{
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
				ReplaceCard(i, i * 0.1f);
			}
			_state = PokerState.Dealing;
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
				delay += 0.1f;
			}
			new Timer(ClockManager, delay + 0.6f, true, (s, e) => Settle());
		}

		/// <summary>Puts the deck's next card face down in slot i and turns it over after delay.</summary>
		private void ReplaceCard(int i, float delay)
		{
			if (_hand[i] != null && _hand[i].Parent != null)
				_hand[i].Parent.Children.Remove(_hand[i]);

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
			var result = Poker.ScoreHand(_hand.Select(c => new Card() { Suit = c.Suit, Value = c.Value }).ToList());
			int won = _bet * PayTable[(int)result.Hand];
			if (won > 0)
			{
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(result.Hand >= PokerHand.FourOfAKind ? "Sounds\\slotjackpot" : "Sounds\\slotbeep", SoundEffectPlayFlags.None);
				UpdateCoins(won);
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
				default: return hand.ToString();
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (!IsComplete && !IsPaused && !UpgradeHudHandledInput && _state == PokerState.Holding)
			{
				var sprite = _cardLayer.SpriteManager.Root.HitTestPoint(position) as CardSprite;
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

		private void UpdateCoins(int amount)
		{
			// Flushed at once, so a bet is spent even if play is left mid-hand.
			ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).AddCoinsAndFlush(amount);
			_totalWinnings += amount;
			UpdateUI();
		}

		private void UpdateUI()
		{
			if (_deal == null)
				return;

			long coins = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetCoinCount();
			bool betting = !IsComplete && _state == PokerState.Betting;
			if (betting && _bet > coins)
				_bet = (int)Math.Max(_unit, coins - coins % _unit);

			_cashOut.SuperText = Label("Cash Out", _totalWinnings.ToString("n0"));
			_betOne.SuperText = Label("Bet One", _bet.ToString("n0"));
			_betMax.SuperText = Label("Bet Max", (MaxUnits * _unit).ToString("n0"));
			_deal.SuperText = Label(_state == PokerState.Holding ? "Draw" : "Deal");

			_cashOut.IsEnabled = betting;
			_betOne.IsEnabled = betting && coins >= _unit;
			_betMax.IsEnabled = betting && coins >= MaxUnits * _unit;
			_deal.IsEnabled = !IsComplete && (_state == PokerState.Holding || (betting && coins >= _bet));

			ReasonText.Text = "Coins " + coins.ToString("n0") + "  Bet " + _bet.ToString("n0");
		}

		private static string Label(params string[] lines)
		{
			return string.Format("<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.35\">{0}</Text>", string.Join("<NewLine/>", lines));
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
			UpdateUI();
		}
	}
}
