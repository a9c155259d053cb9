/*
 * Provides the shared loop for levels where a roller steered by device tilt must avoid moving
 * circles. LoadLevel creates the layers, the roller, and the circle, loot and ignore lists that
 * the rest of the class relies on, so it has to run before any update. Each update moves the
 * roller toward the accelerometer target, collects touched loot and checks the roller against
 * every tracked circle. On a shrinking interval it also calls OnSpawnTime, where subclasses add
 * circles through AddCircle. A hit ends the level unless the Oopsie upgrade is active and the
 * circle's tag is in IgnoreTags; that grace lasts until the circle that was struck is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;
using Taptitude.Sprites;
using MiveNix.Animation;
using System.Xml.Linq;
using Taptitude.Upgrades;
using Taptitude.Descriptors;
namespace Taptitude.Screens
{
    using MiveNix.Audio;
    using MiveNix.Core;
    using MiveNix.Graphics;
    using MiveNix.Input;
    using MiveNix.Screens;

    public abstract class DodgeBallScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// _time is game time accumulated while the level runs; the first spawn comes after 1
        /// second.
        /// </summary>
        private TimeSpan _time, _nextSpawnTime = new TimeSpan(0, 0, 1);
        /// <summary>
        /// _tagindex gives each circle a unique tag starting at 1. _oopsieHit holds the tag of the
        /// circle Oopsie let through, and is −1 when there is none.
        /// </summary>
        private int _tagindex = 1,
                    _oopsieHit = -1;
        private bool _hasOopsie,
                     _playedSound;

        protected DodgeBallScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
        {
            RequiresCalibration = true;
            // Base spawn pacing: the gap after the first spawn is 1000 × 0.95 = 950 ms. Subclass
            // constructors overwrite these values.
            SpawnDecay = 0.95f;
            SpawnTime = 1000;
            RollerPositionBlend = 0.1f;

            ParticleColor = Theme.ParticleColor;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            // Oopsie must be read here, before circles are added, because AddCircle registers tags
            // only while it is enabled.
            _hasOopsie = inventory.IsUpgradeEnabled("Oopsie", this.LevelDescriptor.ID);
        }

	    public override void LoadLevel()
	    {
            base.LoadLevel();
            RollerLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            ParticleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            EffectLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            CircleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            //roller
            RollerSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content)
            {
                Color = Color.White,
                StrokeColor = Theme.CircleColor,
                Radius = 25,
                StrokeThickness = 4,
                Position = new Vector2(240, 400) + RollerOffset
            };

            // These lists are created here, so AddCircle, RemoveCircle and OnUpdate depend on
            // LoadLevel having run.
            CircleSprites = new List<TaptitudeCircleSprite>();
            IgnoreTags = new List<int>();
            Loot = new List<Loot>();

            RollerLayer.SpriteManager.Root.Children.Add(RollerSprite);
        }

        protected virtual void OnCircleHit(TaptitudeCircleSprite sprite)
        {
            // A registered circle doesn't end the level while Oopsie is active. Its tag is
            // remembered so that removing that circle turns Oopsie off, and the looping sound
            // starts only on the first such hit.
            if (_hasOopsie && sprite.Tag != null && IgnoreTags.Contains((int)sprite.Tag))
            {
                _oopsieHit = (int)sprite.Tag;
                if (!_playedSound)
                {
                    ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect("Sounds\\oopsie", SoundEffectPlayFlags.Loop);
                    _playedSound = true;
                }
            }
            else
            {
                // Any other hit ends the level.
                OnLevelComplete();
            }
        }

        protected virtual void OnSpawnTime()
        {
        }

        protected override void OnGotFocus()
        {
            var inputManager = ServiceCache<IInputManager>.Get(ScreenManager.Game);

            // The accelerometer may be absent; UpdateRoller then falls back to a fixed gravity
            // vector.
            if (inputManager.Accelerometer != null)
            {
                inputManager.Accelerometer.Start();
            }

            base.OnGotFocus();
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            RollerSprite.Explode(ClockManager, 20, 2, 240);
        }

        protected override void OnLostFocus()
        {
            var inputManager = ServiceCache<IInputManager>.Get(ScreenManager.Game);
            if (inputManager.Accelerometer != null)
            {
                inputManager.Accelerometer.Stop();
            }
            base.OnLostFocus();
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);
            // A coin adds 1 bonus coin and a diamond adds 100; other loot types add nothing here.
            if (loot is CoinLoot)
            {
                BonusCoins += 1;
            }
            else if (loot is DiamondLoot)
            {
                BonusCoins += 100;
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsComplete)
            {
                UpdateRoller();

                //compute loot collisions
                for (int i = Loot.Count - 1; i >= 0; i--)
                {
                    Loot loot = Loot[i];

                    float radius = loot.Sprite.BoundingRectangle(1f).Width / 2;

                    Vector2 diff = loot.Sprite.Position - RollerSprite.Position;

                    if (diff.Length() < (radius + RollerSprite.Radius))
                    {
                        loot.Collect();
                        Loot.RemoveAt(i);
                    }
                }

                //see if we've collided with anything
                for (int i = CircleSprites.Count - 1; i >= 0; i--)
                {
                    TaptitudeCircleSprite sprite = CircleSprites[i];
                    if (((sprite.Position - RollerSprite.Position).Length() < (sprite.Radius + RollerSprite.Radius)))
                    {
                        OnCircleHit(sprite);
                        break;
                    }
                }

                _time += time.ElapsedGameTime;
                if (_time > _nextSpawnTime)
                {
                    OnSpawnTime();
                    // SpawnTime shrinks by SpawnDecay at each spawn, while SpawnDecay moves a
                    // thirteenth of the way toward 1, so the speed-up itself slows. Starting from
                    // 1000 and 0.95: the gap becomes 950 ms, the decay becomes 0.9538, and the
                    // next gap is 906 ms.
                    SpawnTime = (int)(SpawnTime * SpawnDecay);
                    SpawnDecay = (1 + (12 * SpawnDecay)) / 13;
                    // The next spawn is timed from the current _time, so a long frame pushes later
                    // spawns back rather than bunching them.
                    _nextSpawnTime = _time + new TimeSpan(0, 0, 0, 0, SpawnTime);
                }
            }
        }

        protected void AddCircle(TaptitudeCircleSprite sprite)
        {
            // Tags are assigned only once, so re-adding a circle keeps its identity.
            if (sprite.Tag == null)
            {
                sprite.Tag = _tagindex;
                _tagindex++;
            }

            CircleLayer.SpriteManager.Root.Children.Add(sprite);

            if (!CircleSprites.Contains(sprite))
            {
                CircleSprites.Add(sprite);
            }

            // While Oopsie is active, every added circle becomes ignorable.
            if(_hasOopsie && sprite.Tag != null && IgnoreTags.Contains((int)sprite.Tag) == false)
            {
                IgnoreTags.Add((int)sprite.Tag);
            }
        }

        protected void RemoveCircle(TaptitudeCircleSprite sprite)
        {
            CircleLayer.SpriteManager.Root.Children.Remove(sprite);

            if (CircleSprites.Contains(sprite))
            {
                CircleSprites.Remove(sprite);
            }

            // Cleans up the ignore list. When the removed circle is the one Oopsie let through,
            // Oopsie is spent and later hits end the level.
            if(sprite.Tag != null && IgnoreTags.Contains((int)sprite.Tag))
            {
                IgnoreTags.Remove((int)sprite.Tag);
            }
            if((int)sprite.Tag == _oopsieHit)
            {
                _hasOopsie = false;
            }
        }

        /// <summary>
        /// Fraction of the distance to the tilt target covered on each update: 0.1 closes 10% of
        /// the gap, giving a smoothed, lagging roller.
        /// </summary>
        public float RollerPositionBlend
        {
            get;
            set;
        }

        private void UpdateRoller()
        {
            IInputManager input = ServiceCache<IInputManager>.Get(ScreenManager.Game);

            Vector3 g = Vector3.Up;

            if (input.Accelerometer != null)
            {
                g = input.Accelerometer.Gravity;
            }

            // Maps gravity onto the 480×800 layout centred at (240, 400): X tilt spans the width,
            // and Y is inverted. With no accelerometer, g = Up gives Y = −400, which the clamp
            // raises to Radius + 80 (105 for the roller's radius of 25).
            Vector2 target = new Vector2(g.X * 480 + 240, -g.Y * 800 + 400) + RollerOffset;

            target.X = Math.Max(RollerSprite.Radius, target.X);
            target.X = Math.Min(480 - RollerSprite.Radius, target.X);

            // Keeps the roller fully on screen and at least 80 px below the top edge.
            target.Y = Math.Max(RollerSprite.Radius + 80, target.Y);
            target.Y = Math.Min(800 - RollerSprite.Radius, target.Y);

            // A NaN from the sensor passes through Math.Max and Math.Min, so this resets the
            // target to the centre instead of moving the roller to NaN.
            if (float.IsInfinity(target.X)
                || float.IsInfinity(target.Y)
                || float.IsNaN(target.X)
                || float.IsNaN(target.Y))
            {
                target = new Vector2(240, 400) + RollerOffset;
            }

            // Linear blend between the target and the current position; a particle is left at each
            // new position to trail the roller.
            RollerSprite.Position = target * RollerPositionBlend + (RollerSprite.Position * (1 - RollerPositionBlend));

            AddParticle(ParticleLayer, RollerSprite.Position, ParticleColor);
        }

        #region Public Properties
        public ScreenLayer RollerLayer { get; set; }
        public ScreenLayer ParticleLayer { get; set; }
        public ScreenLayer EffectLayer { get; set; }
        public ScreenLayer CircleLayer { get; set; }

        public List<TaptitudeCircleSprite> CircleSprites { get; set; }
        public List<Loot> Loot { get; set; }

        public TaptitudeCircleSprite RollerSprite { get; set; }
        /// <summary>
        /// Shifts both the roller's starting point and its tilt target.
        /// </summary>
        public Vector2 RollerOffset { get; set; }

        public Color ParticleColor { get; set; }

        public float MinCircleRadius { get; set; }
        public float MaxCircleRadius { get; set; }

        public float MinCircleDuration { get; set; }
        public float MaxCircleDuration { get; set; }

        public int SpawnTime { get; set; }
        public float SpawnDecay { get; set; }

        //The list of circles that need to be ignored for the oopsie.
        public List<int> IgnoreTags { get; set; }
        #endregion
    }
}
