/*
 * Runs a level where the player must press and hold a stream of circles with separate fingers.
 * Claiming a circle stores the touch id in its Tag and at once spawns the next circle. The queue
 * keeps only the two newest circles and explodes the older one, so a finger on a dropped circle is
 * set free. Lifting or sliding a finger off a queued circle, or letting the spawn deadline pass
 * with a circle unclaimed, ends the level through OnCircleMissed. Spawn windows shrink by 1.5% per
 * circle, and the score is the number of circles claimed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class FingerTwisterScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Live circles, oldest first. Tag stays null until a finger claims the circle, then holds
        /// that touch id.
        /// </summary>
        private readonly Queue<TaptitudeCircleSprite> _circles = new Queue<TaptitudeCircleSprite>();
        private ScreenLayer _circleLayer;
        private TimeSpan _nextSpawn;
        /// <summary>
        /// When a third circle is enqueued, SpawnCircle dequeues and explodes the oldest.
        /// </summary>
        private int _maxCircles = 2;
        /// <summary>
        /// Bounds, in milliseconds, of the random time allowed to claim the newest circle.
        /// </summary>
        private float _maxSpawnDuration = 2000;
        private float _minSpawnDuration = 1250;
        private int _numCircles;
        private TimeSpan _time;

        public FingerTwisterScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
        }

        /// <summary>
        /// Ends the level if the lifted touch is holding a circle still in the queue. Circles
        /// already dropped from the queue are not checked.
        /// </summary>
        private void CheckFingerLifted(int id)
        {
            TaptitudeCircleSprite circleMiss = null;
            foreach (var circle in _circles)
            {
                if (circle.Tag != null && id == (int) circle.Tag)
                {
                    circleMiss = circle;
                    break;
                }
            }

            if (circleMiss != null)
            {
                ReasonText.Text = "Lifted too early!";
                OnCircleMissed(circleMiss);
            }
        }

        private void CheckFingerSlippedOff(int id, Vector2 point)
        {
            TaptitudeCircleSprite circleMiss = null;
            foreach (var circle in _circles)
            {
                if (circle.Tag != null && id == (int)circle.Tag)
                {
                    // The hit test returns the sprite under the finger. The finger counts as
                    // slipped off when that sprite is not its own circle.
                    if (circle != _circleLayer.SpriteManager.Root.HitTestPoint(point))
                    {
                        circleMiss = circle;
                        break;
                    }
                }
            }

            if(circleMiss != null)
            {
                ReasonText.Text = "Lifted too early!";
                OnCircleMissed(circleMiss);
            }
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            _circleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The first circle appears when the screen becomes active, not at load.
            SpawnCircle();
        }

        private void OnCircleMissed(TaptitudeCircleSprite circleMiss)
        {
            circleMiss.Explode(ClockManager, 12, 2, 400);
            OnLevelComplete();
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (IsComplete || IsPaused) return;

            var circle = _circleLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeCircleSprite;

            // Only unclaimed circles can be taken; pressing an already held circle does nothing.
            if (circle != null && circle.Tag == null)
            {
                circle.Tag = id;
                _numCircles++;
                circle.Color = Theme.CircleColor;
                circle.StrokeColor = Theme.CircleStrokeColor;
                // Claiming spawns the next circle at once, which also resets the deadline.
                SpawnCircle();
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (IsComplete || IsPaused)
                return;

            CheckFingerLifted(id);
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (IsComplete || IsPaused) return;

            CheckFingerSlippedOff(id, position);
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (IsComplete)
            {
                // Add confetti.
                for (int i = 0; i < 5; i++)
                {
                    // Five particles per frame at random screen positions once the level is over.
                    AddParticle(_circleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(TaptitudeConstants.ScreenWidth, TaptitudeConstants.ScreenHeight)), Theme.ParticleColor);
                }
            }
            else
            {
                _time += time.ElapsedGameTime;
                // When the deadline passes, any unclaimed circle in the queue was too slow.
                // Claiming spawns a circle with a fresh deadline, so reaching this point means the
                // newest circle was not claimed in time.
                if (_time > _nextSpawn)
                {
                    TaptitudeCircleSprite circleMiss = null;

                    foreach (var circle in _circles)
                    {
                        if (circle.Tag == null)
                        {
                            circleMiss = circle;
                            break;
                        }
                    }

                    if (circleMiss != null)
                    {
                        ReasonText.Text = "Too slow!";
                        OnCircleMissed(circleMiss);
                    }

                    // Keeps the pace going while the level is still running.
                    if (!IsComplete)
                        SpawnCircle();
                }
            }

            base.OnUpdate(time);
        }

        protected void SpawnCircle()
        {
            var overlaps = true;
            var position = Vector2.Zero;

            // The FatFinger upgrade enlarges circles from 64 to 84 px radius.
            var radius = EnabledUpgrades.ContainsKey("FatFinger") ? 84 : 64;

            // Tries up to 501 random spots whose centres are at least two radii from every queued
            // circle. If all fail, the last spot is used even though it overlaps. The minimum y of
            // radius plus 80 keeps circles out of the top 80 px.
            for (int i = 500; overlaps && i >= 0; i--)
            {
                position = MathUtil.RandomVector2(new Vector2(radius, radius + 80), new Vector2(TaptitudeConstants.ScreenWidth - radius, TaptitudeConstants.ScreenHeight - radius));
                overlaps = false;

                foreach (var other in _circles)
                {
                    var diff = other.Position - position;
                    if (diff.Length() < radius * 2)
                    {
                        overlaps = true;
                        break;
                    }
                }
            }

            var circle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                             {
                                 Color = Color.White,
                                 StrokeColor = Theme.CircleColor,
                                 StrokeThickness = 4,
                                 Radius = radius,
                                 Position = position
                             };

            _circleLayer.SpriteManager.Root.Children.Add(circle);

            _circles.Enqueue(circle);

            // Dropping the oldest circle frees its finger, since lifts are only checked against
            // queued circles.
            if (_circles.Count > _maxCircles)
            {
                var removed = _circles.Dequeue();
                removed.Explode(ClockManager, 4, 0.5f, 200);
            }

            // Claim window in whole milliseconds, between the current minimum and maximum.
            var spawn = MathUtil.RandomInt((int)_minSpawnDuration, (int) _maxSpawnDuration + 1);

            _nextSpawn = _time + new TimeSpan(0, 0, 0, 0, spawn);

            // Fades the new circle from white to red over the claim window as a countdown. Apply
            // stops changing it once it is claimed, removed from the layer, or the level is over.
            var timer = new ColorFromToAnimation(ClockManager) { From = circle.Color, To = Color.Red, Duration = spawn / 1000f, 
                Apply = v =>
                            {
                                if (circle.Tag != null || circle.Parent == null || IsComplete) return;
                                circle.Color = v;
                            }};
            timer.Start();

            // Each spawn shrinks both bounds by 1.5%, with a floor of 40 ms. The first window is
            // 1250–2000 ms and the next is 1231–1970 ms. The minimum reaches the floor after about
            // 228 spawns.
            var pct = 0.985f;
            _minSpawnDuration *= pct;
            _maxSpawnDuration *= pct;
            _minSpawnDuration = Math.Max(_minSpawnDuration, 40);
            _maxSpawnDuration = Math.Max(_maxSpawnDuration, 40);
        }

        public override void UpdateScore()
        {
            // Score is the number of circles claimed.
            Score = _numCircles;
        }
    }
}
