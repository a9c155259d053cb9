/*
 * Runs a scratch-off minigame in which circles appear in rounds, and each circle fades and finally
 * explodes after enough back-and-forth drags aimed at it. Touch begin stores a per-finger anchor.
 * Touch move compares the finger's new distance from that anchor with its previous one to detect a
 * turn-back, and credits circles lying along the drag line. Touch end drops the finger's record.
 * OnUpdate watches the finished-circle count, calls SetCircles to lay out the next round, and ends
 * the level after the sixth round; the score is the elapsed time in milliseconds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Sprites;
using Taptitude.Descriptors;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class ScratchItScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Scratch count per circle, kept at the same index as the matching sprite in _circles;
        /// SetCircles clears and refills both lists together.
        /// </summary>
        private readonly List<int>                             _scratches       = new List<int>();
        private readonly List<TaptitudeCircleSprite>           _circles         = new List<TaptitudeCircleSprite>();
        /// <summary>
        /// Per-finger drag state keyed by touch id: created on touch begin, rewritten on every move
        /// and removed on touch end.
        /// </summary>
        private readonly Dictionary<int, ScratchTouchData>     _touchData       = new Dictionary<int, ScratchTouchData>();
        private readonly Color _circleColor = Theme.CircleColor;
        private readonly Color _strokeColor = Theme.CircleStrokeColor;
	    /// <summary>
	    /// Play area in screen units; SetCircles insets it by the circle radius when choosing
	    /// centres.
	    /// </summary>
	    private BoundingRect               _fullArea        = new BoundingRect(new Vector2(0, 130), new Vector2(480, 800));
		private float _maxScratch       = 15;//How many times must the user scratch each circle for them to be done?
		private Frame                      _circleFrame;
        private readonly Color[]        _particleColors = new []
		    {
		        Color.Red,
		        Color.Yellow,
		        Color.Green,
                Color.Blue,
		        Color.Pink,
		        Color.Orange,
		    };
        /// <summary>
        /// Circles in the current round that have reached _maxScratch; when this equals
        /// _circles.Count, OnUpdate starts the next round.
        /// </summary>
        private int _finishedCircles = 0;
        private ScreenLayer _mainLayer;
        
		/// <summary>
		/// Round counter: 0 before the first update, 1 to 6 during the rounds, and 7 ends the
		/// level.
		/// </summary>
		private int        _mode;
		private TimeSpan   _time;

		/// <summary>
		/// Where the current stroke started, and how far from that point the finger was on the
		/// previous move.
		/// </summary>
		struct ScratchTouchData
		{
			public Vector2 AnchorPosition { get; set; }
			public float LastDistance{ get; set; }
		}

		public ScratchItScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)  { }

		public override void LoadLevel()
		{
			base.LoadLevel();

		    _circleFrame = new Frame(Content.Load<Texture2D>(@"Images\circle"));

		    _mainLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));	        
		}

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            if (!IsComplete && !IsPaused)
            {
            _touchData[id] = new ScratchTouchData()
            {
                AnchorPosition = position,
                LastDistance = 0,
            };

                // Picks a particle colour from the touch id so each finger keeps the same colour;
                // the clamps keep the index inside the array.
                int value = System.Math.Abs(id)%_particleColors.Length;
                value = System.Math.Min(value, _particleColors.Length-1);
                value = System.Math.Max(value, 0);

                if (_particleColors.Length > value)
                {
                     AddParticle(_mainLayer, position, _particleColors[value]);
                }

            }
            base.OnTouchBegin(id, position);
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            if (!IsComplete && !IsPaused)
            {
                // A lifted finger no longer takes part in scratch detection.
                if (_touchData.ContainsKey(id))
                    _touchData.Remove(id);

                int value = System.Math.Abs(id) % _particleColors.Length;
                value = System.Math.Min(value, _particleColors.Length - 1);
                value = System.Math.Max(value, 0);

                if (_particleColors.Length > value)
                {
                    AddParticle(_mainLayer, position, _particleColors[value]);
                }

                
            }
            base.OnTouchEnd(id, position);
        }
		protected override void OnTouchMove(int id, Vector2 position)
		{
            if (!IsComplete && !IsPaused)
            {
            if (_touchData.ContainsKey(id) && !IsComplete)
            {
                ScratchTouchData data = _touchData[id];

                // dist is how far the finger now is from the anchor, and vect is the unit
                // direction of the drag from it.
                float dist = (position - data.AnchorPosition).Length();
                Vector2 vect = position - data.AnchorPosition; vect.Normalize();

                //See if hit a circle
                bool hit = false;
                for (int i = 0; i < _circles.Count; i++)
                {
                    // Projects the circle centre onto the drag ray: it finds the point along vect
                    // at the same distance from the anchor as the centre, and if that point lies
                    // within the radius, the drag is aimed at the circle.
                    float normalDist = (_circles[i].Position - data.AnchorPosition).Length();
                    Vector2 normalPos = data.AnchorPosition + vect * normalDist;

                    float circleDist = (_circles[i].Position - normalPos).Length();

                    // A scratch counts only when the finger is more than 5 units from the anchor
                    // and closer to it than on the previous move, so the stroke has turned back.
                    // Example: with the anchor at (100,100), a move to (200,100) stores
                    // LastDistance 100. A move back to (150,100) gives dist 50 < 100, and a circle
                    // centred at (180,100) with radius 100 gives circleDist 0, so it is scratched.
                    if (dist > 5 && dist < data.LastDistance && circleDist <= _circles[i].Radius && _scratches[i] < _maxScratch)
                    {
                        _scratches[i]++;

                        // Fades both colours linearly with the scratches left; after 3 of 15 the
                        // factor is 12/15 = 0.8.
                        _circles[i].Color = _circleColor * ((_maxScratch-_scratches[i]) / _maxScratch);
                        _circles[i].StrokeColor = _strokeColor * ((_maxScratch - _scratches[i]) / _maxScratch);

                        // On the final scratch the two colours swap and the circle explodes; the
                        // count check in the condition above keeps a finished circle from being
                        // counted again.
                        if (_scratches[i] >= _maxScratch)
                        {
                            _finishedCircles++;
                            _circles[i].Color = _strokeColor;
                            _circles[i].StrokeColor = _circleColor;
                            _circles[i].Explode(ClockManager, 10, 0.5f, 300f);
                        }
                        hit = true;
                    }
                }

                // Re-anchors at the current point after a hit; otherwise keeps the old anchor
                // with LastDistance = dist.
                if (hit)
                    _touchData[id] = new ScratchTouchData()
                    {
                        AnchorPosition = position,
                        LastDistance = 0,
                    };
                else
                _touchData[id] = new ScratchTouchData()
                {
                    AnchorPosition = data.AnchorPosition,
                    LastDistance = dist,
                };


                //Particles
                int value = System.Math.Abs(id) % _particleColors.Length;
                value = System.Math.Min(value, _particleColors.Length - 1);
                value = System.Math.Max(value, 0);

                if (_particleColors.Length > value)
                {
                    // Two particles per move, in the same per-finger colour used on touch begin.
                    AddParticle(_mainLayer, position, _particleColors[value]);
                    AddParticle(_mainLayer, position, _particleColors[value]);
                }
            }
            }
			base.OnTouchMove(id, position);
		}
	
	    protected override void OnUpdate(GameEngineTime time)
		{
            if (!IsComplete)
            {
			    // Time accumulates until the level completes, and becomes the score.
			    _time += time.ElapsedGameTime;

                //Run a couple times
                if (_finishedCircles == _circles.Count)
                {
                    // With no circles yet both counts are 0, so the first update starts round 1;
                    // the rounds place 1, 2, 2, 3, 3 and 3 circles, 14 in all.
                    _mode++;

                    if (_mode == 1)
                    {
                        SetCircles(1);
                    }
                    else if (_mode == 2)
                    {
                        SetCircles(2);
                    }
                    else if (_mode == 3)
                    {
                        SetCircles(2);
                    }
                    else if (_mode == 4)
                    {
                        SetCircles(3);
                    }
                    else if (_mode == 5)
                    {
                        SetCircles(3);
                    }
                    else if (_mode == 6)
                    {
                        SetCircles(3);
                    }
                }
                
                // Finishing round 6 raises the counter to 7 without adding circles, so the level
                // completes in that same update.
                if (_mode == 7)
                {
                    OnLevelComplete();
                }
            }
            base.OnUpdate(time);
		}

	    private void SetCircles(int numberOfCircles)
	    {
            // Takes the previous round's sprites off the layer before the lists are cleared, so
            // only the current circles are drawn.
            foreach (TaptitudeCircleSprite sprite in _circles)
                _mainLayer.SpriteManager.Root.Children.Remove(sprite);

	        _circles.Clear();
			_scratches.Clear();
	        _finishedCircles = 0;

            // Serves as both the circle radius and the inset from the play area, so each circle's
            // edge stays inside _fullArea.
            float _edgeBuffer     = 100;
            for (int i = 0; i < numberOfCircles; i++)
            {
                Vector2 pos;
                // Draws random centres between (100,230) and (380,700) until one is at least two
                // radii (200 units) from every existing circle, so circles in a round do not
                // overlap.
                do
                {
                    pos = MathUtil.RandomVector2(_fullArea.Min + new Vector2(_edgeBuffer), _fullArea.Max - new Vector2(_edgeBuffer));
                }
                while (_circles.Count > 0 && _circles.Select(b => (b.Position - pos).Length()).Min() < _edgeBuffer * 2);

                var circle = new TaptitudeCircleSprite(Content)
                {
                    Color   = _circleColor,
                    StrokeColor    = _strokeColor,
                    StrokeThickness = 8,
                    Position = pos,
                    Radius = _edgeBuffer,
                };
                _mainLayer.SpriteManager.Root.Children.Add(circle);

				_circles.Add(circle);
				// The new circle's scratch count starts at 0, at the same index as the circle.
				_scratches.Add(0);
            }
	    }

	    public override void UpdateScore()
		{
		    // Score is the time taken, in milliseconds.
		    Score = (float)_time.TotalMilliseconds;
		}
	}
}
