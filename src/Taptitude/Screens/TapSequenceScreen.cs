/*
 * Runs a tap-in-order minigame with 20 numbered circles that must be touched from 1 to 20.
 * Activation lays out the circles with Tag 0 to 19, and every touch begin or end goes to
 * HandleTouch. HandleTouch accepts only the circle whose Tag equals the count of correct taps,
 * removes it and moves a repeating scale pulse to the next circle. With the SequentialVision
 * upgrade, OnUpdate counts down a short timer after each correct tap and then flashes the next
 * circle red. The level completes at the twentieth correct tap, and the score is the elapsed time
 * in milliseconds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Sprites;
using Taptitude.Descriptors;
using Taptitude.Upgrades;



namespace Taptitude.Screens
{
    public class TapSequenceScreen : TaptitudeGameScreen
	{
		private const int            _maxCorrect      = 20;
		/// <summary>
		/// Seconds to wait after the start, or after a correct tap, before the next circle is
		/// flashed.
		/// </summary>
		private const double         _sequentialVisionTimeDefault = 0.1f;
		/// <summary>
		/// Circles not yet tapped; a correct tap removes its circle, so the list holds only the
		/// remaining numbers.
		/// </summary>
		private readonly List<TaptitudeCircleSprite> _circles         = new List<TaptitudeCircleSprite>();
	    private BoundingRect         _fullArea        = new BoundingRect(new Vector2(0, 130), new Vector2(480, 800));
		private Vector2FromToAnimation _throbAnimation;

		/// <summary>
		/// Counts down in OnUpdate and stops once at or below zero; only a correct tap refills it,
		/// so each flash happens once per step.
		/// </summary>
		private double _sequentialVisionTimer;
		private int    _numCorrect;
        private ScreenLayer _circleLayer;
		private TimeSpan     _time;

		public TapSequenceScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)  
        {
            _sequentialVisionTimer = _sequentialVisionTimeDefault;
        }

		

	    private void HandleTouch(int id, Vector2 position)
		{
            if (!IsComplete && !IsPaused)
            {
                // Also runs on touch end; because an accepted circle is removed from _circles,
                // lifting the same finger cannot count it a second time.
                var sprite = _circleLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeCircleSprite;

                // Tag holds the zero-based order, so circle "1" has Tag 0 and is accepted while
                // _numCorrect is 0.
                if (sprite != null 
                   && _circles.Contains(sprite)
                   && (int)sprite.Tag == _numCorrect)
                {
                    _sequentialVisionTimer = _sequentialVisionTimeDefault;
                    _numCorrect++;
                    sprite.Explode(ClockManager, 8, 1, 150);
                    _circles.Remove(sprite);

                    if (_numCorrect == _maxCorrect)
                        OnLevelComplete();
                    // Moves the pulse to the circle that is now next; after the last tap no circle
                    // matches, so no pulse is started.
                    ResetThrob();
                }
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

            ResetCircles();
        }
		protected override void OnTouchBegin(int id, Vector2 position)
		{
		    if (!IsComplete && !IsPaused)
                HandleTouch(id, position);
		    base.OnTouchBegin(id, position);
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
		    if (!IsComplete && !IsPaused)
                HandleTouch(id, position);

		    base.OnTouchEnd(id, position);
		}

	    protected override void OnUpdate(GameEngineTime time)
		{
            if (!IsComplete)
            {
                // Also completes the level on the next update if the count has already reached 20.
                if (_numCorrect >= _maxCorrect)
                    OnLevelComplete();
                else if (EnabledUpgrades.ContainsKey("SequentialVision") && _sequentialVisionTimer > 0)
                {
                    _sequentialVisionTimer -= time.ElapsedGameTime.TotalSeconds;
                    if (_sequentialVisionTimer <= 0)
                        HighlightNextSequence();
                }

			    _time += time.ElapsedGameTime;

            }
			base.OnUpdate(time);
		}

	    private void HighlightNextSequence()
	    {
	        var sprite = _circles
                .Where(s => (int) s.Tag == _numCorrect)
	            .FirstOrDefault();

	        if (sprite != null)
	        {
	            var normalColor = Theme.CircleColor;
	            // Flashes the next circle between the theme colour and red, with a duration of
	            // 0.1.
	            var clock = new ColorFromToAnimation(ClockManager)
	            {
	                From = normalColor,
	                To = Color.Red,
	                Duration = 0.1f,
                    ProgressTransform = ProgressTransforms.Snake,
	                Apply = v => { sprite.Color = v; }
	            };
                clock.Start();
            }
	    }

	    private void ResetCircles()
	    {
	        const float edgeBuffer = 40f;
	        // Each centre is drawn inside the area inset by the 40-unit radius, and redrawn until
	        // it is at least 80 units from every placed circle, so no two circles overlap.
	        for (int i = 0; i < _maxCorrect; i++)
	        {
                Vector2 pos;
                do
                {
                    pos = MathUtil.RandomVector2(_fullArea.Min + new Vector2(edgeBuffer), _fullArea.Max - new Vector2(edgeBuffer));
                } 
                while (_circles.Count > 0 && _circles.Select(b => (b.Position - pos).Length()).Min() < edgeBuffer*2);

		        var circle = new TaptitudeCircleSprite(ScreenManager.Game.Content)
		        {
		            StrokeThickness = 4,
                    Radius = edgeBuffer,
		            Position = pos,
                    Text = (i+1).ToString(),
                    Tag = i,
		        };

		        _circles.Add(circle);
		        _circleLayer.SpriteManager.Root.Children.Add(circle);
            }

	        // Starts the pulse on the circle whose Tag equals _numCorrect, which is the first
	        // circle at a fresh start.
	        ResetThrob();
	    }

	    private void ResetThrob()
	    {
            // Stops any pulse still playing on the previous circle before a new one is created.
            if (_throbAnimation != null)
            {
                if (_throbAnimation.State == ClockState.Playing)
                    _throbAnimation.Stop();
                _throbAnimation = null;
            }
            var sprite = _circles
                .Where(s => (int) s.Tag == _numCorrect)
                .FirstOrDefault();

            if (sprite != null)
            {
                // Scales between 1.0 and 1.1 and back, repeating until stopped, after a begin
                // offset of 2.
                _throbAnimation = new Vector2FromToAnimation(ScreenManager.ClockManager)
                {
                    BeginOffset = 2,
                    From = new Vector2(1.0f),
                    To = new Vector2(1.1f),
                    AutoReverse = true,
                    RepeatCount = Int32.MaxValue,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => { sprite.Scale = v; }
                };
                _throbAnimation.Start();
            }
	    }

	    public override void UpdateScore()
		{
		    // Score is the time to finish, in milliseconds.
		    Score = (float)_time.TotalMilliseconds;
		}
	}
}
