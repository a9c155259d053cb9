/*
 * Builds this runner screen's fixed, finite course as a lazy sequence of track segments. Every
 * yield combines three things through CombineTrackParts: a track piece, a hurdle set (null where
 * there is none) and loot. Because WorldParts is an iterator, a segment and its sprites are
 * created only when the consumer advances to it, and a new enumeration calls the Create methods
 * again from the start. The course runs from plain dirt, health and stamina pieces into boost
 * track with super bomb and super box hurdles, then a long stretch of paired oscillating super
 * bombs, then two closing rounds of gap groups. The method ends after 233 segments.
 */
using System;
using System.Collections.Generic;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// The order of the yields is the order of the course, so adding or removing a yield shifts
        /// every later segment. Nothing is built until MoveNext reaches a yield, so a consumer that
        /// stops early never creates the later hurdles.
        /// </summary>
        private IEnumerable<TrackSprite> WorldParts()
        {
            // The opening run is 10 segments without hurdles: 3 dirt, 2 health, 2 stamina, then 3
            // more dirt. Each carries one MediumCoins loot built with 0f in both numeric
            // arguments.
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            // These are 25 boost segments, each with one super bomb passed through
            // ApplyOscillation with 150f and 2f. The last argument grows by π/20 per segment:
            // segment 0 gets 0, segment 10 gets π/2 (about 1.571) and segment 24 gets 24π/20
            // (about 3.770). The loot pairs MediumCoins, with 0.75f as its third argument, and
            // HighCoins, with 50f as its first argument.
            for (int i = 0; i < 25; i++)
            {
                yield return CombineTrackParts(CreateBoostTrack(), ApplyOscillation(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1), 150f, 2f, i * 3.1415927f / 20f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            }

            // Five empty boost segments separate the oscillating run from the placed hurdle
            // sequence that follows.
            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            // These five segments rise and fall symmetrically in hurdle count: 1 super box, then
            // 2, 3 and 2 super bombs, then 1 super box. None of them is passed through
            // ApplyOscillation.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 1), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 2), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 3), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 2), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 1), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));

            // Six empty boost segments come before a longer ramp.
            for (int i = 0; i < 6; i++)
            {
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            // This longer symmetric ramp runs 2 super boxes, then 3, 4, 5, 4 and 3 super bombs,
            // then 2 super boxes. It peaks at 5 in the middle segment.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 2), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 3), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 4), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 5), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 4), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 3), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 2), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            // Two empty boost segments close the ramp.
            yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));

            // Five stamina segments without hurdles bring the yielded count to 65 before the long
            // run.
            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            }

            // This is the longest stretch: 90 boost segments, each with two super bombs passed
            // through ApplyOscillation with 400f and 4f. The last argument is iπ/7, which reaches
            // 2π at i = 14 and 4π at i = 28. Taken modulo 2π, the values therefore repeat every 14
            // segments.
            for (int i = 0; i < 90; i++)
            {
                // This stays null unless the test below selects the segment, and it is handed to
                // Concat either way.
                IEnumerable<HurdleSprite> extraHurdles = null;
                // The test is true for i = 9, 18, …, 81, which gives 9 segments with an extra
                // super box. The i != 0 check is needed because 0 % 9 is also 0, so without it the
                // first segment would be selected.
                if (i % 9 == 0 && i != 0)
                {
                    extraHurdles = SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 1);
                }
                // The extra super box is concatenated after the oscillated bombs and is not itself
                // passed through ApplyOscillation.
                yield return CombineTrackParts(CreateBoostTrack(), Concat<HurdleSprite>(ApplyOscillation(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 2), 400f, 4f, i * 3.1415927f / 7f), extraHurdles), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0f)));
            }

            // Three rounds follow, each with 6 empty boost segments and then 7 gap-group segments,
            // for 39 segments in all.
            for (int i = 0; i < 3; i++)
            {
                // The empty segments come first in every round, so each round's gap groups are
                // preceded by 6 segments without hurdles.
                for (int j = 0; j < 6; j++)
                {
                    yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
                }

                // SpawnGapGroup receives two hurdle sets and 75f. Across the seven segments, the
                // first set has 1, 2, 3, 3, 3, 2, 1 boxes before its bomb. The second set has its
                // bomb and then 5, 4, 3, 3, 3, 4, 5 boxes. Every segment therefore holds 6 boxes
                // and 2 bombs while the split between the sets shifts. The HighCoins loot here
                // uses 0f, not 50f, as its first argument.
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 5)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 2), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 4)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 3), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 3)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                // The middle segment of the seven swaps both bombs for super bombs, while the box
                // counts stay at 3 and 3.
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 3), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 3)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 3), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 3)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 2), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 4)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBoxHurdle), 5)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
            }

            // This block has the same three-round shape as the one above and adds 39 more
            // segments, ending the sequence at 233. The boxes here are super boxes throughout.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
                }

                // Each segment keeps a total of 6 super boxes (1+5, 2+4, 3+3 and back) and two
                // bombs. The HighCoins loot again uses 0f as its first argument.
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 5)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 2), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 4)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                // The three middle segments use super bombs in both sets, where the block above
                // used them in only one segment. The outer four segments keep plain bombs.
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 3), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 3)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 3), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 3)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 3), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 3)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 2), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 4)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1)), Concat<HurdleSprite>(SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateBombHurdle), 1), SpawnMany<HurdleSprite>(new Func<HurdleSprite>(CreateSuperBoxHurdle), 5)), 75f), Concat<Loot>(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(0f, LootType.HighCoins, 0f)));
            }
        }
    }
}
