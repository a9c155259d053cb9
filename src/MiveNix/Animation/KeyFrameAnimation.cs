/*
 * Produces a value from a list of key frames placed at time fractions, and raises the Begin,
 * Complete and Looped events from the matching clock hooks. GetCurrentValue holds the first
 * frame's value before its fraction and the last frame's value from its fraction on. Otherwise it
 * finds the first frame whose fraction exceeds progress and rescales progress into the span
 * between that frame and its predecessor. It then hands both values to the subclass Lerp.
 * Meaningful results need KeyFrames ordered by ascending TimeFraction.
 */
using System;
using System.Collections.Generic;

namespace MiveNix.Animation
{
    public abstract class KeyFrameAnimation<T> : Animation<T>
    {
        #region Constructors

        public KeyFrameAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Each event is raised before the base hook runs.
        /// </summary>
        public event EventHandler Begin; 
        public event EventHandler Complete; 
        public event EventHandler Looped; 

        #endregion

        #region Methods

        /// <summary>
        /// Progress arrives already transformed, so a transform that overshoots past 1 just holds
        /// the last frame's value.
        /// </summary>
        protected override T GetCurrentValue(float progress)
        {
            // We don´t have any value in keyFrames
            if (KeyFrames == null || KeyFrames.Count == 0)
                return default(T);

            // First keyFrame has not been reached
            if (KeyFrames[0].TimeFraction > progress)
                return KeyFrames[0].Value;

            // Last keyframe has been riched
            if (KeyFrames[KeyFrames.Count - 1].TimeFraction <= progress)
                return KeyFrames[KeyFrames.Count - 1].Value;

            // These defaults are always overwritten: reaching the loop means the last frame's
            // fraction exceeds progress, so some index is found.
            var start = default(T);
            var end = default(T);
            // Starts at 1 because each step pairs a frame with its predecessor; a single frame is
            // handled by the two early returns.
            for (int i = 1, c = KeyFrames.Count; i < c; i++)
            {
                // Compare current keyFrame with keyFrame at previous index
                if (KeyFrames[i].TimeFraction > progress)
                {
                    // next keyframe
                    end = KeyFrames[i].Value;
                    // The predecessor's fraction is at most progress and this frame's exceeds it,
                    // so the span below is positive. For example, frames at 0.2 and 0.6 turn
                    // progress 0.5 into (0.5 - 0.2) / (0.6 - 0.2) = 0.75.
                    start = KeyFrames[i - 1].Value;

                    // Convert progress from (keyFrame[i-1].timeFraction; keyFrame[i].timeFraction)  to  (0, 1)
                    progress =
                        (progress - KeyFrames[i - 1].TimeFraction)
                        /
                        (KeyFrames[i].TimeFraction - KeyFrames[i - 1].TimeFraction);
                    break;
                }
            }

            return Lerp(start, end, progress);
        }

        protected override void OnBegin()
        {
            if (Begin != null)
                Begin(this, EventArgs.Empty);
            base.OnBegin();
        }

        protected override void OnCompleted()
        {
            if (Complete != null)
                Complete(this, EventArgs.Empty);
            base.OnCompleted();
        }

        protected override void OnLooped()
        {
            if (Looped != null)
                Looped(this, EventArgs.Empty);
            base.OnLooped();
        }

        protected abstract T Lerp(T from, T to, float progress);
        #endregion

        #region Properties

        public IList<KeyFrame<T>> KeyFrames { get; set; }

        #endregion
    }

    /// <summary>
    /// Pairs a value with the fraction at which it is reached. Because it is a struct, an element
    /// read through the IList indexer is a copy, so replace whole entries instead of editing fields
    /// in place.
    /// </summary>
    public struct KeyFrame<T>
    {
        #region Constructors

        public KeyFrame(T value, float timeFraction)
        {
            Value = value;
            TimeFraction = timeFraction;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Value in this keyFrame
        /// </summary>
        public T Value;

        /// <summary>
        /// Time fraction at which does the value is applied: Interval (0, 1)
        /// </summary>
        public float TimeFraction;

        #endregion
    }
}
