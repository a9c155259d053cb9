/*
 * Two iterator methods lay out fixed, scripted runs of track segments for the runner screen. Each
 * yields CombineTrackParts(track, hurdles, loot) results one at a time, built only as the caller
 * enumerates, so the order of yield statements is the order segments reach the player.
 * SegmentKeepsBoosts moves from dirt onto a long stretch of boost track. It alternates hurdle-free
 * cooldown rows with rows whose super-bomb count ramps up. PowerUpReminders mixes dirt, health and
 * oscillating star rows and scales up super-star courses through a four-step difficulty loop.
 */
using System.Collections.Generic;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
	{
        /// <summary>
        /// Yields 73 segments in all. Every segment after the first six uses boost track, so a
        /// boost picked up there can be carried through the whole run.
        /// </summary>
        IEnumerable<TrackSprite> SegmentKeepsBoosts()
        {
            // Six dirt rows that carry only a coin line and no hurdles (null hurdle part) open the
            // run before any boost track appears.
            for (var i = 0; i < 6; i++)
            {
                yield return CombineTrackParts(
                    CreateDirtTrack(),
                    null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            }
            // Five boost rows with no hurdles sit between the dirt and the first super-bomb row.
            for (var i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(
                    CreateBoostTrack(),
                    null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            }
            //main structure
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 2), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            //and retread the main structure a few times, to encourage keeping boots
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 3), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            // The super-bomb count climbs by one per row, 2, 3, 4 then 5, with the same two-part
            // coin layout at offsets 0 and 50.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 4), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            // This is the peak of the first ramp. The eight rows that follow have no hurdles.
            yield return CombineTrackParts(CreateBoostTrack(), SpawnMany(CreateSuperBombHurdle, 5), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            //and spawn a star hurtle at an earlier point.
            for (var i = 0; i < 8; i++)
            {
                // Eight hurdle-free boost rows come before the next ramp.
                yield return CombineTrackParts(
                    CreateBoostTrack(),
                    null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            }
            // The second ramp repeats the 2 to 5 bomb counts and concatenates one star hurdle onto
            // each row's hurdle set.
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));

            //and retread the main structure a few times, to encourage keeping boots
            for(var i = 0; i < 8; i++)
            {
                // Another eight-row cooldown comes before the long constant stretch below.
                yield return CombineTrackParts(
                    CreateBoostTrack(),
                    null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            }
            for (var i = 0; i < 20; i++)
            {
                // Twenty identical rows follow, each with two super bombs and one super star.
                // Unlike the ramps, the difficulty does not change across this stretch.
                yield return CombineTrackParts(
                    CreateBoostTrack(),
                    Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateSuperStarHurdle, 1)),
                    Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            }
            //and spawn a star hurtle at an earlier point.
            for (var i = 0; i < 8; i++)
            {
                // Eight more hurdle-free boost rows precede the closing pyramid.
                yield return CombineTrackParts(
                    CreateBoostTrack(),
                    null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            }
            // The closing pyramid has seven rows with bomb counts 2, 3, 4, 5, 4, 3, 2. Each row
            // adds one star hurdle.
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            // Only the peak row of the pyramid, with 5 bombs, swaps the star hurdle for a super
            // star.
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0.2f)));
            // Three hurdle-free boost rows finish the sequence.
            for (var i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(
                    CreateBoostTrack(),
                    null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            }
        }
        /// <summary>
        /// Yields 99 segments: 3 + 2 + 3 + 12 + 3 rows before the difficulty loop, 64 inside it and
        /// 12 after it.
        /// </summary>
        IEnumerable<TrackSprite> PowerUpReminders()
        {
            for (var i = 0; i < 3; i++)
            {
                // Three plain dirt rows carry only a coin line, with loot offset 0 and value 0.25.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.25f));
            }
            //get 2 extra boosts
            for (var i = 0; i < 2; i++)
            {
                // Two health-track rows separate the opening dirt from the next dirt block.
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.HighCoins, 0.25f));
            }
            for (var i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.25f));
            }
            //success of 3 wide star jumps
            for (var i = 0; i < 12; i++)
            {
                // The hurdle set is star, super star, super star, star. ApplyOscillation gets
                // 120f, 1.2f and a last argument that depends on whether i is even. For even i it
                // is i·π/3, so i=2 gives 2π/3. For odd i it is i·π/2, so i=3 gives 3π/2. The two
                // coin groups sit at -90 and 160.
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(Concat(Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperStarHurdle, 2)), SpawnMany(CreateStarHurdle, 1)), 120f, 1.2f, i % 2 == 0 ? i * (float)System.Math.PI / 3f : i * (float)System.Math.PI / 2f), Concat(CreateLoot(-90, LootType.HighCoins, 0.75f), CreateLoot(160, LootType.HighCoins, 0)));
            }

            for (var i = 0; i < 3; i++)
            {
                // Three hurdle-free dirt rows separate the oscillating block from the difficulty
                // loop.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.25f));
            }
            
            //teach the player about super stars...
            //two-stage star+junk courses, turns into giant course at very high difficulty
            for (var difficultyIndex = 0; difficultyIndex < 4; difficultyIndex++)
            {
                // With difficultyIndex running 0 to 3, this gives 5, 6, 7 then 8 rows. Each row
                // holds 2 + difficultyIndex super stars, so 2 to 5, passed to SpawnGapGroup with a
                // null first part and 30. Each loop pass yields 13 + 2·difficultyIndex segments,
                // which makes 13, 15, 17 and 19.
                for (var i = 0; i < 5 + difficultyIndex; i++)
                {
                    yield return CombineTrackParts(CreateDirtTrack(), SpawnGapGroup(null, SpawnMany(CreateSuperStarHurdle, 2 + difficultyIndex), 30), CreateLoot(0, LootType.HighCoins, 0.25f));
                }

                for (var i = 0; i < 3; i++)
                {
                    // Three dirt rows without hurdles sit between the simple rows and the complex
                    // course.
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.25f));
                }

                //now a complex super star course...
                for (var i = 0; i < 2 + difficultyIndex; i++)
                {
                    // There are 2 + difficultyIndex rows here, so 2 to 5. The inner group (4 super
                    // bombs gapped at -75, plus one super star) and the outer group (one super
                    // star plus 7 super bombs) are joined by SpawnGapGroup with 70. The result
                    // goes through ApplyOscillation(100, 1, i·0.3), whose last argument runs 0,
                    // 0.3, ... up to 1.2 when difficultyIndex is 3.
                    yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(SpawnGapGroup(Concat(SpawnGapGroup(null, SpawnMany(CreateSuperBombHurdle, 4), -75), SpawnMany(CreateSuperStarHurdle, 1)), Concat(SpawnMany(CreateSuperStarHurdle, 1), SpawnMany(CreateSuperBombHurdle, 7)), 70), 100, 1, i * 0.3f), Concat(CreateLoot(60, LootType.HighCoins, 0.75f), CreateLoot(60, LootType.HighCoins, 0)));
                }

                for (var i = 0; i < 3; i++)
                {
                    // Three dirt rows without hurdles close each pass of the difficulty loop.
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.25f));
                }
            }
            //end with quick star bomb pile for put of chips at high difficult
            for (var i = 0; i < 12; i++)
            {
                // This repeats the earlier oscillating star block with the same even and odd phase
                // formula and 120 and 1.2f. The only difference is that the second coin group sits
                // at 150 instead of 160.
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(Concat(Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperStarHurdle, 2)), SpawnMany(CreateStarHurdle, 1)), 120, 1.2f, i % 2 == 0 ? i * (float)System.Math.PI / 3f : i * (float)System.Math.PI / 2f), Concat(CreateLoot(-90, LootType.HighCoins, 0.75f), CreateLoot(150, LootType.HighCoins, 0)));
            }
        }
    }
}
