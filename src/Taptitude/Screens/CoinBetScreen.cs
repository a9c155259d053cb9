using System;
using Microsoft.Xna.Framework;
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
	/// The betting of Coin Slots and Video Poker, played with the player's own coins: Cash Out,
	/// Bet One, Bet Max and the game's play button along the bottom. A bet is one to MaxSteps
	/// steps; the stake upgrades make a unit 10, 100 or 1,000 coins. The score is the coins won
	/// over the session; Cash Out ends it.
	/// </summary>
	public abstract class CoinBetScreen : TaptitudeGameScreen
	{
		protected const int MaxSteps = 5;

		protected ScreenLayer _uiLayer;
		protected TextSprite _resultText;
		private GameButton _cashOut, _betOne, _betMax, _play;
		protected int _unit = 1;
		protected int _bet;
		private int _totalWinnings;

		protected CoinBetScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		/// <summary>The coins of one bet step.</summary>
		protected abstract int Step { get; }

		/// <summary>True while no bet is in play, so it may be changed.</summary>
		protected abstract bool IsBetting { get; }

		protected abstract string PlayLabel { get; }

		protected abstract bool CanPlay(long coins);

		public override void UpdateScore()
		{
			Score = _totalWinnings;
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			// The richest stake enabled sets the unit; a bet in play keeps its size.
			_unit = EnabledUpgrades.ContainsKey("TheWhale") ? 1000 : EnabledUpgrades.ContainsKey("HighRoller") ? 100 : EnabledUpgrades.ContainsKey("UpTheStakes") ? 10 : 1;
			if (IsBetting)
				_bet = Step;
			UpdateUI();
		}

		/// <summary>The result line at y and the buttons along the bottom; play is the game's own button.</summary>
		protected void AddBetting(float resultY, float resultScale, Action play)
		{
			_resultText = new TextSprite(TaptitudeGame.ZoomUIFont) { Position = new Vector2(240, resultY), Scale = new Vector2(resultScale), Color = Theme.CircleStrokeColor, Text = "" };
			_uiLayer.SpriteManager.Root.Children.Add(_resultText);

			var stack = new StackPanel()
			{
				Orientation = Orientation.Horizontal,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Bottom,
				Margin = new Thickness(0, 0, 0, 40)
			};
			_uiLayer.LayoutManager.RootElement.Children.Add(stack);

			_cashOut = AddButton(stack, () => OnLevelComplete());
			_betOne = AddButton(stack, () => _bet = _bet >= MaxSteps * Step ? Step : _bet + Step);
			_betMax = AddButton(stack, () => _bet = MaxSteps * Step);
			_play = AddButton(stack, play);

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

		protected void UpdateCoins(int amount)
		{
			// Flushed at once, so a bet is spent even if play is left mid-game.
			ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).AddCoinsAndFlush(amount);
			_totalWinnings += amount;
			UpdateUI();
		}

		protected void UpdateUI()
		{
			if (_play == null)
				return;

			long coins = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetCoinCount();
			bool betting = !IsComplete && IsBetting;
			if (betting && _bet > coins)
				_bet = (int)Math.Max(Step, coins - coins % Step);

			_cashOut.SuperText = Label("Cash Out", _totalWinnings.ToString("n0"));
			_betOne.SuperText = Label("Bet One", _bet.ToString("n0"));
			_betMax.SuperText = Label("Bet Max", (MaxSteps * Step).ToString("n0"));
			_play.SuperText = Label(PlayLabel);

			_cashOut.IsEnabled = betting;
			_betOne.IsEnabled = betting && coins >= Step;
			_betMax.IsEnabled = betting && coins >= MaxSteps * Step;
			_play.IsEnabled = !IsComplete && CanPlay(coins);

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
