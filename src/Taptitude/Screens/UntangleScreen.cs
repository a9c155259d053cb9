/*
 * Runs an untangle puzzle with ten circles. Circles are generated until the loop formed by joining
 * each circle to the next crosses itself enough, and the player drags them apart. Touches pick up
 * circles through _circleTrackers, and moves set each dragged circle's velocity toward the clamped
 * finger position. OnUpdate moves the circles, outlines overlapping ones in red, and completes the
 * level once no circles overlap and the LinesSprite built from them reports no intersection. The
 * score is the elapsed time in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class UntangleScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Maps a touch id to the circle it is dragging. Entries are added on a press, or on a move
        /// onto a circle, and removed on release.
        /// </summary>
        private readonly Dictionary<int, Sprite> _circleTrackers = new Dictionary<int, Sprite>();
        private readonly List<TaptitudeCircleSprite> _circles = new List<TaptitudeCircleSprite>();
        private ScreenLayer _circleLayer;
        /// <summary>
        /// Recomputed by UpdateCircles every frame. The level cannot finish while any two circles
        /// touch.
        /// </summary>
        private bool _circlesOverlapping;
        private LinesSprite _lines;
        /// <summary>
        /// Play area below the top 80 px, used for placing, clamping and moving circles.
        /// </summary>
        private BoundingRect _fullArea = new BoundingRect(new Vector2(0, 80), new Vector2(TaptitudeConstants.ScreenWidth, TaptitudeConstants.ScreenHeight));
        private TimeSpan _time;

        public UntangleScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
        }


        /// <summary>
        /// Picks random centres inside the play area, inset by the radius, until one lies at least
        /// two radii (70 px) from every existing circle. New circles therefore never overlap.
        /// </summary>
        private void CreateCircle()
        {
            var radius = 35f;
            Vector2 pos;

            do
            {
                pos = MathUtil.RandomVector2(_fullArea.Min + new Vector2(radius), _fullArea.Max - new Vector2(radius));
            } while (_circles.Count > 0 && _circles.Select(b => (b.Position - pos).Length()).Min() < radius * 2);

            var circle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                             {
                                 Color = Color.White,
                                 StrokeColor = Theme.CircleColor,
                                 StrokeThickness = 4,
                                 Radius = radius,
                                 Position = pos
                             };

            _circles.Add(circle);
            _circleLayer.SpriteManager.Root.Children.Add(circle);
        }

        /// <summary>
        /// Segment test in which a and b are the positions along segments 1–2 and 3–4 where their
        /// lines meet, and c is the shared denominator. A near-zero c means parallel lines, which
        /// count as no crossing. The range strictly inside 0 to 1 excludes endpoints, so loop edges
        /// sharing a circle never count. Example: (0,0)–(2,2) against (0,2)–(2,0) gives a = b = -4
        /// and c = -8, so both are 0.5 and the segments cross at their middles.
        /// </summary>
        private bool Intersect(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4)
        {
            float a = (point4.X - point3.X) * (point1.Y - point3.Y) - (point4.Y - point3.Y) * (point1.X - point3.X);
            float b = (point2.X - point1.X) * (point1.Y - point3.Y) - (point2.Y - point1.Y) * (point1.X - point3.X);
            float c = (point4.Y - point3.Y) * (point2.X - point1.X) - (point4.X - point3.X) * (point2.Y - point1.Y);

            bool result = false;
            if (Math.Abs(c) > 0.00001f)
            {
                a /= c;
                b /= c;
                if (a > 0.0001f && a < 0.999f && b > 0.0001f && b < 0.999f)
                {
                    result = true;
                }
            }

            return result;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            _circleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            var lineLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            var circlesOverlapping = true;
            var count = 0;
            var targetCount = 8;

            // Rebuilds the whole layout until it is tangled enough.
            while (count < targetCount)
            {
                for (int numCircles = 10, i = 0; i < numCircles; i++)
                {
                    CreateCircle();
                }

                // Edge i runs from circle i to the next circle, with the last wrapping back to the
                // first, so the circles form a closed loop.
                for (var i1 = 0; i1 < _circles.Count; i1++)
                {
                    var circleA = _circles[i1];

                    var point1 = circleA.Position;
                    var point2 = _circles[(i1 + 1) % _circles.Count].Position;

                    circlesOverlapping = false;

                    // Every ordered pair of edges is tested, so each crossing is counted twice. A
                    // target of 8 therefore needs at least four distinct crossings.
                    for (var i2 = 0; i2 < _circles.Count; i2++)
                    {
                        if (i1 == i2) continue;

                        var circleB = _circles[i2];

                        var point3 = circleB.Position;
                        var point4 = _circles[(i2 + 1)%_circles.Count].Position;

                        circlesOverlapping = Intersect(point1, point2, point3, point4);
                        if (circlesOverlapping)
                        {
                            count++;
                        }
                    }
                }

                // With too few crossings, the circles are removed from the layer as well as the
                // list before the next try.
                if (count < targetCount)
                {
                    count = 0;

                    foreach (var circle in _circles)
                    {
                        _circleLayer.SpriteManager.Root.Children.Remove(circle);
                    }

                    _circles.Clear();
                }
            }

            // Lines are built only from the final accepted circle list.
            _lines = new LinesSprite(lineLayer.SpriteManager, _circles);
            lineLayer.SpriteManager.Root.Children.Add(_lines);
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (IsComplete || IsPaused) return;

            var circle = _circleLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeCircleSprite;

            if (circle != null && _circles.Contains(circle))
            {
                // The circle snaps to the finger when picked up.
                circle.Position = position;
                _circleTrackers[id] = circle;
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (IsComplete || IsPaused) return;

            Sprite circleSprite;
            if (_circleTrackers.TryGetValue(id, out circleSprite))
            {
                // Caps the released circle's speed at 50 by scaling the velocity, which keeps its
                // direction.
                var max = 50f;
                var circle = circleSprite as TaptitudeCircleSprite;
                var mag = circle.Velocity.Length();
                if (mag > max)
                {
                    circle.Velocity *= max / mag;
                }

                _circleTrackers.Remove(id);
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (IsComplete || IsPaused) return;

            Sprite circleSprite;
            if (_circleTrackers.TryGetValue(id, out circleSprite))
            {
                var circle = circleSprite as TaptitudeCircleSprite;

                // Keeps the target inside the play area by at least the circle's radius.
                position.X = MathUtil.Clamp(position.X, _fullArea.Left + circle.Radius, _fullArea.Right - circle.Radius);
                position.Y = MathUtil.Clamp(position.Y, _fullArea.Top + circle.Radius, _fullArea.Bottom - circle.Radius);

                if (position != circle.Position)
                {
                    // The velocity becomes the step to the finger, which ApplyVelocity uses in
                    // UpdateCircles. If the position is unchanged, the previous velocity is kept.
                    circle.Velocity = position - circle.Position;
                }

            }
            else
            {
                // A finger sliding onto a circle picks it up as if it had been pressed there.
                OnTouchBegin(id, position);
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (!IsComplete)
            {
                _time += time.ElapsedGameTime;

                UpdateCircles(_fullArea, _circles); 

                // Solved when no circles overlap and the lines report no crossing.
                if (!_circlesOverlapping && !_lines.HasIntersection)
                {
                    OnLevelComplete();
                }
            }

            // Confetti also appears on any frame where the layout is currently solved.
            if (IsComplete || (!_circlesOverlapping && !_lines.HasIntersection))
            {
                // Add confetti.
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(_circleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(TaptitudeConstants.ScreenWidth, TaptitudeConstants.ScreenHeight)),
                                Theme.ParticleColor);
                }
            }
                
            base.OnUpdate(time);
        }

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }

        /// <summary>
        /// Moves each circle and resets its outline, then turns the outline red if the circle
        /// overlaps any other. The inner loop stops at the first overlap it finds.
        /// </summary>
        private bool UpdateCircles(BoundingRect area, List<TaptitudeCircleSprite> circles)
        {
            _circlesOverlapping = false;

            foreach (var circle1 in circles)
            {
                circle1.ApplyVelocity(_fullArea);

                circle1.StrokeColor = Theme.CircleColor;

                foreach (var circle2 in circles)
                {
                    if (circle2 == circle1) continue;

                    // Get the difference between the two circles, if that is less than the sum of the two
                    // circles' radii, they are overlapping.
                    var diff = circle2.Position - circle1.Position;

                    if (diff.Length() < circle2.Radius + circle1.Radius)
                    {
                        _circlesOverlapping = true;
                        circle1.StrokeColor = Color.Red;
                        break;
                    }
                }
            }

            return false;
        }

        public override void UpdateScore()
        {
            // Score is the time taken, in milliseconds.
            Score = (float)_time.TotalMilliseconds;
        }
    }
}
