/*
 * Turns a clock's tick progress into a typed value: each tick runs the optional progress
 * transform, asks the subclass for the value at that progress, stores it in CurrentValue and
 * passes it to OnApply.
 */
using System;

namespace MiveNix.Animation
{
    public abstract class Animation<T> : Clock
    {
        public Animation(ClockManager manager)
            : base(manager)
        {
        }

        protected override void OnTicked(float progress)
        {
            // The delegate is read once into a local, so the null check and the call see the same
            // delegate.
            var transform = ProgressTransform;
            if (transform != null)
                progress = transform(progress);
            CurrentValue = GetCurrentValue(progress);
            // CurrentValue is set first, so an OnApply override and the Apply callback both read
            // the value just computed.
            OnApply(CurrentValue);
        }

        protected abstract T GetCurrentValue(float progress);

        protected virtual void OnApply(T currentValue)
        {
            var apply = Apply;
            if (apply != null)
                apply(currentValue);
        }

        public Func<float, float> ProgressTransform { get; set; }
        public Action<T> Apply { get; set; }

        public T CurrentValue { get; private set; }
    }
}
