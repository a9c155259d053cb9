/*
 * Lazily produces the level's fixed, ordered list of track segments, 155 in total, each built by
 * CombineTrackParts from three things: a track piece, a hurdle group or null for none, and loot.
 * Hurdle groups are joined with Concat from runs made by SpawnMany, and some are passed through
 * ApplyOscillation. The order runs from easy to hard: plain openers first, then ramping boost
 * waves, long oscillating stretches, and a final bomb stretch.
 */
using System;
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Because this is an iterator, each segment's Create calls run only when the caller
        /// advances to that segment, and every new enumeration builds fresh segments.
        /// </summary>
        protected IEnumerable<TrackSprite> CreateTrackShapes()
        {
            // The first ten segments (3 dirt, 2 health, 2 stamina, 3 dirt) carry no hurdles and
            // one coin loot each, before any obstacles appear.
            for(var i = 0; i < 3; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));

            for(var i = 0; i < 2; i++)
                yield return CombineTrackParts(CreateHealthTrack(), null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));

            for (var i = 0; i < 2; i++)
                yield return CombineTrackParts(CreateStaminaTrack(), null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));

            for (var i = 0; i < 3; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            
            for (var lines = 0; lines < 3; lines++)
            {
                // Wave size grows with the outer index, so the three passes yield 2, 3 and 4 boost
                // segments, 9 in all; the last argument to ApplyOscillation rises by 0.25 per
                // repeat (0, 0.25, 0.5, 0.75).
                for (var repeats = 0; repeats < 2 + lines; repeats++)
                    yield return CombineTrackParts(CreateBoostTrack(),
                        Concat(
                            Concat(SpawnMany(CreateStarHurdle, 5),
                                   SpawnMany(CreateSuperStarHurdle, 2)),
                            ApplyOscillation(Concat(SpawnMany(CreateSuperStarHurdle, 2), SpawnMany(CreateStarHurdle, 8)),
                                160f, 2.5f, 0.25f * repeats)),
                        Concat(CreateLoot(0, LootType.HighCoins, 0.75f),
                               CreateLoot(0, LootType.HighCoins, 0f)));

                // Three hurdle-free dirt segments follow each boost wave.
                for (var repeats = 0; repeats < 3; repeats++)
                    yield return CombineTrackParts(CreateDirtTrack(), null, 
                        CreateLoot(0, LootType.HighCoins, 0.2f));
            }

            // The 0.25 step continues across all 45 segments, so the last one passes 11.
            for (var repeats = 0; repeats < 45; repeats++)
                yield return CombineTrackParts(CreateDirtTrack(),
                    ApplyOscillation(Concat(SpawnMany(CreateSuperStarHurdle, 2), SpawnMany(CreateStarHurdle, 8)),
                            160f, 2.5f, 0.25f * repeats),
                        Concat(CreateLoot(0, LootType.HighCoins, 0.75f),
                               CreateLoot(0, LootType.HighCoins, 0f)));

            // Three plain dirt segments separate the two oscillating sections.
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.2f));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.2f));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins, 0.2f));

            // The second block has four passes, giving boost waves of 2 through 5 segments with
            // three super-star hurdles instead of two. Each pass also adds five dirt segments, for
            // 34 segments in all.
            for (var lines = 0; lines < 4; lines++)
            {
                for (var repeats = 0; repeats < 2 + lines; repeats++)
                    yield return CombineTrackParts(CreateBoostTrack(),
                        Concat(
                            Concat(SpawnMany(CreateStarHurdle, 5),
                                   SpawnMany(CreateSuperStarHurdle, 3)),
                            ApplyOscillation(Concat(SpawnMany(CreateSuperStarHurdle, 2), SpawnMany(CreateStarHurdle, 8)),
                                160f, 2.5f, 0.25f * repeats)),
                        Concat(CreateLoot(0, LootType.HighCoins, 0.75f),
                               CreateLoot(0, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));

                for (var repeats = 0; repeats < 3; repeats++)
                    yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(
                            Concat(Concat(SpawnMany(CreateStarHurdle, 1),
                                SpawnMany(CreateSuperStarHurdle, 2)), SpawnMany(CreateStarHurdle, 1)), 
                            120f, 1.2f, repeats % 2 == 0 ? repeats * (float)Math.PI / 3 : repeats * (float)Math.PI / 2),
                        Concat(CreateLoot(-90, LootType.HighCoins, 0.75f),
                               CreateLoot(160, LootType.HighCoins, 0f)));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.HighCoins, 0.2f));
            }

            // The closing 45 segments swap star hurdles for bomb hurdles and use 2.75 in place of
            // 2.5.
            for (var repeats = 0; repeats < 45; repeats++)
                yield return CombineTrackParts(CreateDirtTrack(),
                    ApplyOscillation(Concat(SpawnMany(CreateSuperStarHurdle, 3), SpawnMany(CreateBombHurdle, 8)),
                            160f, 2.75f, 0.25f * repeats),
                        Concat(CreateLoot(0, LootType.HighCoins, 0.75f),
                               CreateLoot(0, LootType.HighCoins, 0f)));
        }
    }
}
