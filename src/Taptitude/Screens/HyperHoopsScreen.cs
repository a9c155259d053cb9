/*
 * Runs a timed basketball mini-game in which the player flicks balls at a hoop simulated in a BEPU
 * physics space, and baskets raise the score and add time to the clock. LoadLevel builds three
 * overlay layers, the rim sprites and the ball list, then InitPhysics creates the walls, rim
 * capsules, sensor slabs and one sphere per ball, each sphere tagged with its ball. OnUpdate
 * counts the clock down, steps the space in fixed 1/30 s steps, copies sphere poses back to the
 * sprites and reorders drawing by depth. Contacts on two sensor slabs above and below the hoop
 * detect a basket, and ScorePoint then applies the rim mode, adds time and animates the rim. A
 * touch picks a ball and OnFlick turns the flick into an impulse.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Taptitude.Screens.Games.HyperHoops;
using Taptitude.Upgrades;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Animation;
using MiveNix.Audio;
using BEPUphysics;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionTests;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Entities;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.PositionUpdating;
using Taptitude.Stats;
#endregion

namespace Taptitude.Screens
{
	public class HyperHoopsScreen : TaptitudeGameScreen
	{
        /// <summary>
        /// Scale between screen pixels and physics units: 480 pixels make 1 unit, so the
        /// 480-pixel-wide court is 1.0 wide in the space.
        /// </summary>
        const float _physicsScale = 1.0f / 480f;

        public HyperHoopsScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
		{
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Top;

            // ResetUpgrades runs here, before LoadLevel, so _ballCount is already settled when
            // LoadLevel creates the balls.
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            UpgradeHUDOverrides = new Dictionary<Upgrade, bool>();
            UpgradeHUDOverrides[inventory.GetUpgrade("nature")] = true;
            UpgradeHUDOverrides[inventory.GetUpgrade("air")] = true;
            UpgradeHUDOverrides[inventory.GetUpgrade("fire")] = true;
            ResetUpgrades(inventory);
        }

        #region PlaySound

        /// <summary>
        /// A rim upgrade is consumed only when the rim is not already in that mode, so picking the
        /// active mode again costs nothing. If TryConsume fails, RimMode stays as it was.
        /// </summary>
        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            // Additional Rims
            if (upgrade.SerializeName == "nature") // Nature rim
            {
                if (RimMode != BBallMode.Money)
                {
                    if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                    {
                        RimMode = BBallMode.Money;
                    }
                }
            }
            else  if (upgrade.SerializeName == "air") // Air rim
            {
                if (RimMode != BBallMode.Mini)
                {
                    if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                    {
                        RimMode = BBallMode.Mini;
                    }
                }
            }

            if (RimMode != BBallMode.OnFire &&
                    upgrade.SerializeName == "fire") // Fire rim
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    RimMode = BBallMode.OnFire;
                }
            }
        }

        public void PlaySound(HyperHoopSound sound)
        {
            switch (sound)
            {
                case HyperHoopSound.Floor:
                {
                    // Floor and wall contacts pick one of two effects at random.
                    if (MathUtil.RandomBool())
                    {
                        ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\dribble1", SoundEffectPlayFlags.None);
                    }
                    else
                    {
                        ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\click", SoundEffectPlayFlags.None);
                    }
                    break;
                }
                case HyperHoopSound.Wall:
                {
                    if (MathUtil.RandomBool())
                    {
                        ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\dribble1", SoundEffectPlayFlags.None);
                    }
                    else
                    {
                        ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\click", SoundEffectPlayFlags.None);
                    }
                    break;
                }
                case HyperHoopSound.Backboard:
				{
                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\click", SoundEffectPlayFlags.None);
                    break;
                }
                case HyperHoopSound.Rim:
				{
                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\dribble2", SoundEffectPlayFlags.None);
                    break;
                }
                case HyperHoopSound.MakeBasket:
                {
                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\swish1", SoundEffectPlayFlags.None);
                    break;
                }
                case HyperHoopSound.TimerCountDown:
                {
                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\Beep4", SoundEffectPlayFlags.None);
                    break;
                }
                case HyperHoopSound.Buzzer:
                {
                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\buzzer", SoundEffectPlayFlags.None);
                    break;
                }
            }
        }

        #endregion

        #region LoadLevel

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Each layer gets its own overlay camera. UILayer is created first, then
            // GameplayLayer, then ShadowLayer.
            CameraManager ocam = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            UILayer = AddLayer(ocam);

            ocam = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            GameplayLayer = AddLayer(ocam);

            ocam = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            ShadowLayer = AddLayer(ocam);

            // This sprite sits on ShadowLayer at the same position as _rim on GameplayLayer.
            Frame frame = new Frame(Content.Load<Texture2D>("Images\\HyperHoops\\rimjob0"));
            FrameSprite sprite = new FrameSprite(frame);
            sprite.Position = new Vector2(240, 270);
            ShadowLayer.SpriteManager.Root.Children.Add(sprite);

			frame = new Frame(Content.Load<Texture2D>("Images\\HyperHoops\\rimjob1"));
            _rim = new FrameSprite(frame);
            _rim.Position = new Vector2(240, 270);
            
            // The RimMode setter recolours _rim, so _rim must be assigned before this line or the
            // setter dereferences null.
            RimMode = BBallMode.Normal;
            GameplayLayer.SpriteManager.Root.Children.Add(_rim);
            _balls = new List<BBall>();
            // _ballCount is 5 by default and 7 when ResetUpgrades finds the HyperHoopsBalla
            // upgrade.
            for (int i = 0; i < _ballCount; i++)
            {
                _balls.Add(new BBall(Content, ScreenManager.Game.GraphicsDevice, GameplayLayer, ShadowLayer));
            }
            // InitPhysics creates one sphere per entry in _balls, so the list must be filled
            // first.
            InitPhysics();
        }

        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete;
            }
        }
        
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = true;
            // ReasonText serves as the countdown clock. It is placed 60 pixels below the score at
            // half scale, then both sprites are moved from their current parents onto the
            // ShadowLayer root.
            ReasonText.Position = ScoreSprite.Position + new Vector2(0, 60);
            ReasonText.Scale = new Vector2(0.5f);
            ScoreSprite.Parent.Children.Remove(ScoreSprite);
            ReasonText.Parent.Children.Remove(ReasonText);

            ShadowLayer.SpriteManager.Root.Children.Add(ScoreSprite);
            ShadowLayer.SpriteManager.Root.Children.Add(ReasonText);
		}

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            // Without this key, _ballCount keeps its field default of 5.
            if (EnabledUpgrades.ContainsKey("HyperHoopsBalla"))
            {
                _ballCount = 7;
            }
        }

		#endregion

        #region LootCollected

        /// <summary>
        /// Coin, dollar, dollar-stack and diamond loot add 1, 5, 25 and 100 bonus coins. Upgrade
        /// loot grants its reward and adds 0. The coin difference is recorded as a stat: a
        /// DollarLoot adds 5. Nothing is counted once the level is complete.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
        	base.OnLootCollected(loot);
            
            if (!IsComplete)
            {
                long currentCoins = BonusCoins;
                if (loot is CoinLoot)
                {
                    BonusCoins += 1;
                }
                else if (loot is DollarLoot)
                {
                    BonusCoins += 5;
                }
                else if (loot is DollarStackLoot)
                {
                    BonusCoins += 25;
                }
                else if (loot is DiamondLoot)
                {
                    BonusCoins += 100;
                }
                else if (loot is UpgradeLoot)
                {
                    CollectUpgradeReward(loot as UpgradeLoot);
                }

                long coins = BonusCoins - currentCoins;
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("HyperHoopsMoneyAintAThang", coins);
            }
        }

        #endregion

        #region Update and Draw

        protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);

            if (!IsComplete)
            {
                // The old value is kept so a crossing of a whole-second boundary can be detected
                // below.
                TimeSpan oldTimeRemaining = _timeRemaining;
                _timeRemaining -= time.ElapsedGameTime;

                // Clamping keeps the displayed clock from going negative.
                if (_timeRemaining < TimeSpan.Zero)
                {
                    _timeRemaining = TimeSpan.Zero;
                }
                ReasonText.Text = LevelManager.TimeConverter((float)_timeRemaining.TotalMilliseconds);

                if (_timeRemaining <= TimeSpan.Zero)
                {
                    // On the first frame at zero, the buzzer plays and a 5-second fallback timer
                    // ends the level. _afterBuzzer also blocks any further throws in OnFlick.
                    if (!_afterBuzzer)
                    {
                        PlaySound(HyperHoopSound.Buzzer);
                        _afterBuzzer = true;
                        new Timer(ClockManager, 5.0f, true, delegate(object s, EventArgs e)
                        {
                            if (!IsComplete)
                            {
                                OnLevelComplete();
                            }
                        });
                    }

                    // Have all balls fall through the world before ending
                    if (_balls.All(b => b.Position.Z < 400))
                    {
                        // A screen Z of 400 is 400/480 ≈ 0.833 in physics units. Whichever comes
                        // first, this check or the 5-second timer, ends the level.
                        OnLevelComplete();
                    }
                }
                else if (oldTimeRemaining.Seconds != _timeRemaining.Seconds)
				{
					if (_timeRemaining.TotalSeconds <= 5)
                    {
                        PlaySound(HyperHoopSound.TimerCountDown);
						FlashTimer(Color.Red);
                    }
				}

                // The number of fixed physics steps covers the frame time: a 50 ms frame gives
                // ceiling(1.5) = 2 steps, and a 16 ms frame gives 1 step. Zero elapsed time gives
                // no step.
                int updates = (int)Math.Ceiling(time.ElapsedGameTime.TotalSeconds * 30);
                
                for (int i = 0; i < updates; i++)
                {
                    Space.Update();
                }
                // Sprites are synced and depth-sorted only after all of this frame's physics steps
                // have run.
                SyncPhysics();
                Sort3DObjects();
            }
            else
            {
                // After completion, the gameplay freezes and one particle per update is spawned at
                // a random point within 480×800.
                AddParticle(UILayer,
                            MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)),
                            Theme.ParticleColor);
            }
		}

        /// <summary>
        /// Only the ball spheres carry a BBall tag. Boxes and capsules fail the Sphere cast and are
        /// skipped.
        /// </summary>
        private void SyncPhysics()
        {
            foreach (Entity entity in Space.Entities)
            {
                Sphere sphere = entity as Sphere;
                if (sphere != null)
                {
                    BBall ball = (BBall)sphere.Tag;
                    ball.Update(ConvertPhysicsToScreen(sphere.Position));
                    Quaternion quat = sphere.Orientation;
                    // The X and Y parts of the orientation are negated before the sprite's
                    // rotation matrix is built, alongside the Y inversion applied to positions.
                    quat.X *= -1;
                    quat.Y *= -1;
                    ball.Ball.Rotation3d = Matrix.CreateFromQuaternion(quat);

                    // The collision radius follows the ball's ModeScale, so a mode that changes
                    // the ball's size also resizes its sphere. The radius is written only when it
                    // differs.
                    if (sphere.Radius != _baseBallRadius * ball.ModeScale)
                    {
                        sphere.Radius = _baseBallRadius * ball.ModeScale;
                    }
                }
            }
        }

        /// <summary>
        /// Scales to pixels and inverts Y so that physics up becomes screen up. For example,
        /// physics (0.5, 1.0, 0.8) becomes (240, 800 − 480 = 320, 384).
        /// </summary>
        private Vector3 ConvertPhysicsToScreen(Vector3 physPos)
        {
            Vector3 screenPos = physPos / _physicsScale;
            screenPos.Y = 800 - screenPos.Y;
            return screenPos;
        }

        private void Sort3DObjects()
        {
            // Sorts by descending Z, so the balls with the highest Z come first.
            _balls.Sort(delegate(BBall b1, BBall b2)
            {
                return b2.Position.Z.CompareTo(b1.Position.Z);
            });

            bool addedRim = false;

            // The rim is placed just before the first ball whose Z is below 600, so balls at 600
            // or above come before it in child order. For example, Z values 700, 500 and 50 give
            // ball700, rim, ball500, ball50. If no ball is below 600, the rim is inserted at index
            // 0 instead.
            GameplayLayer.SpriteManager.Root.Children.Remove(_rim);
            foreach (BBall ball in _balls)
            {
                if (ball.Position.Z < 600 && !addedRim)
                {
                    GameplayLayer.SpriteManager.Root.Children.Add(_rim);
                    addedRim = true;
                }
                ball.Remove();
                ball.Add();
            }

            if (!addedRim)
            {
                GameplayLayer.SpriteManager.Root.Children.Insert(0, _rim);
            }
        }

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }

        #endregion

        #region Score

        public override void UpdateScore()
        {
			// NumberOfBaskets already includes the extra points from fire-mode baskets.
			Score = NumberOfBaskets;
        }

        #endregion

        #region Input

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete)
            {
                // Only one touch is tracked at a time. Other fingers are ignored until the tracked
                // one is released.
                if (_touchID == -1)
				{
					_touchID = id;
                    SelectBall(position);
				}
            }
        }

        /// <summary>
        /// The loop runs backwards but overwrites on every hit, so the match with the lowest index
        /// wins, which after sorting is the match with the highest Z. Only balls with a screen Z
        /// under 100 can be picked. If nothing matches, the selection stays null.
        /// </summary>
        private void SelectBall(Vector2 position)
        {
            _selectedBall = null;
            for (int i = _balls.Count - 1; i >= 0; i--)
            {
                if (_balls[i].Ball.HitTestPoint(position) != null && _balls[i].Position.Z < 100)
                {
                    _selectedBall = _balls[i];
                }
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (!IsPaused && !IsComplete)
            {
				// Releasing frees only the tracked touch and does not clear _selectedBall, so a
				// flick can still throw the ball that was picked.
				if (_touchID == id)
				{
					_touchID = -1;
				}
            }
        }

        protected override void OnPaused()
        {
			// OnTouchEnd ignores releases while paused, so the tracked touch is dropped here to
			// keep it from staying stuck.
			_touchID = -1;
			
            base.OnPaused();
        }

        /// <summary>
        /// The impulse magnitude range, and the flick-length range that maps linearly onto it.
        /// </summary>
        const float _minImp = 3.25f;
        const float _maxImp = 3.85f;
        const float _minFlick = 750f;
        const float _maxFlick = 4000f;

        protected override void OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            base.OnFlick(position, delta, timeStamp);

            if (!IsPaused && !IsComplete)
            {
                if (_selectedBall != null)
                {
                    if (!_afterBuzzer)
                    {
                        Sphere ball = Space.Entities.Where(e => e.Tag == (object)_selectedBall).FirstOrDefault() as Sphere;
                        if (ball != null)
                        {
                            BBall bball = ball.Tag as BBall;
                            // For example, a flick of length 2375 gives percent (2375 − 750)/3250
                            // = 0.5 and an impulse of 3.25 + 0.5 × 0.6 = 3.55. Flicks shorter than
                            // 750 or longer than 4000 are clamped to the ends of the range.
                            float magp = Math.Max(_minFlick, Math.Min(delta.Length(), _maxFlick));
                            float percent = (magp - _minFlick) / (_maxFlick - _minFlick);
                            float mag = _minImp + (percent * (_maxImp - _minImp));
					        // The aim point is (0.5, 1.5625) in X/Z, which is 240 and 750 pixels.
					        // The upward part is four times the depth gap. For example, a ball at
					        // X 0.5 and Z 0.5625 gives v (0,0,1), which normalizes to about (0,
					        // 0.970, 0.243).
					        Vector3 v = new Vector3(0.5f - ball.Position.X, 0, 1.5625f - ball.Position.Z);
					        Vector3 dif = new Vector3(v.X, v.Z * 4, v.Z);
					        dif.Normalize();
					        Vector2 tdif = delta;
					        tdif.Normalize();
                            // diffx is 0 for a centred ball. The flick's normalized X, minus this
                            // offset, is added at a quarter weight, so a straight-up flick from
                            // the centre adds no sideways push.
                            float diffx = ((240 - (ball.Position.X / _physicsScale)) / 960f);
					        dif.X += (tdif.X - diffx) * 0.25f;
					        dif *= mag;

                            PlaySound(HyperHoopSound.Throw);

                            // Clearing the shot flags lets this throw be scored and judged anew.
                            bball.Scored = false;
                            bball.HitRim = false;
                            bball.Cleared = false;
                            bball.EnteringBasket = false;
                            bball.EnteringBasket2 = false;

                            ball.ApplyImpulse(ball.Position, dif);
                            // A thrown ball moves into BallNoCollideGroup, so it passes through
                            // balls still in BallCollideGroup until the mid sensor moves it back.
                            ball.CollisionInformation.CollisionRules.Group = BallNoCollideGroup;

                            _selectedBall = null;
                        }
                    }
                }
            }
        }

        #endregion

        #region Physics

        #region InitPhysics

        private void InitPhysics()
        {

            // The 1/30 s step matches the substep count computed in OnUpdate. Gravity is −3
            // units/s² along Y.
            Space = new Space();
            Space.TimeStepSettings.TimeStepDuration = 1f / 30f;
            Space.ForceUpdater.Gravity = _gravity;

            // The court is 480×1600×800 pixels, or 1 × 3.333 × 1.667 units. The walls are 100
            // pixels (about 0.208 units) thick.
            Vector3 boundsSize = new Vector3(480, 1600, 800) * _physicsScale;
            const float wallWidth = 100f * _physicsScale;

            // Bottom
            Box bottom = new Box(new Vector3(boundsSize.X / 2f, -wallWidth / 2, boundsSize.Z / 2f),
                                 boundsSize.X, wallWidth, boundsSize.Z * 2);
            // The floor is pitched by −π/32 about X and is twice the court depth.
            bottom.Orientation = Quaternion.CreateFromYawPitchRoll(0, -MathHelper.Pi / 32, 0);
            bottom.CollisionInformation.Events.CreatingContact += OnBottomCollided;
            SetWallMaterial(bottom);
            Space.Add(bottom);

            // Wall 1 (Bottom)
            Box wall1 = new Box(new Vector3(boundsSize.X / 2f, boundsSize.Y + wallWidth / 2, boundsSize.Z / 2f),
                                boundsSize.X, wallWidth, boundsSize.Z);
            // This wall skips SetWallMaterial and so keeps the default bounciness.
            wall1.CollisionInformation.Events.CreatingContact += OnWallCollided;
            Space.Add(wall1);
            
            // Wall 2 (Left)
            Box wall2 = new Box(new Vector3(-wallWidth / 2, boundsSize.Y / 2f, boundsSize.Z / 2f),
                          		wallWidth, boundsSize.Y, boundsSize.Z);
			wall2.CollisionInformation.Events.CreatingContact += OnWallCollided;
			SetWallMaterial(wall2);
			Space.Add(wall2);
			
			// Wall 3 (Right)
            Box wall3 = new Box(new Vector3(boundsSize.X + wallWidth / 2, boundsSize.Y / 2f, boundsSize.Z / 2f),
                          		wallWidth, boundsSize.Y, boundsSize.Z);
			wall3.CollisionInformation.Events.CreatingContact += OnWallCollided;
			SetWallMaterial(wall3);
			Space.Add(wall3);
			
			// Wall 4 (Top)
            Box wall4 = new Box(new Vector3(boundsSize.X / 2f, boundsSize.Y / 2f, -wallWidth / 2),
                                boundsSize.X, boundsSize.Y, wallWidth);
            wall4.CollisionInformation.Events.CreatingContact += OnWallCollided;
            SetWallMaterial(wall4);
            Space.Add(wall4);
			
			// Backboard
            Box wall5 = new Box(new Vector3(boundsSize.X / 2f, boundsSize.Y / 2f, boundsSize.Z + wallWidth / 2),
                                boundsSize.X, boundsSize.Y, wallWidth);
            wall5.CollisionInformation.Events.CreatingContact += OnBackboardCollided;
            SetWallMaterial(wall5);
            Space.Add(wall5);
            
            BallCollideGroup = new CollisionGroup();
            BallNoCollideGroup = new CollisionGroup();
            Sensor = new CollisionGroup();

            // Mid sensor
            Box rim1 = new Box(new Vector3(boundsSize.X / 2f, boundsSize.Y / 2f, boundsSize.Z / 2f),
                          		boundsSize.X, boundsSize.Y, 10f * _physicsScale);
			Space.Add(rim1);
            rim1.CollisionInformation.Events.ContactCreated += MidSensorContactCreated;
            rim1.CollisionInformation.CollisionRules.Group = Sensor;

            // Hoop
            float rimRadius = (160 - 10f) / 2f * _physicsScale;
            Vector3 rimPos = new Vector3(boundsSize.X / 2, 760 / 480f, boundsSize.Z);
            
            float pipeRadius = 2.5f * _physicsScale;
            // Two side bars run along Z at X ± radius. The third bar runs along X at 2 × radius in
            // front of the backboard. The back of the hoop is the backboard itself.
            Capsule rim2 = new Capsule(rimPos + new Vector3(-rimRadius, 0, -rimRadius),
                                      rimRadius * 2, pipeRadius);
            rim2.Orientation = Quaternion.CreateFromYawPitchRoll(0, MathHelper.PiOver2, 0);
            Capsule rim3 = new Capsule(rimPos + new Vector3(rimRadius, 0, -rimRadius),
                                      rimRadius * 2, pipeRadius);
            rim3.Orientation = Quaternion.CreateFromYawPitchRoll(0, MathHelper.PiOver2, 0);
            Capsule rim4 = new Capsule(rimPos + new Vector3(0, 0, -rimRadius * 2),
                                      rimRadius * 2, pipeRadius);
            rim4.Orientation = Quaternion.CreateFromYawPitchRoll(0, 0, MathHelper.PiOver2);
            
            rim2.CollisionInformation.Events.CreatingContact += OnRimCollided;
            rim3.CollisionInformation.Events.CreatingContact += OnRimCollided;
            rim4.CollisionInformation.Events.CreatingContact += OnRimCollided;
            
            SetRimMaterial(rim2);
            SetRimMaterial(rim3);
            SetRimMaterial(rim4);
            Space.Add(rim2);
            Space.Add(rim3);
            Space.Add(rim4);

            // The upper and lower slabs are hoop-sized squares 50 pixels above and below the rim.
            // A ball must touch one and then the other to score, in either order. Discrete
            // updating keeps the sensors static.
            Box rim5 = new Box(rimPos + new Vector3(0, 100 * _physicsScale / 2, -rimRadius),
                               rimRadius * 2, pipeRadius, rimRadius * 2);
            rim5.PositionUpdateMode = PositionUpdateMode.Discrete;
            Space.Add(rim5);
            rim5.CollisionInformation.Events.CreatingContact += EnteringBasketContactCreated;
            rim5.CollisionInformation.CollisionRules.Group = Sensor;

            Box rim6 = new Box(rimPos + new Vector3(0, -100 * _physicsScale / 2, -rimRadius),
                               rimRadius * 2, pipeRadius, rimRadius * 2);
            Space.Add(rim6);
            rim6.PositionUpdateMode = PositionUpdateMode.Discrete;
            rim6.CollisionInformation.Events.CreatingContact += ExitingBasketContactCreated;
            rim6.CollisionInformation.CollisionRules.Group = Sensor;

            // Balls in the two ball groups never form contacts with each other. Against sensors,
            // contacts and events are created but produce no collision response.
            CollisionGroup.DefineCollisionRule(BallCollideGroup, BallNoCollideGroup, CollisionRule.NoBroadPhase);
            CollisionGroup.DefineCollisionRule(BallCollideGroup, Sensor, CollisionRule.NoSolver);
            CollisionGroup.DefineCollisionRule(BallNoCollideGroup, Sensor, CollisionRule.NoSolver);
             

            foreach (BBall ball in _balls)
            {
                // Each ball starts at screen (240, 400, 400) plus a random offset of
                // (RandomVector3 − 0.5) × 150 pixels, with a radius of 50 pixels and a mass of 1.
                Sphere sphere = new Sphere(
                    ((new Vector3(240, 400, 400) + (MathUtil.RandomVector3() - new Vector3(0.5f)) * 150) * _physicsScale),
                    _baseBallRadius,
                    1);
                sphere.Tag = ball;
                sphere.PositionUpdateMode = PositionUpdateMode.Discrete;
                sphere.Material.Bounciness = 0.65f;
                sphere.CollisionInformation.Events.CreatingContact += OnBallCollided;
                sphere.CollisionInformation.CollisionRules.Group = BallCollideGroup;
                Space.Add(sphere);
            }
		}
		
		/// <summary>
		/// A bounciness of 1 is used for the walls and, through SetRimMaterial, for the rim bars.
		/// </summary>
		private void SetWallMaterial(Box box)
        {
            box.Material.Bounciness = 1;
        }

        private void SetRimMaterial(Capsule capsule)
        {
            capsule.Material.Bounciness = 1;
        }

        /// <summary>
        /// Crossing the mid-depth slab puts a thrown ball back into BallCollideGroup, so it
        /// collides with the other balls again.
        /// </summary>
        void MidSensorContactCreated(EntityCollidable sender, Collidable other, CollidablePairHandler pair, ContactData contact)
        {
            Sphere sw = (other as EntityCollidable).Entity as Sphere;
            if (sw != null)
            {
                sw.CollisionInformation.CollisionRules.Group = BallCollideGroup;
            }
        }

        void OnBallCollided(EntityCollidable sender, Collidable other, CollidablePairHandler pair, Contact contact)
        {
            Sphere sws = (other as EntityCollidable).Entity as Sphere;
            if (sws != null)
            {
                // A sound plays only when the speed along the contact normal exceeds 200/480 ≈
                // 0.417 units/s.
                if (Math.Abs(Vector3.Dot(contact.Normal, sws.LinearVelocity)) > _minVelocityForSound)
                {
                    PlaySound(HyperHoopSound.BallOnBallAction);
                }
            }
        }

        void OnBottomCollided(EntityCollidable sender, Collidable other, CollidablePairHandler pair, Contact contact)
        {
            Sphere sws = (other as EntityCollidable).Entity as Sphere;
            if (sws != null)
            {
                BBall ball = sws.Tag as BBall;

                // Only the first floor contact after a throw judges the shot. A miss resets the
                // shared streak, the ball's streak and its mode. A scored ball that never touched
                // the rim counts as a swish. Cleared stops later bounces from repeating this until
                // the next flick resets it.
                if (!ball.Cleared)
                {
                    if (ball != null && !ball.Scored)
                    {
                        _consecutiveShots = 0;
                        ball.ConsecutivePoints = 0;
                        ball.Mode = BBallMode.Normal;
                    }
                    if (ball != null && ball.Scored && !ball.HitRim)
                    {
                        ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("HyperHoopsSwishes", 1);
                    }
                    
                    ball.Cleared = true;
                }

                if (Math.Abs(Vector3.Dot(contact.Normal, sws.LinearVelocity)) > _minVelocityForSound)
                {
                    PlaySound(HyperHoopSound.Floor);
                }
            }
        }

        void OnWallCollided(EntityCollidable sender, Collidable other, CollidablePairHandler pair, Contact contact)
        {
            Sphere sws = (other as EntityCollidable).Entity as Sphere;
            if (sws != null)
            {
                if (Math.Abs(Vector3.Dot(contact.Normal, sws.LinearVelocity)) > _minVelocityForSound)
                {
                    PlaySound(HyperHoopSound.Wall);
                }
            }
        }

        void OnBackboardCollided(EntityCollidable sender, Collidable other, CollidablePairHandler pair, Contact contact)
        {
            Sphere sws = (other as EntityCollidable).Entity as Sphere;
            if (sws != null)
            {
                if (Math.Abs(Vector3.Dot(contact.Normal, sws.LinearVelocity)) > _minVelocityForSound)
                {
                    PlaySound(HyperHoopSound.Backboard);
                }
            }
        }

        void OnRimCollided(EntityCollidable sender, Collidable other, CollidablePairHandler pair, Contact contact)
        {
            Sphere sws = (other as EntityCollidable).Entity as Sphere;
            if (sws != null)
            {
                BBall ball = sws.Tag as BBall;
                // Any contact with a rim bar marks the shot as not a swish.
                ball.HitRim = true;
                if (Math.Abs(Vector3.Dot(contact.Normal, sws.LinearVelocity)) > _minVelocityForSound)
                {
                    PlaySound(HyperHoopSound.Rim);
                }
            }
        }

        void EnteringBasketContactCreated(EntityCollidable sender, Collidable other, CollidablePairHandler pair, Contact contact)
        {
            Sphere sws = (other as EntityCollidable).Entity as Sphere;
            if (sws != null)
            {
                BBall ball = sws.Tag as BBall;
                // Scores when the lower slab was touched first. Otherwise it records that the
                // upper slab was touched. Scored stops a second point for the same throw.
                if (ball.EnteringBasket2 && !ball.Scored)
                {
                    ScorePoint(ball);
                    ball.Scored = true;
                    ball.EnteringBasket2 = false;
                }
                else
                {
                    ball.EnteringBasket = true;
                }
            }
        }

        void ExitingBasketContactCreated(EntityCollidable sender, Collidable other, CollidablePairHandler pair, Contact contact)
        {
            Sphere sws = (other as EntityCollidable).Entity as Sphere;
            if (sws != null)
            {
                BBall ball = sws.Tag as BBall;
                // The mirror of the upper slab: it scores when the upper slab was touched first
                // and otherwise records that the lower slab was touched.
                if (ball.EnteringBasket && !ball.Scored)
                {
                    ScorePoint(ball);
                    ball.Scored = true;
                    ball.EnteringBasket = false;
                }
                else
                {
                    ball.EnteringBasket2 = true;
                }
            }
        }
        
        #endregion ///

        #endregion ///

        #region Other Methods

        void FlashTimer(Color color)
        {
            Color from = Color.White;
            Color to = color;
            // Fades from white to the colour over 0.1 s, reverses, and repeats twice.
            ColorFromToAnimation c = new ColorFromToAnimation(ClockManager)
            {
                From = from,
                To = to,
                Duration = 0.1f,
                RepeatCount = 2,
                AutoReverse = true,
                Apply = delegate(Color f)
                {
					ReasonText.Color = f;
                }
            };
            c.Start();
        }

        void ScorePoint(BBall ball)
        {
            _consecutiveShots++;
            ball.ConsecutivePoints++;
            
            // A non-Normal rim mode passes to the ball. The rim then resets to Normal unless the
            // ball already had that mode. For example, rim Money with ball Normal makes the ball
            // Money and the rim Normal, while rim OnFire with ball OnFire leaves the rim OnFire.
            BBallMode oldMode = ball.Mode;
            if (RimMode != BBallMode.Normal)
            {
                ball.Mode = RimMode;
            }
            if (oldMode != RimMode)
            {
                RimMode = BBallMode.Normal;
            }

            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("HyperHoopsTotalBaskets", 1);

            PlaySound(HyperHoopSound.MakeBasket);

            // Time bonus by streak: the first basket adds 1 s, the second 2 s, and from the third
            // on 2 × (n − 1) is capped at 3 s.
            float add = 1;
            if (_consecutiveShots > 1)
            {
                add = (2f * (_consecutiveShots - 1));
            }
            add = Math.Min(3, add);
            _timeRemaining += TimeSpan.FromSeconds(add);
			FlashTimer(Color.Green);

            ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("HyperHoopsFreethrowPro", _consecutiveShots);
            NumberOfBaskets += 1;

            if (ball.Mode == BBallMode.OnFire)
            {
                // 1, 2 points for the next one (in addition to the current one)
                NumberOfBaskets += Math.Min(2, ball.ConsecutivePoints - 1);
            }
            else if (ball.Mode == BBallMode.Money)
            {
                // The ball's streak picks the loot tier: 1 gives a coin, 2 a dollar, 3 a stack,
                // and 4 or more a diamond. Each is created at the rim and collected at once.
                if (ball.ConsecutivePoints < 2)
                {
                    new CoinLoot(this, _rim.Parent, _rim.Position, 0).Collect();
                }
                else if (ball.ConsecutivePoints < 3)
                {
                    new DollarLoot(this, _rim.Parent, _rim.Position).Collect();
                }
                else if (ball.ConsecutivePoints < 4)
                {
                    new DollarStackLoot(this, _rim.Parent, _rim.Position).Collect();
                }
                else
                {
                    new DiamondLoot(this, _rim.Parent, _rim.Position).Collect();
                }
            }
            else if (ball.Mode == BBallMode.Mini)
            {
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("HyperHoopsSizeMatters", 1);
            }

            const float dur = 0.1f;
            // Three chained 0.1 s timers step the rim through frames 2, 3 and 4, then back to
            // frame 1 after 0.3 s.
            _rim.Frame = new Frame(Content.Load<Texture2D>("Images\\HyperHoops\\rimjob2"));
            new Timer(ClockManager, dur, true, delegate(object s, EventArgs e)
            {
                _rim.Frame = new Frame(Content.Load<Texture2D>("Images\\HyperHoops\\rimjob3"));
                new Timer(ClockManager, dur, true, delegate(object s2, EventArgs e2)
                {
                    _rim.Frame = new Frame(Content.Load<Texture2D>("Images\\HyperHoops\\rimjob4"));
                    new Timer(ClockManager, dur, true, delegate(object s3, EventArgs e3)
                    {
                        _rim.Frame = new Frame(Content.Load<Texture2D>("Images\\HyperHoops\\rimjob1"));
                    });
                });
            });
        }

        #endregion ///

        #region Fields
        /// <summary>
        /// Set once the clock hits zero. After that, throws are refused.
        /// </summary>
        bool _afterBuzzer = false;
        ScreenLayer UILayer { get; set; }
        ScreenLayer GameplayLayer { get; set; }

        ScreenLayer ShadowLayer { get; set; }
        
        Vector3 _gravity = new Vector3(0, -3, 0);
        List<BBall> _balls = new List<BBall>();
        
		BBallMode _rimMode;
        /// <summary>
        /// The setter requires _rim to be set. A mode with no case leaves the colour unchanged.
        /// </summary>
        public BBallMode RimMode
        {
            get { return _rimMode; }
            set
            {
                _rimMode = value;
                switch (_rimMode)
                {
                    case BBallMode.Normal:
                    	_rim.Color = Color.White;
                        break;
                    case BBallMode.OnFire:
						_rim.Color = Color.Red * 0.5f;
                        break;
                    case BBallMode.Money:
						_rim.Color = Color.Green * 0.5f;
                        break;
                    case BBallMode.Mini:
						_rim.Color = Color.Blue * 0.5f;
                        break;
                }
            }
        }

        FrameSprite _rim;
        /// <summary>
        /// The streak is shared across all balls and is reset by any missed ball reaching the
        /// floor.
        /// </summary>
        int _consecutiveShots = 0;

        public int NumberOfBaskets { get; set; }

        int _ballCount = 5;
        
        /// <summary>
        /// −1 means no touch is being tracked.
        /// </summary>
        int _touchID = -1;
        
		/// <summary>
		/// The 60-second starting clock, which baskets extend.
		/// </summary>
		TimeSpan _timeRemaining = TimeSpan.FromSeconds(60);
        
        BBall _selectedBall;

		Space Space;
		CollisionGroup BallCollideGroup, BallNoCollideGroup, Sensor;

        /// <summary>
        /// These are 200 pixels/s (about 0.417 units/s) and 50 pixels (about 0.104 units) in
        /// physics units.
        /// </summary>
        readonly float _minVelocityForSound = 200f * _physicsScale;
        readonly float _baseBallRadius = 50 * _physicsScale;

        #endregion ///
        #region GameScreen Override Methods
        
        public override string GetBackgroundImageAsset()
        {
            return "Images\\HyperHoops\\background";
        }

        #endregion ///
    }
}
