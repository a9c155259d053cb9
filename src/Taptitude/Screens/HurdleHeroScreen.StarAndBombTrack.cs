/*
 * Builds one fixed level as a lazy sequence of track segments, each made by passing a ground
 * piece, an optional hurdle arrangement and loot to CombineTrackParts. Because Track is an
 * iterator, each segment and its sprites are built only when the caller asks for the next one. The
 * level runs, in order: quiet ground, oscillating star rows, two boost sections of bomb and star
 * groups, more quiet ground, and the oscillating rows again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Yields 134 segments in all: 10 opening, 24 oscillating, 1 rest, 32 from the first boost
        /// loop, 40 from the second, 3 rest and 24 oscillating.
        /// </summary>
        IEnumerable<TrackSprite> Track()
        {
            // Each of the ten opening segments, three dirt, four stamina and three dirt, passes
            // null for hurdles and the same single loot call.
            for (int i = 0; i < 3; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));
            for (int j = 0; j < 4; j++)
                yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));
            for (int j = 0; j < 3; j++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));

            // Each row is star, two super stars, star, passed to ApplyOscillation with 2 * 60 and
            // 1.2f. The phase is j * Pi / 3 on even j and j * Pi / 2 on odd j, so j = 2 gives
            // 2Pi/3 and j = 3 gives 3Pi/2. Neighbouring rows therefore start at different points
            // of the cycle. Loot is placed at -90 and 160.
            for (int j = 0; j < 24; j++)
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(Concat(Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperStarHurdle, 2)), SpawnMany(CreateStarHurdle, 1)), 2*60, 1.2f, j % 2 == 0 ? j * MathHelper.Pi/3 : j * MathHelper.Pi/2), 
                    Concat(CreateLoot(-90, LootType.HighCoins, .75f), CreateLoot(160,LootType.HighCoins,0)));
                
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));

            // Runs four rounds. In each, six boost segments use bomb counts 2, 3, 4, 4, 3, 2 on
            // both sides of SpawnGapGroup, with gap values 200, 150, 100, 100, 150, 200, so the
            // middle two segments have the most bombs and the smallest value. Two dirt segments
            // close the round.
            for (int i = 0; i < 4; i++)
            {
                // The first group is bombs then 1 + i stars, so its star count grows by round: 1
                // on round 0, 4 on round 3. The second group is always two stars then the same
                // number of bombs as the first.
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle,2), SpawnMany(CreateStarHurdle,1 + i)), Concat(SpawnMany(CreateStarHurdle, 2), SpawnMany(CreateSuperBombHurdle,2)),200), Concat(CreateLoot(0, LootType.HighCoins,.75f), CreateLoot(50,LootType.HighCoins,.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1 + i)), Concat(SpawnMany(CreateStarHurdle, 2), SpawnMany(CreateSuperBombHurdle, 3)), 150), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateStarHurdle, 1 + i)), Concat(SpawnMany(CreateStarHurdle, 2), SpawnMany(CreateSuperBombHurdle, 4)), 100), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateStarHurdle, 1 + i)), Concat(SpawnMany(CreateStarHurdle, 2), SpawnMany(CreateSuperBombHurdle, 4)), 100), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1 + i)), Concat(SpawnMany(CreateStarHurdle, 2), SpawnMany(CreateSuperBombHurdle, 3)), 150), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1 + i)), Concat(SpawnMany(CreateStarHurdle, 2), SpawnMany(CreateSuperBombHurdle, 2)), 200), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                // The two dirt segments with no hurdles sit between the boost rounds.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));
            }

            // Runs four rounds of nine boost segments with no gap grouping. Bomb counts go 2, 3,
            // 4, 5, 6, 5, 4, 3, 2, and one dirt segment ends each round.
            for (int j = 0; j < 4; j++)
            {
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle,2),SpawnMany(CreateStarHurdle,1)), 
                   Concat(CreateLoot(0, LootType.HighCoins,.75f), CreateLoot(50,LootType.HighCoins,.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                // The three segments with five or more bombs pair them with two super stars
                // instead of one star.
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5), SpawnMany(CreateSuperStarHurdle, 2)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 6), SpawnMany(CreateSuperStarHurdle, 2)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5), SpawnMany(CreateSuperStarHurdle, 2)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0, LootType.HighCoins, .75f), CreateLoot(50, LootType.HighCoins, .2f)));
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));
            }

            // Three hurdle-free dirt segments come before the last oscillating stretch.
            for (int j = 0; j < 3; j++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, .2f));

            // Repeats the earlier 24-row stretch, with the same hurdles, arguments, phase rule and
            // loot, and then the sequence ends.
            for (int j = 0; j < 24; j++)
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(Concat(Concat(SpawnMany(CreateStarHurdle, 1), SpawnMany(CreateSuperStarHurdle, 2)), SpawnMany(CreateStarHurdle, 1)), 2 * 60, 1.2f, j % 2 == 0 ? j * MathHelper.Pi / 3 : j * MathHelper.Pi / 2),
                   Concat(CreateLoot(-90, LootType.HighCoins, .75f), CreateLoot(160, LootType.HighCoins, 0)));
        }
    }
}
