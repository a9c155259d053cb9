/*
 * Builds one fixed, hand-ordered course for the hurdle screen as a lazy sequence of track
 * segments. Each segment comes from CombineTrackParts, which gets three things: a ground piece, an
 * optional group of hurdles, and a loot group. Hurdle and loot groups are built with SpawnMany and
 * Concat. The course starts with plain dirt and then runs on boost ground. Stretches with no
 * hurdles come between hurdle runs that grow longer and harder. The sequence yields 80 segments in
 * all, and their order is the order in which they appear.
 */
using System.Collections.Generic;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// This is an iterator, so none of these factory calls run until the caller advances the
        /// sequence. Each ground piece and loot group is created only when its segment is
        /// requested. Enumerating the sequence a second time calls every factory again.
        /// </summary>
        private IEnumerable<TrackSprite> CreateFullTrack()
        {
            // The opening six segments are the only ones that use dirt ground. Every later segment
            // uses boost ground. Passing null as the hurdle part marks a segment with no
            // obstacles.
            for (var i = 0; i < 6; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // Segments with no hurdles always use medium coins with 0f as the last argument.
            // Segments with hurdles pass 0.75f there instead.
            for (var i = 0; i < 5; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // The first hurdle segments pair a group of hurdles with two loot groups joined by
            // Concat. The first group is medium coins at offset 0f, and the second is high coins
            // at 50f. Most hurdle segments below repeat this same loot pair.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 3),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 4),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            // Each run of segments with no hurdles separates two groups of hurdle segments. The
            // runs here are 5, 5, 10, 10 and 10 segments long.
            for (var i = 0; i < 5; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // This group moves from box hurdles to bomb hurdles. The count goes 2 plain bombs,
            // then 2 super bombs, then 5 plain bombs.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateBombHurdle, 2),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateBombHurdle, 5),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            for (var i = 0; i < 5; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // This group uses super bombs and plain bombs, and the count rises from 2 to 7 within
            // four segments.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            // Here SpawnMany(cam, 1) takes the place of the medium-coin loot. The high-coin group
            // at 50f is still added after it.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3),
                                        Concat(SpawnMany(cam, 1), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateBombHurdle, 5),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateBombHurdle, 7),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            // This is the first ten-segment stretch with no hurdles. It comes after the seven-bomb
            // segment, which has the highest hurdle count in the course.
            for (var i = 0; i < 10; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // In this group the bomb count climbs 1, 2, 3. Then super bombs drop back 3, 2, 1.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateBombHurdle, 1),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            // The three segments starting here each swap the medium coins for a single spawn from
            // can, cao or cap, in that order. They keep the high-coin group.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateBombHurdle, 2),
                                        Concat(SpawnMany(can, 1), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateBombHurdle, 3),
                                        Concat(SpawnMany(cao, 1), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3),
                                        Concat(SpawnMany(cap, 1), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 1),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            for (var i = 0; i < 10; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // This group mixes super boxes and super bombs. The counts go 1, 3, 3, 4, 5, 5.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 1),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 3),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 3),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 4),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBoxHurdle, 5),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 5),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            // The last stretch with no hurdles comes just before the closing group.
            for (var i = 0; i < 10; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // The closing nine segments use only super bombs. The count rises 1, 2, 3, 4, 5 and
            // falls back 4, 3, 2, 1, so the five-hurdle segment sits in the middle.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 1),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 4),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 5),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 4),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            // After this single-hurdle segment the iterator ends. A caller that needs more track
            // has to enumerate the sequence again.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 1),
                                        Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
        }
    }
}
