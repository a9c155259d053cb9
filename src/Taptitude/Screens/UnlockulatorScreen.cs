/*
 * Runs one timed game of Unlockulator on a single overlay layer. LoadLevel builds the keypad and
 * the entry row, then NewLock picks a code; touches reach Press through a hit test on the keys,
 * and Press feeds Guess once four digits are confirmed with OK. Guess marks the digits, then
 * either scores and starts a new lock or adds a row to the scrolling history. OnUpdate counts down
 * the three minutes and ends the level, and UpdateScore copies the running total into Score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	/// <summary>
	/// Unlockulator: find the four digit code of a lock on a calculator keypad. Every guess marks
	/// each digit green when it is right and in place, gold when the code holds it elsewhere, and
	/// grey when the code does not hold it. An opened lock scores 250 points for each guess under
	/// eleven it took (at least 250), and a new lock follows. Three minutes of play.
	/// </summary>
	public class UnlockulatorScreen : TaptitudeGameScreen
	{
		private const int CodeLength = 4;
		private const int ShownGuesses = 6;
		private const float DigitBox = 50f;
		private static readonly string[] Keys = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "C", "0", "OK" };

		/// <summary>
		/// Each entry is one shown guess row of CodeLength boxes, oldest first; it never holds more
		/// than ShownGuesses rows.
		/// </summary>
		private readonly List<TaptitudeRectangleSprite[]> _history = new List<TaptitudeRectangleSprite[]>();
		private readonly TaptitudeRectangleSprite[] _entryBoxes = new TaptitudeRectangleSprite[CodeLength];
		private ScreenLayer _layer;
		private int[] _code;
		private string _entry = "";
		private int _guesses;
		private int _locksOpened;
		private float _score;
		private TimeSpan _timeLeft = TimeSpan.FromMinutes(3);

		public UnlockulatorScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		public override void LoadLevel()
		{
			base.LoadLevel();
			_layer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

			// Three keys per row in four rows; for example "0" at index 10 lands in column 1, row
			// 3, at (240, 732).
			for (int i = 0; i < Keys.Length; i++)
			{
				var key = new TaptitudeRectangleSprite(Content)
				{
					Width = 130,
					Height = 66,
					StrokeThickness = 4,
					Position = new Vector2(100 + (i % 3) * 140, 510 + (i / 3) * 74),
					Text = Keys[i],
					TextScale = new Vector2(0.8f),
					Tag = Keys[i]
				};
				_layer.SpriteManager.Root.Children.Add(key);
			}

			for (int i = 0; i < CodeLength; i++)
			{
				// The entry row sits at y 440, and the history rows are stacked above it.
				_entryBoxes[i] = NewDigitBox(i, 440, "");
				_entryBoxes[i].StrokeColor = Color.White;
			}

			NewLock();
		}

		private TaptitudeRectangleSprite NewDigitBox(int i, float y, string text)
		{
			var box = new TaptitudeRectangleSprite(Content)
			{
				Width = DigitBox - 6,
				Height = DigitBox - 6,
				StrokeThickness = 3,
				Color = Color.Black * 0.5f,
				Position = new Vector2(TAPTITUDE_SCREEN_WIDTH / 2f + (i - (CodeLength - 1) / 2f) * DigitBox, y),
				Text = text,
				TextScale = new Vector2(0.6f),
				IsHitTestVisible = false
			};
			_layer.SpriteManager.Root.Children.Add(box);
			return box;
		}

		private void NewLock()
		{
			// Digits are drawn one by one, so a code may repeat a digit.
			_code = Enumerable.Range(0, CodeLength).Select(i => MathUtil.RandomInt(10)).ToArray();
			_guesses = 0;
			_entry = "";
			// The old lock's history rows are removed from the sprite tree as well as from the
			// list.
			foreach (var row in _history)
				foreach (var box in row)
					_layer.SpriteManager.Root.Children.Remove(box);
			_history.Clear();
			ShowEntry();
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (!IsComplete && !IsPaused && !UpgradeHudHandledInput)
			{
				var key = _layer.SpriteManager.Root.HitTestPoint(position) as TaptitudeRectangleSprite;
				// Only the keypad sprites carry a string Tag.
				if (key != null && key.Tag is string)
					Press((string)key.Tag);
			}
			// Reset on every touch, so a HUD touch blocks this one touch only.
			UpgradeHudHandledInput = false;
		}

		private void Press(string key)
		{
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\click", SoundEffectPlayFlags.None);
			if (key == "C")
				_entry = "";
			else if (key == "OK")
			{
				// OK with fewer than four digits does nothing but redraw the entry.
				if (_entry.Length == CodeLength)
					Guess();
			}
			else if (_entry.Length < CodeLength)
				_entry += key;
			ShowEntry();
		}

		private void ShowEntry()
		{
			for (int i = 0; i < CodeLength; i++)
				_entryBoxes[i].Text = i < _entry.Length ? _entry[i].ToString() : "";
		}

		private void Guess()
		{
			// Turns each digit character into its number, e.g. '7' becomes 7.
			int[] guess = _entry.Select(c => c - '0').ToArray();
			_entry = "";
			_guesses++;

			// Right digits in place first, then the code's other digits, each used once.
			var marks = new Color[CodeLength];
			// Holds the code's digits that were not matched in place; each gold mark removes one
			// of them, so a repeated guess digit goes gold only as often as the code still holds
			// it. For example, code 1234 and guess 1111 give green then three greys, since the
			// code has no spare 1.
			var left = new List<int>();
			for (int i = 0; i < CodeLength; i++)
			{
				marks[i] = guess[i] == _code[i] ? Color.LimeGreen : Color.DimGray;
				if (guess[i] != _code[i])
					left.Add(_code[i]);
			}
			for (int i = 0; i < CodeLength; i++)
			{
				if (guess[i] != _code[i] && left.Remove(guess[i]))
					marks[i] = Color.Gold;
			}

			if (marks.All(m => m == Color.LimeGreen))
			{
				_locksOpened++;
				// _guesses includes the opening guess: three guesses score 250 × 8 = 2000, and any
				// count from ten upwards scores 250.
				_score += 250 * Math.Max(1, 11 - _guesses);
				ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\powerup", SoundEffectPlayFlags.None);
				for (int i = 0; i < 8; i++)
					AddParticle(_layer, _entryBoxes[MathUtil.RandomInt(CodeLength)].Position, Color.LimeGreen);
				NewLock();
				return;
			}

			var row = new TaptitudeRectangleSprite[CodeLength];
			for (int i = 0; i < CodeLength; i++)
			{
				row[i] = NewDigitBox(i, 0, guess[i].ToString());
				row[i].Color = marks[i];
			}
			_history.Add(row);
			// Drops the oldest row once a seventh is added.
			if (_history.Count > ShownGuesses)
			{
				foreach (var box in _history[0])
					_layer.SpriteManager.Root.Children.Remove(box);
				_history.RemoveAt(0);
			}
			// The newest guess sits just above the entry row.
			for (int r = 0; r < _history.Count; r++)
				foreach (var box in _history[r])
					box.Position = new Vector2(box.Position.X, 440 - (_history.Count - r) * DigitBox);
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);
			if (IsComplete)
				return;

			_timeLeft -= time.ElapsedGameTime;
			// The shown time is clamped at zero, though _timeLeft itself may run below it.
			ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, _timeLeft.TotalMilliseconds)) + "  Locks " + _locksOpened;
			if (_timeLeft <= TimeSpan.Zero)
				OnLevelComplete();
		}

		public override void UpdateScore()
		{
			Score = _score;
		}
	}
}
