/*
 * Base for animations that blend between a From and a To value. GetCurrentValue uses the
 * Interpolate delegate when one is set and otherwise the subclass Lerp. Both receive the progress
 * that Animation has already run through ProgressTransform.
 */
using System;

namespace MiveNix.Animation
{
    public abstract class FromToAnimation<T> : Animation<T>
    {
        #region Constructors

        public FromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override T GetCurrentValue(float progress)
        {
            var func = Interpolate;
            if (func != null)
                return func(_from, _to, progress);
            return Lerp(_from, _to, progress);
        }

        protected abstract T Lerp(T from, T to, float progress);
        #endregion

        #region Properties

        /// <summary>
        /// While non-null, this delegate replaces Lerp entirely and receives From, To and progress
        /// in that order.
        /// </summary>
        public Func<T, T, float, T> Interpolate { get; set; }

        public T From
        {
            get { return _from; }
            set { _from = value; }
        }

        public T To
        {
            get { return _to; }
            set { _to = value; }
        }

        #endregion

        #region Fields

        private T _from;
        private T _to;

        #endregion
    }
}
