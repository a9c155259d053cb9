/*
 * Tracks health. Current is capped at Maximum, changing Maximum keeps the same fill ratio, and the
 * entity counts as dead at zero or below.
 */
using XnaEngine.Components;

namespace MoonMiner.Components
{
	/// <summary>
	/// A health component
	/// </summary>
	internal class Health : Component
	{
		float current;
		public float Current
		{
			get
			{
				return current;
			}

			set
			{
				current = value;

				if (current > Maximum)
					current = Maximum;
			}
		}

		float max;
		public float Maximum
		{
			get
			{
				return max;
			}

			set
			{
				float ratio = Percent;
				max = value;
				Current = ratio * max;
			}
		}

		public bool IsDead
		{
			get { return Current <= 0.0f; }
		}

		public float Percent
		{
			get { return Current / Maximum; }
		}

		public Health()
		{
			// Percent is 0/0 here, so Current is NaN until the next line sets it to 10.
			Maximum = 10.0f;
			Current = 10.0f;
		}
	}
}
