/*
 * Runs a five-shape round in which the player draws each shape in turn, in an order shuffled once
 * when the screen is built. ScoreNextShape asks for the current shape and adds its score to a
 * running total. For every shape but the last, it passes ShowResult a follow-up action. That
 * action uses two chained timers to clear the previous result, stroke and text and then score the
 * next shape. After the fifth shape no action is passed, and the level completes with the total
 * shown.
 */
using System;
using Taptitude.Descriptors;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class DrawItScreen : DrawShapeScreen
    {
        /// <summary>
        /// Position in the shuffled _shapeTypes of the shape now being scored; reaching the array
        /// length (5) ends the round.
        /// </summary>
        private int _nextShapeIndex;
        /// <summary>
        /// Running sum of the per-shape scores; ShowResult is always given this total, not the
        /// single score.
        /// </summary>
        private float _totalScore;
        private readonly ShapeType[] _shapeTypes = new[]
        {
            ShapeType.Circle,
            ShapeType.Square,
            ShapeType.Triangle,
            ShapeType.Star,
            ShapeType.Heart,
        };

        public DrawItScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Shuffling here fixes the order for the whole life of this screen instance.
            ShuffleShapes();
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            ScoreNextShape();
        }

        private void ScoreNextShape()
        {
            ScoreShape(_shapeTypes[_nextShapeIndex], (score, shape) =>
            {
                // Stays null when the last shape has just been scored; the null check after
                // ShowResult then ends the level instead of moving on.
                Action showResultClear = null;
                _totalScore += score;

                _nextShapeIndex++;

                if (_nextShapeIndex < _shapeTypes.Length)
                {
                    if (showResultClear == null)
                    {
                        showResultClear = () =>
                        {
                            // After a 0.5 delay this clears the previous result sprite, stroke and
                            // text; a second 0.5 timer then disables scoring and asks for the next
                            // shape.
                            new Timer(ClockManager,
                                      0.5f,
                                      true,
                                      (s, e) =>
                                      {
                                          ResultSprite.Children.Clear();
                                          ClearLineDrawing();
                                          ReasonText.Text = null;

                                          new Timer(ClockManager,
                                                    0.5f,
                                                    true,
                                                    (s2, e2) =>
                                                    {
                                                        IsScoreEnabled = false;
                                                        ScoreNextShape();
                                                    });
                                      });
                        };
                    }
                }
                ShowResult(_totalScore, shape, showResultClear);
                // Set after ShowResult so the text shows only this shape's gain, truncated: a
                // score of 73.8 reads "+73".
                ReasonText.Text = "+" + (int)score;

                if (showResultClear == null)
                {
                    OnLevelComplete();
                }
            });
        }

        private void ShuffleShapes()
        {
            // Makes 25 swaps (5 × array length), each between two indices drawn from
            // MathUtil.RandomInt(0, _shapeTypes.Length); drawing the same index twice leaves that
            // swap without effect.
            for (int i = 0; i < _shapeTypes.Length * 5; i++)
            {
                MathUtil.Swap(ref _shapeTypes[MathUtil.RandomInt(0, _shapeTypes.Length)], ref _shapeTypes[MathUtil.RandomInt(0, _shapeTypes.Length)]);
            }
        }
    }
}
