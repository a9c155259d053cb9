using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	/// <summary>
	/// Copy Cat: the pads light up in a sequence and the player taps them back in the same order.
	/// Each sequence copied scores one and the next is one step longer; a wrong pad ends the game.
	/// Upgrades: Color Enhancer gives every pad its own colour, Mind Boggler six pads instead of
	/// four, Speed Boots a faster showing, Hint shows the sequence again, and Bling sets a coin
	/// on a pad of the sequence that pays bonus coins when that pad is copied.
	/// </summary>
	public class CopyCatScreen : TaptitudeGameScreen
	{
		private enum CopyState { Showing, Copying, Done }

		private static readonly Color[] PadColors = { Color.Red, Color.LimeGreen, Color.DodgerBlue, Color.Gold, Color.Magenta, Color.Cyan };
		private const int CoinValue = 25;

		private readonly List<int> _sequence = new List<int>();
		private readonly List<TaptitudeCircleSprite> _pads = new List<TaptitudeCircleSprite>();
		private ScreenLayer _padLayer;
		private CopyState _state = CopyState.Showing;
		private int _copied;
		private int _score;
		private bool _colorEnhancer, _mindBoggler, _bling;
		private float _speed = 1f;
		private int _coinPad = -1;
		private CoinSprite _coin;

		public CopyCatScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			// The pads are laid from the upgrades, so they are read before LoadLevel.
			ResetUpgrades(ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame));
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);
			string id = LevelDescriptor.ID;
			_bling = inventory.IsUpgradeEnabled("Bling", id);
			_speed = inventory.IsUpgradeEnabled("SpeedBoots", id) ? 0.75f : 1f;
			// The board keeps the look it was laid with.
			if (_pads.Count == 0)
			{
				_colorEnhancer = inventory.IsUpgradeEnabled("ColorEnhancer", id);
				_mindBoggler = inventory.IsUpgradeEnabled("MindBoggler", id);
			}
		}

		public override void LoadLevel()
		{
			base.LoadLevel();
			_padLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

			int rows = _mindBoggler ? 3 : 2;
			float spacing = _mindBoggler ? 175f : 220f;
			float top = _mindBoggler ? 330f : 380f;
			for (int i = 0; i < rows * 2; i++)
			{
				var pad = new TaptitudeCircleSprite(Content)
				{
					Radius = _mindBoggler ? 80f : 100f,
					StrokeThickness = 6,
					Position = new Vector2(i % 2 == 0 ? 130f : 350f, top + (i / 2) * spacing),
					Tag = i
				};
				_pads.Add(pad);
				_padLayer.SpriteManager.Root.Children.Add(pad);
				Light(i, false);
			}
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			if (_sequence.Count == 0)
				NextRound();
		}

		private Color PadColor(int i)
		{
			return _colorEnhancer ? PadColors[i] : Theme.CircleColor;
		}

		private void Light(int i, bool on)
		{
			_pads[i].Color = on ? PadColor(i) : PadColor(i) * 0.25f;
			_pads[i].StrokeColor = on ? Color.White : Theme.CircleStrokeColor;
		}

		private void NextRound()
		{
			_sequence.Add(MathUtil.RandomInt(_pads.Count));

			if (_coin != null && _coin.Parent != null)
				_coin.Parent.Children.Remove(_coin);
			_coinPad = -1;
			if (_bling && MathUtil.RandomBool(0.25f))
			{
				_coinPad = _sequence[MathUtil.RandomInt(_sequence.Count)];
				_coin = new CoinSprite(new Frame(Content.Load<Texture2D>("Icons\\coin"))) { Scale = new Vector2(0.75f) };
				_coin.BeginSpinning(ClockManager);
				_pads[_coinPad].Children.Add(_coin);
			}

			ExecuteSequence(ShowSequence(0.8f));
		}

		private IEnumerable<IOperation> ShowSequence(float delay)
		{
			_state = CopyState.Showing;
			ReasonText.Text = "Watch";
			yield return Wait(delay);
			foreach (int pad in _sequence)
			{
				Light(pad, true);
				Beep(pad);
				yield return Wait(0.45f * _speed);
				Light(pad, false);
				yield return Wait(0.2f * _speed);
			}
			_copied = 0;
			_state = CopyState.Copying;
			ReasonText.Text = "Copy";
		}

		protected override void OnUpgradeSelected(Upgrade upgrade)
		{
			base.OnUpgradeSelected(upgrade);

			// A hint shows the sequence again; copying starts over from its first pad.
			if (_state == CopyState.Copying && !IsComplete && upgrade.SerializeName == "Hint" && upgrade.TryConsume(LevelDescriptor.ID, 1))
			{
				OnUpgradeStateChanged(this, EventArgs.Empty);
				_state = CopyState.Showing;
				ExecuteSequence(ShowSequence(0.3f));
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (!IsComplete && !IsPaused && !UpgradeHudHandledInput && _state == CopyState.Copying)
			{
				var pad = _padLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeCircleSprite;
				if (pad != null)
					Press((int)pad.Tag);
			}
			UpgradeHudHandledInput = false;
		}

		private void Press(int pad)
		{
			Light(pad, true);
			new Timer(ClockManager, 0.2f, true, (s, e) => Light(pad, false));

			if (pad != _sequence[_copied])
			{
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\buzzer", SoundEffectPlayFlags.None);
				_state = CopyState.Done;
				OnLevelComplete();
				return;
			}

			Beep(pad);
			if (pad == _coinPad)
			{
				BonusCoins += CoinValue;
				for (int i = 0; i < 5; i++)
					AddParticle(_padLayer, _pads[pad].Position, Color.Gold);
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\Coin", SoundEffectPlayFlags.None);
				if (_coin.Parent != null)
					_coin.Parent.Children.Remove(_coin);
				_coinPad = -1;
			}

			if (++_copied == _sequence.Count)
			{
				_score++;
				_state = CopyState.Showing;
				NextRound();
			}
		}

		private void Beep(int pad)
		{
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\hitbeep" + (pad + 1), SoundEffectPlayFlags.None);
		}

		public override void UpdateScore()
		{
			Score = _score;
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
			ReasonText.Text = "";
			for (int i = 0; i < _pads.Count; i++)
			{
				var pad = _pads[i];
				new Timer(ClockManager, 0.5f + i * 0.1f, true, (s, e) => pad.Explode(ClockManager, 8, 1f, 200f));
			}
		}
	}
}
