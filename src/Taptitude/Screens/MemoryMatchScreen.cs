/*
 * Runs a timed memory-match level on a 4x5 grid of 20 cards. LoadLevel builds the layers and calls
 * InitCards, which deals shuffled pairs and records each card's grid position. OnActivated slides
 * the cards in, and the match clock starts once every slide finishes. Touch handlers track one
 * finger, highlight the face-down card under it and step the MatchState machine on release.
 * OnUpdate ends the level once no card is face down, and the score is the elapsed time in
 * milliseconds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using MiveNix.Core;
using MiveNix.Util;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Animation;
using SelsaVik;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	public class MemoryMatchScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Slot i's grid cell is fixed by i, and _desiredCardPositions[i] holds the matching target
		/// point for the same index.
		/// </summary>
		MemoryMatchCard[] _cards = new MemoryMatchCard[20];
		Vector2[] _desiredCardPositions = new Vector2[20];
		/// <summary>
		/// Blocked rejects new touches until a mismatched pair has flipped back face down.
		/// </summary>
		MatchState _state = MatchState.WaitingForFirstFlip;
		bool _sneakPeekEnabled;
		bool _inSneakPeakMode;
		bool _sneakPeekDismissed;
		ScreenLayer _cardLayer;

		public MemoryMatchScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);
			// The upgrade is looked up per level and only takes effect at the next OnActivated.
			_sneakPeekEnabled = inventory.IsUpgradeEnabled("SneakPeek", LevelDescriptor.ID);
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			// Compute total bounds of cards, slide in all cards from random edges of screen
			BoundingRect bounds = new BoundingRect(_desiredCardPositions[0], _desiredCardPositions[_desiredCardPositions.Length - 1]);
			int total = _desiredCardPositions.Length;
			// With sneak peek, each card is flipped face up here and stays that way until the
			// first touch dismisses the peek.
			_inSneakPeakMode = _sneakPeekEnabled;

			// offset is never changed, so all slides start together.
			float offset = 0;
			for (int i = 0; i < _cards.Length; i++)
			{
				MemoryMatchCard card = _cards[i];
				Vector2 desiredPos = _desiredCardPositions[i];
				if (_inSneakPeakMode)
				{
					card.Flip(ClockManager);
				}

				var slideAnim = new FloatFromToAnimation(ClockManager);
				slideAnim.From = 0;
				slideAnim.To = 1;
				slideAnim.Duration = 0.5;
				slideAnim.BeginOffset = offset;
				slideAnim.ProgressTransform = ProgressTransforms.Snake;
				slideAnim.Apply = v =>
				{
					Vector2 final = desiredPos;
					Vector2 initial = final - bounds.Center;
					initial.Normalize();
					// Start point: 600 units out from the grid centre along the line to the card's
					// target, so corner cards arrive diagonally. A card exactly at the centre
					// would give a zero vector here.
					initial = bounds.Center + initial * 600;
					Vector2 value = Vector2.Lerp(initial, final, v);
					card.Position = value;
				};
				FloatFromToAnimation anim = slideAnim;
				anim.Start();
				// Each finished slide decrements total, and only the twentieth sets _started,
				// which lets OnUpdate begin accumulating time.
				anim.Complete += (s, e) => _started = (--total) == 0;
			}
		}

		/// <summary>
		/// Deals the deck. Any empty slot i is paired with a random empty slot after it, and both
		/// get the same icon and Tag = i. Each icon is removed once used, so no two pairs share a
		/// face.
		/// </summary>
		void InitCards()
		{
			var icons = new List<Frame>();

			// Load all level icons for game
			var release = ((TaptitudeGame)ScreenManager.Game).LevelManager.GetGameReleaseDescriptor("taptitude_unlimited");
			foreach (var vol in release.Volumes)
				foreach (var level in vol.Levels)
					icons.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\Levels\\" + level.ID)));

			// Add the developers to the list of icons
			icons.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\alphaicon")));
			icons.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\betaicon")));
			icons.Add(new Frame(ScreenManager.Game.Content.Load<Texture2D>("Icons\\gammaicon")));

			// Create a 4x5 grid of cards, randomly assigning icon faces to back of cards
			float interval = 25;
			float left = 57;
			float top = 160;
			for (int i = 0; i < _cards.Length; i++)
			{
				MemoryMatchCard card = _cards[i];
				if (card == null)
				{
					// A slot still empty at the end has no slot left to pair with.
					if (i == _cards.Length - 1)
						throw new Exception("Unmatched card detected!");

					int next;
					// Retries until it hits an empty slot after i.
					while (_cards[next = MathUtil.RandomInt(i + 1, _cards.Length)] != null) { }

					// Create a pair of cards for this one
					int iconSelect = MathUtil.RandomInt(0, icons.Count);
					var icon = icons[iconSelect];
					icons.RemoveAt(iconSelect);
					MemoryMatchCard c1 = new MemoryMatchCard(ScreenManager.Game.Content, icon);
					MemoryMatchCard c2 = new MemoryMatchCard(ScreenManager.Game.Content, icon);
					c1.Tag = c2.Tag = i;

					// Assign those cards to where we need to
					_cards[i] = c1;
					_cards[next] = c2;

					card = c1;
				}

				// Add card to the card layer and set its position in the grid
				_cardLayer.SpriteManager.Root.Children.Add(card);
				BoundingRect bounds = card.BoundingRectangle(1);
				// Column is i % 4 and row is i / 4, and the point is the cell centre. For i = 5:
				// column 1, row 1, so x = 57 + (w + 25) + w/2 and y = 160 + (h + 25) + h/2.
				_desiredCardPositions[i] = new Vector2(left + (i % 4 * (bounds.Width + interval)) + bounds.Width / 2,
					top + (i / 4 * (bounds.Height + interval)) + bounds.Height / 2);
				// Parked off-screen until OnActivated slides it in.
				card.Position = new Vector2(-10000, -10000);
			}
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			// Create layer for cards
			var overlay = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
			// Both layers share one overlay. InitCards needs _cardLayer, so it must run after
			// this.
			_cardLayer = AddLayer(overlay);
			_rectangleLayer = AddLayer(overlay);

			// Rectangle state indicator
			BoundingRect bounds = new BoundingRect(new Vector2(0, 0), new Vector2(480, 800));
			// A full 480x800 tint, recoloured each update to show the Blocked state.
			_rectangle = new RectangleSprite()
			{
				Position = bounds.Center,
				Width = bounds.Width,
				Height = bounds.Height,
				Color = Color.Transparent
			};
			_rectangleLayer.SpriteManager.Root.Children.Add(_rectangle);

			InitCards();
		}

		/// <summary>
		/// Replaces any running scale animation and grows the card to 1.3x from its current scale,
		/// so an interrupted shrink carries on smoothly.
		/// </summary>
		void RestartSelectAnimation(MemoryMatchCard card)
		{
			if (card != null)
			{
				if (card.ScaleAnimation != null)
					card.ScaleAnimation.Stop();
				var toBig = new Vector2FromToAnimation(ClockManager);
				toBig.From = card.Scale;
				toBig.To = new Vector2(1.3f);
				toBig.Duration = 0.15f;
				toBig.ProgressTransform = ProgressTransforms.Snake;
				toBig.Apply = v => card.Scale = v;
				card.ScaleAnimation = toBig;
				card.ScaleAnimation.Start();
			}
		}

		void RestartUnselectAnimation(MemoryMatchCard card)
		{
			if (card != null)
			{
				if (card.ScaleAnimation != null)
					card.ScaleAnimation.Stop();
				var toDefault = new Vector2FromToAnimation(ClockManager);
				toDefault.From = card.Scale;
				toDefault.To = new Vector2(1);
				toDefault.Duration = 0.15f;
				toDefault.ProgressTransform = ProgressTransforms.Snake;
				toDefault.Apply = v => card.Scale = v;
				card.ScaleAnimation = toDefault;
				card.ScaleAnimation.Start();	
			}
		}

		/// <summary>
		/// -1 means no touch is being tracked. Only the touch that set it can move or release the
		/// selection.
		/// </summary>
		int _touchID = -1;
		MemoryMatchCard _selectedCard = null;
		MemoryMatchCard _lastFlippedCard = null;
		ScreenLayer _rectangleLayer;
		RectangleSprite _rectangle;

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			if (!IsComplete && !IsPaused && _touchID == -1 && _state != MatchState.Blocked)
			{
				if (!_inSneakPeakMode)
				{
					_touchID = id;
					MemoryMatchCard card = _cardLayer.SpriteManager.Root.HitTestPoint(position) as MemoryMatchCard;
					// Face-up cards are never selected, but the touch is still captured.
					if (card == null || card.IsFacingDown)
						_selectedCard = card;
					RestartSelectAnimation(_selectedCard);
				}
				else if (!_sneakPeekDismissed)
				{
					_sneakPeekDismissed = true;
					int flipcount = _cards.Length;
					for (int i = 0; i < _cards.Length; i++)
					{
						MemoryMatchCard card = _cards[i];
						card.Flip(ClockManager, () => { if (--flipcount == 0) _inSneakPeakMode = false; });
					}
				}
			}
			base.OnTouchBegin(id, position);
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			if (!IsComplete && !IsPaused && !_inSneakPeakMode)
			{
				if (_touchID == id)
				{
					MemoryMatchCard card = _cardLayer.SpriteManager.Root.HitTestPoint(position) as MemoryMatchCard;
					if (card != null)
					{
						// Wait until the selected animation completes till we restart the unselected animation
						if (card.ScaleAnimation != null && card.ScaleAnimation.Progress < 1)
							card.ScaleAnimation.Complete += new EventHandler((s, e) => RestartUnselectAnimation(card));
						else
							RestartUnselectAnimation(card);

						if (card.IsFacingDown)
						{
							if (_state == MatchState.WaitingForFirstFlip)
							{
								card.Flip(ClockManager);
								_lastFlippedCard = card;
								_state = MatchState.OneFlipped;
							}
							else
							{
								// TryMatch runs before this card flips, so the card itself is
								// still face down and is skipped.
								if (TryMatch(card))
								{
									MemoryMatchCard last = _lastFlippedCard;
									card.Flip(ClockManager, () =>
									{
										card.DoGleam(ClockManager, 0);
										card.Explode(ScreenManager.Game.Content, ClockManager);
										last.DoGleam(ClockManager, 0);
										last.Explode(ScreenManager.Game.Content, ClockManager);
									});
									// State resets at once, while the flip and explosion still
									// play, so the next pair can start right away.
									HandleSuccessfulMatch(card);
								}
								else
								{
									_state = MatchState.Blocked;
									// HandleFailedMatch waits for this flip so both faces are
									// visible before they turn back.
									card.Flip(ClockManager, () => HandleFailedMatch(card));
								}
							}
						}
					}
					else
						RestartUnselectAnimation(_selectedCard);
					_selectedCard = null;
					_touchID = -1;
				}
			}

			base.OnTouchEnd(id, position);
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			if (!IsComplete && !IsPaused && !_inSneakPeakMode)
			{
				if (_touchID == id)
				{
					MemoryMatchCard card = _cardLayer.SpriteManager.Root.HitTestPoint(position) as MemoryMatchCard;
					// While dragging, the highlight follows the finger. Face-up cards and empty
					// space clear it.
					if (card != _selectedCard)
					{
						RestartUnselectAnimation(_selectedCard);
						if (card != null && card.IsFacingDown)
						{
							_selectedCard = card;
							RestartSelectAnimation(_selectedCard);
						}
						else
							_selectedCard = null;
					}
				}
			}
			base.OnTouchMove(id, position);
		}

		/// <summary>
		/// Called while card is still face down. Only the last flipped card with the same Tag
		/// counts as its partner.
		/// </summary>
		bool TryMatch(MemoryMatchCard card)
		{
			bool retVal = false;
			// Only a face-up card counts, and it must be the pending first flip with the same Tag,
			// which InitCards gave only to its partner.
			foreach (MemoryMatchCard card2 in _cards)
			{
				if (!card2.IsFacingDown)
				{
					if (card2 == _lastFlippedCard && card2 != card && card2.Tag == card.Tag)
					{
						retVal = true;
						break;
					}
				}
			}

			return retVal;
		}

		void HandleSuccessfulMatch(MemoryMatchCard card)
		{
			_lastFlippedCard = null;
			_state = MatchState.WaitingForFirstFlip;
		}

		void HandleFailedMatch(MemoryMatchCard card)
		{
			// Copied before _lastFlippedCard is cleared below, because the timer callback runs
			// later.
			MemoryMatchCard lastCard = _lastFlippedCard;
			new Timer(ClockManager, 0.1f, true, (s, e) =>
			{
				RestartSelectAnimation(card);
				RestartSelectAnimation(lastCard);
				// Hooked onto the grow animation RestartSelectAnimation has just created, so each
				// card pulses and then flips back and shrinks.
				card.ScaleAnimation.Complete += new EventHandler((a,b) =>
				{
					card.Flip(ClockManager);
					RestartUnselectAnimation(card);
				});
				lastCard.ScaleAnimation.Complete += new EventHandler((a, b) =>
			{
				lastCard.Flip(ClockManager);
				RestartUnselectAnimation(lastCard);
			});
			// The block lifts inside the timer callback, not when HandleFailedMatch returns.
			_state = MatchState.WaitingForFirstFlip;
			});
			_lastFlippedCard = null;
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			if (!IsComplete)
			{
				// Update match time if not completed and it has officially started
				if (_started)
				{
					_time += time.ElapsedGameTime;
				}

				// Check to see if all cards have been matched
				bool complete = true;
				for (int i = 0; i < _cards.Length; i++)
				{
					// Any face-down card means at least one pair is unmatched.
					if (_cards[i].IsFacingDown)
					{
						complete = false;
						break;
					}
				}

				// During the peek all cards are face up, which would otherwise count as complete.
				if (complete && !_inSneakPeakMode)
				{
					OnLevelComplete();
				}
			}

			// Update display to indicate red when waiting for cards to be flipped back
			if (_state == MatchState.Blocked)
				_rectangle.Color = Color.DarkRed * 0.25f;
			else
				_rectangle.Color = Color.Transparent;

			base.OnUpdate(time);
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();

			// Gleam all the cards
			float delay = 0;
			// Staggered by 0.07 s, so card k gleams at 0.07k s and the last of the 20 at 1.33 s.
			foreach (MemoryMatchCard card in _cards)
			{
				card.DoGleam(ClockManager, delay);
				delay += 0.07f;
			}
		}

		TimeSpan _time;
		bool _started = false;
		public override void UpdateScore()
		{
			// Score is the match time in milliseconds, counted from the end of the slide-in.
			this.Score = (float)_time.TotalMilliseconds;
		}

		enum MatchState
		{
			WaitingForFirstFlip,
			OneFlipped,
			Blocked
		}
	}
}
