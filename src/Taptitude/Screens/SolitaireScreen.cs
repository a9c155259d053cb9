/*
 * Runs a Klondike solitaire level: it deals 28 cards into seven tableau stacks, draws cards from a
 * stock onto a face-up pile, and lets the player drag single cards or face-up runs between
 * containers. A touch that begins on a sprite of the card layer stores a deferred begin action.
 * Touch move runs that action once the finger leaves a 5 pixel radius, and from then on it moves
 * the selected sprite. Touch end or pause runs the end action set by the begin action, which hands
 * the card to the nearest overlapping container or animates it back. _fAnimationPending and
 * _dragTouchID stop new touches, draws and upgrades while a card is in flight or being dragged.
 * OnUpdate ends the level when four home decks each hold 13 cards, auto-plays the last cards once
 * nothing is left to reveal, and scores elapsed milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Graphics;
using Taptitude.Descriptors;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using MiveNix.Audio;
using MiveNix.Animation;
using MiveNix.Util;
using Taptitude.Stats;

namespace Taptitude.Screens
{
	public class SolitaireScreen : TaptitudeGameScreen
	{
		/// <summary>
		/// Face-up pile that drawn cards fly to; when the stock is empty a stock tap moves all of
		/// its cards back.
		/// </summary>
		private DeckSprite _playDeck;
		private DeckSprite _drawDeck;
		private List<KlondikeHomeDeckSprite> _homeBases = new List<KlondikeHomeDeckSprite>();
		private List<KlondikeStackSprite> _stacks = new List<KlondikeStackSprite>();
		private ScreenLayer _cardLayer;
		/// <summary>
		/// Touch on the stock, or -1 for none; while set, further stock taps are ignored until that
		/// touch ends.
		/// </summary>
		private int _drawTouchID = -1;
		/// <summary>
		/// Touch driving a drag, or -1; while set, OnTouchBegin, upgrades and the auto-finish check
		/// do nothing.
		/// </summary>
		private int _dragTouchID = -1;
		private Vector2 _dragAnchor;
		/// <summary>
		/// Added to the touch position to place the dragged sprite; zero for single cards, a
		/// vertical gap for stacks.
		/// </summary>
		private Vector2 _dragPositionOffset;
		/// <summary>
		/// Deferred until the touch moves past the tolerance, run once, then cleared, so a plain
		/// tap never lifts a card.
		/// </summary>
		private Action<Vector2> _dragBeginAction;
		/// <summary>
		/// Only the begin action assigns this, so releasing a touch that never moved far enough has
		/// nothing to run.
		/// </summary>
		private Action _dragEndAction;
		private ScreenLayer _dragLayer;
		private ISelectable _selectedSprite;
		private TimeSpan _time;
		private int _drawCount = 3;
		/// <summary>
		/// True while cards are animating; the auto-finish sets it and never clears it, so that
		/// branch fires once.
		/// </summary>
		private bool _fAnimationPending = false;
		private Vector2 _drawDeckPosition = new Vector2(40, 200);

		public SolitaireScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			UpgradeHud.IsInventoryEnabled = true;
			UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Bottom;
			UpgradeHud.Orientation = MiveNix.Layout.Orientation.Horizontal;
		}

		protected override void SetUpgradeHudMargin()
		{
			// Left and bottom margins are 10, the right margin is 0, and the top margin is the
			// default HUD top margin.
			UpgradeHud.Margin = new MiveNix.Util.Thickness(10, GetDefaultHudTopMargin(), 00, 10);
		}

		protected override void OnUpgradeSelected(Upgrades.Upgrade upgrade)
		{
			if (!_fAnimationPending && _dragTouchID == -1)
			{
				base.OnUpgradeSelected(upgrade);
				// TryConsume is evaluated last, so an upgrade is only used up when the stock still
				// has a card to draw.
				if (upgrade.SerializeName == "DrawOne" && _drawDeck.CardCount > 0 && upgrade.TryConsume(LevelDescriptor.ID, 1))
				{
					DoDraw(1);
				}
			}
		}

		public override string GetScoreText()
		{
			return base.GetScoreText();
		}

		private void InitCards()
		{
			Vector2 scale = new Vector2(0.8f);

			_drawDeck = new DeckSprite(ScreenManager.Game.Content);
			_drawDeck.Position = _drawDeckPosition;
			_drawDeck.Scale = scale;
			_drawDeck.AddStandardCards(CardBackTheme.Blue);
			_cardLayer.SpriteManager.Root.Children.Add(_drawDeck);

			//Setup cardslots and dealing

			float padding = 10;
			float columnSpacing = 75;

			_playDeck = new DeckSprite(ScreenManager.Game.Content);

            _playDeck.Position = _drawDeck.Position + new Vector2(columnSpacing, 0);
            _playDeck.Frame = new Frame();
            _playDeck.Scale = scale;
            _cardLayer.SpriteManager.Root.Children.Add(_playDeck);

			// Home decks start two columns right of the stock and step by 85, so with the stock at
			// X 40 they sit at 190, 275, 360 and 445.
			float offset = 2 * columnSpacing;
			for (int i = 0; i < 4; ++i)
			{
				KlondikeHomeDeckSprite homeDeck = new KlondikeHomeDeckSprite(this, ScreenManager.Game.Content);
				homeDeck.Position = _drawDeck.Position + new Vector2(offset, 0);
				homeDeck.Scale = scale;

				_cardLayer.SpriteManager.Root.Children.Add(homeDeck);
				_homeBases.Add(homeDeck);

				offset += columnSpacing + padding;
			}

			float x = _drawDeck.Position.X;
			// Tableau row is 160 below the stock, at Y 360, with columns at X 40, 106, 172, up to
			// 436.
			float y = _drawDeck.Position.Y + 160;
			float cardSpacing = 66;
			
			for (int column = 0; column < 7; ++column)
			{
				KlondikeStackSprite stack = new KlondikeStackSprite();
				stack.Position = new Vector2(x, y);
				stack.Scale = scale;

				_cardLayer.SpriteManager.Root.Children.Add(stack);
				_stacks.Add(stack);

				x += cardSpacing;
				// Column c receives c + 1 cards, so the seven columns take 1 + 2 + ... + 7 = 28
				// cards from the stock.
				for (int count = 0; count < column + 1; ++count)
				{
					var card = _drawDeck.GetCard(0);
					_drawDeck.RemoveCard(card);
					_stacks[column].AddCard(card);

					// Only the last card dealt to each column is turned face up.
					if (count >= column)
						card.Flip(ClockManager);
				}
			}
		}



		public override void LoadLevel()
		{
			base.LoadLevel();

			CameraManager interfaceCamera = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);

			_dragLayer = AddLayer(interfaceCamera);
			// Both layers share one overlay camera, and _cardLayer must exist before InitCards
			// adds sprites to it.
			_cardLayer = AddLayer(interfaceCamera);

			InitCards();
		}

		protected override void OnPaused()
		{
			// Running the end action here drops a lifted card as if released, so a pause never
			// leaves it on the drag layer.
			if (_dragEndAction != null)
				_dragEndAction();

			// Pausing ends any drag as if released, and the begin and end actions are cleared
			// here.
			_dragPositionOffset = Vector2.Zero;
			_dragTouchID = -1;
			_drawTouchID = -1;
			_dragBeginAction = null;
			_dragEndAction = null;

			base.OnPaused();
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			if(!IsPaused && !IsComplete && _dragTouchID == -1 && !_fAnimationPending)
			{
				SetSelectedSprite(null);

				// Only the card layer is hit tested, so sprites lifted onto the drag layer cannot
				// be grabbed again mid-flight.
				Sprite dragSprite = _cardLayer.SpriteManager.Root.HitTestPoint(position);
				
				DeckSprite deck;

				KlondikeStackSprite stack;

				if ((deck = dragSprite as DeckSprite) != null)
					OnDeckTouchBegin(id, position, deck);
				else if ((stack = dragSprite as KlondikeStackSprite) != null)
					OnStackTouchBegin(id, position, stack);
			}

				// The base handler runs for every touch, even one ignored by the gate above.
				base.OnTouchBegin(id, position);
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			if(!IsPaused && !IsComplete)
			{
				if(id == _drawTouchID)
				{
					_drawTouchID = -1;
				}
				else if (id == _dragTouchID)
				{
					// Null when the touch never passed the tolerance; the card then never left its
					// container and needs no restoring.
					if (_dragEndAction != null)
						_dragEndAction();

					_dragPositionOffset = Vector2.Zero;
					_dragTouchID = -1;
					_dragBeginAction = null;
					_dragEndAction = null;
				}
			}

			base.OnTouchEnd(id, position);
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			if(!IsPaused && !IsComplete)
			{
				const float DragAnchorTolerance = 5;
				if(id == _dragTouchID)
				{
					// Measured from the anchor, so a finger back within 5 pixels of where it
					// started does not move the sprite.
					if(Math.Abs((_dragAnchor - position).Length()) > DragAnchorTolerance)
					{
						if(_dragBeginAction != null)
						{
							_dragBeginAction(position);
							_dragBeginAction = null;
						}

						// Drag the sprite
						Sprite spr = _selectedSprite as Sprite;
						if(spr != null)
						{
							// Puts the sprite at the finger plus _dragPositionOffset; for a single
							// card the offset is zero, so its position snaps to the finger.
							spr.Position = position + _dragPositionOffset;
						}
					}
				}
			}

			base.OnTouchMove(id, position);
		}

		private void OnDeckTouchBegin(int id, Vector2 position, DeckSprite deck)
		{
			if (_drawDeck == deck)
			{
				OnDrawDeckTouchBegin(id);
			}
			else
			{
				OnFaceUpDeckTouchBegin(id, position, deck);
			}
		}

		private void OnDrawDeckTouchBegin(int id)
		{
			if (_drawTouchID == -1)
			{
				_drawTouchID = id;

				if(_drawDeck.CardCount > 0)
				{	
					DoDraw(_drawCount);
				}
				else
				{
					ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\Shuffle", SoundEffectPlayFlags.None);

					// Empties the play deck back into the stock, calling Flip on each card so it
					// turns back over, the same call that turned it face up when drawn.
					while (_playDeck.CardCount > 0)
					{
						var card = _playDeck.GetCard(0);
						_playDeck.RemoveCard(card);
						_drawDeck.AddCard(card);
						card.Flip(ClockManager);
					}
				}
			}
		}

		private void DoDraw(int drawCount)
		{
			// Cleared only when the last flight lands, which blocks input until then; callers only
			// draw when the stock is not empty.
			_fAnimationPending = true;
			float delay = 0;

			// Example: a draw of 3 with 2 cards left gives awaiting 2, two timers at delays 0 and
			// 0.3, and the flag clears after the second landing.
			int awaiting = Math.Min(_drawDeck.CardCount, drawCount);
			for (int i = 0; i < awaiting; ++i)
			{
				Timer timer = new Timer(ClockManager);
				timer.Duration = delay;

				timer.Complete += (object s, EventArgs e) =>
				{
					// The card is taken when the timer fires, not when it is scheduled, so each
					// timer takes whatever card is on top by then.
					Taptitude.Sprites.CardSprite card = _drawDeck.GetCard(0);
					_drawDeck.RemoveCard(card);

					_dragLayer.SpriteManager.Root.Children.Add(card);
					card.Flip(ClockManager);
					// Shifts the card by the stock's position so that its flight from the drag
					// layer starts at the stock.
					card.Position += _drawDeck.Position;

					Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager);
					anim.From = card.Position;
					anim.To = _playDeck.Position;
					anim.Duration = .25;
					anim.ProgressTransform = ProgressTransforms.Snake;
					anim.Apply = (Vector2 v) =>
					{
						card.Position = v;
					};
					anim.Complete += (object s2, EventArgs e2) =>
					{
						_dragLayer.SpriteManager.Root.Children.Remove(card);
						_playDeck.AddCard(card);
						// The counter is shared by every closure of this call, so only the last
						// completing flight clears the flag.
						--awaiting;
						if (awaiting <= 0)
						{
							_fAnimationPending = false;
						}
					};
					anim.Start();

					ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
				};

				timer.Start();

				delay += .3f;
			}
		}

		private void OnFaceUpDeckTouchBegin(int id, Vector2 position, DeckSprite deck)
		{
			// Home decks are DeckSprites too, so this also lets a card be dragged back off a home
			// deck.
			if (deck.CardCount > 0) // There are face-up cards. Draw them!
			{
				_dragTouchID = id;
				_dragAnchor = position;
				_dragPositionOffset = Vector2.Zero;
				CardSprite topCard = deck.GetCard(0);
				HandleCardDrag(topCard, deck);
			}
		}

		private void HandleCardDrag(CardSprite card, CardContainerSprite container)
		{
			SetSelectedSprite(card);
			_dragBeginAction = (Vector2 dragPos) =>
			{
				// Bring the sprite to DragLayer so it will be in view. Later we will put it back where it came from.
				container.RemoveCard(card);
				_dragLayer.SpriteManager.Root.Children.Add(card);

				ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);

				// We will hit test against our sprites on release. If we found a target we can compatibly cast to,
				// we want to move this card to its sprite. Otherwise we want it to animate back to our position.
				_dragEndAction = () =>
				{
					this.SetSelectedSprite(null);
					_dragLayer.SpriteManager.Root.Children.Remove(card);
					if (!TryAttachNearestContainer(card))
					{
						_dragLayer.SpriteManager.Root.Children.Add(card);
						

						_fAnimationPending = true;
						Vector2FromToAnimation a = new Vector2FromToAnimation(ClockManager);
						a.From = card.Position;
						// The card flies back to where its own container would attach it, then is
						// re-added once the flight ends.
						a.To = container.GetAttachPosition(card);
						a.Duration = 0.3f;
						a.ProgressTransform = ProgressTransforms.Snake;
						a.Apply = (v) => card.Position = v;
						a.Start();
						a.Complete += (object s, EventArgs e) =>
						{
							this._dragLayer.SpriteManager.Root.Children.Remove(card);
							this._fAnimationPending = false;
						    container.AddCard(card);
							ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
						};
					}
					else
					{
						ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip",
							SoundEffectPlayFlags.None);
					}

				};
			};
		}

		private void OnStackTouchBegin(int id, Vector2 position, KlondikeStackSprite stack)
		{
			// The drag touch is claimed even when there is nothing to drag; with no begin action,
			// move does nothing and touch end frees it.
			_dragTouchID = id;
			_dragAnchor = position;
			_dragPositionOffset = Vector2.Zero;
			if (stack.CardCount > 0)
			{
				CardSprite bottom = stack.GetCard(0);
				// Card 0 is the exposed end of the stack: tapping a face-down one turns it over
				// and counts a reveal instead of starting a drag.
				if (bottom.IsFacingDown)
				{
					bottom.Flip(ClockManager);
					ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
					ServiceCache<StatsService>.Get(this.TaptitudeGame).AddStatValue("CardsRevealed", 1);
				}
				else
					HandleStackDrag(stack, position);
			}
		}

		private void HandleStackDrag(KlondikeStackSprite stack, Vector2 position)
		{
			SetSelectedSprite(stack);
			_dragBeginAction = (Vector2 dragPos) =>
			{
				// Bring the sprite to DragLayer so it will be in view. Later we will put it back where it came from.
				KlondikeStackSprite floater = stack.DetatchFaceUp();
				SetSelectedSprite(floater);
				// Keeps only the vertical gap between the floater and the touch-begin point, so
				// the floater's X follows the finger.
				_dragPositionOffset = new Vector2(0, (floater.Position - position).Y);
				_dragLayer.SpriteManager.Root.Children.Add(floater);

				

				ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);

				// We will hit test against our sprites on release. If we found a target we can compatibly cast to,
				// we want to move this card to its sprite. Otherwise we want it to animate back to our position.
				_dragEndAction = delegate
				{
					this.SetSelectedSprite(null);

					int oldCount = floater.CardCount;

					int newCount = TryAttachNearestContainer(floater);
					// Example: a floater of 3 cards of which 1 is accepted gives newCount 1 < 3,
					// so the rest fly back and rejoin the source stack.
					if (newCount < oldCount)
					{
						this._fAnimationPending = true;
						Vector2FromToAnimation a = new Vector2FromToAnimation(ClockManager);
						a.From = floater.Position;
						a.To = stack.GetAttachPosition(floater);
						a.Duration = 0.3f;
						a.ProgressTransform = ProgressTransforms.Snake;
						a.Apply = (v) => floater.Position = v;
						a.Start();
						a.Complete += (object s, EventArgs e) =>
						{
							this._dragLayer.SpriteManager.Root.Children.Remove(floater);
							this._fAnimationPending = false;
							stack.TryAttach(floater, true);
							ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
						};
					}
					else
					{
						ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
						// Every card moved, so the empty floater is dropped from the drag layer.
						_dragLayer.SpriteManager.Root.Children.Remove(floater);
					}

				};
			};
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			bool allHomeDecksFull = true;
			for (int i = 0; i < _homeBases.Count; ++i)
			{
				KlondikeHomeDeckSprite homeBase = _homeBases[i];
					
				// A home deck counts as full only at exactly 13 cards, and the level ends when all
				// four are.
				if(homeBase.CardCount != 13)
				{
					allHomeDecksFull = false;
				}
			}

			if(allHomeDecksFull)
			{
				this.OnLevelComplete();
			}
			else if (!_fAnimationPending && _dragTouchID == -1 &&
			         _drawDeck.CardCount == 0 && _playDeck.CardCount == 0)
			{
				// Auto-finish starts only when idle, with stock and play deck empty and no
				// face-down card in any stack.
				bool canFinish = true;
				for (int i = 0; i < _stacks.Count; ++i)
				{
					if (_stacks[i].IsAnyCardFacingDown)
					{
						canFinish = false;
						break;
					}
				}
				if(canFinish)
				{
					_fAnimationPending = true;
					ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\applause", SoundEffectPlayFlags.None);
					// A 0.5 timer starts a chain that moves one card at a time to the home decks.
					new MiveNix.Animation.Timer(ClockManager, .5f, true, (object s,EventArgs ev) =>
				    {
                        this.DoFinishAnimationForNextCard();
				    });
				}
			}

			// Once complete, particles spawn at random points in an 800 by 600 area each frame,
			// and the clock stops.
			if(IsComplete)
				AddParticle(_dragLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(800, 600)), Theme.ParticleColor);
			else
				_time += time.ElapsedGameTime;

			base.OnUpdate(time);
		}

		private void DoFinishAnimationForNextCard()
		{
			// Scans the stacks in order and moves the first exposed card any home deck accepts;
			// the completion handler calls this again, so the chain stops when no card fits.
			for (int i = 0; i < _stacks.Count; ++i)
			{
				KlondikeStackSprite stack = _stacks[i];
				if (stack.CardCount > 0)
				{
					var bottom = stack.GetCard(0);
					for (int j = 0; j < _homeBases.Count; ++j)
					{
						KlondikeHomeDeckSprite homeBase = _homeBases[j];
						if (homeBase.CanAttach(bottom))
						{
							stack.RemoveCard(bottom);

                            ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);

							_dragLayer.SpriteManager.Root.Children.Add(bottom);
							// The card is repositioned to its attach point on the stack so its
							// flight starts where it sat.
							bottom.Position = stack.GetAttachPosition(bottom);

							Vector2FromToAnimation a = new Vector2FromToAnimation(ClockManager);
							a.From = bottom.Position;
							a.To = homeBase.GetAttachPosition(bottom);
							a.Duration = 0.2f;
							a.ProgressTransform = ProgressTransforms.Snake;
							a.Apply = (v) => bottom.Position = v;
							a.Start();
							a.Complete += (object s, EventArgs e) =>
							{
								this._dragLayer.SpriteManager.Root.Children.Remove(bottom);
                                ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\CardFlip", SoundEffectPlayFlags.None);
								homeBase.TryAttach(bottom, true);
								DoFinishAnimationForNextCard();
							};

							return;
						}
					}
				}
			}
		}

		private void SetSelectedSprite(ISelectable sprite)
		{
			if (_selectedSprite != null)
				_selectedSprite.IsSelected = false;

			if (sprite != null)
				sprite.IsSelected = true;

			_selectedSprite = sprite;
		}

		private bool TryAttachNearestContainer(CardSprite card)
		{
			bool attachSucceeded = false;
			CardContainerSprite container = GetNearestContainer(card);
			if (container != null)
			{
				attachSucceeded = container.TryAttach(card, false);
			}
			return attachSucceeded;
		}

		private int TryAttachNearestContainer(KlondikeStackSprite stack)
		{
			int moved = 0;
			CardContainerSprite container = GetNearestContainer(stack);
			KlondikeStackSprite stackContainer;
			KlondikeHomeDeckSprite homeContainer;
			if ((stackContainer = container as KlondikeStackSprite) != null)
			{
				moved = stackContainer.TryAttach(stack, false);
			}
			else if ((homeContainer = container as KlondikeHomeDeckSprite) != null)
			{
				moved = homeContainer.TryAttach(stack, false);
			}

			return moved;
		}

		private CardContainerSprite GetNearestContainer(Sprite sprite)
		{
			DeckSprite nearestDeck = null;
			// Bounds are offset by each sprite's position so the dragged sprite and the containers
			// are compared in one space.
			BoundingRect myRect = sprite.BoundingRectangle(1f);
			myRect.Min += sprite.Position;
			myRect.Max += sprite.Position;

			Vector2 myCenter = myRect.Center;
			for (int i = 0; i < _homeBases.Count; ++i)
			{
				KlondikeHomeDeckSprite home = _homeBases[i];
				var homeBounds = home.BoundingRectangle(1f);
				homeBounds.Min += home.Position;
				homeBounds.Max += home.Position;
				
				var diff = home.Position - myCenter;
				float homeLen = Math.Abs(diff.Length());
				if (BoundingRect.Intersect(homeBounds, myRect))
				{
					if (nearestDeck != null)
					{
						var diffOld = nearestDeck.Position - myCenter;
						// Among overlapping home decks the closest by straight distance wins; on a
						// tie the earlier one is kept.
						if (Math.Abs(diffOld.Length()) <= homeLen)
							continue;                       
					}
					nearestDeck = home;
				}
			}

			KlondikeStackSprite nearestStack = null;
			for(int i = 0; i < _stacks.Count; ++i)
			{
				KlondikeStackSprite stack = _stacks[i];
				var stackBounds = stack.BoundingRectangle(1f);
				stackBounds.Min += stack.Position;
				stackBounds.Max += stack.Position;

				float xDistance = Math.Abs((stack.Position - myCenter).X);
				if (BoundingRect.Intersect(stackBounds, myRect))
				{
					// Stacks are ranked by horizontal distance only, since a tall stack overlaps
					// far below its position; strict > keeps the earlier one on ties.
					if(nearestStack == null || Math.Abs((nearestStack.Position - myCenter).X) > xDistance)
					{
						nearestStack = stack;
					}
				}
			}

			if (nearestStack == null)
				return nearestDeck;

			if (nearestDeck == null)
				return nearestStack;

			// If both kinds overlap, the nearer by squared distance wins, with a tie going to the
			// home deck; null when nothing overlaps.
			return (nearestDeck.Position - myCenter).LengthSquared() <= (nearestStack.Position - myCenter).LengthSquared() ?
				(CardContainerSprite)nearestDeck : nearestStack;
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			
			ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\Shuffle", SoundEffectPlayFlags.None);
		}

		public override void UpdateScore()
		{
			// The score is elapsed play time in milliseconds, gathered in OnUpdate until the level
			// is complete.
			Score = (float)_time.TotalMilliseconds;
		}
	}
}
