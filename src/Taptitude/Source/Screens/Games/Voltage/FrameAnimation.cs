/*
 * Plays a sequence of sprite frames, each shown for its own duration. Update adds elapsed time and
 * steps forward, carrying leftover time into the next step. A repeating animation wraps to the
 * first step. A one-shot animation stops with Index equal to the step count, which makes
 * IsComplete true and leaves GetFrame returning the last frame.
 */
using MiveNix.Core;
using MiveNix.Graphics;

namespace Taptitude.Source.Screens.Games.Voltage
{
    public class FrameAnimation
    {
        private Step[] Animation;
        private int Index;
        private float timer;

        private bool Repeat;

        public bool IsComplete { get { return Animation == null || Animation.Length == Index; } }

        public FrameAnimation(Step[] animation, bool repeating)
        {
            Animation = animation;
            Repeat = repeating;
        }

        public Frame GetFrame()
        {
            if (Index < Animation.Length)
            {
                return Animation[Index].Frame;
            }
            else
            {
                return Animation[Animation.Length - 1].Frame;
            }
        }

        public Frame Update(GameEngineTime time)
        {
            if (Index < Animation.Length)
            {
                timer += (float)time.ElapsedGameTime.TotalSeconds;

                // One long frame can pass several steps. Example with 0.1 s steps and 0.25 s
                // elapsed: two steps are passed and 0.05 s carries into the third.
                while (Animation[Index].Duration <= timer)
                {
                    timer -= Animation[Index].Duration;
                    Index++;
                    if (Index == Animation.Length)
                    {
                        if (Repeat)
                        {
                            Index = 0;
                        }
                        else
                        {
                            return GetFrame();
                        }
                    }
                }
            }
            return GetFrame();
        }

        public class Step
        {
            public Frame Frame;
            public float Duration;

            public Step(Frame frame, float duration)
            {
                Frame = frame;
                Duration = duration;
            }
        }
    }
}
