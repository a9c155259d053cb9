/*
 * Runs a coin-flip wager level: the player picks a wager with held plus and minus buttons, then
 * presses a flip button to risk it against the coin total read from the inventory service.
 * LoadLevel builds the overlay, OnLoadComplete fills in the coin count, OnUpdate and the touch
 * handlers adjust the wager, and DoFlip chains animations that end in the random result. If the
 * DoubleDown upgrade is enabled and the first flip wins, DoFlip runs once more with a doubled
 * stake before OnLevelComplete applies BonusCoins. The _fFlipPressed flag locks input and upgrade
 * menus once a flip starts.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Screens;
using MiveNix.Core;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Layout;
using BEPUphysics;
using MiveNix.Input;
using Taptitude.Upgrades;
using MiveNix;

namespace Taptitude.Screens
{
	/// <summary>
	/// _winner starts false and stays the result of the latest flip, so DoFlip also uses it to tell
	/// a first flip from a double-down replay.
	/// </summary>
	public class HeadsUpScreen : TaptitudeGameScreen
	{
		private ScreenLayer _coinLayer;
		private CoinSprite _coinSprite;
		private TaptitudeRectangleSprite _increaseWagerSprite;
		private TaptitudeRectangleSprite _decreaseWagerSprite;
		private TaptitudeRectangleSprite _doFlipSprite;
		private TaptitudeRectangleSprite _captureButton;
		private TextSprite _wagerText;
		private long _totalCoins;
		private StackPanel _totalCoinsUI;
		private TextBlock _totalCoinsTextBlock;
		private bool _fFlipPressed;
		private bool _winner;
		private float _wager;
		private float _doubleDownWager;
		private TimeSpan _wagerPressedTime;
		private bool _luckyCharmEnabled;
		private bool _doubleDownEnabled;
		private bool _doubleDownFlipped;

		/// <summary>
		/// Id of the single touch being tracked, or -1 when none; other fingers are ignored while
		/// it is set.
		/// </summary>
		private int _touchID = -1;

		public HeadsUpScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			UpgradeHud.IsInventoryEnabled = true;
		}

		protected override void OnUpgradeSelected(Taptitude.Upgrades.Upgrade upgrade)
		{
			// Upgrade and inventory menus stay closed once a flip has begun, so upgrades cannot
			// change during the animation.
			if (!_fFlipPressed)
				base.OnUpgradeSelected(upgrade);
		}
		
		protected override void OnInventorySelected()
		{
			if (!_fFlipPressed)
				base.OnInventorySelected();
		}
		
		public override void OnLoadComplete()
		{
			base.OnLoadComplete();

			// Score text stays hidden until DoFlip reports a result.
			IsScoreEnabled = false;

			var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			
			_totalCoins = inventory.GetCoinCount();

			
			// Needs LoadLevel to have run first, because that is where the text block is created.
			_totalCoinsTextBlock.Text = String.Format("{0:n0}", _totalCoins);
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			_coinLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

			_totalCoinsUI = new StackPanel()
								{
									Orientation = Orientation.Horizontal,
									VerticalAlignment = VerticalAlignment.Top,
									HorizontalAlignment = HorizontalAlignment.Right,
									Margin = new Thickness(0, 0, 0, 20)
								};
			_coinLayer.LayoutManager.RootElement.Children.Add(_totalCoinsUI);

			var coinIcon = new Image(TaptitudeGame.ZoomUiBuilder.CoinIcon)
							   {
								   Width = 50,
								   Height = 50
							   };
			_totalCoinsUI.Children.Add(coinIcon);
			
			_totalCoinsTextBlock = new TextBlock(ReasonText.Font)
									   {
										   Text = "0",
										   Margin = new Thickness(8, 0, 0, 0),
										   VerticalAlignment = VerticalAlignment.Bottom
									   };
			_totalCoinsUI.Children.Add(_totalCoinsTextBlock);

			// The coin is not added to any layer here; the first DoFlip wraps it in a holder
			// sprite and adds it beside the flip button.
			_coinSprite = new CoinSprite(new Frame(TaptitudeGame.Content.Load<Texture2D>(@"Icons\coinheads")), TaptitudeGame.ZoomUiBuilder.CoinIcon)
							  {
								  Position = new Vector2(240, 325),
								  Scale = new Vector2(1.5f, 1.5f)
							  };

			_doFlipSprite = new TaptitudeRectangleSprite(TaptitudeGame.Content)
								{
									Position = new Vector2(240, _coinSprite.Position.Y),
									Width = 150, 
									Height = 75,
									StrokeThickness = 10,
									StrokeColor = Color.White,
									TextColor = Color.White,
									Color = Theme.SecondaryCircleColor,
									Text = "Flip!"
								};
			_coinLayer.SpriteManager.Root.Children.Add(_doFlipSprite);

			_wagerText = new TextSprite(ReasonText.Font)
							 {
								 Position = new Vector2(240, 550),
								 Text = "0"
							 };
			_coinLayer.SpriteManager.Root.Children.Add(_wagerText);

			const float buttonOffset = 85;

			_increaseWagerSprite = new TaptitudeRectangleSprite(TaptitudeGame.Content)
									   {
										   Position = _wagerText.Position + new Vector2(75, buttonOffset),
										   Width = 100,
										   Height = 100,
										   StrokeThickness = 10,
										   StrokeColor = Color.White,
										   TextColor = Color.White,
										   Color = Theme.CircleColor,
										   Text = "+"
									   };
			_coinLayer.SpriteManager.Root.Children.Add(_increaseWagerSprite);

			_decreaseWagerSprite = new TaptitudeRectangleSprite(TaptitudeGame.Content)
									   {
										   Position = _wagerText.Position + new Vector2(-75, buttonOffset),
										   Width = 100,
										   Height = 100,
										   StrokeThickness = 10,
										   StrokeColor = Color.White,
										   TextColor = Color.White,
										   Color = Theme.CircleColor,
										   Text = "-"
									   };
			_coinLayer.SpriteManager.Root.Children.Add(_decreaseWagerSprite);
		}

		/// <summary>
		/// While the game is unpaused and the level is not complete, holding plus or minus changes
		/// the wager faster the longer it is held; after completion, one random particle is added
		/// on each update.
		/// </summary>
		protected override void OnUpdate(GameEngineTime time)
		{
			if (IsComplete)
			{
				AddParticle(_coinLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
			}
			else if (!IsPaused)
			{
				if (_captureButton == _increaseWagerSprite || _captureButton == _decreaseWagerSprite)
				{
					float delta = 0;
					// TimeSpan.MaxValue, set in OnTouchBegin, marks the first update of a press:
					// it applies a step of 1 at once and starts the hold timer. After that,
					// nothing changes until half a second has passed.
					if (_wagerPressedTime == TimeSpan.MaxValue)
					{
						delta = 1;
						_wagerPressedTime = time.TotalGameTime;
					}

					var length = time.TotalGameTime.TotalSeconds - _wagerPressedTime.TotalSeconds;
					// Step per update comes from the hold length: at 1s, Lerp(1,5,0.5)=3; at 5s,
					// Lerp(5,200,0.5)=102.5; from 20s on, 8000.
					if (length > .5)
					{
						float span = 2;
						float start = 1;
						float end = 5;

						if (length > 2)
						{
							span = 10;
							start = 5;
							end = 200;

							if (length > 10)
							{
								span = 20;
								start = 200;
								end = 8000;
							}
						}

						delta = MathHelper.Lerp(start, end, (float)Math.Min(span, length) / span);
					}

					// Keeps the wager between 0 and the current coin total, so a wager can never
					// exceed what the player holds.
					_wager = Math.Min(_totalCoins, Math.Max(0, _captureButton == _increaseWagerSprite ? _wager + delta : _wager - delta));
					// Second clamp keeps the float wager low enough that wager plus doubled wager
					// still fits the int casts used for coins and bonus.
					_wager = Math.Min(int.MaxValue / 4, _wager);

				}

				// After a double-down replay, the doubled stake is shown instead of the original
				// wager.
				_wagerText.Text = LevelDescriptor.ConvertScore(_doubleDownFlipped ? _doubleDownWager : _wager);
			}

			base.OnUpdate(time);
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (!IsComplete && !IsPaused)
			{
				if (!_fFlipPressed && _touchID == -1)
				{
					_touchID = id;

					// Only rectangle sprites count as hits, which here means the flip, plus and
					// minus buttons; the pressed button is tinted until released.
					var touchedSprite = _coinLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeRectangleSprite;
					if (touchedSprite != null)
					{
						_captureButton = touchedSprite;
						_captureButton.Color = Theme.CircleStrokeColor;

						if (_captureButton == _increaseWagerSprite || _captureButton == _decreaseWagerSprite)
						{
							_wagerPressedTime = TimeSpan.MaxValue;
						}
					}
				}
			}
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);

			if (!IsComplete && !IsPaused && !_fFlipPressed && _touchID == id)
			{
				TaptitudeRectangleSprite touchedSprite =
					_coinLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeRectangleSprite;

				// Sliding off the captured button cancels it, so lifting the finger elsewhere does
				// not trigger a flip. _touchID stays set until the touch ends.
				if (touchedSprite != _captureButton && _captureButton != null)
				{
					ReleaseCapture();
				}
			}
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);

			// A touch that ends while paused still frees the tracked id, so later touches are not
			// blocked.
			if (IsPaused && _touchID == id)
				_touchID = -1;

			if (!IsComplete && !IsPaused)
			{
				if (!_fFlipPressed && _touchID == id)
				{
					_touchID = -1;

					if (_captureButton != null)
					{
						if (_captureButton == _doFlipSprite)
						{
							// DoubleDown is read at flip time from the enabled upgrades, so it
							// decides whether a winning flip is replayed.
							_doubleDownEnabled = EnabledUpgrades.ContainsKey("DoubleDown");
							DoFlip();
						}

						ReleaseCapture();
					}
				}
			}
		}

		private void ReleaseCapture()
		{
			// The flip button keeps its pressed tint because DoFlip fades it out.
			if (_captureButton != _doFlipSprite)
			{
				_captureButton.Color = Theme.CircleColor;
			}
			_captureButton = null;
		}

		/// <summary>
		/// Fades out the flip button and fades in the coin. It then picks the result, spins,
		/// rotates and scales the coin, and either replays for a double down or completes the
		/// level.
		/// </summary>
		protected void DoFlip()
		{
			_fFlipPressed = true;

			new FloatFromToAnimation(ClockManager)
			{
				From = 1,
				To = 0,
				Duration = .5,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v =>
				{
					_doFlipSprite.Color *= v;
					_doFlipSprite.StrokeColor *= v;
					_doFlipSprite.TextColor *= v;
				}
			}.Start();

			var holderSprite = _coinSprite.Parent;

			// On a first flip the coin is centered in a new holder sprite so rotation and scale
			// pivot on it. A replay after a win reuses that holder as the coin's parent.
			if(!_winner)
			{
				_coinSprite.Color = Color.Transparent;

				holderSprite = new Sprite
								   {
									   Position = _coinSprite.Position
								   };
				_coinSprite.Position = Vector2.Zero;

				holderSprite.Children.Add(_coinSprite);
				_doFlipSprite.Parent.Children.Add(holderSprite);
			}

			var fadeInAnimation = new ColorFromToAnimation(ClockManager)
			{
				From = _coinSprite.Color,
				To = Color.White,
				Duration = .5,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v =>
				{
					_coinSprite.Color = v;
				}
			};
			fadeInAnimation.Start();
			fadeInAnimation.Complete += (s2, e2) =>
								{
									// The win chance passed to RandomBool is .45, or .49 with
									// LuckyCharm enabled.
									float chance = _luckyCharmEnabled ? .49f : .45f;

									_winner = MathUtil.RandomBool(chance);

									// The frame count given to the spin depends on the result: 20
									// for a win, 21 for a loss.
									int frames = _winner ? 20 : 21;
									float time = 3;

									_coinSprite.BeginSpinning(ClockManager, 0, frames, time);

									new FloatFromToAnimation(ClockManager)
									{
										From = 0,
										To = MathHelper.TwoPi,
										Duration = time,
										ProgressTransform = ProgressTransforms.Snake,
										Apply = v =>
										{
											holderSprite.Rotation = v;
										}
									}.Start();

									var scaleAnimation = new Vector2FromToAnimation(ClockManager)
									{
										From = holderSprite.Scale,
										To = holderSprite.Scale * 2,
										Duration = time / 2,
										AutoReverse = true,
										ProgressTransform = ProgressTransforms.Snake,
										Apply = v =>
										{
											holderSprite.Scale = v;
										}
									};
									scaleAnimation.Start();
									scaleAnimation.Complete += (s3, e3) =>
									                      {
									                      	// The wager is added to the shown total now, then
									                      	// the stake doubles. Example with wager 100: a
									                      	// second win adds 200 more (bonus 300); a second
									                      	// loss removes 200 (net -100, matching a bonus of
									                      	// -100).
									                      	if(_doubleDownEnabled && _winner && !_doubleDownFlipped)
									                      	{
																// Replay the animation

																AnimateCoins((int) _wager);

																_doubleDownFlipped = true;
																_doubleDownWager = _wager * 2;

																DoFlip();
									                      	}
									                      	else
									                      	{
																IsScoreEnabled = true;
																ScoreSprite.TextColor = _winner ? Color.LimeGreen : Color.DarkRed;
																BonusCoins = _winner ? (int) _wager + (int) _doubleDownWager : -(int) _wager;
																OnLevelComplete();
									                      	}
									                      };
								};
		}

		/// <summary>
		/// End actions are ignored while a flip animation is running.
		/// </summary>
		protected override void OnEndAction(object sender, ActionEventArgs e)
		{
			if (IsPaused || IsComplete || !_fFlipPressed)
				base.OnEndAction(sender, e);
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
			_wagerText.Text = "";
			AnimateCoins(_doubleDownFlipped ? (int) _doubleDownWager : (int) _wager);
		}

		/// <summary>
		/// Animates the shown coin total up on a win or down on a loss by extraCoins, over three
		/// quarters of the finish transition. It writes each step back into _totalCoins, which also
		/// caps the wager.
		/// </summary>
		private void AnimateCoins(int extraCoins)
		{
			new IntFromToAnimation(ClockManager)
			{
				From = (int)_totalCoins,
				To = _winner ? (int)_totalCoins + extraCoins : (int)_totalCoins - extraCoins,
				Duration = FinishTransitionLength * .75f,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v =>
				{
					_totalCoins = v;
					_totalCoinsTextBlock.Text = String.Format("{0:n0}", v);
				}
			}.Start();
		}

		public override void UpdateScore()
		{
			// A win scores the wager plus any doubled stake, so a double-down win with wager 100
			// scores 300; a loss scores minus the wager.
			Score = _winner ? _wager + _doubleDownWager : -_wager;
		}

		public override string GetScoreText()
		{
			var scoreString = LevelDescriptor.ConvertScore(Score);
			if(IsScoreEnabled)
				scoreString = (_winner ? "Winner:  " : "Loser:  ") + scoreString;

			return scoreString;
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);
			// LuckyCharm is checked for this level's ID only.
			_luckyCharmEnabled = inventory.IsUpgradeEnabled("LuckyCharm", LevelDescriptor.ID);
		}
	}
}
