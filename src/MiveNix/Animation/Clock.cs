using System;

namespace MiveNix.Animation
{
    /// <summary>
    /// A clock runs for Duration seconds of game time once it is started and BeginOffset has
    /// passed, then repeats RepeatCount more times; with AutoReverse each run goes forward and
    /// back. Started clocks live in their ClockManager, which advances them every frame.
    /// </summary>
    public abstract class Clock
    {
        public Clock(ClockManager manager)
        {
            Manager = manager;
            State = ClockState.Stopped;
        }

        #region Events

        public event EventHandler Begin;
        public event EventHandler Complete;
        public event EventHandler Looped;
        public event EventHandler Reversed;

        #endregion

        #region Methods

        /// <summary>
        /// A paused clock goes on from where it was; otherwise the clock starts from the beginning.
        /// Returns the clock, so a handler can be attached in the same expression.
        /// </summary>
        public Clock Start()
        {
            if (State != ClockState.Paused)
                Reset();
            State = ClockState.Playing;
            if (Manager != null && !Manager.Clocks.Contains(this))
                Manager.Clocks.Add(this);
            return this;
        }

        /// <summary>
        /// Stops the clock where it is without raising Complete.
        /// </summary>
        public void Stop()
        {
            State = ClockState.Stopped;
            if (Manager != null)
                Manager.Clocks.Remove(this);
        }

        public void Pause()
        {
            if (State == ClockState.Playing)
                State = ClockState.Paused;
        }

        /// <summary>
        /// Goes back to the first run's start and applies it, keeping the state.
        /// </summary>
        public void SkipToBegin()
        {
            Reset();
            Progress = 0.0f;
            OnTicked(Progress);
        }

        private void Reset()
        {
            _time = -BeginOffset;
            _iteration = 0;
            _begun = false;
            _reversed = false;
        }

        public void Update(double elapsedSeconds)
        {
            if (State != ClockState.Playing)
                return;

            _time += elapsedSeconds;
            if (_time < 0)
                return;

            if (!_begun)
            {
                _begun = true;
                OnBegin();
            }

            while (true)
            {
                if (AutoReverse && !_reversed && _time >= Duration)
                {
                    _reversed = true;
                    OnReversed();
                }

                double span = AutoReverse ? 2 * Duration : Duration;
                if (_time < span)
                    break;

                if (_iteration < RepeatCount && span > 0)
                {
                    _time -= span;
                    _iteration++;
                    _reversed = false;
                    OnLooped();
                    continue;
                }

                Progress = AutoReverse ? 0.0f : 1.0f;
                OnTicked(Progress);
                Stop();
                OnCompleted();
                return;
            }

            if (_time > Duration)
                Progress = (float)(1 - (_time - Duration) / Duration);
            else
                Progress = (float)(_time / Duration);
            OnTicked(Progress);
        }

        protected virtual void OnTicked(float progress)
        {
        }

        protected virtual void OnBegin()
        {
            if (Begin != null)
                Begin(this, EventArgs.Empty);
        }

        protected virtual void OnCompleted()
        {
            if (Complete != null)
                Complete(this, EventArgs.Empty);
        }

        protected virtual void OnLooped()
        {
            if (Looped != null)
                Looped(this, EventArgs.Empty);
        }

        protected virtual void OnReversed()
        {
            if (Reversed != null)
                Reversed(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        public ClockManager Manager { get; private set; }

        /// <summary>Seconds of one run in one direction.</summary>
        public double Duration { get; set; }

        /// <summary>Seconds between Start and the first tick.</summary>
        public double BeginOffset { get; set; }

        /// <summary>Runs after the first; int.MaxValue repeats for ever.</summary>
        public int RepeatCount { get; set; }

        public bool AutoReverse { get; set; }

        public ClockState State { get; private set; }

        /// <summary>Where the current run stands, from 0 to 1.</summary>
        public float Progress { get; private set; }

        #endregion

        #region Fields

        private double _time;
        private int _iteration;
        private bool _begun;
        private bool _reversed;

        #endregion
    }
}
