/*
 * Builds one fixed course as a lazy sequence of 85 track segments, each made by CombineTrackParts
 * from a track, an optional hurdle set and a loot set. The order is written out by hand: coin
 * stretches, health and boost tracks, oscillating mixed bomb rows, rising and falling super bomb
 * waves, loot rows alternating with bomb rows, and a closing oscillating run. Because Generate is
 * an iterator, a segment is built only when the consumer asks for it, and each new enumeration
 * starts again from the first segment.
 */
using System;
using System.Collections.Generic;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen
    {
        /// <summary>
        /// Nothing here is random, so adding or removing a yield changes the course length and
        /// layout for every run.
        /// </summary>
        public IEnumerable<TrackSprite> Generate()
        {
			for(int i = 0; i < 3; i++)
            {  
				// Three opening dirt segments pass null for hurdles and carry only medium coins.
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
			}

			// All health pickours
			for(int i = 0; i < 2; i++)
            {
				yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
			}

            // Three more hurdle-free segments come between the health tracks and the first bomb
            // rows.
            for(int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

			// The loop index only feeds the oscillation phase, so these ten rows differ only in
			// that value.
			for(int i = 0; i < 10; i++)
            {
				// Nested Concat calls join one bomb hurdle, two super bomb hurdles and one more
				// bomb hurdle, and ApplyOscillation gets them with 120, 1.2f and a phase. Even i
				// uses i·π/3 and odd i uses i·π/2, so i=0 gives 0, i=1 gives π/2, i=2 gives 2π/3
				// and i=3 gives 3π/2.
				yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(
                    this.Concat(this.Concat(SpawnMany(CreateBombHurdle, 1),
                        SpawnMany(CreateSuperBombHurdle, 2)),
                        SpawnMany(CreateBombHurdle, 1)), 120, 1.2f, i % 2 == 0 ? i * (float)Math.PI / 3 : i * (float)Math.PI / 2),
                    this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));
            }

			// Three boost segments with coins sit between the oscillating rows and the first super
			// bomb wave.
			for(int i = 0; i < 3; i++)
            {
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
			}

			// Super bomb counts run 2, 3, 4, 3, 2 over five segments, and each segment has the
			// same medium and high coin loot pair.
			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 2),
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 3),
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 4),
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 3),
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 2),
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

            // Three hurdle-free dirt segments follow the wave.
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

			// Each of the six passes yields two segments, one with three first loot rows and one
			// with four super bombs, for twelve in all.
			for(int i = 0; i < 6; i++)
            {
				yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(CreateFirstLootRow, 3));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 4), 
				                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));
            }

			// Four boost segments come before a taller wave.
			for(int i = 0; i < 4; i++)
            {
				yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
			}

			// This wave peaks at five super bombs, running 2, 3, 4, 5, 4, 3, 2 over seven
			// segments.
			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 2), 
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 3), 
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 4), 
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 5), 
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 4), 
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 3), 
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

			yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 2), 
			                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));

            // Three more hurdle-free segments follow the second wave.
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

			// Each of the six passes yields three segments, eighteen in all: three second loot
			// rows, then two segments of six bomb hurdles.
			for(int i = 0; i < 6; i++)
            {
				yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(CreateSecondLootRow, 3));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 6), 
				                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 6), 
				                        this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));
            }

            // Two hurdle-free segments come before the final run.
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

			// This loop repeats the earlier oscillating rows with the same phases for i from 0 to
			// 9.
			for(int i = 0; i < 10; i++)
            {
				yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(
                    this.Concat(this.Concat(SpawnMany(CreateBombHurdle, 1),
                        SpawnMany(CreateSuperBombHurdle, 2)),
                        SpawnMany(CreateBombHurdle, 1)), 120, 1.2f, i % 2 == 0 ? i * (float)Math.PI / 3 : i * (float)Math.PI / 2),
                    this.Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0)));
            }
        }
    }
}
