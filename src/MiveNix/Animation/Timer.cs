/*
 * A clock used only for its timing and events. The second constructor sets Duration and subscribes
 * the complete handler before the optional Start, so the handler is in place once the clock runs.
 */
using System;

namespace MiveNix.Animation
{
    public class Timer : Clock
    {
        public Timer(ClockManager manager) : base(manager)
        {
        }

        public Timer(ClockManager manager, float duration, bool autoStart, EventHandler complete)
            : base(manager)
        {
            Duration = duration;
            Complete += complete;

            if (autoStart)
            {
                Start();
            }
        }
    }
}
