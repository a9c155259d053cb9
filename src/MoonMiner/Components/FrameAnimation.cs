/*
 * Plays a sequence of frames, each held for its own duration. Update adds elapsed time and moves
 * past every step whose duration is used up. It wraps to the first step when Repeat is set and
 * otherwise stays on the last frame, which GetFrame returns.
 */
using System;
using MiveNix.Graphics;

namespace MoonMiner.Components
{
	public class FrameAnimation
	{
		FrameAnimation.Step[] Animation;
		int Index;
		float timer;
		bool Repeat;

		public void Reset()
		{
			timer = 0;
			Index = 0;
		}

		public bool IsComplete
		{
			get { return Animation == null || Animation.Length == Index; }
		}

		public FrameAnimation(Step[] animation, bool repeating)
		{
			Animation = animation;
			Repeat = repeating;
		}

		public Frame GetFrame()
		{
			if (Index < Animation.Length)
				return Animation[Index].Frame;

			return Animation[Animation.Length - 1].Frame;
		}

		public Frame Update(float elapsed)
		{
			if (Index < Animation.Length)
			{
				timer += elapsed;

				// A loop rather than an if, so one large elapsed value can skip several steps,
				// with leftover time carried into the next step.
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
							return GetFrame();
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
