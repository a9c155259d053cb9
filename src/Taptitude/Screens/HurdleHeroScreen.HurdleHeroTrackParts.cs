/*
 * Lays out a fixed, hand-authored course for the hurdle screen as a lazy sequence of 143 track
 * segments, consumed in order by whatever enumerates it. Each segment is built by
 * CombineTrackParts from a base track, a hurdle set or null, and loot. Because the method is an
 * iterator, each segment's sprites are created only when the consumer advances to it, and
 * enumerating again builds fresh sprites. The course opens with 12 hurdle-free segments, then
 * mixes static hurdle sections with oscillating ones.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Input;
using MiveNix.Util;
using ZoomShell;
using MiveNix;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Each yield produces exactly one segment, so the order of the yields is the order of the
        /// course. Segment counts below are worked from the loop bounds.
        /// </summary>
        IEnumerable<TrackSprite> GetHurdleHeroTrackParts()
        {
            // Segments 1–3 are plain dirt with a single coin and no hurdles, giving a warm-up
            // before anything can be hit.
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }
            for (int i = 0; i < 2; i++)
            {
                // Segments 4–5 swap the base for the health track. The hurdle slot stays null and
                // the loot stays a single coin, so only the ground changes.
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }
            for (int i = 0; i < 2; i++)
            {
                // Segments 6–7 do the same with the stamina track.
                yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }
            for (int i = 0; i < 3; i++)
            {
                // Segments 8–12 return to plain dirt. The loop gives three and the two single
                // yields below add two more before the first hurdles.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            // First hurdle section: two super boxes followed by one bomb, with a medium coin built
            // with 0.75f and a high coin. This pattern and the two coin-only segments after it
            // repeat three times (segments 13–21).
            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateSuperBoxHurdle, 2), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            // A lambda is passed rather than a built loot sprite so that SpawnMany receives a
            // factory it can call itself, together with the count of 3.
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));

            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateSuperBoxHurdle, 2), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));

            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateSuperBoxHurdle, 2), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));

            // The fourth copy of the opening hurdle pattern (segment 22) closes this section
            // without the trailing coin segments.
            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateSuperBoxHurdle, 2), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            for (int i = 0; i < 6; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
                // Alternates single-coin segments with a single bomb passed through
                // ApplyOscillation. The third argument is 0 when i is even and PiOver2 when odd,
                // so neighbouring oscillating segments start a quarter-cycle apart (i = 0 gives 0,
                // i = 1 gives PiOver2). Six passes add 12 segments, 23–34.
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(SpawnMany<HurdleSprite>(CreateBombHurdle, 1), 300, 0.6f, i % 2 == 0 ? 0 : MathHelper.PiOver2), Concat(SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 5), CreateLoot(0, LootType.HighCoins, 0)));
            }

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            // Second static section (after two breather segments, 35–36): three bombs and then two
            // boxes, repeated with coin segments for segments 37–46.
            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 3), SpawnMany<HurdleSprite>(CreateBoxHurdle, 2)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));

            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 3), SpawnMany<HurdleSprite>(CreateBoxHurdle, 2)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));

            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 3), SpawnMany<HurdleSprite>(CreateBoxHurdle, 2)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));

            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 3), SpawnMany<HurdleSprite>(CreateBoxHurdle, 2)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            for (int i = 0; i < 10; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
                // Same alternation as the earlier oscillating block, but with two bombs and 0.8f
                // in place of 0.6f. Ten passes give segments 47–66.
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(SpawnMany<HurdleSprite>(CreateBombHurdle, 2), 300, 0.8f, i % 2 == 0 ? 0 : MathHelper.PiOver2), Concat(SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 5), CreateLoot(0, LootType.HighCoins, 0)));
            }

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            // Segment 69, after two breathers, introduces the super bomb alongside one box.
            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateBoxHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));

            // Eight pairs of a three-coin segment and a box plus bomb segment give segments 70–85.
            for (int i = 0; i < 8; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateBoxHurdle, 1), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            }

            for (int i = 0; i < 10; i++)
            {
                // The nested Concat keeps the order bomb, super bomb, bomb inside one oscillating
                // group. The second argument rises to 1, and the phase alternates 0 and PiOver2 as
                // before. These are segments 86–95.
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(Concat(Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), 300, 1, i % 2 == 0 ? 0 : MathHelper.PiOver2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            }
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            // After breathers 96–97, segment 98 pairs a super box with a super bomb.
            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateSuperBoxHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            for (int i = 0; i < 8; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
                // Segments 99–114: each pass yields a coin segment, then a super box followed by
                // two bombs.
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateSuperBoxHurdle, 1), SpawnMany<HurdleSprite>(CreateBombHurdle, 2)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            }

            for (int i = 0; i < 10; i++)
            {
                // Unlike the earlier blocks, the phase grows with i. Even i uses i·π/3 and odd i
                // uses i·π/2, so i = 2 gives 2π/3, i = 3 gives 3π/2 and i = 4 gives 4π/3, and no
                // two neighbours share a phase. This block gives segments 115–124, each with two
                // super bombs between two bombs.
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(Concat(Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 1), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 2)), SpawnMany<HurdleSprite>(CreateBombHurdle, 1)), 300, 1, i % 2 == 0 ? i * MathHelper.Pi/3 : i * MathHelper.Pi/2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            }
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));

            // Segment 127, after two breathers, holds two bombs and a super bomb.
            yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateBombHurdle, 2), SpawnMany<HurdleSprite>(CreateSuperBombHurdle, 1)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            // Final block, segments 128–143. The iterator ends after its last pass, so nothing is
            // yielded past the 143rd segment.
            for (int i = 0; i < 8; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0), 3));
                // The densest static group in the course: one super box followed by three bombs.
                yield return CombineTrackParts(CreateDirtTrack(), Concat(SpawnMany<HurdleSprite>(CreateSuperBoxHurdle, 1), SpawnMany<HurdleSprite>(CreateBombHurdle, 3)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins, 0)));
            }
        }
    }
}
