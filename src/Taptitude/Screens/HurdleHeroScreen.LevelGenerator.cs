/*
 * Lays out a Hurdle Hero run as a fixed, ordered sequence of track segments produced by one
 * iterator method. Each segment is built by passing a track piece, a hurdle group (null on plain
 * stretches) and loot to CombineTrackParts. SpawnMany, ApplyOscillation, SpawnGapGroup and Concat
 * build the hurdle and loot arguments. Calm dirt, health, stamina and boost stretches alternate
 * with hurdle runs whose counts, phases and splits shift from segment to segment. The yield
 * statements below fix the order, 179 segments in all.
 */
#region Using declarations

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;

#endregion

namespace Taptitude.Screens
{
	public partial class HurdleHeroScreen : RunnerSpriteScreen
	{
		#region Methods

		/// <summary>
		/// Because this is an iterator, calling it runs none of the builders. The Create, Spawn and
		/// Concat calls for a segment happen only when the consumer advances to that segment, and
		/// each new enumerator re-runs the body from the first dirt segment. Segments arrive in the
		/// order of the yield statements, so moving a block changes the level layout.
		/// </summary>
		private IEnumerable<TrackSprite> GetLevelGenerator()
		{
			/* Generator routine for level layout and content. */

			// Dirt.
			for (int n = 0; n < 3; n++)
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// Health.
			for (int n = 0; n < 2; n++)
				yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// Stamina.
			for (int n = 0; n < 2; n++)
				yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// Dirt.
			for (int n = 0; n < 3; n++)
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// Single Oscillator Hurdle.
			for (int n = 0; n < 20; n++)
				yield return CombineTrackParts(CreateBoostTrack(),
					ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 1), 400, 2, n * MathHelper.Pi/20),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f),
					CreateLoot(50, LootType.HighCoins)));

			// Boost.
			for (int n = 0; n < 6; n++)
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// Fiery Hero Boxer Fun level.
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 1), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

			// In this short ramp the bomb count goes 2, 3, 2, with a single super box segment
			// before and after it.
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 1), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

			for (int n = 0; n < 6; n++)
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins));

			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 1), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

			// This ramp is longer than the earlier one: the bomb count climbs 2, 3, 4 and falls
			// back to 3, 2. A super box and two empty boost segments close it.
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 4), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 1), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins));
			yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins));


			// Stamina track with miss-matched Dual Oscillator Hurdle.
			for (int n = 0; n < 5; n++)
				yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// The phase step here is Pi/7 instead of Pi/20. Over 30 segments the phase therefore
			// runs from 0 to 29*Pi/7, about 13.0 radians, which is more than two full turns. The
			// earlier run of 20 ended at 19*Pi/20, just short of half a turn.
			for (int n = 0; n < 30; n++)
				yield return CombineTrackParts(CreateBoostTrack(),
					ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 1), 400, 2, n * MathHelper.Pi/7),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f),
					CreateLoot(50, LootType.HighCoins)));

			// A single empty boost segment separates this oscillating run from the next. The three
			// 30-segment runs share 400 and the Pi/7 phase step and differ only in the third
			// argument, which is 2, 3 and then 4.
			yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// Dual Oscillator Hurdle.
			for (int n = 0; n < 30; n++)
				yield return CombineTrackParts(CreateBoostTrack(),
					ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 1), 400, 3, n * MathHelper.Pi/7),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f),
					CreateLoot(50, LootType.HighCoins)));

			// The same separator comes before the last oscillating run, whose third argument is 4.
			yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins));

			// Triple Oscillator Hurdle.
			for (int n = 0; n < 30; n++)
				yield return CombineTrackParts(CreateBoostTrack(),
					ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 1), 400, 4, n * MathHelper.Pi/7),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f),
					CreateLoot(50, LootType.HighCoins)));

			// This loop makes two identical passes of 6 empty boost segments and then 7 gap
			// groups, adding 26 segments. In every group the box counts on the two sides add up to
			// 6, split 1/5, 2/4, 3/3, 3/3, 3/3, 2/4, 1/5, so each pass mirrors around its middle
			// group.
			for (int n = 0; n < 2; n++)
			{
				for (int m = 0; m < 6; m++)
					yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins));
				// SpawnGapGroup gets the left group (boxes then one bomb), the right group (one
				// bomb then boxes) and 75. Within a pass, only the box counts and the middle
				// group's bomb type change.
				yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 1),
					SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1),
					SpawnMany(CreateBoxHurdle, 5)), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

				yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 2),
					SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1),
					SpawnMany(CreateBoxHurdle, 4)), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

				yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3),
					SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1),
					SpawnMany(CreateBoxHurdle, 3)), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

				// The middle group of each pass uses super bombs on both sides in place of plain
				// bombs and keeps the 3/3 box split.
				yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3),
					SpawnMany(CreateSuperBombHurdle, 1)), Concat(SpawnMany(CreateSuperBombHurdle, 1),
					SpawnMany(CreateBoxHurdle, 3)), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

				yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3),
					SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1),
					SpawnMany(CreateBoxHurdle, 3)), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

				yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 2),
					SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1),
					SpawnMany(CreateBoxHurdle, 4)), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));

				yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 1),
					SpawnMany(CreateBombHurdle, 1)), Concat(SpawnMany(CreateBombHurdle, 1),
					SpawnMany(CreateBoxHurdle, 5)), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
			}

			// Ends the enumeration after the 179th segment; further MoveNext calls return false
			// instead of producing more track.
			yield break;
		}

		#endregion
	}
}
