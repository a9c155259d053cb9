/*
 * Checks ClockManager-driven clocks by stepping the manager with fixed-size frames and asserting
 * on events, values and state after each step. Timers loop and complete, animations auto-reverse,
 * honour a begin offset and pause, and reshape progress through a transform.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Core;
using Xunit;

namespace Tests.Engine
{
    public class ClockTests
    {
        private static void Advance(ClockManager manager, double seconds, int frames)
        {
            // Each frame passes the same elapsed time, so n frames of s seconds add n times s to
            // every playing clock.
            var time = new GameEngineTime { ElapsedGameTime = TimeSpan.FromSeconds(seconds) };
            for (int i = 0; i < frames; i++)
                manager.Update(time);
        }

        [Fact]
        public void TimerRepeatsThenCompletesAndLeavesItsManager()
        {
            var manager = new ClockManager(null);
            int looped = 0, completed = 0;
            var timer = new Timer(manager, 1.0f, false, (s, e) => completed++) { RepeatCount = 2 };
            timer.Looped += (s, e) => looped++;
            timer.Start();

            // Five half-second frames reach 2.5 s: loops at 1 s and 2 s, so with RepeatCount 2 the
            // timer is still playing.
            Advance(manager, 0.5, 5);
            Assert.Equal(2, looped);
            Assert.Equal(0, completed);
            Assert.Equal(ClockState.Playing, timer.State);

            // The sixth frame reaches 3 s, where the asserts expect completion, the Stopped state
            // and removal from the manager's clock list.
            Advance(manager, 0.5, 1);
            Assert.Equal(1, completed);
            Assert.Equal(ClockState.Stopped, timer.State);
            Assert.Empty(manager.Clocks);
        }

        [Fact]
        public void AutoReverseGoesThereAndBackAndRaisesReversedOnce()
        {
            var manager = new ClockManager(null);
            var values = new List<float>();
            int reversed = 0;
            var animation = new FloatFromToAnimation(manager) { From = 0, To = 10, Duration = 1, AutoReverse = true, Apply = values.Add };
            animation.Reversed += (s, e) => reversed++;
            animation.Start();

            // At 0.5 s the value is halfway up, 5; at 1.5 s it is halfway back down, 10 minus 5,
            // again 5.
            Advance(manager, 0.5, 1);
            Assert.Equal(5f, values[values.Count - 1], 3);
            Advance(manager, 1.0, 1);
            Assert.Equal(5f, values[values.Count - 1], 3);
            Assert.Equal(1, reversed);
            // At 2.5 s the run would overshoot by half a second, yet the value is expected at
            // exactly 0 and the clock stopped.
            Advance(manager, 1.0, 1);
            Assert.Equal(0f, values[values.Count - 1], 3);
            Assert.Equal(ClockState.Stopped, animation.State);
        }

        [Fact]
        public void BeginOffsetDelaysTheFirstTickAndPauseHoldsTheClock()
        {
            var manager = new ClockManager(null);
            var values = new List<float>();
            var animation = new FloatFromToAnimation(manager) { From = 0, To = 1, Duration = 1, BeginOffset = 0.5, Apply = values.Add };
            animation.Start();

            // The 0.5 s offset absorbs the first 0.25 s, so Apply is never called; at 0.75 s the
            // clock is 0.25 s in, value 0.25.
            Advance(manager, 0.25, 1);
            Assert.Empty(values);
            Advance(manager, 0.5, 1);
            Assert.Equal(0.25f, values[values.Count - 1], 3);

            animation.Pause();
            // A whole second passes while paused and Progress stays at 0.25; Start resumes from
            // there rather than restarting.
            Advance(manager, 0.25, 4);
            Assert.Equal(0.25f, animation.Progress, 3);

            animation.Start();
            Advance(manager, 0.25, 1);
            Assert.Equal(0.5f, animation.Progress, 3);
        }

        [Fact]
        public void ProgressTransformReshapesTheValueUntilComplete()
        {
            var manager = new ClockManager(null);
            bool completed = false;
            var animation = new Vector2FromToAnimation(manager)
            {
                From = Vector2.Zero,
                To = new Vector2(8, 0),
                Duration = 1,
                ProgressTransform = p => p * p,
            };
            animation.Complete += (s, e) => completed = true;
            animation.Start();

            // Halfway, the transform turns 0.5 into 0.25, and 0.25 of the way to 8 gives X = 2.
            Advance(manager, 0.5, 1);
            Assert.Equal(2f, animation.CurrentValue.X, 3);
            Advance(manager, 0.5, 1);
            Assert.True(completed);
            Assert.Equal(8f, animation.CurrentValue.X, 3);
        }
    }
}
