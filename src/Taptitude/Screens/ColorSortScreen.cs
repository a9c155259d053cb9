/*
 * Runs a color-sorting round. Five circles of each of two theme colors spawn in the middle band,
 * and the player drags them until every Theme.CircleColor circle lies in the top band and every
 * other circle lies in the bottom band. The touch handlers keep a map from touch id to circle, and
 * a drag turns finger motion into circle velocity. OnUpdate applies that velocity through
 * UpdateCircles, checks both bands and counts the elapsed time that UpdateScore reports. LoadLevel
 * must run before OnLoadComplete, which adds the band markers and circles to the layer LoadLevel
 * creates. On completion the circles explode in a staggered sequence while random particles keep
 * spawning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;



namespace Taptitude.Screens
{
    public class ColorSortScreen : TaptitudeGameScreen
    {

        /// <summary>
        /// Target band for circles of any color other than CircleColor: full width, y 640 to 800
        /// along the bottom.
        /// </summary>
        private readonly BoundingRect _blueArea = new BoundingRect(new Vector2(0, 640), new Vector2(480, 800));
        private readonly List<TaptitudeCircleSprite> _circlesBlue = new List<TaptitudeCircleSprite>();
        private readonly List<TaptitudeCircleSprite> _circlesRed = new List<TaptitudeCircleSprite>();
        /// <summary>
        /// Maps a touch id to the circle that touch is dragging, so several fingers can each move a
        /// different circle.
        /// </summary>
        private readonly Dictionary<int, Sprite> _nodeTrackers = new Dictionary<int, Sprite>();
        private readonly BoundingRect _redArea = new BoundingRect(new Vector2(0, 80), new Vector2(480, 240));
        /// <summary>
        /// Playfield bounds, used both to clamp dragged positions and by ApplyVelocity to keep
        /// moving circles inside.
        /// </summary>
        private BoundingRect _fullArea = new BoundingRect(new Vector2(0, 80), new Vector2(480, 800));
        /// <summary>
        /// Spawn band lying between the two target bands, so no circle starts already sorted.
        /// </summary>
        private BoundingRect _spawnArea = new BoundingRect(new Vector2(0, 240), new Vector2(480, 640));

        private ScreenLayer _circleLayer;
        private ScreenLayer _particleLayer;
        /// <summary>
        /// Time spent before completion; it stops growing while IsComplete is true and becomes the
        /// score.
        /// </summary>
        private TimeSpan _time;

        public ColorSortScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
        }

        private void CreateCircle(Color color)
        {
            // Rejection sampling picks a random center inset by the radius so the whole circle
            // fits the spawn band (x 50 to 430, y 290 to 590 for radius 50). It retries while the
            // nearest existing center is closer than two radii, meaning the circles would overlap.
            Vector2 pos;
            float radius = 50f;
            float iterations = 500;
            do
            {
                pos = MathUtil.RandomVector2(_spawnArea.Min + new Vector2(radius), _spawnArea.Max - new Vector2(radius));
                iterations--;

                // The first circle has nothing to compare against, and Min over an empty sequence
                // would throw, so it is placed at once. After 500 tries the last position is kept
                // even if it overlaps.
                if (iterations <= 0 || (_circlesBlue.Count <= 0 && _circlesRed.Count <= 0)) break;
            } while ((new[] { _circlesRed.Select(r => (r.Position - pos).Length()), _circlesBlue.Select(b => (b.Position - pos).Length()) }.SelectMany(d => d)).Min() < radius * 2f);

            var circle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                             {
                                 Color = color,
                                 StrokeColor = Color.White,
                                 StrokeThickness = 4,
                                 Radius = radius,
                                 Position = pos,
                                 VelocityFlipDampener = (EnabledUpgrades.ContainsKey("InertialDampener") ? 0.2f : 0.5f)
                             };

            // List membership decides the target band: CircleColor goes to the top band, and any
            // other color goes to the bottom.
            if (color == Theme.CircleColor) _circlesRed.Add(circle);
            else _circlesBlue.Add(circle);

            _circleLayer.SpriteManager.Root.Children.Add(circle);
        }

        private void ExplodeCircles()
        {
            // Bottom-band circles explode from the bottom up, one every 0.3 s starting at 0.
            var orderedBs = _circlesBlue.OrderByDescending(b => b.Position.Y);
            float time = 0;
            foreach (var circle in orderedBs)
            {
                // Copy into a local so each timer callback captures its own circle.
                var rect = circle;
                new Timer(ClockManager, time, true, (e, s) => rect.Explode(ClockManager, 12, 0.5f, 200));
                time += 0.3f;
            }

            // Top-band circles go top-down starting 0.15 s in, so the two sequences alternate at
            // 0, 0.15, 0.3, 0.45 s and so on.
            var orderedRs = _circlesRed.OrderBy(b => b.Position.Y);
            time = 0.15f;
            foreach (var circle in orderedRs)
            {
                var rect = circle;
                new Timer(ClockManager, time, true, (e, s) => rect.Explode(ClockManager, 12, 0.5f, 200));
                time += 0.3f;
            }
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Both overlay layers are created here so OnLoadComplete and the touch handlers can
            // use them; the circle layer is added before the particle layer.
            _circleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            _particleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            // Translucent marker over the same 480 by 160 band as _redArea, centered at y 160 (80
            // to 240); the blue marker below matches _blueArea the same way.
            var redArea = new RectangleSprite()
            {
                Width = 480,
                Height = 160,
                Position = new Vector2(240, 160),
                Color = Theme.CircleColor * 0.25f
            };
            _circleLayer.SpriteManager.Root.Children.Add(redArea);

            var blueArea = new RectangleSprite()
                              {
                                  Width = 480,
                                  Height = 160,
                                  Position = new Vector2(240, 720),
                                  Color = Theme.SecondaryCircleColor * 0.25f
                              };
            _circleLayer.SpriteManager.Root.Children.Add(blueArea);

            // Alternating colors spawns exactly five of each, each one placed clear of those
            // already placed.
            const int count = 5;
            for (int x = 0; x < count; x++)
            {
                CreateCircle(Theme.CircleColor);
                CreateCircle(Theme.SecondaryCircleColor);
            }
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (IsPaused) return;
            if (IsComplete) return;

            // The hit test can land on a band marker, so the cast and the list check keep only
            // sorting circles.
            var node = _circleLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeCircleSprite;
            if (node == null) return;
            if (!_circlesBlue.Contains(node) && !_circlesRed.Contains(node)) return;

            // The circle snaps to the finger and stays tracked under this touch id until the touch
            // ends.
            node.Position = position;
            _nodeTrackers[id] = node;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (IsPaused) return;
            if (IsComplete) return;

            Sprite node;
            if (_nodeTrackers.TryGetValue(id, out node))
            {
                // The release velocity is capped at length 50 while keeping its direction: (120,
                // 160), length 200, is scaled by 0.25 to (30, 40). Removing the entry then lets
                // the circle coast in UpdateCircles.
                var maxVelocity = 50;
                var circle = node as TaptitudeCircleSprite;
                var len = circle.Velocity.Length();
                if (len > maxVelocity) circle.Velocity *= (maxVelocity / len);

                _nodeTrackers.Remove(id);
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (IsPaused) return;
            if (IsComplete) return;

            Sprite node;
            // A move with no tracked circle is treated as a new touch, so a finger sliding onto a
            // circle picks it up.
            if (_nodeTrackers.TryGetValue(id, out node))
            {
                var circle = node as TaptitudeCircleSprite;
                // The finger is clamped inside the playfield, inset by the radius, so the dragged
                // circle never leaves it.
                position.X = MathUtil.Clamp(position.X, _fullArea.Left + circle.Radius, _fullArea.Right - circle.Radius);
                position.Y = MathUtil.Clamp(position.Y, _fullArea.Top + circle.Radius, _fullArea.Bottom - circle.Radius);

                // The circle is not moved directly; its velocity becomes the gap to the finger,
                // which ApplyVelocity applies on the next update. A still finger leaves the
                // previous velocity in place.
                if (position != circle.Position)
                    circle.Velocity = position - circle.Position;
            }
            else OnTouchBegin(id, position);
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (!IsComplete)
            {
                _time += time.ElapsedGameTime;

                // Check to see if the game is complete
                var complete = UpdateCircles(_redArea, _circlesRed);
                // The &= operator evaluates its right side every time, so bottom-band circles keep
                // moving even when the top band is unsorted; && would skip them.
                complete &= UpdateCircles(_blueArea, _circlesBlue);

                if (complete)
                {
                    ExplodeCircles();
                    OnLevelComplete();
                }
                else
                {
                    // Create some particles
                    var minSpeed = 6;
                    // Particles trail circles whose squared speed exceeds 6, which means a speed
                    // above about 2.45.
                    for (var i = 0; i < _circlesBlue.Count; i++)
                    {
                        var vel = _circlesBlue[i].Velocity;
                        if (vel.LengthSquared() > minSpeed)
                        AddParticle(_particleLayer, _circlesBlue[i].Position, Theme.ParticleColor);
                    }
                    for (var i = 0; i < _circlesRed.Count; i++)
                        if (_circlesRed[i].Velocity.LengthSquared() > minSpeed)
                            AddParticle(_particleLayer, _circlesRed[i].Position, Theme.ParticleColor);
                }
            }
            else
            {
                // After completion, five particles per frame appear at random points over the 480
                // by 800 screen, and the circles keep moving.
                for (int x = 0; x < 5; x++)
                    AddParticle(_particleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);

                UpdateCircles(_redArea, _circlesRed);
                UpdateCircles(_blueArea, _circlesBlue);
            }

            base.OnUpdate(time);
        }

        private bool UpdateCircles(BoundingRect area, List<TaptitudeCircleSprite> circles)
        {
            // Moves every circle, thickens the stroke to 8 for circles inside the given band and 4
            // for the rest, and returns true only when all are inside; an empty list returns true.
            bool complete = true;
            foreach (var circle in circles)
            {
                circle.ApplyVelocity(_fullArea);

                circle.StrokeThickness = 8;
                if (!BoundingRect.ContainsPoint(area, circle.Position))
                {
                    circle.StrokeThickness = 4;
                    complete = false;
                }
            }
            return complete;
        }

        public override void UpdateScore()
        {
            // The score is the elapsed milliseconds, so a faster sort gives a smaller score.
            base.Score = (float)_time.TotalMilliseconds;
        }
    }
}
