/*
 * Measures reaction time. A faint circle sits at the screen centre, and after a random delay it
 * switches to full theme colours and a timer starts. The first accepted touch ends the level. A
 * touch before the switch scores -1, and a touch after it scores the elapsed milliseconds.
 * OnUpdate counts _triggerTime down and then adds to _reactionTime, which UpdateScore turns into
 * the score.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix.Core;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class ReactionTimeScreen : TaptitudeGameScreen
    {
        private ScreenLayer _circleLayer;
        private TaptitudeCircleSprite _circleSprite;
        private TimeSpan _reactionTime;
        private TimeSpan _triggerTime;

        public ReactionTimeScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
        }

        public override string GetScoreText()
        {
            // Score stays zero until a reaction is measured, so a placeholder is shown instead.
            if (Score == 0)
                return "Wait for it...";
            return base.GetScoreText();
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            _circleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            var radius = 150;

            _circleSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                                {
                                    Color = Color.White * 0.1f,
                                    StrokeColor = Theme.CircleColor * 0.1f,
                                    StrokeThickness = 4,
                                    Radius = radius,
                                    Position = new Vector2(TaptitudeConstants.ScreenWidth/2, TaptitudeConstants.ScreenHeight/2)
                                };
            _circleLayer.SpriteManager.Root.Children.Add(_circleSprite);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Hidden delay of 1.5 to 5 s before the circle lights up.
            _triggerTime = new TimeSpan(0, 0, 0, 0, MathUtil.RandomInt(1500, 5000));
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (IsComplete)
            {
                // Add confetti.
                AddParticle(_circleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(TaptitudeConstants.ScreenWidth, TaptitudeConstants.ScreenHeight)), Theme.ParticleColor);
            }

            if (!IsComplete)
            {
                // Once the delay has run out, the first frame only switches the colours. Timing
                // starts on the following frame.
                if (_triggerTime <= TimeSpan.Zero)
                {
                    if(_circleSprite.Color != Theme.CircleColor)
                    {
                        _circleSprite.Color = Theme.CircleColor;
                        _circleSprite.StrokeColor = Theme.CircleStrokeColor;
                    }
                    else
                    {
                        _reactionTime += time.ElapsedGameTime;
                    }
                }

                // Keeps decreasing past zero after the trigger; only its sign is used.
                _triggerTime -= time.ElapsedGameTime;
            }

            base.OnUpdate(time);
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsComplete && !IsPaused && !UpgradeHudHandledInput)
            {
                if (_triggerTime > TimeSpan.Zero)
                {
                    // An early touch sets MaxValue to mark a false start, which UpdateScore turns
                    // into -1.
                    _reactionTime = TimeSpan.MaxValue;
                }
                else
                {
                    // Times under one second get a random ±5% change, so 200 ms becomes something
                    // between 190 and 210 ms.
                    if(_reactionTime.TotalSeconds < 1)
                        _reactionTime = new TimeSpan((long)(_reactionTime.Ticks * MathUtil.RandomFloat(0.95f, 1.05f)));
                }

                _circleSprite.Explode(ClockManager, 10, 1.5f, 300);

                // Any accepted touch ends the level, whether it was early or not.
                OnLevelComplete();
            }

            UpgradeHudHandledInput = false;
        }

        public override void UpdateScore()
        {
            if (_reactionTime == TimeSpan.MaxValue)
            {
                Score = -1;
            }
            else
            {
                Score = (float)_reactionTime.TotalMilliseconds;
            }
        }
    }
}
