/*
 * Builds the Hurdle Hero course as lazy sequences of track segments. TrackParts yields a fixed run
 * of 297 segments, starting with dirt, health and stamina pieces and escalating through boost
 * pieces with bomb and star hurdles, oscillating stars and gap groups. EmptyTrackGenerator yields
 * a 565-segment closing run that also queues telemetry and rewrites ReasonText along the way. Both
 * are iterator properties, so segments, hurdles and loot are created only when the consumer pulls
 * the next element, and each read of a property starts again from the first segment. SpawnGapGroup
 * produces the hurdle stacks for the last phase of TrackParts.
 */
using System.Collections.Generic;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// The sequence is finite and ends after 297 segments: 10 opening dirt, health and stamina
        /// pieces, then the boost phases, 5 stamina pieces, 90 oscillating pieces, 10 plain boost
        /// pieces and 65 gap-group pieces. Adding, removing or resizing a block shifts where every
        /// later block appears in the run. Nothing runs until enumeration begins.
        /// </summary>
        public IEnumerable<TrackSprite> TrackParts
        {
            get
            {
                // The opening blocks use medium coins and pass null where later blocks pass
                // hurdles, so the first 10 segments carry loot only.
                for (var i = 0; i < 3; i++)
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

                for (var i = 0; i < 2; i++)
                    yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins));

                for (var i = 0; i < 2; i++)
                    yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0, LootType.MediumCoins));

                for (var i = 0; i < 3; i++)
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

                // Runs of 8 boost segments with null hurdles and high coins at .2f sit between the
                // hurdle blocks below. The same pattern recurs after each descending set.
                for (var i = 0; i < 8; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), null,
                                                   CreateLoot(0, LootType.HighCoins, .2f));
                // Every segment in this block gets its own freshly spawned hurdles and loot,
                // because the Create and SpawnMany calls run once per yield. Loot is two
                // CreateLoot results combined, one with 0 and one with 50 as its first argument.
                for (var i = 0; i < 15; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                for (var i = 0; i < 8; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), null,
                                                   CreateLoot(0, LootType.HighCoins, .2f));

                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                // Across this block and the next two, the super bomb count drops from 4 to 3 to 2
                // per segment while the two super stars stay fixed. The later set drops further,
                // to 1 at its last block.
                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                for (var i = 0; i < 8; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), null,
                                                   CreateLoot(0, LootType.HighCoins, .2f));

                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 1),
                                                                              SpawnMany(CreateSuperStarHurdle, 2)),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));

                for (var i = 0; i < 8; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), null,
                                                   CreateLoot(0, LootType.HighCoins, .2f));

                // Five stamina segments with medium coins separate the boost phases from the
                // oscillating phase that follows.
                for (var i = 0; i < 5; i++)
                    yield return CombineTrackParts(CreateStaminaTrack(), null,
                                                   CreateLoot(0, LootType.MediumCoins));

                // The last ApplyOscillation argument grows by pi/7 per segment, so it reaches pi
                // at i = 7 and 2pi at i = 14. Across the 90 segments it therefore cycles through
                // that range roughly six and a half times. The second CreateLoot call here passes
                // no third argument, unlike the similar calls elsewhere.
                for (var i = 0; i < 90; i++)
                    yield return CombineTrackParts(CreateBoostTrack(),
                                                   ApplyOscillation(SpawnMany(CreateSuperStarHurdle, 2),
                                                                    400, 5, i * (float) System.Math.PI/7),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins)));
                for (var i = 0; i < 10; i++)
                    yield return CombineTrackParts(CreateBoostTrack(), null,
                                                   CreateLoot(0, LootType.HighCoins, .2f));

                // Each pass i yields 11 + i segments. These are gap groups with gaps of 200, 150,
                // then i + 1 of 100, then 150 and 200, followed by 6 plain boost segments. For i =
                // 2 that is 7 gap segments plus 6 plain ones, 13 in all, and the five passes total
                // 65.
                for (var i = 0; i < 5; ++i)
                {
                    // The bottom group's star count is 1 + i, so it grows by one each pass. The
                    // top group stays at 2 stars and 2 super bombs.
                    yield return CombineTrackParts(CreateBoostTrack(),
                                                   SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 2),
                                                                        SpawnMany(CreateStarHurdle, 1 + i)),
                                                                 Concat(SpawnMany(CreateStarHurdle, 2),
                                                                        SpawnMany(CreateSuperBombHurdle, 2)),
                                                                 200),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));
                    yield return CombineTrackParts(CreateBoostTrack(),
                                                   SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 3),
                                                                        SpawnMany(CreateStarHurdle, 1 + i)),
                                                                 Concat(SpawnMany(CreateStarHurdle, 2),
                                                                        SpawnMany(CreateSuperBombHurdle, 3)),
                                                                 150),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));
                    // The 100-gap segments are repeated i + 1 times and use super stars in place
                    // of stars at the bottom, with 4 super bombs on each side.
                    for (var j = 0; j < i + 1; ++j)
                        yield return CombineTrackParts(CreateBoostTrack(),
                                                       SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 4),
                                                                            SpawnMany(CreateSuperStarHurdle, 1 + i)),
                                                                     Concat(SpawnMany(CreateStarHurdle, 2),
                                                                            SpawnMany(CreateSuperBombHurdle, 4)),
                                                                     100),
                                                       Concat(
                                                           CreateLoot(0, LootType.HighCoins, .75f),
                                                           CreateLoot(50, LootType.HighCoins, .2f)));
                    yield return CombineTrackParts(CreateBoostTrack(),
                                                   SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 3),
                                                                        SpawnMany(CreateStarHurdle, 1 + i)),
                                                                 Concat(SpawnMany(CreateStarHurdle, 2),
                                                                        SpawnMany(CreateSuperBombHurdle, 3)),
                                                                 150),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));
                    yield return CombineTrackParts(CreateBoostTrack(),
                                                   SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 2),
                                                                        SpawnMany(CreateStarHurdle, 1 + i)),
                                                                 Concat(SpawnMany(CreateStarHurdle, 2),
                                                                        SpawnMany(CreateSuperBombHurdle, 2)),
                                                                 200),
                                                   Concat(CreateLoot(0, LootType.HighCoins, .75f),
                                                          CreateLoot(50, LootType.HighCoins, .2f)));
                    // Six hurdle-free boost segments end each pass before the next pass starts
                    // with a larger bottom group.
                    for (var j = 0; j < 6; ++j)
                        yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));
                }
            }
        }

        /// <summary>
        /// The getter only builds the iterator. The telemetry call and the ReasonText changes below
        /// happen only as the sequence is enumerated. Enumerating it again repeats them from the
        /// top.
        /// </summary>
        public IEnumerable<TrackSprite> EmptyTrackGenerator
        {
            get
            {
                // This is queued when the consumer asks for the first segment, not when the
                // property is read.
                TaptitudeGame.TalreRia.QueueTelemetry("hurdlehero_finished", "2.0");

                // The first 25 segments are dirt with medium coins and no hurdles, before any text
                // change.
                for (var i = 0; i < 25; i++)
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

                // These assignments run when the 26th segment is requested, so the text changes in
                // step with how far generation has advanced.
                ReasonText.Position = new Microsoft.Xna.Framework.Vector2(240, 400);
                ReasonText.Text = "You Rock!";
                for (var j = 0; j < 10; j++)
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

                // The second text change happens at the 36th segment and the third at the 46th,
                // each after 10 more dirt segments.
                ReasonText.Text = "The Princess is...";
                for (var j = 0; j < 10; j++)
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

                ReasonText.Text = "...in another castle!";
                // From here every segment spawns 10 super star hurdles with high coins. There are
                // 20 dirt segments here and 500 boost segments below, after which the sequence
                // ends at 565 segments.
                for (var j = 0; j < 20; j++)
                    yield return CombineTrackParts(CreateDirtTrack(),
                                                   SpawnMany(CreateSuperStarHurdle, 10), CreateLoot(0, LootType.HighCoins));

                for (var j = 0; j < 500; j++)
                    yield return CombineTrackParts(CreateBoostTrack(),
                                                   SpawnMany(CreateSuperStarHurdle, 10), CreateLoot(0, LootType.HighCoins));
            }
        }

        /// <summary>
        /// Yields the bottom hurdles in order, then one gap hurdle built from gap, then the top
        /// hurdles. The gap hurdle always lies between the two groups in the output order. Gap
        /// defaults to 100 when omitted. Both groups are enumerated lazily and only once per pass
        /// over the result.
        /// </summary>
        public IEnumerable<HurdleSprite> SpawnGapGroup(IEnumerable<HurdleSprite> bottom,
                                                              IEnumerable<HurdleSprite> top, float gap = 100)
        {
            // A null group is skipped, so with both groups null the result is just the single gap
            // hurdle.
            if(bottom != null)
                foreach(var bottomHurdle in bottom)
                    yield return bottomHurdle;
            // The gap hurdle is yielded unconditionally, even when both groups are empty or null.
            yield return CreateGapHurdle(gap);
            if(top != null)
                foreach(var topHurdle in top)
                    yield return topHurdle;
        }
    }
}
