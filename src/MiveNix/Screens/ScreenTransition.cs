/*
 * Holds the progress and completion state of a screen transition and lets an animation drive it.
 * ScreenManager calls Begin when it adds, removes or replaces a screen with this transition.
 * ScreenTransitionProgressAnimation writes values from 0 to 1 into Progress and, when it finishes,
 * calls Complete, which has the manager settle the finished entries.
 */
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;

namespace MiveNix.Screens
{
    public abstract class ScreenTransition
    {
        private float _progress;

        public ScreenTransition(ScreenManager manager)
        {
            if (manager == null)
                throw new System.ArgumentException("manager");

            ScreenManager = manager;
            // A new transition counts as finished; only Begin marks it as running.
            IsComplete = true;
        }

        protected internal virtual void Begin()
        {
            IsComplete = false;
            Progress = 0;
        }

        public virtual void Complete()
        {
            IsComplete = true;
            // IsComplete must be set before the sweep, because RemoveCompletedTransitions only
            // acts on entries whose transition reports complete: incoming entries become plain
            // Draw entries and outgoing ones are removed and deactivated.
            ScreenManager.RemoveCompletedTransitions();
        }

        public abstract void Draw(Texture2D texture1, Texture2D texture2);

        public virtual float Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        /// <summary>
        /// Gets the normalized progress of this transition taking into account the transitionout flag.
        /// </summary>
        public float EffectiveProgress
        {
            get
            {
                // For example, Progress 0.25 reads as 0.75 when TransitionOut is set, so the same
                // drawing code can play a transition forward or backward.
                if (!TransitionOut)
                    return Progress;
                else
                    return 1.0f - Progress;
            }
        }

        public bool TransitionOut { get; set; }

        public bool IsComplete { get; private set; }

        public ScreenManager ScreenManager { get; private set; }
    }

    public class ScreenTransitionProgressAnimation : FloatFromToAnimation
    {
        private ScreenTransition _transition;

        public ScreenTransitionProgressAnimation(ClockManager manager, ScreenTransition transition, double duration) : base(manager)
        {
            _transition = transition;
            Duration = duration;
            From = 0.0f;
            To = 1.0f;
        }

        protected override void OnApply(float currentValue)
        {
            base.OnApply(currentValue);
            _transition.Progress = currentValue;
        }

        protected override void OnCompleted()
        {
            base.OnCompleted();
            // Reaching the end of the animation is what finishes the transition and hands its
            // entries to the screen manager's sweep.
            this._transition.Complete();
        }
    }
}
