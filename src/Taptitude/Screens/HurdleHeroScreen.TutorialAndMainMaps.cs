/*
 * Builds two fixed track sequences for this screen as lazy iterators, one for the tutorial and one
 * for the main run. Each step yields one TrackSprite that CombineTrackParts assembles from three
 * things: a track from a factory (dirt, boost or stamina), an optional sequence of hurdles, and a
 * loot sequence. Because both methods use yield return, nothing is created until a consumer asks
 * for the next element. Each new enumeration runs the factories again from the start. The order of
 * the yields is the order of tracks in the run.
 */
using System.Collections.Generic;
using MiveNix;
using MiveNix.Graphics;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	public partial class HurdleHeroScreen: RunnerSpriteScreen
	{
		/// <summary>
		/// Yields 126 tracks in a fixed order. Quiet stretches of boost tracks carrying only loot
		/// alternate with hurdle stretches that ramp up and down. Stopping the enumeration early
		/// leaves the remaining tracks uncreated.
		/// </summary>
		private IEnumerable<TrackSprite> generate_tutorial_map()
		{
			// The run opens with six dirt tracks, the only dirt in this method. Everything after
			// it is boost track.
			for (int track = 0; track < 6; track++) {
				yield return CombineTrackParts (CreateDirtTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
			}

			// These five boost tracks pass null in the second slot, the one that takes hurdle
			// sequences elsewhere, so they add loot but no hurdles.
			for (int track = 0; track < 5; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
			}

			// First hurdle ramp: five tracks with a super bomb count of 2, 3, 4, 5 and 6. Each
			// hurdle track joins two loot calls, (0, 0.75f) and (50, 0.2f), while plain tracks use
			// only (0, 0.2f).
			yield return CombineTrackParts (CreateBoostTrack (), SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 2), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 3), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 4), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 5), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 6), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
					
			// Eight hurdle-free tracks separate the first ramp from the second.
			for (int track = 0; track < 8; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
			}

			// Second ramp: super bombs rise from 2 to 7 over six tracks, and each track also adds
			// a constant two star hurdles via Concat.
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 2), SpawnMany<HurdleSprite> (CreateStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 3), SpawnMany<HurdleSprite> (CreateStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 4), SpawnMany<HurdleSprite> (CreateStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 5), SpawnMany<HurdleSprite> (CreateStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 6), SpawnMany<HurdleSprite> (CreateStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 7), SpawnMany<HurdleSprite> (CreateStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));

			// Eight more hurdle-free tracks come before the long repeated block.
			for (int track = 0; track < 8; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f));
			}

			// Thirty identical tracks, each with two super bombs and one super star, the first use
			// of the super star factory in this method.
			for (int track = 0; track < 30; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 2), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			}

			// Eight hurdle-free tracks lead into the rise-and-fall section.
			for (int track = 0; track < 8; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f));
			}

			// Nine tracks form a peak. Bombs go 2, 3, 4, then 5, 6, 5, then 4, 3, 2. The first and
			// last three pair the bombs with one star, and the middle three pair them with two
			// super stars.
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 2), SpawnMany<HurdleSprite> (CreateStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 3), SpawnMany<HurdleSprite> (CreateStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 4), SpawnMany<HurdleSprite> (CreateStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			// The middle of the peak switches the second sequence to CreateSuperStarHurdle with
			// count 2.
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 5), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 6), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 5), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 2)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			// On the way down, the second sequence returns to CreateStarHurdle with count 1,
			// mirroring the way up.
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 4), SpawnMany<HurdleSprite> (CreateStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 3), SpawnMany<HurdleSprite> (CreateStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 2), SpawnMany<HurdleSprite> (CreateStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));

			// Eight hurdle-free tracks separate the peak from the final repeated block.
			for (int track = 0; track < 8; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f));
			}

			// Thirty tracks, the same as the earlier block of two super bombs plus one super star.
			for (int track = 0; track < 30; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 2), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 1)), Concat (CreateLoot (0, LootType.HighCoins, 0.75f), CreateLoot (50, LootType.HighCoins, 0.2f)));
			}

			// Three plain tracks close the tutorial, so it ends on loot-only boost tracks.
			for (int track = 0; track < 3; track++) {
				yield return CombineTrackParts (CreateBoostTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f));
			}
		}

		/// <summary>
		/// Yields 138 tracks. The count works out as 10 opening tracks, 26 from the first repeat
		/// pair, 46 from the second and 56 from the third. Unlike the tutorial, hurdle tracks here
		/// carry only the single (0, 0.2f) loot call.
		/// </summary>
		private IEnumerable<TrackSprite> generate_map()
		{
			// The opening runs 3 dirt, 4 stamina and 3 dirt tracks, all without hurdles. This is
			// the only use of CreateStaminaTrack in the file.
			for (int track = 0; track < 3; track++) {
				yield return CombineTrackParts (CreateDirtTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
			}

			// These four stamina tracks make up the middle of the hurdle-free opening.
			for (int track = 0; track < 4; track++) {
				yield return CombineTrackParts (CreateStaminaTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
			}

			for (int track = 0; track < 3; track++) {
				yield return CombineTrackParts (CreateDirtTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
			}

			// Runs twice, giving 10 hurdle tracks plus 3 dirt tracks each time, 26 tracks in all.
			// Each hurdle track has three super bombs and two super stars.
			for (int repeat = 0; repeat < 2; repeat++) {				
				for (int track = 0; track < 10; track++) {
					yield return CombineTrackParts (
						CreateBoostTrack (), 
						Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 3), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 2)),
						CreateLoot (0, LootType.HighCoins, 0.2f));
				}

				for (int track = 0; track < 3; track++) {
					yield return CombineTrackParts (CreateDirtTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
				}	
			}

			// Runs twice at 23 tracks per pass: 10 dense tracks, 10 light tracks, then 3 dirt
			// tracks.
			for (int repeat = 0; repeat < 2; repeat++) {				
				for (int track = 0; track < 10; track++) {
					yield return CombineTrackParts (
						CreateBoostTrack (), 
						Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 3), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 2)),
						CreateLoot (0, LootType.HighCoins, 0.2f));
				}

				// The lighter half has one super bomb and one super star per track, easing off
				// after the dense ten.
				for (int track = 0; track < 10; track++) {
					yield return CombineTrackParts (
						CreateBoostTrack (), 
						Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 1), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 1)),
						CreateLoot (0, LootType.HighCoins, 0.2f));
				}

				for (int track = 0; track < 3; track++) {
					yield return CombineTrackParts (CreateDirtTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
				}	
			}

			// Runs twice at 28 tracks per pass: 5 hurdle-free boost tracks, 20 dense hurdle
			// tracks, then 3 dirt tracks.
			for (int repeat = 0; repeat < 2; repeat++) {				
				for (int track = 0; track < 5; track++) {
					yield return CombineTrackParts (CreateBoostTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
				}

				// The longest dense stretch, 20 tracks at three super bombs and two super stars
				// each.
				for (int track = 0; track < 20; track++) {
					yield return CombineTrackParts (
						CreateBoostTrack (), 
						Concat (SpawnMany<HurdleSprite> (CreateSuperBombHurdle, 3), SpawnMany<HurdleSprite> (CreateSuperStarHurdle, 2)),
						CreateLoot (0, LootType.HighCoins, 0.2f));
				}

				// Each pass ends on three dirt tracks, so the main map finishes on dirt with no
				// hurdles.
				for (int track = 0; track < 3; track++) {
					yield return CombineTrackParts (CreateDirtTrack (), null, CreateLoot (0, LootType.HighCoins, 0.2f)); 
				}	
			}
		}
	}
}
