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
	/// Coin Slots: a five reel, nine line slot machine (SlotMachine) played with the player's own
	/// coins. A bet is spread over the nine lines, Spin takes it and turns the reels, and every
	/// line pays its bet times the machine's payout for the run of symbols from its left end. A
	/// bet step is one coin a line, up to five; the stake upgrades multiply it by 10, 100 or
	/// 1,000. The score is the coins won over the session; Cash Out ends it.
	/// </summary>
	public class CoinSlotsScreen : TaptitudeGameScreen
	{
		private const int MaxSteps = 5;
		private const float ReelTop = 231f;
		private const float SymbolHeight = 123f;
		private const float SymbolWidth = 74f;

		private readonly SlotMachine _machine = new SlotMachine();
		private readonly List<ReelSprite> _reels = new List<ReelSprite>();
		private ScreenLayer _uiLayer;
		private ScreenLayer _reelLayer;
		private TextSprite _resultText;
		private GameButton _cashOut, _betOne, _betMax, _spin;
		private bool _spinning;
		private int _unit = 1;
		private int _bet;
		private int _totalWinnings;

		public CoinSlotsScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		private int Step
		{
			get { return _machine.Lines.Count * _unit; }
		}

		public override void UpdateScore()
		{
			Score = _totalWinnings;
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			// The richest stake enabled sets the unit; a spinning bet keeps its size.
			_unit = EnabledUpgrades.ContainsKey("TheWhale") ? 1000 : EnabledUpgrades.ContainsKey("HighRoller") ? 100 : EnabledUpgrades.ContainsKey("UpTheStakes") ? 10 : 1;
			if (!_spinning)
				_bet = Step;
			UpdateUI();
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			var overlay = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
			_uiLayer = AddLayer(overlay);
			var maskLayer = AddLayer(overlay);
			_reelLayer = AddLayer(overlay);

			// Reels stand side by side; each is drawn up from the bottom of its three row window.
			float left = (TAPTITUDE_SCREEN_WIDTH - _machine.ReelCount * SymbolWidth) / 2f;
			float bottom = ReelTop + 3 * SymbolHeight;
			for (int i = 0; i < _machine.ReelCount; i++)
			{
				var reel = new ReelSprite(Content, _machine.Reels[i]) { Position = new Vector2(left + i * SymbolWidth, bottom) };
				_reelLayer.SpriteManager.Root.Children.Add(reel);
				_reels.Add(reel);
			}

			// The reels draw a row past each end of the window; bands above and below hide them.
			foreach (var centreY in new[] { ReelTop - 1.5f * SymbolHeight, bottom + SymbolHeight })
			{
				maskLayer.SpriteManager.Root.Children.Add(new TaptitudeRectangleSprite(Content)
				{
					Position = new Vector2(TAPTITUDE_SCREEN_WIDTH / 2f, centreY),
					Width = TAPTITUDE_SCREEN_WIDTH,
					Height = centreY < ReelTop ? 3 * SymbolHeight : 2 * SymbolHeight,
					Color = Color.Black,
					StrokeColor = Color.Transparent
				});
			}

			_resultText = new TextSprite(TaptitudeGame.ZoomUIFont) { Position = new Vector2(240, bottom + 40), Scale = new Vector2(0.7f), Color = Theme.CircleStrokeColor, Text = "" };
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
			_spin = AddButton(stack, Spin);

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

		private void Spin()
		{
			if (_spinning)
				return;

			_spinning = true;
			_resultText.Text = "";
			UpdateCoins(-_bet);
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\slotlever", SoundEffectPlayFlags.None);

			_machine.Spin();
			int stopped = 0;
			for (int i = 0; i < _reels.Count; i++)
			{
				// Each reel turns one to two full rounds forward and lands on its new offset; the
				// reels stop left to right.
				var reel = _reels[i];
				float from = reel.ReelOffset;
				int round = _machine.SymbolsPerReel;
				float to = (float)Math.Floor(from / round) * round + round + _machine.Offsets[i];
				var anim = new FloatFromToAnimation(ClockManager)
				{
					From = from,
					To = to,
					Duration = 1.5f + 0.4f * i,
					ProgressTransform = ProgressTransforms.Decelerate(2f),
					Apply = v => reel.ReelOffset = v
				};
				anim.Complete += (s, e) =>
				{
					reel.ReelOffset = to % round;
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\click", SoundEffectPlayFlags.None);
					if (++stopped == _reels.Count)
						Settle();
				};
				anim.Start();
			}
			UpdateUI();
		}

		/// <summary>Pays every line its share of the bet times its payout.</summary>
		private void Settle()
		{
			int[] bets = _machine.GetBetsPerLine(_bet);
			int won = _machine.ComputePayout(bets).Sum();
			if (won > 0)
			{
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(won >= 10 * _bet ? "Sounds\\slotjackpot" : "Sounds\\slotbeep", SoundEffectPlayFlags.None);
				UpdateCoins(won);
				_resultText.Text = "Win +" + won.ToString("n0");
			}
			else
			{
				_resultText.Text = "No win";
			}

			_spinning = false;
			UpdateUI();
		}

		private void UpdateCoins(int amount)
		{
			// Flushed at once, so a bet is spent even if play is left mid-spin.
			ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).AddCoinsAndFlush(amount);
			_totalWinnings += amount;
			UpdateUI();
		}

		private void UpdateUI()
		{
			if (_spin == null)
				return;

			long coins = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetCoinCount();
			bool idle = !IsComplete && !_spinning;
			if (idle && _bet > coins)
				_bet = (int)Math.Max(Step, coins - coins % Step);

			_cashOut.SuperText = Label("Cash Out", _totalWinnings.ToString("n0"));
			_betOne.SuperText = Label("Bet One", _bet.ToString("n0"));
			_betMax.SuperText = Label("Bet Max", (MaxSteps * Step).ToString("n0"));
			_spin.SuperText = Label("Spin");

			_cashOut.IsEnabled = idle;
			_betOne.IsEnabled = idle && coins >= Step;
			_betMax.IsEnabled = idle && coins >= MaxSteps * Step;
			_spin.IsEnabled = idle && coins >= _bet;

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
