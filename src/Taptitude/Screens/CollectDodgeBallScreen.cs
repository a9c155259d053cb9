/*
 * Runs a dodge level where the player dodges themed circles falling from the top and steers the
 * roller into green balls rising from the bottom, each one caught adding to the score. Activation
 * starts a self-rescheduling timer that launches a green ball every half to one second until the
 * level completes. Meanwhile, the base class's periodic OnSpawnTime adds the falling hazards. Both
 * kinds go through AddCircle and RemoveCircle, so the base collision loop checks them. OnCircleHit
 * separates green catches from hazard hits, and UpdateScore reports the catch count.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Util;
using MiveNix.Graphics;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
    public class CollectDodgeBallScreen : DodgeBallScreen
    {
        /// <summary>
        /// Green balls caught so far; UpdateScore reports it as the level's score.
        /// </summary>
        private int _numCollect;
        private float _collectChance = .6f;

        /// <summary>
        /// Spawning is gentler than the base: SpawnTime 1700 is multiplied by 0.9 at the first
        /// spawn, so the gap after it is 1530 ms. Hazards get a radius of 30–40 and take 2–4
        /// seconds to cross the screen.
        /// </summary>
        public CollectDodgeBallScreen(MiveNix.Screens.ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            SpawnDecay = 0.9f;
            SpawnTime = 1700;
            RollerPositionBlend = 0.2f;

            MinCircleRadius = 30;
            MaxCircleRadius = 40;

            MinCircleDuration = 2;
            MaxCircleDuration = 4;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            var controlFreak = inventory.IsUpgradeEnabled("ControlFreak", LevelDescriptor.ID);

            // With ControlFreak the roller closes 35% of the gap to its tilt target each update
            // instead of 20%, so it reacts faster. The else branch restores the slower value when
            // the upgrade is off after a reset.
            if (controlFreak)
            {
                RollerPositionBlend = .35f;
            }
            else
            {
                RollerPositionBlend = .2f; //that is the default set in the constructor.
            }


        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The collect chain runs alongside the base spawn clock and stops on its own once
            // IsComplete is set.
            StartCollectTimer();
        }

        protected override void OnCircleHit(TaptitudeCircleSprite sprite)
        {
            if (IsComplete)
                return;

            // Green marks the balls from SpawnCollectBall. Touching one explodes and removes it
            // and adds a point instead of ending the level, while other colours go through the
            // base hit rules.
            if (sprite.Color == Color.Green)
            {
                sprite.Explode(ClockManager, 10, 1, 250);
                RemoveCircle(sprite);
                _numCollect++;
            }
            else
            {
                base.OnCircleHit(sprite);
            }
        }

        protected override void OnSpawnTime()
        {
            base.OnSpawnTime();

            // Each spawn tick adds MathUtil.RandomInt(1, 3) hazards, each with its own size,
            // column and speed.
            int count = MathUtil.RandomInt(1, 3);
            for (int i = 0; i < count; i++)
            {
                Color fill = Theme.CircleColor,
                      stroke = Theme.CircleStrokeColor;

                float radius = MathUtil.RandomFloat(MinCircleRadius, MaxCircleRadius);

                // Keeps the whole circle inside the 480-wide screen; e.g. radius 35 gives x in
                // [35, 445].
                float x = MathUtil.RandomFloat(radius, 480 - radius);

                var funcDelegate = ProgressTransforms.Accelerate(2);

                // Starts just above the top edge and ends just below the 800-high bottom, so the
                // circle enters and leaves fully off-screen.
                var start = new Vector2(x, 0 - radius);
                var end = new Vector2(x, 800 + radius);
                float duration = MathUtil.RandomFloat(MinCircleDuration, MaxCircleDuration);

                var circleSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                {
                    Color = fill,
                    StrokeColor = stroke,
                    StrokeThickness = 4,
                    Radius = radius,
                    Position = start
                };

                AddCircle(circleSprite);

                //fire off the animation.
                var animation = new Vector2FromToAnimation(ClockManager)
                {
                    To = end,
                    From = start,
                    Duration = duration,
                    ProgressTransform = funcDelegate,
                    Apply = v => circleSprite.Position = v
                };
                animation.Start();


                //remove it from the sprite manager when its done.
                animation.Complete += (s, e) =>
                {
                    RemoveCircle(circleSprite);
                };
            }
        }

        private void StartCollectTimer()
        {
            var time = new Timer(ClockManager);
            time.Duration = MathUtil.RandomFloat(.5f, 1f);
            // Each timer schedules the next one when it completes, forming a chain with random
            // 0.5–1 s gaps; the IsComplete check ends the chain.
            time.Complete += (s, e) =>
            {
                if (IsComplete == false)
                {
                    SpawnCollectBall();
                    StartCollectTimer(); //schedule it again.
                }
            };

            time.Start();
        }

        private void SpawnCollectBall()
        {
            // Collect balls move 1.5 times faster than hazards: with durations of 2–4 this gives
            // about 1.33–2.67 seconds.
            float duration = MathUtil.RandomFloat(MinCircleDuration / 1.5f, MaxCircleDuration / 1.5f);
            float x = MathUtil.RandomFloat(25, 480 - 25);

            // Rises from just below the bottom to just above the top, the reverse of the hazards,
            // with a fixed radius of 25 that x keeps inside the width.
            Vector2 start = new Vector2(x, 800 + 25);
            Vector2 end = new Vector2(x, 0 - 25);

            var circleSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content)
            {
                Color = Color.Green,
                StrokeColor = Color.Yellow,
                StrokeThickness = 4,
                Radius = 25,
                Position = start
            };

            AddCircle(circleSprite);

            //fire off the animation.
            var animation = new Vector2FromToAnimation(ClockManager)
            {
                To = end,
                From = start,
                Duration = duration,
                ProgressTransform = ProgressTransforms.Accelerate(1),
                Apply = v => circleSprite.Position = v
            };
            animation.Start();


            //remove it from the sprite manager when its done.
            animation.Complete += (s, e) =>
            {
                RemoveCircle(circleSprite);
            };
        }

        protected override void OnUpdate(MiveNix.Core.GameEngineTime time)
        {
            base.OnUpdate(time);
        }

        public override void UpdateScore()
        {
            // Score counts only caught green balls, not survival time.
            Score = _numCollect;
        }
    }
}
