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
	/// bet step is one unit a line.
	/// </summary>
	public class CoinSlotsScreen : CoinBetScreen
	{
		private const float ReelTop = 231f;
		private const float SymbolHeight = 123f;
		private const float SymbolWidth = 74f;

		private readonly SlotMachine _machine = new SlotMachine();
		private readonly List<ReelSprite> _reels = new List<ReelSprite>();
		private ScreenLayer _reelLayer;
		private bool _spinning;

		public CoinSlotsScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		protected override int Step
		{
			get { return _machine.Lines.Count * _unit; }
		}

		protected override bool IsBetting
		{
			get { return !_spinning; }
		}

		protected override string PlayLabel
		{
			get { return "Spin"; }
		}

		protected override bool CanPlay(long coins)
		{
			return !_spinning && coins >= _bet;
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

			AddBetting(bottom + 40, 0.7f, Spin);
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
	}
}