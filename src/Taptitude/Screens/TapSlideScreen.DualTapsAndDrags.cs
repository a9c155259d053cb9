/*
 * Coroutine routines for the tap-and-slide screen, each an iterator of IOperation that builds its
 * targets, yields a single wait polled until the gesture is satisfied, then scores and tidies up.
 * The routines share the screen's touch dictionaries (_touchLocations, _touchBegins, _touchEnds),
 * keyed by touch id. They also share _touchCaptures, the set of ids already consumed, which the
 * hit tests skip so one finger does not satisfy two targets. AddScore receives the target
 * position, the time the routine started and a weight: 2 for two-target gestures, 1 for single
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using MiveNix.Graphics;
using MiveNix;
using Microsoft.Xna.Framework.Input.Touch;
using SpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace Taptitude.Screens
{
    public partial class TapSlideScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Spawns two sliders with the same label and waits until both report IsComplete. Each is
        /// then scored with weight 2, pinned at full progress, locked and removed. The code after
        /// the yield runs only when the runner resumes past the wait.
        /// </summary>
        private IEnumerable<IOperation> DualSlide(int index, Vector2 start1, Vector2 end1,
            Vector2 start2, Vector2 end2)
        {
            // Captured before the yield so AddScore can measure from spawn time while _elapsedTime
            // keeps advancing.
            float startTime = _elapsedTime;
            var slider1 = new Slider(this, "" + index, start1, end1);
            var slider2 = new Slider(this, "" + index, start2, end2);
            yield return BasicOps.WaitUntil(secs => slider1.IsComplete && slider2.IsComplete);
            AddScore(end1, startTime, 2f);
            slider1.Progress = 1f;
            slider1.Lock();
            slider1.Remove();
            AddScore(end2, startTime, 2f);
            slider2.Progress = 1f;
            slider2.Lock();
            slider2.Remove();
        }

        /// <summary>
        /// Two circles with the same index label must be touched at once. If isExternalConditionMet
        /// is given, it must also return true before the wait ends. The optional onFinished
        /// callback runs only after both circles have gone through HandleTappedCircle.
        /// </summary>
        private IEnumerable<IOperation> DualTap(int index, Vector2 position1, Vector2 position2,
            float radius = 40, Func<bool> isExternalConditionMet = null, Action onFinished = null)
        {
            float startTime = _elapsedTime;
            var circle1 = new TaptitudeCircleSprite(Content);
            circle1.Text = index.ToString();
            circle1.Radius = radius;
            circle1.StrokeThickness = 3f;
            circle1.Position = position1;
            MainLayer.SpriteManager.Root.Children.Add(circle1);
            DoAddAnimation(circle1);

            var circle2 = new TaptitudeCircleSprite(Content);
            circle2.Text = index.ToString();
            circle2.Radius = radius;
            circle2.StrokeThickness = 3f;
            circle2.Position = position2;
            MainLayer.SpriteManager.Root.Children.Add(circle2);

            DoAddAnimation(circle2);

            // Hit tests use 1.5 times the drawn radius, so with the default radius of 40 a touch
            // counts within 60 units of a circle's centre. This uses current touch locations, not
            // just new presses, so fingers held down before the circles appear also qualify.
            yield return BasicOps.WaitUntil((secs) =>
                                                {
                                                    // These LINQ queries are deferred and are
                                                    // re-evaluated on every Count or First call.
                                                    var touches1 = from t in _touchLocations
                                                                  where (t.Value - position1).Length() < radius * 1.5 && !_touchCaptures.Contains(t.Key)
                                                                  select t.Key;
                                                    var touches2 = from t in _touchLocations
                                                                   where (t.Value - position2).Length() < radius * 1.5 && !_touchCaptures.Contains(t.Key)
                                                                   select t.Key;
                                                    var circle1Tapped = touches1.Count() != 0;
                                                    var circle2Tapped = touches2.Count() != 0;
                                                    if (circle1Tapped && circle2Tapped && (isExternalConditionMet == null || isExternalConditionMet()))
                                                    {
                                                        var first1 = touches1.First();
                                                        _touchLocations.Remove(first1);

                                                        // touches2 is evaluated again here, after first1 has
                                                        // left _touchLocations. If one finger lay within
                                                        // range of both circles, touches2 may now be empty,
                                                        // which is why it is checked before First.
                                                        if (touches2.Count() > 0)
                                                        {
                                                            var first2 = touches2.First();
                                                            _touchLocations.Remove(first2);
                                                            _touchCaptures.Add(first2);
                                                        }

                                                        AddScore(position1, startTime, 2f);
                                                        AddScore(position2, startTime, 2f);
                                                        return true;
                                                    }                                                    

                                                    // Reached only when the pair was not satisfied this
                                                    // poll. Released touches are gathered per circle
                                                    // from _touchEnds.
                                                    var touchEnds1 =  from t in _touchEnds
                                                                  where (t.Value - position1).Length() < radius * 1.5
                                                                  select t.Key;
                                                    var touchEnds2 = from t in _touchEnds
                                                                   where (t.Value - position2).Length() < radius * 1.5
                                                                   select t.Key;
                                                    bool t1 = touchEnds1.Count() > 0;
                                                    bool t2 = touchEnds2.Count() > 0;
                                                    // XOR: both circles throb only when a release fell
                                                    // near exactly one of them. Releases near both
                                                    // circles, or near neither, change nothing.
                                                    if (t1 ^ t2)
                                                    {
                                                        DoThrobAnimation(circle1);
                                                        DoThrobAnimation(circle2);
                                                    }                                                

                                                    return false;
                                                });
            HandleTappedCircle(circle1);
            HandleTappedCircle(circle2);
            if (onFinished != null)
            {
                onFinished();
            }
        }

        /// <summary>
        /// A numbered circle plus a bang sprite drawn from a texture. The wait ends only when a new
        /// press lands on the circle, which scores with weight 1. Pressing the bang does not end
        /// the wait.
        /// </summary>
        private IEnumerable<IOperation> BangTap(int index, Vector2 position, Vector2 bangPosition, float radius = 40)
        {
            float startTime = _elapsedTime;
            var circle = new TaptitudeCircleSprite(Content);
            circle.Text = index.ToString();
            circle.Radius = radius;
            circle.StrokeThickness = 3f;
            circle.Position = position;
            MainLayer.SpriteManager.Root.Children.Add(circle);
            DoAddAnimation(circle);

            var bang = new Sprite { Position = bangPosition };
            // The bang image sits in a child FrameSprite, so the animations and HandleTappedBang
            // act on the parent sprite at bangPosition.
            var bangSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\CoinMiner\\bang")));
            bang.Children.Add(bangSprite);
            MainLayer.SpriteManager.Root.Children.Add(bang);

            DoAddAnimation(bang);

            // Captured by the predicate and read again after the wait. This makes HandleTappedBang
            // run at most once per routine. It also gives the bang the removal animation
            // afterwards only if it was never tapped.
            var tappedBomb = false;
            yield return BasicOps.WaitUntil((secs) =>
                                                {
                                                    // _touchBegins limits hits to presses that start
                                                    // this poll, so a finger already resting on the spot
                                                    // does not count.
                                                    var touches = from t in _touchBegins
                                                                  where (t.Value - position).Length() < radius * 1.5 && !_touchCaptures.Contains(t.Key)
                                                                  select t.Key;
                                                    // The circle is tested before the bang. If new
                                                    // presses hit both in the same poll, the circle
                                                    // wins, the wait ends and the bang press is never
                                                    // captured.
                                                    if (touches.Count() != 0)
                                                    {
                                                        _touchCaptures.Add(touches.First());
                                                        AddScore(position, startTime, 1f);
                                                        return true;
                                                    }
                                                    var bangTouches = from t in _touchBegins
                                                                  where (t.Value - bangPosition).Length() < radius * 1.5 && !_touchCaptures.Contains(t.Key)
                                                                  select t.Key;
                                                    if (!tappedBomb && bangTouches.Count() != 0)
                                                    {
                                                        // The bang touch is captured so the same press
                                                        // cannot also satisfy another routine's target.
                                                        _touchCaptures.Add(bangTouches.First());
                                                        tappedBomb = true;
                                                        HandleTappedBang(bang);
                                                    }
                                                    return false;
                                                });
            HandleTappedCircle(circle);
            if (!tappedBomb)
            {
                DoRemoveAnimation(bang);
            }
        }


        /// <summary>
        /// Places a slider, snapped to circlePosition, and waits for a new uncaptured press within
        /// 1.5 times radius of it. That press is captured and scored with weight 1. The slider is
        /// neither locked nor removed here.
        /// </summary>
        private IEnumerable<IOperation> SpawnDrag(int index, Vector2 circlePosition, Vector2 start, 
            Vector2 end, float radius)
        {
            float startTime = _elapsedTime;
            var circle = new Slider(this, "" + index, start, end);
            circle.SnapTo(circlePosition);
            yield return BasicOps.WaitUntil((secs) =>
                                                {
                                                    // circle.Position is read on every poll, so the hit
                                                    // area follows the slider if its position changes
                                                    // before it is touched.
                                                    var touches = from t in _touchBegins
                                                                  where (t.Value - circle.Position).Length() < radius*1.5 && !_touchCaptures.Contains(t.Key)
                                                                  select t.Key;
                                                    if (touches.Count() != 0)
                                                    {
                                                        _touchCaptures.Add(touches.First());
                                                        AddScore(circle.Position, startTime, 1f);
                                                        return true;
                                                    }
                                                    return false;
                                                });
        }
    }
}
