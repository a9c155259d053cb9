/*
 * Runs a vertical bouncing level in which a ball climbs an endless column of platforms while tilt,
 * a slider or D-pad buttons steer it sideways. LoadLevel builds the camera, the two sprite layers,
 * the ball and the optional slider. ResetUpgrades reads per-level upgrade flags, and it calls into
 * the ball, so it needs LoadLevel to have run first. Each OnUpdate moves the ball, sweeps it
 * against platforms while it falls, spawns platforms and loot above the view and culls them below
 * it, then checks for death. World Y grows downward, OffsetZero is the height-zero line, the view
 * is 480 by 800, and the score is the best height reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

using Taptitude.Descriptors;
using Taptitude.Layout;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class VelranexScreen : TaptitudeGameScreen, IVelranexScreen
    {


        /// <summary>
        /// Kept in spawn order, so the newest and highest platforms sit at the end; hit tests walk
        /// the list backwards from there.
        /// </summary>
        protected List<VelranexBouncePlatform> _platforms = new List<VelranexBouncePlatform>();
        protected List<Loot> _loot = new List<Loot>();
        /// <summary>
        /// Created only on platforms with the accelerometer feature; UpdateVelranex touches it only
        /// under that same check.
        /// </summary>
        private SliderControl _slider;
        /// <summary>
        /// Set and cleared by D-pad begin and end actions; while either is held, UpdateVelranex
        /// moves the slider by 1 per update.
        /// </summary>
        private bool _leftButtonDown = false;
        private bool _rightButtonDown = false;

        private CameraManager _cameraManager;

        protected ScreenLayer _platformLayer;
        protected ScreenLayer _ballLayer;

        protected VelranexBounceBall _velranex;

        /// <summary>
        /// Makes the start row of platforms spawn on the first update rather than in LoadLevel, so
        /// the QuickStartMode set by ResetUpgrades is already known.
        /// </summary>
        private bool _hadFirstUpdate;
		
		private bool _blingblingEnabled;
		private bool _iceblingEnabled;

        public VelranexScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // The upgrade HUD runs as a horizontal strip along the top, and SetUpgradeHudMargin
            // pushes it 40 pixels below the default top margin.
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Top;
            
            RequiresCalibration = true;
            
            // The base SetStages is empty, so a subclass must fill Stages here; ChooseSpawner
            // reads Stages[0] with no check.
            SetStages();
            
            // TrySpawnLoot branches on this flag; false places loot between the previous platform
            // and the new one above it.
            PlatformSpawner.ShouldSpawnDown = false;
        }

        protected override void SetUpgradeHudMargin()
        {
            UpgradeHud.Margin = new Thickness(10, GetDefaultHudTopMargin() + 40, 0, 0);
        }

        protected virtual void OnVelranexHeightGained(float amount)
        {

        }

        protected virtual void SetStages()
        {

        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            
            // With QuickStart1 owned, SpawnStartPlatform builds QuickStart1Platform pieces in
            // place of plain static ones.
            QuickStartMode = inventory.IsUpgradeEnabled("QuickStart1", LevelDescriptor.ID) ? QuickStartMode.TwentyFiveThousand : QuickStartMode.None;
			_blingblingEnabled = inventory.IsUpgradeEnabled("Bling", LevelDescriptor.ID);
			_iceblingEnabled = inventory.IsUpgradeEnabled("IceBling", LevelDescriptor.ID);
            KarateTrainingEnabled = inventory.IsUpgradeEnabled("KarateTraining", LevelDescriptor.ID);
            NinjaBootsEnabled = inventory.IsUpgradeEnabled("NinjaBoots", LevelDescriptor.ID);
            RubberBootsEnabled = inventory.IsUpgradeEnabled("RubberBoots", LevelDescriptor.ID);
            FireBootsEnabled = inventory.IsUpgradeEnabled("FireBoots", LevelDescriptor.ID);
            // Needs _velranex to exist, so LoadLevel must come before ResetUpgrades.
            _velranex.ResetCostume();
        }
        
        /// <summary>
        /// World Y that counts as height zero. A point's height is OffsetZero minus its Y, so Y =
        /// 200 is height 500.
        /// </summary>
        protected virtual float OffsetZero { get { return 700; } }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Both layers share this one camera manager, so the ball and the platforms scroll
            // together.
            _cameraManager = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            _ballLayer = AddLayer(_cameraManager);
            _platformLayer = AddLayer(_cameraManager);

            // The ball starts centred at X 240 with its centre one radius above the zero line (Y
            // 668), and its positive Y velocity sends it downward onto the start row.
            _velranex = new VelranexBounceBall(this)
            {
                Color = Theme.CircleColor,
                StrokeColor = Theme.CircleStrokeColor,
                StrokeThickness = 4,
                Radius = 32,
                Position = new Vector2(240, OffsetZero - 32)
            };
            _ballLayer.SpriteManager.Root.Children.Add(_velranex);
            _velranex.Velocity = new Vector2(0, 10);

            // A previous best above zero gets a faint marker line drawn at that height on the
            // platform layer.
            float prevHighScore = (ScreenManager.Game as TaptitudeGame).GetHighScore(LevelDescriptor.ID);
            if (prevHighScore > 0)
            {
                TextSprite prevHighScoreSprite = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>("Fonts\\Taptitude"))
                {
                    Text = "-----Personal-Best-----",
                    Position = GetHighScorePosition(prevHighScore),
                    Scale = new Vector2(0.75f),
                    Color = Color.White * 0.5f
                };
                _platformLayer.SpriteManager.Root.Children.Add(prevHighScoreSprite);
            }

            if (ServiceCache<PlatformServices>.Get(this.TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Accelerometer))
            {
                // The slider runs from 1 to 101 and rests at 51. UpdateVelranex turns its offset
                // from 51 into extra sideways tilt.
                _slider = new SliderControl(OverlayLayer, "", TaptitudeGame.ZoomUIFont, 1, 101)
                {
                    Value = 51,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    HideText = true,
                    HidePlusMinus = true,
                    SliderColor = Color.White * 0.75f,
                    SliderColorFade = 1.0f,
                    SliderWidth = 400
                };
                OverlayLayer.LayoutManager.RootElement.Children.Add(_slider);
            }
        }

        protected virtual Vector2 GetHighScorePosition(float highScore)
		{
			// With the default OffsetZero, a best of 5000 puts the marker at Y 700 - 5000 = -4300.
			return new Vector2(240, OffsetZero - highScore);
		}
		
        protected override void OnGotFocus()
        {
            IInputManager input = ServiceCache<IInputManager>.Get(ScreenManager.Game);

            if (input.Accelerometer != null)
            {
                // The accelerometer is started before base focus handling and stopped after it, so
                // it runs only while the screen has focus.
                input.Accelerometer.Start();
            }

            base.OnGotFocus();
        }

        protected override void OnLostFocus()
        {
            base.OnLostFocus();

            IInputManager input = ServiceCache<IInputManager>.Get(ScreenManager.Game);

            if (input.Accelerometer != null)
            {
                input.Accelerometer.Stop();
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (!IsComplete)
            {
                if (!_hadFirstUpdate)
                {
                    SpawnStartPlatform();

                    _hadFirstUpdate = true;
                }

                // The view rectangle is the camera position plus or minus half the 480 by 800
                // screen. Platforms use it in their per-frame Update.
                BasicCamera basicCam = _ballLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;

                UpdatePlatforms(
                    new BoundingRect(
                        basicCam.Position - new Vector2(240, 400),
                        basicCam.Position + new Vector2(240, 400)));

                // The position before the move is the start of the swept collision segment in
                // HitTestPlatforms.
                Vector2 oldPosition = _velranex.Position;

                UpdateVelranex(time);

                // Platforms are tested only while the ball falls, so it passes up through them and
                // lands only from above.
                if (_velranex.IsFalling)
                {
                    HitTestPlatforms(oldPosition);
                }

                // Platforms are spawned up to 600 above the camera's target Y and culled once they
                // drop more than 412 below its current Y.
                SpawnPlatforms(basicCam.DesiredPosition.Y - 600, basicCam.Position.Y + 412);

                // Loot is not tested on the update that ends the level.
                if (_velranex.IsDead)
                {
                    OnLevelComplete();
                }
                else
                {
                    HitTestLoot();
                }
            }
            else
            {
                // After completion, the velocity is held at zero so the ball stays still while the
                // base screen finishes.
                _velranex.Velocity = Vector2.Zero;
            }

            base.OnUpdate(time);
        }

        protected virtual void SpawnStartPlatform()
        {
            // Ten platforms 48 pixels apart, centred at X 24 through 456, span the 480-wide screen
            // at Y OffsetZero plus the radius. The last one becomes LastPlatform, which seeds the
            // spawners.
            for (int i = 0; i < 10; i++)
            {
                switch(QuickStartMode)
                {
                    case QuickStartMode.None:
                        LastPlatform = new StaticPlatform(ScreenManager.Game.Content, ClockManager);
                        break;
                    case QuickStartMode.TwentyFiveThousand:
                        LastPlatform = new QuickStart1Platform(ScreenManager.Game.Content, ClockManager);
                        break;
                }
                LastPlatform.Position = new Vector2(24 + i * 48, OffsetZero + _velranex.Radius);
                _platformLayer.SpriteManager.Root.Children.Add(LastPlatform);
                _platforms.Add(LastPlatform);
            }
        }

        private void HitTestLoot()
        {
            // The loop runs in reverse so RemoveAt does not skip entries. A piece is taken when
            // its centre lies within one radius of the ball's centre.
            for (int i = _loot.Count - 1; i >= 0; i--)
            {
                Loot loot = _loot[i];

                if (Vector2.Distance(loot.Sprite.Position, _velranex.Position) < _velranex.Radius)
                {
                    // The subclass hook runs before Collect, and then the piece leaves the list.
                    OnLootHit(_loot[i]);
                    _loot[i].Collect();
                    _loot.RemoveAt(i);
                }
            }
        }

        protected virtual void OnLootHit(Loot loot)
        {

        }

        private void HitTestPlatforms(Vector2 oldPosition)
        {
            // Step size for the sweep. A radius of 32 gives 10.67 pixels, so a 40-pixel move is
            // tested at ceil(3.75) = 4 points, at 25%, 50%, 75% and 100% of the way.
            float velranexFudge = _velranex.Radius / 3.0f;

            int numSteps = Math.Max(1, (int)Math.Ceiling((_velranex.Position - oldPosition).Length() / velranexFudge));

            // Moves longer than 20 steps (about 213 pixels at radius 32) are tested only at the
            // end position.
            if (numSteps > 20)
            {
                numSteps = 1;
            }

            bool hitPlatform = false;

            Vector2 offset = _velranex.Position;
            BoundingRect velranexBounds = _velranex.BoundingRectangle(1.0f);

            // Horizontal wrapping
            if (velranexBounds.Left < 0)
            {
                Vector2 off = offset + new Vector2(480, 0);
                velranexBounds.Min += off;
                velranexBounds.Max += off;
                hitPlatform = HitTestPlatformsCore(off, velranexBounds, velranexFudge);
            }
            else if (velranexBounds.Right > 480)
            {
                Vector2 off = offset - new Vector2(480, 0);
                velranexBounds.Min += off;
                velranexBounds.Max += off;
                hitPlatform = HitTestPlatformsCore(off, velranexBounds, velranexFudge);
            }

            // The sweep stops at the first point that lands on a platform, so each update makes at
            // most one bounce.
            for (int i = 0; i < numSteps && !hitPlatform; i++)
            {
                float f = (float)(i + 1) / (float)numSteps;
                Vector2 p = oldPosition + ((offset - oldPosition) * f);
                velranexBounds = _velranex.BoundingRectangle(1.0f);
                velranexBounds.Min += p;
                velranexBounds.Max += p;
                hitPlatform = HitTestPlatformsCore(p, velranexBounds, velranexFudge);
            }
        }

        protected bool HitTestPlatformsCore(Vector2 offset, BoundingRect velranexBounds, float velranexFudge)
        {
            bool hit = false;

            for (int i = _platforms.Count - 1; i >= 0; i--)
            {
                VelranexBouncePlatform platform = _platforms[i];

                if(platform.IsActive)
                {
                    BoundingRect platformBounds = platform.BoundingRectangle(1.0f);
                    platformBounds.Min += platform.Position;
                    platformBounds.Max += platform.Position;

                    // A hit needs three things: the ball centre, lowered by the fudge, is still
                    // above the platform's centre line; the centre lies within the platform's
                    // horizontal extent widened by the fudge; and the two rectangles overlap.
                    // Walking from the newest platform, the first match wins.
                    if (offset.Y + velranexFudge < platform.Position.Y &&
                        offset.X + velranexFudge > platformBounds.Left &&
                        offset.X - velranexFudge < platformBounds.Right &&
                        BoundingRect.Intersect(platformBounds, velranexBounds)
                    )
                    {
                        OnVelranexHit(platform);
                        hit = true;
                        break;
                    }
                }
            }

            return hit;
        }

        /// <summary>
        /// Armed on any platform landing while DoubleJump is an enabled upgrade.
        /// TryConsumeDoubleJump spends it.
        /// </summary>
        protected bool CanDoubleJump { get; set; }

        protected override void OnBeginAction(object sender, ActionEventArgs e)
        {
            base.OnBeginAction(sender, e);

            OnAction(sender, e, false);
        }

        protected override void OnEndAction(object sender, ActionEventArgs e)
        {
            base.OnEndAction(sender, e);

            OnAction(sender, e, true);
        }

        /// <summary>
        /// Only D-pad left and right are tracked. A begin sets the flag and an end clears it, and
        /// both are ignored while the screen is paused or complete.
        /// </summary>
        private void OnAction(object sender, ActionEventArgs e, bool end)
        {
            if (!this.IsPaused && !this.IsComplete)
            {
                if (e.Action.Name == "DPadLeft")
                {
                    this._leftButtonDown = !end;
                }
                else if (e.Action.Name == "DPadRight")
                {
                    this._rightButtonDown = !end;
                }
            }
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // A touch that the upgrade HUD already handled does not trigger a double jump. The
            // flag is cleared after every touch so it does not carry over.
            if (!this.IsPaused && !this.IsComplete && !this.UpgradeHudHandledInput)
            {
                TryConsumeDoubleJump();
            }

            this.UpgradeHudHandledInput = false;
        }

        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);

            // Picking DoubleJump in the HUD fires the jump the same way a screen tap does.
            if (upgrade.SerializeName == "DoubleJump")
            {
                TryConsumeDoubleJump();
            }
        }

        protected void TryConsumeDoubleJump()
        {
            // The jump bounces the ball at once. When the upgrade is in the enabled set, one unit
            // is consumed and the HUD is refreshed.
            if (this.CanDoubleJump)
            {
                this.CanDoubleJump = false;
                _velranex.Bounce(ClockManager);

                if (EnabledUpgrades.ContainsKey("DoubleJump"))
                {
                    Upgrade upgrade = this.EnabledUpgrades["DoubleJump"];
                    upgrade.TryConsume(this.LevelDescriptor.ID, 1);
                    this.UpgradeHud.OnUpgradeSelected(upgrade);
                }
            }
        }

        public override Microsoft.Xna.Framework.Vector2 CoinPositionInCameraSpace
        {
            get
            {
                // The bottom-right screen corner (480, 800) is mapped into world space through the
                // inverse camera transform.
                Vector2 origin = new Vector2(480, 800);
                Matrix trans = Matrix.Invert(_ballLayer.SpriteManager.CameraManager.Cameras[0].Transform);
                return Vector2.Transform(origin, trans);
            }
        }

        public virtual void OnHitKillerPlatform()
        {

        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (loot is CoinLoot)
            {
                // A coin adds 1 bonus coin plus five gold particles, a diamond adds 100, and
                // upgrade loot goes to the reward path.
                this.BonusCoins += 1;

                for (int i = 0; i < 5; i++)
                {
                    AddParticle(_platformLayer, loot.Sprite.Position, Color.Gold);
                }
            }
            else if (loot is DiamondLoot)
            {
                this.BonusCoins += 100;
            }
            else if (loot is UpgradeLoot)
            {
                UpgradeLoot v = loot as UpgradeLoot;
                CollectUpgradeReward(v);
            }
        }

        private void OnVelranexHit(VelranexBouncePlatform platform)
        {
            // Every landing re-arms the double jump while the upgrade is enabled, and then the
            // platform applies its own bounce behaviour to the ball.
            if (EnabledUpgrades.ContainsKey("DoubleJump"))
            {
                CanDoubleJump = true;
            }

            platform.OnVelranexHit(_velranex);
        }

        protected virtual bool NeedSpawn(float topY, float bottomY)
        {
            // Spawning continues while the highest platform still sits below the top threshold.
            // Because smaller Y is higher, topY < LastPlatform Y means there is still room above.
            return topY < LastPlatform.Position.Y;
        }

        protected virtual int GetNumCoinsToSpawn(VelranexBouncePlatform plat)
        {
            // Coin slots grow with the gap to the new platform: lerp(1, 5, gap / 250), truncated.
            // A gap of 0 gives 1, a gap of 125 gives 3 and a gap of 250 gives 5. The lerp is not
            // clamped, so a 500 gap gives 9.
            return (int)MathHelper.Lerp(1, 5, (LastPlatform.Position.Y - plat.Position.Y) / 250f);
        }

        private void SpawnPlatforms(float topY, float bottomY)
        {
            while (NeedSpawn(topY, bottomY))
            {
                PlatformSpawner spawner = ChooseSpawner();
                // TrySpawnLoot runs before LastPlatform moves to the new platform, so loot lands
                // in the gap between the previous platform and this one.
                foreach(VelranexBouncePlatform newPlat in spawner.GetPlatforms(LastPlatform, ScreenManager.Game.Content, ClockManager))
                {
                    TrySpawnLoot(newPlat);

                    LastPlatform = newPlat;
                    _platformLayer.SpriteManager.Root.Children.Add(newPlat);
                    _platforms.Add(newPlat);
                }
            }

            // Platforms and loot are removed in reverse order so indices stay valid. Each is also
            // detached from its sprite parent.
            for (int i = _platforms.Count - 1; i >= 0; i--)
            {
                VelranexBouncePlatform platform = _platforms[i];

                if (NeedRemovePlatform(platform, topY, bottomY))
                {
                    _platforms.RemoveAt(i);
                    this._platformLayer.SpriteManager.Root.Children.Remove(platform);
                }
            }

            for (int i = _loot.Count - 1; i >= 0; i--)
            {
                Loot loot = _loot[i];

                if (NeedRemoveLoot(loot, topY, bottomY))
                {
                    _loot.RemoveAt(i);
                    loot.Remove();
                }
            }
        }

        protected virtual void TrySpawnLoot(VelranexBouncePlatform plat)
        {
            // The coin roll happens once per platform. With Bling owned, the chance rises from 0.5
            // at score 0 to 0.75 at score 100000 and stays there; at score 50000 it is 0.625.
            float diamondSpawnChance = _blingblingEnabled
										? MathHelper.Lerp(0.5f, 0.75f, Math.Min(1, CurrentDistanceScore / 100000f))
										: 0;
										
            bool shouldSpawnDiamondCoin = MathUtil.RandomFloat(0, 1) < diamondSpawnChance;
            int coinsToSpawn = GetNumCoinsToSpawn(plat);
            for (int i = 0; i < coinsToSpawn; i++)
            {
                // With upward spawning, the slots lie between LastPlatform (lower) and the new
                // platform (higher), in LastPlatform's column.
                float highY = PlatformSpawner.ShouldSpawnDown ? LastPlatform.Position.Y : plat.Position.Y;
                float lowY = PlatformSpawner.ShouldSpawnDown ? plat.Position.Y : LastPlatform.Position.Y;
                float X = PlatformSpawner.ShouldSpawnDown ? plat.Position.X : LastPlatform.Position.X;

                // Slot i sits at fraction (i+1)/(n+1) of the gap and is kept at least 30 above the
                // lower platform. With a 250 gap and 5 slots, the first slot is 41.7 above.
                Vector2 coinPos = new Vector2(
                    X,
                    Math.Min(lowY - 30, MathHelper.Lerp(lowY, highY, (float)(i + 1) / (float)(coinsToSpawn + 1))));

                float iceSpawnChance = _iceblingEnabled
										? MathHelper.Lerp(0.01f, 0.1f, Math.Min(1, CurrentDistanceScore / 100000f))
										: 0;

                // Each slot first rolls for a DoubleJump upgrade pickup (0.005 at score 0 up to
                // 0.1 at 100000), then for a diamond if IceBling is owned (0.01 up to 0.1), and
                // only then places a coin if the once-per-platform coin roll passed.
                float upgradeSpawnChance = MathHelper.Lerp(0.005f, 0.1f, Math.Min(1, CurrentDistanceScore / 100000f));

				if (MathUtil.RandomFloat(0, 1) < upgradeSpawnChance)
				{
					var upgradeInventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
					var upgrade = upgradeInventory.GetUpgrade("DoubleJump");
					var upgradeLoot = new UpgradeLoot(this, upgrade, _platformLayer.SpriteManager.Root, coinPos);
					_loot.Add(upgradeLoot);
				}
                else if (MathUtil.RandomFloat(0, 1) < iceSpawnChance)
                {
                    var diamondLoot = new DiamondLoot(this, _platformLayer.SpriteManager.Root, coinPos);
                    _loot.Add(diamondLoot);
                }
                else if (shouldSpawnDiamondCoin)
                {
                    var coinLoot = new CoinLoot(this, _platformLayer.SpriteManager.Root, coinPos, i * 0.075f);
                    _loot.Add(coinLoot);
                }
            }
        }

        protected virtual bool NeedRemovePlatform(VelranexBouncePlatform plat, float topY, float bottomY)
        {
            // A platform is culled once its top edge, its Y minus half its height, lies below
            // bottomY.
            return (plat.Position.Y - plat.BoundingRectangle(1).Height / 2) > bottomY;
        }

        protected virtual bool NeedRemoveLoot(Loot loot, float topY, float bottomY)
        {
            // Loot is culled the same way, using its height scaled by the sprite's Y scale.
            return (loot.Sprite.Position.Y - loot.Sprite.BoundingRectangle(1).Height * loot.Sprite.Scale.Y / 2) > bottomY;
        }

        protected virtual float EndGameHeight
        {
            get { return -130000; }
        }

        /// <summary>
        /// Past Y -130000 (height 130700 at the default OffsetZero), spawners come from randomly
        /// chosen stages instead of from the height table.
        /// </summary>
        protected virtual bool ShouldSpawnEndgame(float lastHeight)
        {
            return lastHeight < EndGameHeight;
        }

        protected virtual bool ShouldUseStage(VelranexBounceStage stage, float lastHeight)
        {
            return stage.Height < lastHeight;
        }

        private PlatformSpawner ChooseSpawner()
        {
            float lastHeight = LastPlatform.Position.Y;

            VelranexBounceStage chosenStage = Stages[0];

            if (ShouldSpawnEndgame(lastHeight))
            {
                chosenStage = Stages[MathUtil.RandomInt(0, Stages.Count)];
            }
            else
            {
                // Stages are walked from index 1, stopping at the first whose Height is still
                // below the last platform. With heights 0, -5000 and -20000 and a last height of
                // -6000, stage 1 is chosen.
                for (int i = 1; i < Stages.Count; i++)
                {
                    if (ShouldUseStage(Stages[i], lastHeight))
                    {
                        break;
                    }
                    chosenStage = Stages[i];
                }
            }

            return chosenStage.Spawner;
        }

        private void UpdatePlatforms(BoundingRect view)
        {
            // The list length is read once, so only the platforms that exist at the start are
            // updated.
            for (int i = 0, l = _platforms.Count; i < l; i++)
            {
                _platforms[i].Update(view);
            }
        }

        private void UpdateVelranex(GameEngineTime time)
        {
            IInputManager input = ServiceCache<IInputManager>.Get(ScreenManager.Game);

            // Without an accelerometer, gravity stays straight up, which has zero X, so only the
            // slider or the D-pad steers.
            Vector3 gravity = Vector3.Up;

            if (input.Accelerometer != null)
            {
                gravity = input.Accelerometer.Gravity;
            }

            if (ServiceCache<PlatformServices>.Get(this.TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Accelerometer))
            {
                int amount = 1;
                if (_leftButtonDown)
                {
                    _slider.Value -= amount;
                }

                if (_rightButtonDown)
                {
                    _slider.Value += amount;
                }

                // The slider's offset from its rest value of 51 adds up to ±50 × 0.008 = ±0.4 of
                // sideways tilt.
                gravity.X += (_slider.Value - 51) * 0.008f;
                // When the slider is not being dragged and no D-pad button is held, it moves back
                // toward 51 by 1 each update.
                if (!_slider.IsEngaged && !_leftButtonDown && !_rightButtonDown)
                {
                    _slider.Value += (_slider.Value > 51 ? -amount : (_slider.Value < 51 ? amount : 0));
                }
            }

            float absGravityX = Math.Abs(gravity.X);

            // Horizontal smoothing is stronger for stronger tilt: 0.175 normally, 0.2 above a tilt
            // of 0.25 and 0.225 above 0.5.
            float lerpAmt = 0.175f;
            float horizVelocity = 300;

            if (absGravityX > 0.25f)
            {
                lerpAmt = 0.2f;

                if (absGravityX > 0.5f)
                {
                    lerpAmt = 0.225f;
                }
            }

            _velranex.Velocity = new Vector2(gravity.X * horizVelocity, _velranex.Velocity.Y);

            // The time step is scaled so that 30.3 ms counts as 1. While the ball rises it uses
            // the full step; while it falls the step is capped at 1, so a long frame cannot push
            // the ball through a platform.
            float timeDt = time.ElapsedGameTime.Milliseconds / 30.3f;


            Vector2 newPos = _velranex.Position + (_velranex.Velocity * ((_velranex.Velocity.Y < 0) ? timeDt : Math.Min(1, timeDt)));
            float newX;

            // A ball past either edge jumps to the other edge. Otherwise X eases toward the
            // integrated position, so moving from 240 toward 270 with 0.175 gives 245.25.
            if (_velranex.Position.X > 480)
            {
                newX = 0;
            }
            else if (_velranex.Position.X < 0)
            {
                newX = 480;
            }
            else
            {
                newX = (newPos.X * lerpAmt) + (_velranex.Position.X * (1 - lerpAmt));
            }

            _velranex.Position = new Vector2(newX, newPos.Y);
            UpdateCurrentDistanceScore(newPos);

            BasicCamera basicCam = _cameraManager.Cameras[0] as BasicCamera;
            basicCam.Speed = 0.3f;
            basicCam.DesiredPosition = GetCameraDesiredPosition(basicCam);

            // Falling more than half a screen below the camera target kills the ball.
            if (_velranex.Position.Y > (basicCam.DesiredPosition.Y + 400))
            {
                OnVelranexBelowScreen();
            }
        }

        protected virtual void OnVelranexBelowScreen()
        {
            _velranex.Die(ClockManager);
        }

        protected virtual Vector2 GetCameraDesiredPosition(BasicCamera basicCam)
        {
            // The camera tracks the best height, not the ball, and never goes below Y 400. At
            // score 0 it stays at 400; at score 1000 it is at -300.
            return new Vector2(basicCam.DesiredPosition.X, Math.Min(-CurrentDistanceScore + OffsetZero, 400));
        }

        protected virtual void UpdateCurrentDistanceScore(Vector2 newPos)
        {
            // The score only grows. Dropping back down does not lower it.
            CurrentDistanceScore = Math.Max(CurrentDistanceScore, -(newPos.Y - OffsetZero));
        }

        public override void UpdateScore()
        {
            // Subclasses receive the height gained since the last report before Score catches up.
            OnVelranexHeightGained(CurrentDistanceScore - Score);
            Score = CurrentDistanceScore;
        }

        protected float CurrentDistanceScore { get; set; }

        ScreenManager IVelranexScreen.ScreenManager { get { return this.ScreenManager; } }

        /// <summary>
        /// The most recently spawned, highest platform. Spawn decisions and coin placement measure
        /// from it.
        /// </summary>
        protected VelranexBouncePlatform LastPlatform { get; set; }

        protected virtual List<VelranexBounceStage> Stages { get; set; }

        public bool KarateTrainingEnabled { get; protected set; }

        public bool NinjaBootsEnabled { get; protected set; }

        public bool RubberBootsEnabled { get; protected set; }
        
        public bool FireBootsEnabled { get; protected set; }

        protected QuickStartMode QuickStartMode { get; set; }
    }
}
