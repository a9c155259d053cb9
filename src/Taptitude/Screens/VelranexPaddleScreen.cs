/*
 * Runs a two-paddle bounce level. A ball travels between a top and a bottom paddle. Each paddle
 * strike scores a point, speeds the ball up and reflects it at an angle set by where it struck.
 * The level completes once the ball leaves the band between y 80 and 800. LoadLevel builds the
 * sprites, OnActivated launches the ball after a timer, and each update hit-tests the previous
 * step before moving the ball and the paddles. The paddles follow the tracked touch or, with
 * TiltPaddle, the accelerometer, mirrored about x 240.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Screens;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using Taptitude.Descriptors;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Util;
using MiveNix.Core;
using MiveNix.Input;

namespace Taptitude.Screens
{
	public class VelranexPaddleScreen : TaptitudeGameScreen, IVelranexScreen
	{
		/// <summary>
		/// A value of -1 means no touch is tracked. Otherwise only the touch that began while play
		/// was live is followed, until it ends.
		/// </summary>
		public int _touchId = -1;
		/// <summary>
		/// Starts at 240, the middle of the 480-wide area, so both paddles start centered.
		/// </summary>
		float _lastTouchPosition = 240.0f;

		/// <summary>
		/// Scales the accelerometer's gravity X into a paddle offset, in pixels from center.
		/// </summary>
		private float _acelAmount = 700.0f;
		
		private float _maxEdgeChangeAmount = 250;

		private float _speed = 200.0f;
		/// <summary>
		/// Added to _speed on each paddle hit up to _maxSpeed; starting from 200, the cap is
		/// reached after 40 hits.
		/// </summary>
		private float _speedIncrease = 20.0f;
		private float _maxSpeed = 1000.0f;
		private float _paddleWidth = 125.0f;
		private float _ballRadius = 32.0f;

		/// <summary>
		/// The hit test skips the paddle stored here, so the ball has to reach the other paddle
		/// before it can score again.
		/// </summary>
		public TaptitudeRectangleSprite _lastHit = null;
		private int _score;
		private BoundingRect _fullArea
			= new BoundingRect(new Vector2(0, 80), new Vector2(480, 800));

		ScreenLayer _blockLayer;
		ScreenLayer _particleLayer;

		TaptitudeRectangleSprite _topPaddle;
		TaptitudeRectangleSprite _bottomPaddle;
		
		VelranexBounceBall _velranex;
		Vector2 _oldPosition;

		List<Loot> _loot
			= new List<Loot>();

		/// <summary>
		/// Spin added to the ball's Rotation every update. It is set from how far off center the
		/// last hit struck.
		/// </summary>
		float _rotationAdd = 0;

		/// <summary>
		/// The fraction of the way each paddle moves toward its tilt target per update. At 0.15, a
		/// paddle at 240 with a target of 340 moves to 255 in one update.
		/// </summary>
		public float RollerPositionBlend
		{
			get;
			set;
		}

		public VelranexPaddleScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			this.RequiresCalibration = true;
			this.RollerPositionBlend = 0.15f;
			ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
		}

		public void OnHitKillerPlatform()
		{

		}

        /// <summary>
        /// Starts the accelerometer only when the input manager has one; OnLostFocus stops it.
        /// </summary>
        protected override void OnGotFocus()
		{
			IInputManager input = ServiceCache<IInputManager>.Get(this.ScreenManager.Game);

			if (input.Accelerometer != null)
			{
				input.Accelerometer.Start();
			}

			base.OnGotFocus();
		}

        protected override void OnLostFocus()
        {
            base.OnLostFocus();

			IInputManager input = ServiceCache<IInputManager>.Get(this.ScreenManager.Game);

			if (input.Accelerometer != null)
			{
				input.Accelerometer.Stop();
			}
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			// _velranex is created in LoadLevel, so this needs LoadLevel to have run first.
			this._velranex.ResetCostume();
		}

		public override void LoadLevel()
		{
            base.LoadLevel();

			this._blockLayer = this.AddLayer(CameraManager.CreateOverlay(this.ScreenManager.Game.GraphicsDevice.PresentationParameters));
			this._particleLayer = this.AddLayer(CameraManager.CreateOverlay(this.ScreenManager.Game.GraphicsDevice.PresentationParameters));
            
            this._topPaddle = new TaptitudeRectangleSprite(this.TaptitudeGame.Content)
            {
                Width = this._paddleWidth,
                Height = 20,
                Position = new Vector2(240, 145),
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor,
				StrokeThickness = 5f
            };
            this._blockLayer.SpriteManager.Root.Children.Add(this._topPaddle);

            this._bottomPaddle = new TaptitudeRectangleSprite(this.TaptitudeGame.Content)
            {
                Width = this._paddleWidth,
                Height = 20,
                Position = new Vector2(240, 650),
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor,
				StrokeThickness = 5f
            };
            this._blockLayer.SpriteManager.Root.Children.Add(this._bottomPaddle);

			this._velranex = new VelranexBounceBall(this)
			{
				Position = new Vector2(240, 400),
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor,
				StrokeThickness = 4f,
				Radius = this._ballRadius
			};

			this._blockLayer.SpriteManager.Root.Children.Add(this._velranex);


			// Seeding this with the start position makes the first hit-test sweep cover zero
			// distance.
			this._oldPosition = this._velranex.Position;
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			// The ball gets its launch velocity only when this timer completes.
			Timer seedTimer = new Timer(this.ClockManager)
			{
				Duration = 1
			};
			seedTimer.Complete += (s, e) =>
			{
				// X from -50 to 50 against Y from 150 to 400 keeps the launch mostly downward. At
				// the extreme (50,150), the unit direction is about (0.32,0.95), giving a velocity
				// near (63,190) at speed 200.
				Vector2 ballDir = new Vector2(MathUtil.RandomFloat(-50, 50), MathUtil.RandomFloat(150, 400));
				ballDir.Normalize();

				this._velranex.Velocity = ballDir * this._speed;
			};
			seedTimer.Start();
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);

			if (!this.IsComplete && !this.IsPaused)
			{
				AddParticle(this._particleLayer, this._velranex.Position, Theme.ParticleColor);

				// Hit testing runs before the move, so it checks the step taken during the
				// previous update.
				this.HitTestVelranex();
				this.UpdateVelranex(time);
			}
		}

		private void UpdateVelranex(GameEngineTime time)
		{
			// Saved so HitTestVelranex can sweep between the old and new positions and not miss a
			// paddle at high speed.
			this._oldPosition = this._velranex.Position;
			this._velranex.Position += this._velranex.Velocity * (float)time.ElapsedGameTime.TotalSeconds;
			this._velranex.Rotation += this._rotationAdd;
			if (this.EnabledUpgrades.ContainsKey("TiltPaddle"))
			{
				IInputManager input = ServiceCache<IInputManager>.Get(this.ScreenManager.Game);

				Vector3 gravity = Vector3.Up;

				if (input.Accelerometer != null)
				{
					gravity = input.Accelerometer.Gravity;
				}
				
				// The top target is 240 plus the offset and the bottom target is 240 minus it, so
				// the paddles move in opposite directions. A gravity X of 0.1 gives 310 for the
				// top and 170 for the bottom. Without an accelerometer, gravity stays Vector3.Up,
				// whose X is 0, so both paddles aim at the center.
				float offset = gravity.X * this._acelAmount;


				Vector2 topPosition = new Vector2(offset + 240f, 0f);
				// Clamping to half a paddle width from each side (62.5 to 417.5) keeps the whole
				// paddle on screen.
				topPosition.X = Math.Max(_paddleWidth / 2, topPosition.X);
				topPosition.X = Math.Min(480 - _paddleWidth / 2, topPosition.X);
				topPosition.Y = this._topPaddle.Position.Y;

 				
				Vector2 bottomPosition = new Vector2(-offset + 240f, 0f);
				bottomPosition.X = Math.Max(_paddleWidth / 2, bottomPosition.X);
				bottomPosition.X = Math.Min(480 - _paddleWidth / 2, bottomPosition.X);
				bottomPosition.Y = this._bottomPaddle.Position.Y;

				// A non-finite result falls back to the center, so the blend below does not carry
				// NaN into the paddle position.
				if (float.IsInfinity(topPosition.X) || float.IsNaN(topPosition.X))
				{
					topPosition = new Vector2(240, this._topPaddle.Position.Y);
				}

				if (float.IsInfinity(bottomPosition.X) || float.IsNaN(bottomPosition.X))
				{
					bottomPosition = new Vector2(240, this._bottomPaddle.Position.Y);
				}

				this._topPaddle.Position = topPosition * this.RollerPositionBlend + this._topPaddle.Position * (1 - this.RollerPositionBlend);
				this._bottomPaddle.Position = bottomPosition * this.RollerPositionBlend + this._bottomPaddle.Position * (1 - this.RollerPositionBlend);
			}
			else
			{
				// The bottom paddle follows the touch X and the top paddle is mirrored about 240.
				// A touch at 100 puts the bottom paddle at 100 and the top at 380. This path does
				// no clamping.
				this._topPaddle.Position = new Vector2(480 - this._lastTouchPosition, this._topPaddle.Position.Y);
				this._bottomPaddle.Position = new Vector2(this._lastTouchPosition, this._bottomPaddle.Position.Y);
			}
		}

		private void HitTestVelranex()
		{
			BoundingRect velranexRect = new BoundingRect(
				   new Vector2(this._velranex.Position.X - this._ballRadius, this._velranex.Position.Y - this._ballRadius),
				   new Vector2(this._velranex.Position.X + this._ballRadius, this._velranex.Position.Y + this._ballRadius));

			// Completing the level does not return early; the wall, loot and paddle checks still
			// run this update.
			if (velranexRect.Bottom <= 80 || velranexRect.Top >= 800)
			{
				this.OnLevelComplete();

			}

			// Reflects X and sets the ball flush against the wall, so it is no longer past the
			// wall on the next test.
			if (velranexRect.Left <= 0)
			{
				this._velranex.Velocity = new Vector2(-this._velranex.Velocity.X, this._velranex.Velocity.Y);
				this._velranex.Position = new Vector2(this._ballRadius, this._velranex.Position.Y);
			}
			else if (velranexRect.Right >= 480)
			{
				this._velranex.Velocity = new Vector2(-this._velranex.Velocity.X, this._velranex.Velocity.Y);
				this._velranex.Position = new Vector2(480 - this._ballRadius, this._velranex.Position.Y);
			}

			// Walks backward so that RemoveAt does not skip the next item.
			for (int i = this._loot.Count - 1; i >= 0; i--)
			{
				Loot loot = this._loot[i];

				// Loot sprites are positioned relative to their parent paddle, so the parent's
				// position is added to get screen coordinates.
				Vector2 absolutePosition = loot.Sprite.Position + loot.Sprite.Parent.Position;

				Vector2 delta = absolutePosition - this._velranex.Position;

				// Loot is collected when its center is within 47 pixels (ball radius 32 plus 15)
				// of the ball's center.
				if (Math.Abs(delta.Length()) < this._ballRadius + 15f)
				{
					loot.Collect();

					this._loot.RemoveAt(i);
				}
			}

			BoundingRect topPaddleRect = new BoundingRect(
					new Vector2(-_topPaddle.Width / 2, -_topPaddle.Height / 2),
					new Vector2(_topPaddle.Width / 2, _topPaddle.Height / 2));
			topPaddleRect.Translate(this._topPaddle.Position);

			BoundingRect bottomPaddleRect = new BoundingRect(
					new Vector2(-_bottomPaddle.Width / 2, -_bottomPaddle.Height / 2),
					new Vector2(_bottomPaddle.Width / 2, _bottomPaddle.Height / 2));
			bottomPaddleRect.Translate(this._bottomPaddle.Position);

			bool hitOccurred = false;

			float ballDistance = this._velranex.Radius / 3;

			// Takes one sample per third of the ball's radius travelled. A 25-pixel step at radius
			// 32 gives ceil(25/10.67) = 3 samples.
			int points = Math.Max(1, (int)Math.Ceiling((this._velranex.Position - this._oldPosition).Length() / ballDistance));

			// Steps needing more than 20 samples (about 213 pixels at radius 32) are tested at one
			// point only.
			if (points > 20) {
				points = 1;
			}

			for (int i = 0; i < points && !hitOccurred; i++)
			{
				// Sample i shifts the ball box from the current position by (i+1)/points of the
				// last step. The loop stops at the first paddle hit.
				float percent = (float)(i + 1) / points;
				
				Vector2 offset = (this._velranex.Position - this._oldPosition) * percent;

				velranexRect = new BoundingRect(
						new Vector2(this._velranex.Position.X - this._ballRadius, this._velranex.Position.Y - this._ballRadius),
						new Vector2(this._velranex.Position.X + this._ballRadius, this._velranex.Position.Y + this._ballRadius));
				velranexRect.Min += offset;
				velranexRect.Max += offset;

				// A cheap gate runs first: the ball's top must be within a radius of the paddle's
				// bottom edge before the full intersection test.
				if (this._lastHit != this._topPaddle && Math.Abs(velranexRect.Top - topPaddleRect.Bottom) < this._ballRadius)
				{
					if (this.HitTestCore(velranexRect, topPaddleRect))
					{
						this._lastHit = this._topPaddle;
						this.OnPaddleHit();
						hitOccurred = true;
					}
				}

				if (this._lastHit != this._bottomPaddle && Math.Abs(velranexRect.Bottom - bottomPaddleRect.Top) < this._ballRadius)
				{
					if (this.HitTestCore(velranexRect, bottomPaddleRect))
					{
						this._lastHit = this._bottomPaddle;
						this.OnPaddleHit();
						hitOccurred = true;
					}
				}
			}

		}

		private bool HitTestCore(BoundingRect velranexRect, BoundingRect paddleRect)
		{
			bool result = false;

			if (BoundingRect.Intersect(velranexRect, paddleRect))
			{

				// A negative Y velocity means the ball is moving up, so the burst starts at its
				// top edge with downward velocities. Otherwise it starts at the bottom edge with
				// upward velocities.
				if (this._velranex.Velocity.Y < 0)
				{
					this._velranex.AddBounceParticles(this.ClockManager, this._velranex.Position - new Vector2(0, this._ballRadius), new Vector2[]{
						new Vector2(125, 25) * MathUtil.RandomFloat(0.5f, 1f),
						new Vector2(125, 50) * MathUtil.RandomFloat(0.5f, 1f),
						new Vector2(-125, 25) * MathUtil.RandomFloat(0.5f, 1f),
						new Vector2(-125, 50) * MathUtil.RandomFloat(0.5f, 1f)
					});
				}
				else
				{
					this._velranex.AddBounceParticles(this.ClockManager, this._velranex.Position + new Vector2(0, this._ballRadius), new Vector2[]{
						new Vector2(125, -25) * MathUtil.RandomFloat(0.5f, 1f),
						new Vector2(125, -50) * MathUtil.RandomFloat(0.5f, 1f),
						new Vector2(-125, -25) * MathUtil.RandomFloat(0.5f, 1f),
						new Vector2(-125, -50) * MathUtil.RandomFloat(0.5f, 1f)
					});
				}
 				
				// Hits are counted here; UpdateScore copies the count into Score.
				this._score++;
				this._speed += this._speedIncrease;
				if (this._speed > this._maxSpeed)
				{
					this._speed = this._maxSpeed;
				}

				Vector2 ballDir = this._velranex.Velocity;
				float positionRatio = this._velranex.Position.X - paddleRect.Center.X;
				// Adds twice the offset from the paddle center (250/125) to the old velocity
				// before normalizing. A ball 30 pixels right of center moving at (0,-300) becomes
				// (60,-300), about (0.20,-0.98), and leaves at (0.20,0.98) times the new speed.
				// The added term is fixed while velocity grows, so the same off-center hit bends a
				// faster ball less.
				ballDir += new Vector2(positionRatio / this._paddleWidth * this._maxEdgeChangeAmount, 0);
				ballDir.Normalize();

				// The 30-pixel example gives a spin of 0.12 per update.
				this._rotationAdd = positionRatio / 250;

				this._velranex.Velocity = new Vector2(ballDir.X, -ballDir.Y) * this._speed;
				result = true;
			}

			return result;
		}

		private void OnPaddleHit()
		{
			// New loot spawns only after everything from the last batch has been collected.
			if (this._loot.Count == 0)
			{
				bool blingEnabled = this.EnabledUpgrades.ContainsKey("Bling");
				bool iceBlingEnabled = this.EnabledUpgrades.ContainsKey("IceBling");

				if (blingEnabled || iceBlingEnabled)
				{
					// Loot goes beside the paddle the ball is heading toward, not the one it just
					// hit.
					TaptitudeRectangleSprite spriteToUse = this._lastHit == this._bottomPaddle ? this._topPaddle : this._bottomPaddle;

					for (int i = 0; i < 5; i++)
					{
						// Offsets are relative to that paddle. With height 20, they run 40, 65,
						// 90, 115 and 140 pixels below the top paddle, or the same distances above
						// the bottom paddle.
						Vector2 position = new Vector2(0, spriteToUse == this._topPaddle ? 2 * spriteToUse.Height + i * 25 : -2 * spriteToUse.Height - i * 25);

						Loot loot = null;

						// Slots 1 and 3 become diamonds with IceBling. The other slots, and those
						// two when IceBling is off, become coins with Bling. Both upgrades
						// together give three coins and two diamonds; IceBling alone gives two
						// diamonds.
						if (i == 1 || i == 3)
						{
							if (iceBlingEnabled)
							{
								loot = new DiamondLoot(this, spriteToUse, position);
							}
						}
						
						if (blingEnabled && loot == null)
						{
							loot = new CoinLoot(this, spriteToUse, position, i * 0.075f);
						}

						if (loot != null)
						{
							this._loot.Add(loot);
						}
					}
				}
			}
		}

		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);

			if (loot is CoinLoot)
			{
				// Coins add 1 to BonusCoins, and diamonds add 100.
				this.BonusCoins += 1;
			}
			else if (loot is DiamondLoot)
			{
				this.BonusCoins += 100;
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			// Ignored while another touch is tracked or when the upgrade HUD handled this input.
			if (!this.IsComplete
				&& !this.IsPaused 
				&& this._touchId == -1
				&& !this.UpgradeHudHandledInput)
			{
				this._touchId = id;
				this._lastTouchPosition = position.X;
			}

			// The flag is cleared after every event, so it suppresses only the one event it was
			// set for.
			this.UpgradeHudHandledInput = false;
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);

			if (!this.IsComplete 
				&& !this.IsPaused
				&& this._touchId == id
				&& !this.UpgradeHudHandledInput)
			{
				this._lastTouchPosition = position.X;
			}

			this.UpgradeHudHandledInput = false;
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);

			if (!this.IsComplete 
				&& !this.IsPaused 
				&& this._touchId == id)
			{
				this._touchId = -1;
				this._lastTouchPosition = position.X;
			}

			// Releases the tracked touch even when the level is complete or paused, so a touch
			// lifted then does not stay captured.
			if (this._touchId == id)
			{
				this._touchId = -1;
			}
		}

		public override void UpdateScore()
		{
			this.Score = this._score;
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();

			this._velranex.Explode(
				this.ClockManager, 
				MathUtil.RandomInt(6, 12), 
				MathUtil.RandomFloat(0.75f, 1.5f), 
				MathUtil.RandomFloat(200f, 400f));
		}

		ScreenManager IVelranexScreen.ScreenManager
		{
			get { return this.ScreenManager; }
		}

    }
}
