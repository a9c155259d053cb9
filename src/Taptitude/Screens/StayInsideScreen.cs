/*
 * Runs a hold-inside minigame in which the player touches a circle to start, and the level lasts
 * until the finger is lifted or leaves the circle. Touch begin records one tracked touch id and
 * starts the level only if that first touch hits the circle; touch end clears the id. While the
 * level runs, each update looks the touch up in the input state and maps it into the circle's
 * coordinates. It then either tints the circle by the touch's distance from the centre or
 * completes the level. The score is the time held, in milliseconds.
 */
using System;
using Microsoft.Xna.Framework;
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
    public class StayInsideScreen : TaptitudeGameScreen
	{
		private StayInsideSprite _circleSprite;
        private ScreenLayer      _circleLayer;

        private TimeSpan _time;
        /// <summary>
        /// Id of the single tracked touch, or -1 when there is none; other fingers are ignored
        /// while one is tracked.
        /// </summary>
        private int _touchID = -1;
        /// <summary>
        /// Set once the first tracked touch lands on the circle; until then OnUpdate does nothing,
        /// so no time is counted.
        /// </summary>
        private bool _levelStarted;



		public StayInsideScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)  { }

		public override void LoadLevel()
		{
			base.LoadLevel();

            _circleLayer  = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

		    var upgradeService = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
		    // The FatFinger upgrade widens the circle from 120 to 160 units, which is also the
		    // limit the finger must stay within.
		    var defaultRadius = upgradeService.IsUpgradeEnabled("FatFinger", LevelDescriptor.ID) ? 160 : 120;

            _circleSprite = new StayInsideSprite(ScreenManager.Game.Content, ClockManager)
            {
                Color = Color.White,
                StrokeColor = Theme.CircleColor,
                StrokeThickness = 4, 
                Radius = defaultRadius,
                Position = new Vector2(240, 400),
            };
		    _circleLayer.SpriteManager.Root.Children.Add(_circleSprite);

		}
        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            _circleSprite.Color = Theme.CircleColor;
            _circleSprite.StrokeColor = Theme.CircleColor;
            // Both colours are set to the theme colour so the explosion matches the outline.
            _circleSprite.Explode(ClockManager, 20, FinishTransitionLength, 240);

        }
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            if (!IsComplete && !IsPaused && _touchID == -1)
            {
                _touchID = id;
                // A touch that misses the circle still becomes the tracked touch but does not
                // start the level; lifting it frees the slot for another try.
                if (!_levelStarted)
                {
                    //see if they tap the circle, then start the level
                    Sprite sprite = _circleLayer.SpriteManager.Root.HitTestPoint(position);
                    if (sprite == _circleSprite)
                    {
                        _levelStarted = true;
                        
                    }
                }
                
            }
			base.OnTouchBegin(id, position);
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
            if (!IsComplete && !IsPaused && id == _touchID)
                _touchID = -1;
            
			base.OnTouchEnd(id, position);
		}
	
	    protected override void OnUpdate(GameEngineTime time)
		{
            if (!IsComplete && _levelStarted)
            {
			    _time += time.ElapsedGameTime;

                _circleSprite.Update(time);

                // Assumes failure unless the tracked touch is found inside the circle, so a lifted
                // finger or a touch missing from the input state ends the level.
                bool hit = true;
                if (_touchID != -1)
                {
                    var touchState = ServiceCache<IInputManager>.Get(ScreenManager.Game);
                    TouchLocation touch;
                    if (touchState.TouchState.FindById(_touchID, out touch))
                    {
                        // Converts the raw touch position into the layer's coordinates by
                        // inverting the viewport matrix; with the 720p flag, a vertical shift of
                        // 26.5 is applied to the touch before that inverse.
                        var viewportInverted = Matrix.Invert(ScreenManager.DrawingContext.ViewportMatrix);
                        if (ScreenManager.Game.SpacialManager.Hack720pEnabled)
                            viewportInverted = Matrix.CreateTranslation(new Vector3(0, 26.5F, 0))*viewportInverted;
                        var touchPos = Vector2.Transform(touch.Position, viewportInverted);

                        float touchDist = (touchPos - _circleSprite.Position).Length();
                        if (touchDist <= _circleSprite.Radius)
                        {
                            hit = false;
                            // The colour goes from white to red as the finger nears two thirds of
                            // the radius, and stays red beyond that; with radius 120 the fade
                            // distance is 80, so a touch 40 from the centre is halfway.
                            float fadeDist = (_circleSprite.Radius*2)/3;
                            _circleSprite.Color = Color.Lerp(Color.White, Color.Red, Math.Min(1, touchDist/fadeDist));
                        }
                    }
                }

                if (hit)
                {
                    OnLevelComplete();
                }
            }



            base.OnUpdate(time);
		}

	    public override void UpdateScore()
		{
		    // Score is the time survived, in milliseconds.
		    Score = (float)_time.TotalMilliseconds;
		}
	}
}
