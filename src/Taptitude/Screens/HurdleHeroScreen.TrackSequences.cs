/*
 * Scripts two fixed runs of track segments for the hurdle screen as lazy C# iterators. Each
 * yielded TrackSprite is built by CombineTrackParts from a ground piece (dirt, stamina, health or
 * boost track), a hurdle part or null, and a loot part. Hurdle parts come from SpawnMany,
 * sometimes merged by Concat, spaced by SpawnGapGroup or passed through ApplyOscillation. Nothing
 * is built until a caller enumerates a sequence, and the factory calls run afresh for every
 * yielded segment. Loop counters feed into hurdle counts and gap arguments, so later segments
 * carry heavier loads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using ZoomShell;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Audio;
using Newtonsoft.Json;
using Microsoft.Xna.Framework.Input;
using MiveNix;
using Taptitude.Screens;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Yields 184 segments in order: six hurdle-free warm-up lines, then four rounds (l = 0..3)
        /// of 40 + 3l segments each, so later rounds carry more hurdles and longer oscillating
        /// stretches. Enumerating the result again restarts the script from the first segment.
        /// </summary>
        private IEnumerable<TrackSprite> CreateTrackSequence1()
        {
            // Base hurdle count; round l adds 2l star hurdles to the gap groups and l bomb hurdles
            // to the bomb lines.
            const int rockCount = 6;
            const int bombCoinLineCount = 3;
            // The opening lines pass null as the hurdle part and carry only coin loot: three dirt,
            // two stamina, then one dirt line.
            for (var l = 0; l < bombCoinLineCount; ++l)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
            const int staminaLineCount = 2;
            for (var l = 0; l < staminaLineCount; ++l)
                yield return  CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
            const int dirtLineCount = 1;
            for (var l = 0; l < dirtLineCount; ++l)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
            const int chainLineCount = 3;
            const int lineCount = 4;
            // The round counter l drives all scaling below; one pass yields 3 chain lines, l + 1
            // boost lines, 2 dirt, 12 paired lines, 2 dirt and 20 + 2l oscillating lines.
            for (var l = 0; l < lineCount; ++l)
            {
                for (var k = 0; k < chainLineCount; ++k)
                    yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
                // The boost segment count grows with the round: 1, 2, 3, then 4, ten in all.
                for (var i = 0; i < l + 1; ++i)
                {
                    // Each boost segment pairs 6 + 2l star hurdles with five super-star hurdles
                    // via SpawnGapGroup at 40, e.g. 10 star hurdles in round l = 2.
                    yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(SpawnMany(CreateStarHurdle, rockCount + 2 * l), SpawnMany(CreateSuperStarHurdle, 5), 40), CreateLoot(0f, LootType.HighCoins, 0.75f));
                }
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
                // Six pairs, each a dirt line of cbb items followed by a bomb line, giving twelve
                // segments per round.
                for (var k = 0; k < 6; ++k)
                {
                    // The cbb count climbs with k from 1 to 6 within every round, independent of
                    // l.
                    yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(cbb, k + 1));
                    // Bomb line: 6 + l bomb hurdles plus one star hurdle, with medium-coin loot at
                    // first argument 0 and high-coin loot at first argument 50.
                    yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany(CreateBombHurdle, rockCount + l), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.MediumCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0)));
                }
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.HighCoins, 0.25f));
                // Length of the oscillating stretch: 20, 22, 24 and 26 segments in rounds 0 to 3.
                for (var j = 0; j < 20 + 2 * l; ++j)
                {
                    // Each segment holds 1 + l super-star hurdles. The last ApplyOscillation
                    // argument advances by π/20 per segment, so round 0 spans 0 to 19π/20 and
                    // round 3 reaches 25π/20, giving consecutive segments consecutive phase
                    // values.
                    yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(SpawnMany(CreateSuperStarHurdle, 1 + l), 400, 1.85f, j * (float)Math.PI / 20), Concat(CreateLoot(0f, LootType.HighCoins, 0.75f), CreateLoot(50f, LootType.HighCoins, 0)));
                }
            }
        }

        /// <summary>
        /// Yields 180 segments: ten warm-up lines, two ramp passes, blocks of ten alternating plain
        /// and hurdle boost lines, four rounds of gap groups, then the two ramp passes again.
        /// </summary>
        private IEnumerable<TrackSprite> CreateTrackSequence2()
        {
            // Warm-up: three dirt, two health, two stamina and three dirt lines, all with
            // medium-coin loot and no hurdle part.
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.MediumCoins, 0f));
            // Each pass yields eight plain boost lines, then eight hurdle lines whose super-bomb
            // counts rise and fall as 2, 3, 4, 5, 5, 4, 3, 2 plus l; the two middle lines swap the
            // star hurdle for a super-star hurdle.
            for (var l = 0; l < 2; ++l)
            {
                for (var i = 0; i < 8; ++i)
                {
                    yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.HighCoins, .2f));
                }
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2 + l), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3 + l), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4 + l), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5 + l), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5 + l), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4 + l), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3 + l), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2 + l), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
            }

            // Ten hurdle-free boost lines separate the ramps from the denser blocks that follow.
            for (var i = 0; i < 10; ++i)
            {
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.HighCoins, .2f));
            }

            for (var i = 0; i < 10; ++i)
            {
                // Fixed load per line: four super-bomb and two super-star hurdles, merged by
                // Concat.
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateSuperStarHurdle, 2)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
            }

            for (var i = 0; i < 10; ++i)
            {
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.HighCoins, .2f));
            }

            for (var i = 0; i < 10; ++i)
            {
                // SpawnGapGroup gets two mixed groups (4 super-bombs + 2 super-stars, then 2
                // super-stars + 8 super-bombs) and 125 as its last argument.
                yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 4), SpawnMany(CreateSuperStarHurdle, 2)), Concat(SpawnMany(CreateSuperStarHurdle, 2), SpawnMany(CreateSuperBombHurdle, 8)), 125), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
            }

            // Four rounds, each ten plain boost lines then 5 + i gap-group lines, so rounds run
            // 15, 16, 17 and 18 segments.
            for (var i = 0; i < 4; ++i)
            {
                for (var j = 0; j < 10; ++j)
                {
                    yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.HighCoins, .2f));
                }
                for (var j = 0; j < 5 + i; ++j)
                {
                    // The first group drops to three super-bombs, and the last argument shrinks by
                    // 20 per round: 125, 105, 85, then 65.
                    yield return CombineTrackParts(CreateBoostTrack(), SpawnGapGroup(Concat(SpawnMany(CreateSuperBombHurdle, 3), SpawnMany(CreateSuperStarHurdle, 2)), Concat(SpawnMany(CreateSuperStarHurdle, 2), SpawnMany(CreateSuperBombHurdle, 8)), 125 - 20 * i), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                }
            }

            // The closing pair of passes repeats the ramp from the earlier loop with i in place of
            // l, so super-bomb counts again run 2 to 5 and then 3 to 6.
            for (var i = 0; i < 2; ++i)
            {
                for (var j = 0; j < 8; ++j)
                {
                    yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0f, LootType.HighCoins, .2f));
                }
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2 + i), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3 + i), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4 + i), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5 + i), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 5 + i), SpawnMany(CreateSuperStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 4 + i), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 3 + i), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
                yield return CombineTrackParts(CreateBoostTrack(), Concat(SpawnMany(CreateSuperBombHurdle, 2 + i), SpawnMany(CreateStarHurdle, 1)), Concat(CreateLoot(0f, LootType.HighCoins, .75f), CreateLoot(50f, LootType.HighCoins, 0.2f)));
            }
        }
    }
}
