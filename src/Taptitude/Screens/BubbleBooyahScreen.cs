/*
 * Runs a 60-second bubble game: bubbles spawn at the top centre, fall under Box2D gravity inside
 * four walls, and each tap either grows one bubble or pops a same-coloured cluster of three or
 * more. OnUpdate counts the time down, spawns a bubble every 100 ms while no bubble reaches above
 * the spawn line, and lets the accelerometer bend gravity when the TiltBubbles upgrade is on. A
 * touch goes through HitTestBubble, then UpdateConnectedEntities fills the shared
 * _connectedEntities list, then either PopBubble or GrowBubble runs. PopBubble takes a bubble out
 * of _bubbleEntities at once but defers its explosion and loot handling to a timer. World units
 * are meters drawn at 64 pixels each, which is why pixel values are divided by 64 throughout.
 */
namespace Taptitude.Screens
{
    using System;
    using System.Collections.Generic;

    using Box2D.XNA;

    using Microsoft.Xna.Framework;

    using Taptitude.Descriptors;
    using Taptitude.Entities;
    using Taptitude.Sprites;
    using Taptitude.Stats;
    using Taptitude.Upgrades;

    using MiveNix.Animation;
    using MiveNix.Audio;
    using MiveNix.Core;
    using MiveNix.Entities;
    using MiveNix.Graphics;
    using MiveNix.Input;
    using MiveNix.Screens;
    using MiveNix.Util;

    public class BubbleBooyahScreen : TaptitudeGameScreen
    {
        private ScreenLayer _bubbleLayer;
        private ScreenLayer _lootLayer;
        private ScreenLayer _effectsLayer;

        private float _score;
        private List<BubbleEntity> _bubbleEntities = new List<BubbleEntity>();

        /// <summary>
        /// Radius of a new bubble, in meters; the inflate limit and the per-tap growth are both
        /// derived from it in the constructor.
        /// </summary>
        private float _initialBubbleRadius = 0.78125f; // 3.125 * 0.25f;
        private float _maxInflatedRadius;
        private float _bubbleGrowthPerTap;

        private Vector2 _spawnPosition;
        private TimeSpan _timeUntilNextSpawn;
        private float _gravityAffect = 100;
        private float _tiltAffect = 5;
        private TimeSpan _spawnTime = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Holds at most one running radius animation per bubble, so a tap during growth can carry
        /// the unfinished amount forward; entries leave on completion, on restart and on pop.
        /// </summary>
        private Dictionary<BubbleEntity, FloatFromToAnimation> _growthAnimations = new Dictionary<BubbleEntity, FloatFromToAnimation>();

        /// <summary>
        /// Play time left; timer loot adds to it, explosion loot takes from it, and OnUpdate ends
        /// the level once it reaches zero.
        /// </summary>
        private TimeSpan _timeRemaining = TimeSpan.FromSeconds(60);

        public BubbleBooyahScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            RequiresCalibration = true;

            _timeUntilNextSpawn = _spawnTime;
            // x = 15/4 = 3.75 is the horizontal centre of the 480-pixel (7.5 m) view; y equals the
            // start radius, so a new bubble's top touches y = 0, and GetOverflowCount reuses this
            // y as the overflow line.
            _spawnPosition = new Vector2(15f / 4, _initialBubbleRadius);

            _maxInflatedRadius = _initialBubbleRadius * 3;
            // Worked numbers: max = 0.78125 * 3 = 2.34375, per tap = (2.34375 - 0.78125) / 4 =
            // 0.390625, so four taps take a fresh bubble to full size and the next tap pops it.
            _bubbleGrowthPerTap = (_maxInflatedRadius - _initialBubbleRadius) / 4;

            UpgradeHud.IsInventoryEnabled = true;
        }

        public override void UpdateScore()
        {
            // The screen keeps its own float tally and copies it into the base Score here.
            Score = _score;
        }

        public override string GetBackgroundImageAsset()
        {
            return "Images\\FishFeeder\\tank";
        }

        #region Loot

        /// <summary>
        /// Base handling runs first; then a diamond gives 100 bonus coins, a coin gives 1, a timer
        /// adds 5 s (7 s with HourGlass), and an explosion takes 7 s, which may push the clock
        /// below zero so OnUpdate ends the level on its next pass.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (loot is UpgradeLoot)
            {
                CollectUpgradeReward(loot as UpgradeLoot);
            }
            else if (loot is DiamondLoot)
            {
                BonusCoins += 100;
            }
            else if (loot is CoinLoot)
            {
                BonusCoins += 1;
            }
            else if (loot is TimerLoot)
            {
                _timeRemaining += TimeSpan.FromSeconds(5 + (EnabledUpgrades.ContainsKey("HourGlass") ? 2 : 0));
            }
            else if (loot is ExplosionLoot)
            {
                _timeRemaining -= TimeSpan.FromSeconds(7);
            }
        }

        public override Vector2 CoinPositionInCameraSpace
        {
            get
            {
                return Vector2.Zero;
            }
        }

        public override Vector2 TimePositionInCameraSpace
        {
            get
            {
                // Scaled by 1/64 to match the 64-pixels-per-meter zoom this screen's cameras use.
                return base.TimePositionInCameraSpace / 64f;
            }
        }

        #endregion

        #region Levels

        public override void LoadLevel()
        {
            base.LoadLevel();

            bool fastGame = ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.SixtyFPS);
            // The step size is halved when the SixtyFPS platform feature is on.
            PhysicsManager.TimeStep = fastGame
                ? 0.5f / 60f
                : 1f / 60f;

            PhysicsManager.MaxVelocityIterations = 3;

            // Starts as straight gravity of 100 along +y; UpdateGravity may replace it each frame.
            PhysicsManager.World.Gravity = new Vector2(0, _gravityAffect);

            CameraManager cameraManager = CameraManager.CreateBasic(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            // All three layers come from one camera manager, and the camera set up below is taken
            // from it.
            _effectsLayer = AddLayer(cameraManager);
            _bubbleLayer = AddLayer(cameraManager);
            _lootLayer = AddLayer(cameraManager);

            BasicCamera mainCamera = _bubbleLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;
            mainCamera.Zoom = new Vector2(64); // 1 meter = 64 pixels
            // (240, 400) / 64 = (3.75, 6.25), the centre of a 480 x 800 pixel screen in meters.
            mainCamera.Position = new Vector2(240f, 400f) / 64f;

            InitWalls();
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();

            float offset = 0.05f;
            // Walks backwards because PopBubble removes each bubble from _bubbleEntities, which
            // keeps the remaining indexes valid; index i pops after i * 0.05 s (index 10 after 0.5
            // s), and loot is removed rather than collected.
            for (int i = _bubbleEntities.Count - 1; i >= 0; i--)
            {
                PopBubble(_bubbleEntities[i], offset * i, false);
            }
        }

        #endregion

        #region Accelerometer

        protected override void OnGotFocus()
        {
            var inputService = ServiceCache<IInputManager>.Get(ScreenManager.Game);
            // The accelerometer is started only while the screen has focus and is stopped again in
            // OnLostFocus; both null checks cover devices without one.
            if (inputService.Accelerometer != null)
                inputService.Accelerometer.Start();
            base.OnGotFocus();
        }

        protected override void OnLostFocus()
        {
            var inputService = ServiceCache<IInputManager>.Get(ScreenManager.Game);
            if (inputService.Accelerometer != null)
                inputService.Accelerometer.Stop();
            base.OnLostFocus();
        }
        #endregion

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsComplete)
            {
                _timeRemaining -= time.ElapsedGameTime;
                // Clamped to zero so the displayed time never shows a negative value before
                // OnLevelComplete pops the rest.
                if (_timeRemaining <= TimeSpan.Zero)
                {
                    _timeRemaining = TimeSpan.Zero;
                    OnLevelComplete();
                }
                else
                {
                    UpdateGravity();
                    int overflowCount = GetOverflowCount();

                    _timeUntilNextSpawn -= time.ElapsedGameTime;
                    // If spawning is blocked by overflow, the countdown keeps going below zero, so
                    // a bubble appears on the first frame the line clears.
                    if (_timeUntilNextSpawn <= TimeSpan.Zero && overflowCount == 0)
                    {
                        SpawnBubble();
                        _timeUntilNextSpawn = _spawnTime;
                    }
                }

                ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, _timeRemaining.TotalMilliseconds));
            }
            else
            {
                // After completion, five particles per frame appear at random points across the
                // whole 7.5 x 12.5 m screen.
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(
                        _effectsLayer,
                        MathUtil.RandomVector2(Vector2.Zero,
                        new Vector2(480f, 800f) / 64f),
                        Theme.ParticleColor);
                }
            }
        }

        protected void UpdateGravity()
        {
            if (EnabledUpgrades.ContainsKey("TiltBubbles"))
            {
                var inputService = ServiceCache<IInputManager>.Get(ScreenManager.Game);
                // Without an accelerometer, Vector3.Down gives (0, 1) after the y flip below, so
                // gravity still has a defined direction.
                Vector3 accel = Vector3.Down;
                if (inputService.Accelerometer != null)
                    accel = inputService.Accelerometer.Gravity;
                // Scaled by 100 * 5 = 500, so a reading of length 1 gives a gravity five times the
                // default.
                Vector2 newGravity = new Vector2(accel.X, -accel.Y) * _gravityAffect * _tiltAffect;

                Vector2 oldGravity = new Vector2(0, _gravityAffect);
                float oldAngleSqr = oldGravity.LengthSquared();
                float newAngleSqr = newGravity.LengthSquared();
                float minAngleSqr = Math.Min(oldAngleSqr, newAngleSqr);

                // Blend weight w = min(|old|^2, |new|^2) / |old|^2 with |old|^2 = 10000: a
                // full-length reading (|new|^2 = 250000) gives w = 1 and pure tilt gravity, while
                // a reading of length 0.1 (|new|^2 = 2500) gives w = 0.25, i.e. 75% default plus
                // 25% tilt, so weak readings fall back toward straight gravity.
                PhysicsManager.World.Gravity = (oldAngleSqr - minAngleSqr) / oldAngleSqr * oldGravity + (minAngleSqr / oldAngleSqr) * newGravity;
            }
        }

        private int GetOverflowCount()
        {
            int count = 0;
            for (int i = 0; i < _bubbleEntities.Count; i++)
            {
                // A bubble overflows when its top edge (centre y minus physics radius) lies above
                // the spawn line; any such bubble stops spawning.
                if (_bubbleEntities[i].Position.Y - _bubbleEntities[i].Radius < _spawnPosition.Y)
                    count++;
            }
            return count;
        }

        #region Bubble Booyah

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                // Touch positions are in pixels and are divided by 64 to get meters.
                BubbleEntity hitEntity = HitTestBubble(position / 64f);

                if (hitEntity != null)
                {
                    if (hitEntity.Loot is ExplosionLoot)
                    {
                        // An explosion bubble pops without collecting through PopBubble, so its
                        // loot is collected here directly, and Loot is cleared so the deferred pop
                        // callback, if it has not run yet, leaves it alone.
                        PopBubble(hitEntity, 0, false);
                        hitEntity.Loot.Collect();
                        hitEntity.Loot = null;
                        ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, new[] { "Sounds\\Explosion1", "Sounds\\Explosion2" });
                    }
                    else
                    {
                        UpdateConnectedEntities(hitEntity);

                        // A cluster of three or more scores its size; above three it also earns
                        // count^e, where e is 1.64, 1.475, 1.27 or 1 by the best combo upgrade
                        // owned. Example: 5 bubbles with MegaCombos give 5^1.475 ≈ 10.74,
                        // truncated to 10, so 5 + 10 = 15 points.
                        int comboSize = 3;
                        if (_connectedEntities.Count >= comboSize)
                        {
                            _score += _connectedEntities.Count;
                            ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("BubbleMaster", _connectedEntities.Count);
                            if (_connectedEntities.Count > comboSize)
                            {
                                double bonus =
                                    Math.Pow(
                                        _connectedEntities.Count,
                                        EnabledUpgrades.ContainsKey("UltraCombos")
                                            ? 1.64
                                            : EnabledUpgrades.ContainsKey("MegaCombos")
                                                ? 1.475
                                                : EnabledUpgrades.ContainsKey("SuperCombos")
                                                    ? 1.27
                                                    : 1);
                                ShowComboAward((int)bonus);
                                _score += (int)bonus;
                            }
                            for (int i = 0; i < _connectedEntities.Count; i++)
                            {
                                // Pops are staggered by 0.075 s each and do collect their loot.
                                PopBubble(_connectedEntities[i], i * 0.075f, true);
                            }
                        }
                        else
                        {
                            // A hit on fewer than three linked bubbles only inflates the hit
                            // bubble.
                            GrowBubble(hitEntity);
                        }
                    }
                }
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Reused on every touch: the hit bubble first, then every same-coloured bubble reachable
        /// from it through a chain of touching bubbles.
        /// </summary>
        private List<BubbleEntity> _connectedEntities = new List<BubbleEntity>();
        private void UpdateConnectedEntities(BubbleEntity entity)
        {
            _connectedEntities.Clear();
            _connectedEntities.Add(entity);
            TraverseConnectedEntities(entity);
        }

        /// <summary>
        /// Depth-first flood fill: two bubbles link when their centres are no farther apart than
        /// the sum of their sprite radii and their sprite colours are equal. The Contains check
        /// stops revisits, and recursion depth grows with cluster size.
        /// </summary>
        private void TraverseConnectedEntities(BubbleEntity entity)
        {
            for (int i = 0; i < _bubbleEntities.Count; i++)
            {
                BubbleEntity item = _bubbleEntities[i];
                if (!_connectedEntities.Contains(item) && item != entity)
                {
                    if ((item.Position - entity.Position).Length() <= item.TaptitudeSprite.Radius + entity.TaptitudeSprite.Radius &&
                        item.TaptitudeSprite.Color == entity.TaptitudeSprite.Color)
                    {
                        _connectedEntities.Add(item);
                        TraverseConnectedEntities(item);
                    }
                }
            }
        }

        private void GrowBubble(BubbleEntity entity)
        {
            // Measured from the current radius, which may sit partway through a running animation.
            float growthAvailable = Math.Max(0, _maxInflatedRadius - entity.Radius);
            if (growthAvailable > 0)
            {
                float growthRemaining = 0;
                if (_growthAnimations.ContainsKey(entity))
                {
                    // Unfinished growth of the running animation, from its span times the progress
                    // not yet made; it is stopped so only the new animation drives Radius.
                    growthRemaining = (_growthAnimations[entity].To - _growthAnimations[entity].From) * (1f - _growthAnimations[entity].Progress); // proportion
                    _growthAnimations[entity].Stop();
                    _growthAnimations.Remove(entity);
                }

                float growthAmount = Math.Min(growthAvailable, growthRemaining + _bubbleGrowthPerTap);

                // Duration scales with the amount: one step takes 0.5 s, and a tap halfway through
                // a step carries 0.195 m, giving 0.586 m over 0.75 s.
                float seconds = 0.5f * (growthAmount / _bubbleGrowthPerTap);

                var animation = new FloatFromToAnimation(ClockManager)
                {
                    From = entity.Radius,
                    To = entity.Radius + growthAmount,
                    Duration = seconds,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = (v) => { entity.Radius = v; }
                };
                animation.Start();

                animation.Complete += (s, e) =>
                {
                    if (_growthAnimations.ContainsKey(entity))
                        _growthAnimations.Remove(entity);
                };

                _growthAnimations[entity] = animation;
            }
            else
            {
                // A tap on a fully inflated bubble pops it with its loot and scores one point.
                PopBubble(entity, 0, true);

                _score++;
            }
        }

        private void PopBubble(BubbleEntity entity, float beginOffset, bool fCollectLoot)
        {
            // Removal from the list is immediate, so the bubble drops out of hit tests, overflow
            // and cluster checks at once, even while its visual pop is still delayed.
            _bubbleEntities.Remove(entity);

            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("BubblesPopped", 1);

            // After beginOffset seconds the entity leaves the entity manager, and its sprite is
            // added to the parent read just before that so the explode effect can play. With
            // fCollectLoot true, all loot except explosion loot is collected; otherwise it is only
            // removed.
            new Timer(ClockManager, beginOffset, true, (s, e) =>
            {
                var parent = entity.TaptitudeSprite.Parent;
                entity.EntityManager.Entities.Remove(entity);
                if (parent != null)
                {
                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, new[] { "Sounds\\pop1", "Sounds\\pop2" });
                    parent.Children.Add(entity.TaptitudeSprite);
                    entity.TaptitudeSprite.StrokeColor = entity.TaptitudeSprite.Color;
                    entity.TaptitudeSprite.Explode(ClockManager, 8, 0.75f, 25 / 64f * 5f);
                    if (entity.Loot != null)
                    {
                        if (fCollectLoot)
                        {
                            if (entity.Loot is ExplosionLoot)
                                entity.Loot.Remove();
                            else
                                entity.Loot.Collect();
                        }
                        else
                        {
                            entity.Loot.Remove();
                        }
                        entity.Loot = null;
                    }
                }
            });

            // Stops any growth still running so it no longer writes to the popped bubble's radius.
            if (_growthAnimations.ContainsKey(entity))
            {
                _growthAnimations[entity].Stop();
                _growthAnimations.Remove(entity);
            }
        }

        /// <summary>
        /// Returns the first bubble in list order whose sprite circle strictly contains the point,
        /// or null when none does.
        /// </summary>
        private BubbleEntity HitTestBubble(Vector2 position)
        {
            BubbleEntity result = null;
            for (int i = 0; i < _bubbleEntities.Count; i++)
            {
                if ((_bubbleEntities[i].Position - position).Length() < _bubbleEntities[i].TaptitudeSprite.Radius)
                {
                    result = _bubbleEntities[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Cluster tests compare sprite colours, so bubbles link only when they drew the same entry
        /// here; SpawnBubble scales each colour by 0.8, which in XNA also scales alpha.
        /// </summary>
        private Color[] _colorChoices =
            new[]
                {
                    Color.Tomato,
                    Color.MediumOrchid,
                    Color.GreenYellow,
                    Color.Azure
                };
        private void SpawnBubble()
        {
            int colorChoice = MathUtil.RandomInt(0, _colorChoices.Length);
            BubbleEntity entity = CreateBubble(
                _initialBubbleRadius,
                _colorChoices[colorChoice] * 0.8f,
                Color.Transparent);

            entity.Position = _spawnPosition;
            float power = 3f;
            // Kicks the new bubble sideways by a random amount between -3 and 3 and along +y by 3,
            // with gravity.
            entity.Body.ApplyLinearImpulse(new Vector2(MathUtil.RandomFloat(-power, power), power), Vector2.Zero);

            _bubbleEntities.Add(entity);

            SetLoot(entity);
        }

        /// <summary>
        /// Each roll is tried only when every earlier roll failed. Timer comes first at 0.03;
        /// explosion rolls 0.09 on the remaining 97% (about 8.7% overall); then upgrade, diamond
        /// (IceBling only) and coin (Bling only).
        /// </summary>
        private void SetLoot(BubbleEntity bubble)
        {
            float timerChance = 0.03f;
            float upgradeChance = 0.01f;
            float diamondChance = 0.01f;
            float coinChance = 0.5f;

            Loot loot = null;

            if (MathUtil.RandomBool(timerChance))
                loot = new TimerLoot(this, _lootLayer.SpriteManager.Root, bubble.Position);
            else if (MathUtil.RandomBool(timerChance * 3))
                loot = new ExplosionLoot(this, _lootLayer.SpriteManager.Root, bubble.Position);
            else if (MathUtil.RandomBool(upgradeChance))
                loot = new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomLootUpgrade(), _lootLayer.SpriteManager.Root, bubble.Position);
            else if (MathUtil.RandomBool(diamondChance) && EnabledUpgrades.ContainsKey("IceBling"))
                loot = new DiamondLoot(this, _lootLayer.SpriteManager.Root, bubble.Position);
            else if (MathUtil.RandomBool(coinChance) && EnabledUpgrades.ContainsKey("Bling"))
                loot = new CoinLoot(this, _lootLayer.SpriteManager.Root, bubble.Position, 0);

            if (loot != null)
            {
                var coinLoot = loot as CoinLoot;
                if (coinLoot != null)
                    coinLoot.CoinSprite.StopSpinning();
                // Loot sprites are shrunk by 1/64 to fit the meter-based camera; a coin's spin is
                // stopped before the change and restarted after it.
                loot.Sprite.Scale = loot.Sprite.Scale / 64f;
                if (coinLoot != null)
                    coinLoot.CoinSprite.BeginSpinning(ClockManager);

                bubble.Loot = loot;
            }
        }

        protected BubbleEntity CreateBubble(float radius, Color color, Color strokeColor)
        {
            // Density 0.1, restitution 0.05, friction 0.1.
            var entity = new BubbleEntity(EntityManager, 0.1f, 0.05f, 0.1f, ScreenManager.Game.Content)
            {
                Radius = radius,
            };
            entity.EndInit();
            entity.Layer = _bubbleLayer;

            entity.EntityManager.Entities.Add(entity);

            // Box2D sleeping bodies ignore gravity changes, so sleeping is turned off to keep
            // resting bubbles responding to tilt.
            entity.Body.AllowSleeping(false);

            // The radius is set again after EndInit so the BubbleEntity setter also adjusts the
            // sprite, which it does only when a sprite exists.
            entity.Radius = radius;
            (entity.Sprite as TaptitudeCircleSprite).Color = color;
            (entity.Sprite as TaptitudeCircleSprite).StrokeColor = strokeColor;

            return entity;
        }

        /// <summary>
        /// Builds four static boxes around the play area. Taking Size as full width and height, the
        /// side walls' inner faces sit at x = 0 and x = 7.5 (480 / 64), and the bottom wall's top
        /// sits at y = 12.5 (800 / 64).
        /// </summary>
        private void InitWalls()
        {
            var wallEntity1 = new WallPhysicsEntity(EntityManager) { Size = new Vector2(8, 15.625f) };
            wallEntity1.EndInit();
            wallEntity1.Layer = _bubbleLayer;
            wallEntity1.Position = new Vector2(-4, 4.6875f);
            wallEntity1.EntityManager.Entities.Add(wallEntity1);

            var wallEntity2 = new WallPhysicsEntity(EntityManager) { Size = new Vector2(8, 15.625f) };
            wallEntity2.EndInit();
            wallEntity2.Layer = _bubbleLayer;
            wallEntity2.Position = new Vector2(11.5f, 4.6875f);
            wallEntity2.EntityManager.Entities.Add(wallEntity2);

            var wallEntity3 = new WallPhysicsEntity(EntityManager) { Size = new Vector2(12.5f, 8) };
            wallEntity3.EndInit();
            wallEntity3.Layer = _bubbleLayer;
            wallEntity3.Position = new Vector2(3.75f, -7.125f);
            wallEntity3.EntityManager.Entities.Add(wallEntity3);

            var wallEntity4 = new WallPhysicsEntity(EntityManager) { Size = new Vector2(12.5f, 8) };
            wallEntity4.EndInit();
            wallEntity4.Layer = _bubbleLayer;
            wallEntity4.Position = new Vector2(3.75f, 16.5f);
            wallEntity4.EntityManager.Entities.Add(wallEntity4);
        }

        #endregion

        #region Feedback

        private void ShowComboAward(int award)
        {
            Color complement = Color.White;
            Vector2 endScale = new Vector2(5) / 64f;
            // Shows "+award" at screen centre; over one second it grows from nothing toward a 5/64
            // scale while fading out, and the Complete handler removes it from the layer.
            var text = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                Text = "+" + award,
                Position = new Vector2(240f, 400f) / 64f,
                Scale = new Vector2(0),
                Color = complement,
            };
            _effectsLayer.SpriteManager.Root.Children.Add(text);

            var fta = new FloatFromToAnimation(ClockManager)
            {
                From = 0,
                To = 1,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) =>
                {
                    text.Color = complement * (1f - v);
                    text.Scale = endScale * v;
                }
            };

            fta.Start();
            fta.Complete += (s, e) =>
                                {
                                    _effectsLayer.SpriteManager.Root.Children.Remove(text);
                                };
        }

        #endregion
    }
}
