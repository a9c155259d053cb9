/*
 * Runs a juggling level in which balls launch upward from the bottom edge, fall under gravity and
 * must be tapped back up before one drops off the screen. OnUpdate advances the shared _time
 * clock, moves balls through UpdateBalls, tints the tap area during a penalty and spawns balls at
 * widening intervals. Both touch begin and touch end go to TapBalls, which bounces falling balls
 * near the finger. A touch that bounced a ball on press is recorded in _downHits, so its release
 * is never punished as a miss. The score is the survival time in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class BallJugglerScreen : TaptitudeGameScreen
    {
        private readonly List<TaptitudeCircleSprite> _balls = new List<TaptitudeCircleSprite>();
        /// <summary>
        /// Ids of touches whose press bounced a ball. TapBalls uses this list to excuse the
        /// matching release, and OnTouchEnd clears it.
        /// </summary>
        private readonly List<int> _downHits = new List<int>();
        /// <summary>
        /// Acceleration per 1/30 s step. UpdateBalls scales it by 30 times the elapsed seconds, so
        /// at 30 frames per second it adds exactly 0.5 to the downward speed each frame.
        /// </summary>
        private readonly Vector2 _gravity = new Vector2(0, 0.5f);
        private readonly TimeSpan _penaltyDelay = TimeSpan.FromSeconds(0.25);
        /// <summary>
        /// Starts 5 s in the past, so at _time zero the gap already exceeds _penaltyDelay and no
        /// penalty is active.
        /// </summary>
        private TimeSpan _penaltyTime = TimeSpan.FromSeconds(-5);
        private ScreenLayer _circleLayer;
        /// <summary>
        /// Grows by 2.5 s on every spawn. The first ball appears at load, the next 5 s later, then
        /// 7.5 s after that, then 10 s.
        /// </summary>
        private TimeSpan _spawnDelay = TimeSpan.FromSeconds(2.5);
        private TimeSpan _lastSpawnTime;
        /// <summary>
        /// Full-screen region. Touches inside it try to bounce balls, while a release outside it
        /// only shows a harmless explosion.
        /// </summary>
        private BoundingRect _tapArea = new BoundingRect(new Vector2(0, 0), new Vector2(480, 800));
        private ScreenLayer _explosionLayer;
        private ScreenLayer _rectangleLayer;
        private RectangleSprite _rectangle;
        private TimeSpan _time;
        private bool _oopsieUsed;

        public BallJugglerScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
        }

        /// <summary>
        /// Adds a short-lived exploding ring on the explosion layer as feedback for a missed or
        /// out-of-area tap.
        /// </summary>
        private void AddExplosion(Vector2 position, Color color)
        {
            var circle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                {
                    Position = position,
                    Radius = 60,
                    Color = Theme.CircleColor,
                    StrokeColor = color,
                    StrokeThickness = 4,
                };

            _explosionLayer.SpriteManager.Root.Children.Add(circle);
            circle.Explode(ClockManager, 5, 1.5f, 300);
        }

        private void ExplodeAllBalls()
        {
            // Sorted by x descending, so the rightmost ball explodes first.
            var balls = from b in _balls orderby b.Position.X descending select b;
            float timer = 0;

            foreach (var b in balls)
            {
                // Copies the loop variable so each delayed callback keeps its own ball.
                var ball = b;
                // Each ball explodes 0.15 s after the previous one, giving a right-to-left cascade
                // driven by ClockManager rather than by this loop.
                new Timer(ClockManager, timer, true, (e, s) => ball.Explode(ClockManager, 12, 2, 200));

                timer += 0.15f;
            }
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            var overlay = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);

            // The circle and explosion layers share one overlay, while the penalty rectangle gets
            // its own.
            _circleLayer = AddLayer(overlay );
            _rectangleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            _explosionLayer = AddLayer(overlay);

            // Transparent rectangle over the tap area that OnUpdate flashes dark red while a
            // penalty is active.
            _rectangle = new RectangleSprite
                {
                    Position = _tapArea.Center,
                    Width = _tapArea.Width,
                    Height = _tapArea.Height,
                    Color = Color.Transparent
                };
            _rectangleLayer.SpriteManager.Root.Children.Add(_rectangle);

            // Spawning here sets _lastSpawnTime to zero and pushes _spawnDelay to 5 s.
            SpawnBall();
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // Touches consumed by the upgrade HUD are ignored. The flag is then reset, so it only
            // covers this one touch.
            if (!IsComplete && !IsPaused && !UpgradeHudHandledInput)
            {
                if (BoundingRect.ContainsPoint(_tapArea, position))
                    TapBalls(id, position, false);
            }
            
            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (!IsComplete && !IsPaused && !UpgradeHudHandledInput)
            {
                // Releases inside the area go to TapBalls. Outside it, only an explosion shows and
                // no penalty applies.
                if (BoundingRect.ContainsPoint(_tapArea, position))
                    TapBalls(id, position, true);
                else
                    AddExplosion(position, Color.WhiteSmoke);
            }

            // Every release clears the excuse list, so nothing carries over into later touches.
            _downHits.Clear();
            UpgradeHudHandledInput = false;
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (!IsComplete)
            {
                _time += time.ElapsedGameTime;

                // UpdateBalls returns true once a ball falls off the bottom without being saved.
                if (UpdateBalls((float) time.ElapsedGameTime.TotalSeconds))
                    OnLevelComplete();

                // Dark red tint for 0.25 s after a penalised miss. This is the same window in
                // which TapBalls ignores every tap.
                if (_time - _penaltyTime < _penaltyDelay)
                {
                    _rectangle.Color = Color.DarkRed * 0.25f;
                }
                else
                {
                    _rectangle.Color = Color.Transparent;
                }

                if (_time - _lastSpawnTime > _spawnDelay)
                    SpawnBall();
            }

            base.OnUpdate(time);
        }

        private void SpawnBall()
        {
            // Balls start one radius above the bottom edge at a random x between 60 and the width
            // minus 60. They move up at 25 and sideways at up to 10 either way.
            var size = 60f;
            var yVelocity = -25f;
            var xVelocity = 10f;
            var circle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                             {
                                 Position = MathUtil.RandomVector2(new Vector2(size, TaptitudeConstants.ScreenHeight - size), new Vector2(TaptitudeConstants.ScreenWidth - size, TaptitudeConstants.ScreenHeight - size)),
                                 Velocity = MathUtil.RandomVector2(new Vector2(-xVelocity, yVelocity), new Vector2(xVelocity, yVelocity)),
                                 Color = Theme.CircleColor,
                                 StrokeColor = Theme.CircleStrokeColor,
                                 StrokeThickness = 4,
                                 Radius = size
                             };

            _circleLayer.SpriteManager.Root.Children.Add(circle);

            _balls.Add(circle);

            _lastSpawnTime = _time;
            _spawnDelay += TimeSpan.FromSeconds(2.5);
        }

        private void TapBalls(int id, Vector2 position, bool released)
        {
            // Every tap is ignored during the penalty window, so a wild miss briefly locks the
            // player out.
            if (_time - _penaltyTime < _penaltyDelay) return;

            // A release from a touch that already bounced a ball on press counts as a non-release,
            // so it cannot cause a penalty.
            released = released && !_downHits.Contains(id);

            var hit = false;

            foreach (var ball in _balls)
            {
                // Only falling balls react, so a ball cannot be hit again while it is rising.
                if (ball.Velocity.Y > 0)
                {
                    var pos = ball.Position - position;

                    // Hit radius is 1.25 ball radii, which is 75 px for the 60 px balls.
                    if (pos.Length() < ball.Radius*1.25)
                    {
                        // Reverses the fall, then pushes the ball away from the finger by up to
                        // 3.75 per axis, based on the offset measured in radii.
                        ball.Velocity = new Vector2(ball.Velocity.X, -ball.Velocity.Y);
                        pos /= ball.Radius;
                        ball.Velocity = new Vector2(ball.Velocity.X + pos.X*3,
                                                      ball.Velocity.Y + pos.Y*3);

                        // Speed is capped at 27, and a bounce slower than 15 keeps its x but gets
                        // y = -15. Example: a ball falling at (0, 10) and tapped 30 px below its
                        // centre flips to (0, -10). The offset (0, -0.5) then adds (0, -1.5),
                        // giving (0, -11.5), which is below 15 and so becomes (0, -15).
                        var max = 27f;
                        var min = 15f;
                        var len = ball.Velocity.Length();
                        if (len > max)
                        {
                            ball.Velocity = ball.Velocity / len * max;
                        }
                        else if (len < min)
                        {
                            ball.Velocity = new Vector2(ball.Velocity.X, -min);
                        }

                        hit = true;
                    }
                }
            }

            // A miss is penalised only on release. A press that touches nothing costs nothing.
            if (!hit)
            {
                if (released)
                {
                    _penaltyTime = _time;
                    AddExplosion(position, Color.WhiteSmoke);
                }
            }

            // Records presses that hit, so their release is excused.
            if (hit && !released)
                _downHits.Add(id);
        }

        private bool UpdateBalls(float elapsedTime)
        {
            // Step scale: 1.0 at 30 frames per second, 0.5 at 60.
            float factor = 30 * elapsedTime;

            // Walks backwards so that RemoveAt(i) does not skip a ball.
            for (int i = _balls.Count - 1; i >= 0; i--)
            {
                var ball = _balls[i];

                // Position moves with the old velocity before gravity is added.
                ball.Position += ball.Velocity*factor;
                ball.Velocity += _gravity*factor;

                // A ball bounces only while it moves toward a side wall, so a ball still past the
                // edge on the next frame is not flipped back outward. There is no top wall.
                if ((ball.Velocity.X > 0 && ball.Position.X > TaptitudeConstants.ScreenWidth - ball.Radius) ||
                    (ball.Velocity.X < 0 && ball.Position.X < 0 + ball.Radius))
                {
                    ball.Velocity = new Vector2(-ball.Velocity.X, ball.Velocity.Y);
                }

                // A ball is lost only when it is a full radius below the bottom edge and still
                // falling.
                if((ball.Velocity.Y > 0 && ball.Position.Y > TaptitudeConstants.ScreenHeight + ball.Radius))
                {
                    // The Oopsie upgrade saves one ball per level: that ball is removed with a
                    // sound instead of ending the game.
                    if (!_oopsieUsed && EnabledUpgrades.ContainsKey("Oopsie"))
                    {
                        _oopsieUsed = true;
                        ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect("Sounds\\oopsie", SoundEffectPlayFlags.None);
                        ball.Explode(ClockManager, 12, 2, 200);
                        _balls.RemoveAt(i);
                    }
                    else
                    {
                        // Otherwise every ball explodes and the level ends. Returning here skips
                        // the remaining balls.
                        ExplodeAllBalls();
                        return true;
                    }
                }
            }

            return false;
        }

        public override void UpdateScore()
        {
            // Score is the survival time in milliseconds.
            Score = (float)_time.TotalMilliseconds;
        }
    }
}
