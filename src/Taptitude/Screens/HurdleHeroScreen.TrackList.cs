/*
 * Builds the screen's fixed, scripted course as a lazily produced sequence of 105 track segments.
 * Each segment comes from CombineTrackParts, given a ground piece, a hurdle set (or null) and
 * loot. Because TrackList is an iterator, each segment's Create calls run only when the consumer
 * asks for that segment. Enumerating a new TrackList() call runs the script again from the start,
 * and the Create methods are called again. The course opens with hurdle-free pieces, then
 * alternates hurdle waves with plain dirt rests that carry only high coins. It simply ends after
 * the last block, with no looping or randomness.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Core;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        #region Track Generation

        /// <summary>
        /// Produces the segments in strictly the order written. Every segment pairs exactly one
        /// ground piece with loot whose first argument is 0. Segments that pass null in the middle
        /// position get no hurdle set.
        /// </summary>
        private IEnumerable<TrackSprite> TrackList()
        {
            // Opening stretch of 10 hurdle-free segments: 3 dirt, 2 health, 2 stamina, then 3 more
            // dirt.
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
            }

            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
            }

            for (int i = 0; i < 2; i++)
            {
                // The stamina pieces are the only opening segments whose loot takes 0.25f rather
                // than 0 as its last argument.
                yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0, LootType.HighCoins, 0.25f));
            }

            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
            }

            // Each of the 3 passes yields three identical waves of 2 super bomb hurdles plus 1
            // star hurdle. Their loot joins medium and high coins. The waves are followed by the 2
            // rests below, giving 5 segments per pass and 15 in all (segments 11 to 25).
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

                for (int j = 0; j < 2; j++)
                {
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
                }
            }

            // Same pattern with 3 bombs per wave and a single rest per pass: 3 × (3 + 1) = 12
            // segments, ending at segment 37.
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

                for (int j = 0; j < 1; j++)
                {
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
                }
            }

            // Two plain rests separate the bomb waves from the gap-group section (segments 38 and
            // 39).
            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
            }

            // Each pass yields 4 gap segments, 3 rests, 4 gap segments and 3 rests, which is 14.
            // The first pass adds 11 more, so the section holds 14 + 14 + 11 = 39 segments. In
            // every gap group here the super box counts on the two sides add to 6 (1+5, 2+4, 3+3).
            // The total stays the same while the split shifts to one side and back.
            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 1), SpawnMany(CreateStarHurdle, 1))), (Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 5))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 2), SpawnMany(CreateStarHurdle, 1))), (Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 4))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 3), SpawnMany(CreateStarHurdle, 1))), (Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 3))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                // The star hurdles on both sides become super star hurdles. This happens only here
                // and in the first segment after the rests below.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 3), SpawnMany(CreateSuperStarHurdle, 1))), (Concat(SpawnMany(CreateSuperStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 3))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

                // Rest run between the two halves of the pass. The loop bound sets how many
                // hurdle-free segments the player gets.
                for (int j = 0; j < 3; j++)
                {
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
                }

                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 3), SpawnMany(CreateSuperStarHurdle, 1))), (Concat(SpawnMany(CreateSuperStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 3))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 3), SpawnMany(CreateStarHurdle, 1))), (Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 3))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 2), SpawnMany(CreateStarHurdle, 1))), (Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 4))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup((Concat(SpawnMany(CreateSuperBoxHurdle, 1), SpawnMany(CreateStarHurdle, 1))), (Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperBoxHurdle, 5))), 75), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

                // Closing rests of the pass. On the first pass the super star run below follows
                // directly after them.
                for (int j = 0; j < 3; j++)
                {
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
                }

                // Only the first pass inserts this run, so it appears once, between the two
                // gap-group passes.
                if (i == 0)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        // Eight segments in a row, each with no first group and 10 super star
                        // hurdles in the second. They pass 35 where the gap groups above pass 75,
                        // and their high coin loot takes 0.75f.
                        yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(null, SpawnMany(CreateSuperStarHurdle, 10), 35), CreateLoot(0, LootType.HighCoins, 0.75f));
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
                    }
                }
            }

            // Bomb waves return, now paired with super star hurdles and cycling 2, 3, 2 bombs.
            // Each pass adds 2 rests, so 3 passes give 15 segments.
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

                for (int j = 0; j < 2; j++)
                {
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
                }
            }

            // Final block with 3, 4, 3 bombs plus a super star and one rest per pass: 12 segments.
            // After it the iterator finishes at segment 105 and MoveNext returns false.
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

                // A one-iteration loop. It yields exactly one rest per pass, the same as writing
                // the call once.
                for (int j = 0; j < 1; j++)
                {
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0));
                }
            }
        }

        #endregion
    }
}
