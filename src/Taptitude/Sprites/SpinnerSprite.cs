/*
 * Turns a pie into a spinner driven by vertical drags and flicks. The screen forwards touches to
 * OnTouchBegin, OnTouchMove and OnFlick, and must call Update every frame. Update applies and
 * decays the coasting Velocity, smooths the recent drag speed that OnFlick reads, and picks the
 * slice nearest SelectedAngle. SpinType flips the sign of drags and of momentum.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Util;
using MiveNix.Screens;

namespace Taptitude.Sprites
{
    public class SpinnerSprite : PieSprite
    {
        /// <summary>
        /// Smoothed vertical drag speed in pixels per second, fed by _flickDelta and read by
        /// OnFlick.
        /// </summary>
        private float _flickVelocity;
        private float _flickDelta;
        /// <summary>
        /// Allows at most one flick per touch.
        /// </summary>
        private bool _canFlick;
        private Vector2 _lastTouchPos;
        private Vector2 _touchAnchor;
        private Vector2FromToAnimation _selectAnimation;

        public SpinnerSprite(Screen screen)
        {
            Screen = screen;
        }

        public void Update(GameEngineTime time)
        {
            // Handle velocity
            if (Velocity != 0)
            {
                float vel = Velocity;
                // Right negates momentum here while OnTouchMove negates drags for Left; together
                // with OnFlick's negation, both types keep coasting in the drag's direction.
                if (SpinType == SpinnerType.Right) vel *= -1;

                HandleSpinnerDelta(vel * (float) time.ElapsedGameTime.TotalSeconds);
                // Decay is applied per call, not per second: 1000 falls to about 100 after 45
                // frames, and anything below 0.01 stops.
                Velocity *= 0.95f;
                if (Math.Abs(Velocity) < 0.01f) Velocity = 0;
            }

            // Handle flick velocity
            float deltaVelocity = _flickDelta / (float) time.ElapsedGameTime.TotalSeconds;
            // Exponential smoothing toward this frame's drag speed: 10 pixels in 1/60 s is 600
            // pixels per second, and from rest the smoothed value reaches 270.
            _flickVelocity += (deltaVelocity - _flickVelocity) * 0.45f;
            _flickDelta = 0;

            // Handle selected slice
            SetSelectedSlice();
        }

        public void OnTouchBegin(int id, Vector2 position)
        {
            // A new touch stops coasting and clears the flick state.
            _canFlick = true;
            _flickVelocity = 0;
            _flickDelta = 0;
            _lastTouchPos = position;
            _touchAnchor = position;
            Velocity = 0;
        }

        public void OnTouchMove(int id, Vector2 position)
        {
            // Rotation follows vertical motion since the last move event, and the raw Y change
            // also accumulates into _flickDelta for Update.
            var deltaVector = (position - _touchAnchor);
            var delta = deltaVector.Y;
            if (SpinType == SpinnerType.Left) delta *= -1;

            var diff = (position - _lastTouchPos);
            _lastTouchPos = position;
            _flickDelta += diff.Y;

            HandleSpinnerDelta(delta);
            _touchAnchor = position;
        }

        public void OnFlick(Vector2 delta)
        {
            // Only a smoothed speed above 100 starts coasting; the speed is clamped to ±5000 and
            // negated.
            if (_canFlick && Math.Abs(_flickVelocity) > 100)
            {
                float vel = _flickVelocity;
                const float max = 5000;
                Velocity = -Math.Max(-max, Math.Min(max, vel));
            }

            _canFlick = false;
        }

        private void HandleSpinnerDelta(float delta)
        {
            // A radius of 150 gives a divisor of 100, so a 100-pixel drag turns the spinner π/4
            // (45°); larger pies turn less per pixel.
            Rotation += (MathHelper.Pi / 4) * delta / (Radius / 1.5f);
        }

        private void SetSelectedSlice()
        {
            // A slice's on-screen angle is the spinner's Rotation plus its own Rotation; the slice
            // closest to SelectedAngle after normalization wins.
            float minDif = MathHelper.TwoPi;
            PieSlice selectedSlice = null;
            for (int i = 0; i < _slices.Count; i++)
            {
                var slice = _slices[i];
                var dif = Math.Abs(MathUtil.NormalizeRotation(Rotation + slice.Rotation - SelectedAngle));
                if (dif < minDif)
                {
                    selectedSlice = slice;
                    minDif = dif;
                }
            }

            // Work happens only when the nearest slice changes, and any running select animation
            // is stopped first so it stops writing Scale.
            if (selectedSlice != null && selectedSlice != SelectedSlice)
            {
                if (_selectAnimation != null) _selectAnimation.Stop();

                // Deselect slice
                const float duration = 0.1f;
                PieSlice deselectSlice = SelectedSlice;
                if (deselectSlice != null)
                {
                    // The previous slice eases back to scale 1 over 0.1 s, and its colors are
                    // swapped back only if it is selectable, undoing the swap made when it was
                    // chosen.
                    Vector2FromToAnimation deselectAnimation = new Vector2FromToAnimation(Screen.ClockManager);
                    deselectAnimation.From = deselectSlice.Scale;
                    deselectAnimation.To = Vector2.One;
                    deselectAnimation.Duration = duration;
                    deselectAnimation.ProgressTransform = ProgressTransforms.Snake;
                    deselectAnimation.Apply = v => deselectSlice.Scale = v;
                    deselectAnimation.Start();

                    // Do the color switch
                    if (deselectSlice.IsSelectable)
                    {
                        var temp = deselectSlice.SelectedColor;
                        deselectSlice.SelectedColor = deselectSlice.Color;
                        deselectSlice.Color = temp;
                    }
                }

                // Select slice
                if (selectedSlice.IsSelectable)
                {
                    // Only animate the selection when the spinner is moving slowly
                    if (Math.Abs(Velocity) < 500)
                    {
                        // Scale-up to 1.1 runs only when |Velocity| is below 500; the color swap
                        // below happens at any speed.
                        _selectAnimation = new Vector2FromToAnimation(Screen.ClockManager);
                        _selectAnimation.From = selectedSlice.Scale;
                        _selectAnimation.To = new Vector2(1.1f);
                        _selectAnimation.Duration = duration;
                        _selectAnimation.ProgressTransform = ProgressTransforms.Snake;
                        _selectAnimation.Apply = v => selectedSlice.Scale = v;
                        _selectAnimation.Start();
                    }

                    // Do the color switch
                    var temp = selectedSlice.Color;
                    selectedSlice.Color = selectedSlice.SelectedColor;
                    selectedSlice.SelectedColor = temp;
                }

                // Update the state
                SelectedSlice = selectedSlice;
            }
        }

        /// <summary>
        /// Set only by SetSelectedSlice, and null until the first selection.
        /// </summary>
        public PieSlice SelectedSlice { get; protected set; }
        /// <summary>
        /// Target angle, in the same units as Rotation, that selection is measured against.
        /// </summary>
        public float SelectedAngle { get; set; }
        public enum SpinnerType
        {
            Right,
            Left
        }

        public Screen Screen { get; protected set; }
        public SpinnerType SpinType { get; set; }
        /// <summary>
        /// Coasting speed; multiplied by seconds it feeds HandleSpinnerDelta just as a drag in
        /// pixels does, so it reads as pixels per second.
        /// </summary>
        public float Velocity { get; set; }
    }
}
