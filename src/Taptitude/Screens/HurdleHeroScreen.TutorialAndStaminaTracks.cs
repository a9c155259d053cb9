/*
 * Builds two fixed track sequences for this screen, a tutorial run and a stamina run, as lazy
 * iterators of TrackSprite. Each yielded track is assembled by CombineTrackParts from three
 * things: a ground track, an optional hurdle sequence (null for an empty stretch) and a loot
 * sequence, all made by factory helpers of the partial class. Because the methods use yield
 * return, nothing is built until a caller enumerates. Each new enumeration calls the factories
 * again. The order of the yield statements is the order in which tracks are produced.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	public partial class HurdleHeroScreen : RunnerSpriteScreen
	{
		/// <summary>
		/// Yields 71 tracks in all. The first 6 are dirt tracks and every track from the seventh on
		/// is a boost track. The first 11 have no hurdles, and after them groups of hurdled tracks
		/// sized 2, 2, 3, 4, 4 and 5 alternate with hurdle-free stretches of 5, 5, 10, 10 and 10.
		/// </summary>
		private IEnumerable<TrackSprite> CreateTutorialTracks()
		{
			// Only these first six use the dirt ground. The counts are fixed, so adding or
			// removing a yield shifts where every later hurdle appears in the run.
			for (int i = 0; i < 6; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins, 0));
			}

			for (int i = 0; i < 5; i++)
			{
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.LowCoins, 0));
			}

			// This is the first hurdled track: one super bomb hurdle from the
			// CreateSuperBombHurdle factory, with loot that joins a LowCoins entry and a HighCoins
			// entry through Concat.
			yield return CombineTrackParts(
				CreateBoostTrack(),
				SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
				Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
				CreateBoostTrack(),
				SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
				Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			// Passing null as the hurdle argument gives a stretch with no hurdles between the
			// hurdled groups.
			for (int i = 0; i < 5; i++)
			{
				yield return CombineTrackParts(
					CreateBoostTrack(),
					null,
					CreateLoot(0, LootType.LowCoins, 0));
			}

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			// The plain bomb hurdle factory appears here for the first time, with three of them on
			// one track.
			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateBombHurdle, 3),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			for (int i = 0; i < 5; i++)
			{
				yield return CombineTrackParts(
					CreateBoostTrack(),
					null,
					CreateLoot(0, LootType.LowCoins, 0));
			}

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			// Here the LowCoins entry is replaced by one AdjustedLoot of LootType.None with the
			// vector (-200, -200). The lambda creates a new AdjustedLoot each time SpawnMany
			// invokes it. The same swap appears later with (-200, 0) and (0, -200).
			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(SpawnMany<Loot>(() => new AdjustedLoot(LootType.None, new Vector2(-200, -200)), 1),
						CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateBombHurdle, 3),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			for (int i = 0; i < 10; i++)
			{
				yield return CombineTrackParts(
					CreateBoostTrack(),
					null,
					CreateLoot(0, LootType.LowCoins, 0));
			}

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateBombHurdle, 2),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateBombHurdle, 2),
					Concat(SpawnMany<Loot>(() => new AdjustedLoot(LootType.None, new Vector2(-200, 0)), 1),
						CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(SpawnMany<Loot>(() => new AdjustedLoot(LootType.None, new Vector2(0, -200)), 1),
						CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			for (int i = 0; i < 10; i++)
			{
				yield return CombineTrackParts(
					CreateBoostTrack(),
					null,
					CreateLoot(0, LootType.LowCoins, 0));
			}

			// From here on, the groups mix one and two super bomb hurdles per track.
			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 2),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 2),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			for (int i = 0; i < 10; i++)
			{
				yield return CombineTrackParts(
					CreateBoostTrack(),
					null,
					CreateLoot(0, LootType.LowCoins, 0));
			}

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 2),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			// The last group reaches three super bomb hurdles, counting 1, 2, 3, 2, 1 across its
			// five tracks. The sequence ends after its fifth track.
			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 3),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 2),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(
					CreateBoostTrack(),
					SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1),
					Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));
		}

		/// <summary>
		/// Yields 50 tracks. All are on dirt ground except two health and two stamina tracks near
		/// the start. Every track carries MediumCoins loot, and the hurdled tracks add a HighCoins
		/// entry.
		/// </summary>
		private IEnumerable<TrackSprite> CreateStaminaTracks()
		{
			// The opening ten tracks have no hurdles: 3 dirt, 2 health, 2 stamina and 3 dirt.
			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(
					CreateDirtTrack(), 
					null,
					CreateLoot(0, LootType.MediumCoins, 0));
			}

			for (int i = 0; i < 2; i++)
			{
				yield return CombineTrackParts(
					CreateHealthTrack(), 
					null,
					CreateLoot(0, LootType.MediumCoins, 0));
			}

			for (int i = 0; i < 2; i++)
			{
				yield return CombineTrackParts(
					CreateStaminaTrack(), 
					null,
					CreateLoot(0, LootType.MediumCoins, 0));
			}

			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(
					CreateDirtTrack(), 
					null,
					CreateLoot(0, LootType.MediumCoins, 0));
			}

			// Each of six passes yields four tracks, two gap-group tracks and then two oscillating
			// tracks, for 24 tracks in this block.
			for (int i = 0; i < 6; i++)
			{
				// SpawnGapGroup receives two hurdle sequences and 75f. The first sequence is one
				// box hurdle then one super bomb; the second is one super bomb then five box
				// hurdles.
				yield return CombineTrackParts(
					CreateDirtTrack(),
					SpawnGapGroup(
						Concat(SpawnMany<HurdleSprite>(CreateBoxHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)),
						Concat(SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1), SpawnMany<HurdleSprite>(CreateBoxHurdle, 5)),
						75f),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

				yield return CombineTrackParts(
					CreateDirtTrack(),
					SpawnGapGroup(
						Concat(SpawnMany<HurdleSprite>(CreateBoxHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)),
						Concat(SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1), SpawnMany<HurdleSprite>(CreateBoxHurdle, 5)),
						75f),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

				// This inner loop repeats the oscillating track twice in each pass.
				for (int j = 0; j < 2; j++)
				{
					// ApplyOscillation wraps a bomb, super bomb, bomb sequence with 300f, 0.5f and
					// a last argument of 0.2f * i. That argument depends on i, not j, so both
					// tracks in a pass get the same value, which runs 0, 0.2, 0.4 and on up to 1.0
					// over the six passes.
					yield return CombineTrackParts(
						CreateDirtTrack(),
						ApplyOscillation(
							Concat(Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), 300f, 0.5f, 0.2f * i),
						Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
				}
			}

			// Three hurdle-free dirt tracks separate the two hurdled blocks.
			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(
					CreateDirtTrack(),
					null,
					CreateLoot(0, LootType.MediumCoins, 0));
			}

			// Six passes of two tracks each, for 12 tracks. Compared with the previous block, the
			// gap group puts two box hurdles before its first super bomb and four after its
			// second. The oscillation passes 1f where the earlier block passed 0.5f.
			for (int i = 0; i < 6; i++)
			{
				yield return CombineTrackParts(
					CreateDirtTrack(),
					SpawnGapGroup(
						Concat(SpawnMany<HurdleSprite>(CreateBoxHurdle, 2), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)),
						Concat(SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1), SpawnMany<HurdleSprite>(CreateBoxHurdle, 4)),
						75f),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

				// The last argument follows the same rule as before, 0.2f * i, so pass i = 5 gives
				// 1.0.
				yield return CombineTrackParts(
					CreateDirtTrack(),
					ApplyOscillation(
						Concat(Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), 300f, 1f, 0.2f * i),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
			}

			// One more gap-group track, built the same way as the first track of each pass above,
			// closes the sequence.
			yield return CombineTrackParts(
					CreateDirtTrack(),
					SpawnGapGroup(
						Concat(SpawnMany<HurdleSprite>(CreateBoxHurdle, 2), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)),
						Concat(SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1), SpawnMany<HurdleSprite>(CreateBoxHurdle, 4)),
						75f),
					Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
		}
	}
}
