/*
 * Runs a level where the player spins a round, segmented sprite by dragging around it. LoadLevel
 * builds three overlay layers and places the sprite; OnActivated then starts the game sequence,
 * which calls OnLevelComplete once its sub-sequence finishes. Touch handlers share per-id
 * dictionaries: begin records a start and current point, move turns the change in angle around the
 * sprite into rotation, and end drops the id. OnUpdate clears the per-frame begin/end records and,
 * once complete, sprays particles. Loot collected before completion adds bonus coins by loot type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiveNix;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Content;
using MiveNix.Screens;
using MiveNix.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using MiveNix.Layout;
using MiveNix.Util;
using Taptitude.Upgrades;
using MiveNix.Animation;

namespace Taptitude.Screens
{
    public class RolyPolyGameScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Seconds of play, summed only while neither paused nor complete.
        /// </summary>
        private float _elapsedTime = 0;
        private List<int> _touchCaptures = new List<int>();

        /// <summary>
        /// Begin and end maps hold only the current frame's events because OnUpdate clears them.
        /// _touchLocations holds each live touch's last point and persists until that touch ends.
        /// </summary>
        private Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        private Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();

        public RolyPolyGameScreen(MiveNix.Screens.ScreenManager manager, Taptitude.Descriptors.LevelDescriptor level) : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Horizontal;
            this.UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            ForegroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            MiddleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            BackgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // Placed at the middle of the 480 by 800 area the completion particles cover; setting
            // CurrentColorCount in the initializer reruns the colouring with two colours.
            this.RolyPoly = new RolyPolySprite(this)
            {
                Position = new Vector2(240,400),
                Scale = CurrentScale,
                CurrentColorCount = 2
            };
            this.MiddleLayer.SpriteManager.Root.Children.Add(this.RolyPoly);
            this.Balls = new List<RolyPolyBall>();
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
            ScoreSprite.Position = ScoreSprite.Position;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            // Coins are worth 1, dollars 5, dollar stacks 25 and diamonds 100; nothing is awarded
            // once the level is complete, though the base handler still runs.
            if (!IsComplete)
            {
                if (loot is CoinLoot)
                {
                    this.BonusCoins += 1;
                }
                else if (loot is DollarLoot)
                {
                    this.BonusCoins += 5;
                }
                else if (loot is DollarStackLoot)
                {
                    this.BonusCoins += 25;
                }
                else if (loot is DiamondLoot)
                {
                    this.BonusCoins += 100;
                }
                else if (loot is UpgradeLoot)
                {
                    CollectUpgradeReward(loot as UpgradeLoot);
                }
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            ExecuteSequence(DoGame());
            return;
        }

        /// <summary>
        /// The code after the yield runs only when the sequence resumes past the sub-sequence, so
        /// OnLevelComplete follows the main game sequence.
        /// </summary>
        private IEnumerable<IOperation> DoGame()
        {
            yield return BasicOps.SubSequence(this.MainGameSequence());
            OnLevelComplete();
        }

        private IEnumerable<IOperation> MainGameSequence()
        {
            yield break;
        }

        private IEnumerable<IOperation> SpawnSingleLinear()
        {
            yield break;
        }

        /// <summary>
        /// Tweens the sprite's scale from its value at creation time back to 0.4 over 0.1 seconds.
        /// </summary>
        private Clock ReturnToDefaultAnimation()
        {
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                From = RolyPoly.Scale,
                To = CurrentScale,
                Duration = 0.10f,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) =>
                {
                    RolyPoly.Scale = v;
                }
            };
            return animation;
        }

        /// <summary>
        /// Scales up to amount times the scale captured at creation, then auto-reverses, repeating
        /// count times; with the defaults and a scale of 0.4 it swings between 0.4 and 0.52 twice.
        /// </summary>
        private Clock BounceRolyPolyAnimation(float amount = 1.3f, int count = 2)
        {
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                From = RolyPoly.Scale,
                To = RolyPoly.Scale * amount,
                Duration = 0.10f,
                AutoReverse = true,
                RepeatCount = count,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) =>
                {
                    RolyPoly.Scale = v;
                }
            };
            return animation;
        }

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }

        public override void UpdateScore()
        {
            Score = 0.0f;
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
            if (!IsPaused && !IsComplete)
            {
                // Both maps are written here; only ids present in _touchLocations are handled by
                // OnTouchMove, so a touch that began while paused or complete never spins the
                // sprite.
                _touchBegins[id] = position;
                _touchLocations[id] = position;
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
            if (!IsPaused && !IsComplete && _touchLocations.ContainsKey(id))
            {
                Vector2 prevTouch = _touchLocations[id];
                Vector2 currTouch = position;
                _touchLocations[id] = position;

                // The rotation step is the angle swept by the touch around the sprite's centre
                // between its previous and current points.
                Vector2 A = prevTouch - RolyPoly.Position;
                Vector2 B = currTouch - RolyPoly.Position;

                A.Normalize();
                B.Normalize();

                var angle = Math.Atan2(B.Y, B.X) - Math.Atan2(A.Y, A.X);
                // If a touch point lies exactly on the sprite's position, its zero vector
                // normalizes to NaN and the step is treated as no rotation.
                if (Double.IsNaN(angle))
                {
                    angle = 0.0;
                }
                else if (angle > Math.PI)
                {
                    angle -= 2 * Math.PI;
                }
                else if (angle < -Math.PI)
                {
                    angle += 2 * Math.PI;
                }

                var dist = (position - RolyPoly.Position).Length();
                float boost = 1.0f;
                // Touches within 256 × 0.4 = 102.4 pixels of the centre keep a boost of 1; farther
                // out it grows as (1 + excess / 240)^2.25, so a touch 342.4 pixels away (excess
                // 240) multiplies the step by about 4.76.
                var deltaDist = dist - 256 * CurrentScale.X;
                if (deltaDist > 0)
                {
                    boost = (float) Math.Pow(1.0f + (float) (deltaDist) / 240.0f, 2.25);
                }

                RolyPoly.Rotation += (float) (angle * boost);
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            // Removed even while paused or complete, so a touch released during a pause does not
            // stay tracked.
            if (_touchLocations.ContainsKey(id))
            {
                _touchLocations.Remove(id);
            }
            if (!IsPaused && !IsComplete)
            {
                _touchEnds[id] = position;
                if (_touchCaptures.Contains(id))
                {
                    _touchCaptures.Remove(id);
                }
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsPaused && !IsComplete)
            {
                _elapsedTime += (float) time.ElapsedGameTime.TotalSeconds;
            }
            else if (IsComplete)
            {
                // After completion, five particles per update appear at random points in the 480
                // by 800 area.
                for (int i = 0; i < 5; ++i)
                {
                    AddParticle(this.ForegroundLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
                }
            }

            // Clear out data associated with any touches that began or ended
            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        public override void OnPhoneDeactivated()
        {
            base.OnPhoneDeactivated();

            // All touch state is dropped so touches from before deactivation are not resumed
            // afterwards.
            _touchBegins.Clear();
            _touchEnds.Clear();
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }

        /// <summary>
        /// A new 0.4 by 0.4 vector on each read; the spin boost radius and the default-scale
        /// animation both depend on it.
        /// </summary>
        private Vector2 CurrentScale
        {
            get
            {
                var retval =  new Vector2(0.4f, 0.4f);
                return retval;
            }
        }


        List<RolyPolyBall> Balls 
        {
            get;
            set;
        }

        RolyPolySprite RolyPoly
        {
            get;
            set;
        }

        ScreenLayer ForegroundLayer
        {
            get;
            set;
        }

        ScreenLayer MiddleLayer
        {
            get;
            set;
        }

        ScreenLayer BackgroundLayer
        {
            get;
            set;
        }

    }
}
