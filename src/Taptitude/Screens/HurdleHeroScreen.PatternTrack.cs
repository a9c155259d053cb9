/*
 * Defines the track segments that make up HurdleHeroScreen's Pattern as a C# iterator, so segments
 * are built only as the caller enumerates them. Each fresh enumeration calls all the factories
 * again and starts from the first segment. Each step passes CombineTrackParts three things: a
 * track from CreateDirtTrack, CreateHealthTrack or CreateStaminaTrack, a hurdle collection or
 * null, and loot. It then yields the result. The sequence runs from hurdle-free segments through
 * coin runs into nested, oscillated hurdle groups, 71 segments in all.
 */
namespace Taptitude.Screens
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Taptitude.Sprites;

    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        public IEnumerable<TrackSprite> Pattern
        {
            get
            {
                // The single counter loops is shared by every for block below. Each block resets
                // it to zero, and several blocks feed it into counts and the last ApplyOscillation
                // argument, so changing a loop bound also changes those values.
                int loops;
                for (loops = 0; loops < 3; loops++)
                {
                    // The seven opening segments pass null for hurdles and one loot from the
                    // three-argument CreateLoot: three dirt tracks, then two health tracks, then
                    // two stamina tracks.
                    yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                }
                for (loops = 0; loops < 2; loops++)
                {
                    yield return base.CombineTrackParts(CreateHealthTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                }
                for (loops = 0; loops < 2; loops++)
                {
                    yield return base.CombineTrackParts(CreateStaminaTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                }
                // Each pass yields three segments, 18 in all. The first two are loot-only, with a
                // SpawnMany count of loops + 1, which runs 1, 2, ... 6 over the passes. The third
                // has four super bomb hurdles and two loot joined by Concat.
                for (loops = 0; loops < 6; loops++)
                {
                    // func and func2 are identical factories handed to SpawnMany instead of a
                    // finished loot. Each uses the two-argument CreateLoot overload on this.
                    Func<Loot> func = delegate {
                        return this.CreateLoot(LootType.LowCoins, 0f);
                    };
                    yield return base.CombineTrackParts(CreateDirtTrack(), null, base.SpawnMany<Loot>(func, loops + 1));
                    Func<Loot> func2 = delegate {
                        return this.CreateLoot(LootType.LowCoins, 0f);
                    };
                    yield return base.CombineTrackParts(CreateDirtTrack(), null, base.SpawnMany<Loot>(func2, loops + 1));
                    yield return base.CombineTrackParts(CreateDirtTrack(), base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 4), base.Concat<Loot>(base.CreateLoot(0f, LootType.MediumCoins, 0.75f), base.CreateLoot(50f, LootType.HighCoins, 0f)));
                }
                // These three plain medium-coin segments separate the bomb run from the first
                // oscillating block. The same three-segment gap recurs before each later
                // oscillating block.
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                for (loops = 0; loops < 4; loops++)
                {
                    // The hurdle argument nests its calls. Four box hurdles go through
                    // SpawnGapGroup with -75, and Concat appends one bomb. That group, plus a bomb
                    // and five boxes, goes through SpawnGapGroup with 100. ApplyOscillation then
                    // gets 100, 1 and loops * 0.3, which is 0, 0.3, 0.6 and 0.9 over the four
                    // passes.
                    yield return base.CombineTrackParts(CreateDirtTrack(), ApplyOscillation(SpawnGapGroup(base.Concat<HurdleSprite>(SpawnGapGroup(null, base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBoxHurdle), 4), -75f), base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 1)), base.Concat<HurdleSprite>(base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 1), base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBoxHurdle), 5)), 100f), 100f, 1f, ((float) loops) * 0.3f), base.Concat<Loot>(base.CreateLoot(60f, LootType.MediumCoins, 0.75f), base.CreateLoot(60f, LootType.HighCoins, 0f)));
                }
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                for (loops = 0; loops < 4; loops++)
                {
                    // The hurdle layout is the same as in the previous block, but ApplyOscillation
                    // gets 2 and loops * 0.5 (0, 0.5, 1, 1.5). The medium-coin loot gets 100
                    // instead of 60 as its first argument.
                    yield return base.CombineTrackParts(CreateDirtTrack(), ApplyOscillation(SpawnGapGroup(base.Concat<HurdleSprite>(SpawnGapGroup(null, base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBoxHurdle), 4), -75f), base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 1)), base.Concat<HurdleSprite>(base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 1), base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBoxHurdle), 5)), 100f), 100f, 2f, ((float) loops) * 0.5f), base.Concat<Loot>(base.CreateLoot(100f, LootType.MediumCoins, 0.75f), base.CreateLoot(60f, LootType.HighCoins, 0f)));
                }
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                yield return base.CombineTrackParts(CreateDirtTrack(), null, base.CreateLoot(0f, LootType.MediumCoins, 0f));
                for (loops = 0; loops < 4; loops++)
                {
                    // In this third variant, ApplyOscillation gets 3 and loops * 0.7, giving 0,
                    // 0.7, 1.4 and 2.1. The loot matches the first variant.
                    yield return base.CombineTrackParts(CreateDirtTrack(), ApplyOscillation(SpawnGapGroup(base.Concat<HurdleSprite>(SpawnGapGroup(null, base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBoxHurdle), 4), -75f), base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 1)), base.Concat<HurdleSprite>(base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 1), base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBoxHurdle), 5)), 100f), 100f, 3f, ((float) loops) * 0.7f), base.Concat<Loot>(base.CreateLoot(60f, LootType.MediumCoins, 0.75f), base.CreateLoot(60f, LootType.HighCoins, 0f)));
                }
                // This block repeats the earlier bomb-run shape over five passes (15 segments), so
                // loot counts run 1 to 5. The four-bomb group also goes through ApplyOscillation
                // with 25, 10 and loops * 0.5.
                for (loops = 0; loops < 5; loops++)
                {
                    Func<Loot> func3 = delegate {
                        return this.CreateLoot(LootType.LowCoins, 0f);
                    };
                    yield return base.CombineTrackParts(CreateDirtTrack(), null, base.SpawnMany<Loot>(func3, loops + 1));
                    Func<Loot> func4 = delegate {
                        return this.CreateLoot(LootType.LowCoins, 0f);
                    };
                    yield return base.CombineTrackParts(CreateDirtTrack(), null, base.SpawnMany<Loot>(func4, loops + 1));
                    yield return base.CombineTrackParts(CreateDirtTrack(), ApplyOscillation(base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 4), 25f, 10f, ((float) loops) * 0.5f), base.Concat<Loot>(base.CreateLoot(0f, LootType.MediumCoins, 0.75f), base.CreateLoot(50f, LootType.HighCoins, 0f)));
                }
                // In the last block, each pass pairs a five-loot segment with an oscillated
                // four-bomb group using 30, 20 and loops * 0.5, giving ten segments. After this
                // loop the iterator ends and yields nothing more.
                for (loops = 0; loops < 5; loops++)
                {
                    Func<Loot> func5 = delegate {
                        return this.CreateLoot(LootType.LowCoins, 0f);
                    };
                    yield return base.CombineTrackParts(CreateDirtTrack(), null, base.SpawnMany<Loot>(func5, 5));
                    yield return base.CombineTrackParts(CreateDirtTrack(), ApplyOscillation(base.SpawnMany<HurdleSprite>(new Func<HurdleSprite>(this.CreateSuperBombHurdle), 4), 30f, 20f, ((float) loops) * 0.5f), base.Concat<Loot>(base.CreateLoot(0f, LootType.MediumCoins, 0.75f), base.CreateLoot(50f, LootType.HighCoins, 0f)));
                }
            }
        }
    }
}
