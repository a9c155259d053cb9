/*
 * Builds a fixed, hand-ordered test course as a lazy sequence of track segments, 102 in all. Each
 * segment comes from one CombineTrackParts call that takes a ground piece, an optional hurdle
 * group (null when the segment has no hurdles) and a loot group. Hurdle groups are built from
 * SpawnMany, Concat, SpawnGapGroup and ApplyOscillation. The blocks alternate between short coin
 * runs with SpawnMany over the single-purpose factories and longer runs of hurdle patterns whose
 * mix gets harder further down. The order of the yields is the order of the course, so moving a
 * block moves where it appears.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {

        /// <summary>
        /// Because this is an iterator, no segment is built until the caller enumerates, and each
        /// MoveNext builds exactly one segment with fresh sprites from the Create calls.
        /// Enumerating the result twice therefore builds a second, separate set of sprites rather
        /// than reusing the first. Stopping early leaves the later segments unbuilt.
        /// </summary>
        private IEnumerable<TrackSprite> GenerateHurdleHeroTestTrack()
        {

            #region Lots of empty track with money

            // Opening warm-up: three hurdle-free dirt segments, then two stamina segments, then
            // three more dirt segments, for eight segments in total. Every one uses the same loot
            // call, CreateLoot(0f, LootType.MediumCoins, 0f).
            for (var i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            // The only segments in the course that use CreateStaminaTrack instead of
            // CreateDirtTrack as their ground piece.
            for (var i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(
                    CreateStaminaTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            for (var i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            #endregion

            // Two passes of six segments each, twelve in total. Each pass is: a coin segment,
            // three of caq, another coin segment, then three gap-group segments.
            for (var i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));

                // caq is handed to SpawnMany as the factory with a count of 3, and it goes in the
                // loot slot with null in the hurdle slot.
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(caq, 3));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));

                // SpawnGapGroup receives two hurdle runs and 85f. Here the first run is 1 super
                // box plus 1 super bomb (2 hurdles) and the second is 1 super bomb plus 10 super
                // boxes (11 hurdles), so 13 hurdles in all.
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 1),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 10)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));

                // The first run grows to 2 boxes and the second run shrinks to 9 boxes, so the
                // total stays at 3 + 10 = 13.
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 2),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 9)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));

                // The first run is 3 + 1 = 4 hurdles and the second is 1 + 8 = 9 hurdles, again
                // 13. The loot is the same pair as in the two segments before it: medium coins
                // with 0.75f as the third argument, then high coins with 0f.
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 3),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 8)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));
            }

            // Six segments, each holding a five-hurdle group: 2 plain boxes, 1 super bomb in the
            // middle, then 2 plain boxes. ApplyOscillation gets 400f and 0.5f for every segment,
            // while its last argument grows with i: 0, 0.5, 1.0, 1.5, 2.0, 2.5.
            for (var i = 0; i < 6; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    ApplyOscillation(
                        Concat(
                            Concat(
                                SpawnMany(CreateBoxHurdle, 2),
                                SpawnMany(CreateSuperBombHurdle, 1)),
                            SpawnMany(CreateBoxHurdle, 2)),
                        400f,
                        0.5f,
                        (float)i * 0.5f),
                    CreateLoot(30f, LootType.MediumCoins, 0.75f));
            }

            // Same layout as the caq passes above, but with car in the loot slot. The three gap
            // groups come in reverse order: box runs of 3/8, then 2/9, then 1/10, each still
            // totalling 13 hurdles.
            for (var i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(car, 3));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 3),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 8)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 2),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 9)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 1),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 10)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));
            }

            // Same oscillation layout as the earlier block, but the boxes are super boxes and the
            // third argument is raised from 0.5f to 0.75f. The last argument again steps 0 to 2.5
            // in 0.5 increments.
            for (var i = 0; i < 6; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    ApplyOscillation(
                        Concat(
                            Concat(
                                SpawnMany(CreateSuperBoxHurdle, 2),
                                SpawnMany(CreateSuperBombHurdle, 1)),
                            SpawnMany(CreateSuperBoxHurdle, 2)),
                        400f,
                        0.75f,
                        (float)i * 0.5f),
                    CreateLoot(30f, LootType.MediumCoins, 0.75f));
            }

            // Three passes of six segments, eighteen in total, with cas in the loot slot. The gap
            // groups here do not all sum to 13: 2+1 and 1+10 give 14, 3+1 and 1+9 give 14, and 2+1
            // and 1+8 give 12.
            for (var i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(cas, 3));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 2),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 10)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 3),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 9)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnGapGroup(
                        Concat(
                            SpawnMany(CreateSuperBoxHurdle, 2),
                            SpawnMany(CreateSuperBombHurdle, 1)),
                        Concat(
                            SpawnMany(CreateSuperBombHurdle, 1),
                            SpawnMany(CreateSuperBoxHurdle, 8)),
                        85f),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(0f, LootType.HighCoins, 0f)));
            }

            // Oscillation block whose outer four hurdles are plain bombs around one super bomb.
            // The third argument rises to 1f.
            for (var i = 0; i < 6; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    ApplyOscillation(
                        Concat(
                            Concat(
                                SpawnMany(CreateBombHurdle, 2),
                                SpawnMany(CreateSuperBombHurdle, 1)),
                            SpawnMany(CreateBombHurdle, 2)),
                        400f,
                        1f,
                        (float)i * 0.5f),
                    CreateLoot(30f, LootType.MediumCoins, 0.75f));
            }

            // Two passes of seven segments, fourteen in total: one coin segment, cau ×3, cav ×3,
            // then four identical segments from the inner loop.
            for (var i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0f, LootType.MediumCoins, 0f));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(cau, 3));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(cav, 3));

                // Each inner segment places two super bombs with no gap group or oscillation. Its
                // loot pairs medium coins with high coins, and the high-coin call takes 50f as its
                // first argument instead of 0f.
                for (var j = 0; j < 4; j++)
                {
                    yield return CombineTrackParts(
                        CreateDirtTrack(),
                        SpawnMany(CreateSuperBombHurdle, 2),
                        Concat(
                            CreateLoot(0f, LootType.MediumCoins, 0.75f),
                            CreateLoot(50f, LootType.HighCoins, 0f)));
                }
            }

            // The hardest oscillation block: all five hurdles are super bombs. The nested Concat
            // still yields 2 + 1 + 2 = 5, and the arguments match the plain-bomb block (400f, 1f,
            // i × 0.5f).
            for (var i = 0; i < 6; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    ApplyOscillation(
                        Concat(
                            Concat(
                                SpawnMany(CreateSuperBombHurdle, 2),
                                SpawnMany(CreateSuperBombHurdle, 1)),
                            SpawnMany(CreateSuperBombHurdle, 2)),
                        400f,
                        1f,
                        (float)i * 0.5f),
                    CreateLoot(30f, LootType.MediumCoins, 0.75f));
            }

            // Final two passes of seven segments: caw, cax and cay with three each, then four
            // super-bomb segments of 2, 3, 3 and 2 hurdles. The course ends after the second pass,
            // and there is no closing stretch of empty track.
            for (var i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(caw, 3));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(cax, 3));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    SpawnMany(cay, 3));

                // This super-bomb segment and the three after it reuse the loot pair from the
                // inner loop above, with high coins at 50f.
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnMany(CreateSuperBombHurdle, 2),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(50f, LootType.HighCoins, 0f)));

                // The middle two segments of this group raise the count to three super bombs. This
                // is the densest run of bombs in the course without a gap group.
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnMany(CreateSuperBombHurdle, 3),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(50f, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnMany(CreateSuperBombHurdle, 3),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(50f, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    SpawnMany(CreateSuperBombHurdle, 2),
                    Concat(
                        CreateLoot(0f, LootType.MediumCoins, 0.75f),
                        CreateLoot(50f, LootType.HighCoins, 0f)));
            }
        }
    }
}
