/*
 * Builds two scripted track layouts for the hurdle runner as iterator methods, each yielding one
 * TrackSprite segment at a time. Every segment comes from CombineTrackParts, which gets a track
 * piece, a hurdle group (null leaves the segment clear) and loot. Because the methods use yield
 * return, no track, hurdle or loot object is created until the consumer advances the enumerator,
 * and enumerating again builds fresh objects. Both layouts alternate plain coin track with
 * bomb-hurdle sections and place a health track early on.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Yields 58 segments in fixed order: 3 dirt, 2 health and 3 dirt segments, then
        /// hurdle-and-rest blocks. The hurdle groups grow from two bombs to mixed bomb and
        /// super-bomb sets with an oscillated part, and the sequence ends on a 15-segment
        /// paired-bomb block.
        /// </summary>
        IEnumerable<TrackSprite> tutorialTrials()
        {
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            }
            // The two health tracks sit between plain dirt stretches and, like them, carry no
            // hurdles, only medium coins.
            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins));
            }
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            }
            for (int i = 0; i < 5; i++)
            {
                // Each pass gives two bomb-hurdle segments and then one clear segment, so the 5
                // passes yield 15 segments. Hurdle segments join two loot groups with Concat: a
                // medium-coin group with an extra 0.75 argument and a high-coin group.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            }

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

            for (int i = 0; i < 3; i++)
            {
                // Hurdle set: one bomb and one super bomb as created, then one super bomb and five
                // bombs passed through ApplyOscillation. Its last argument is 0.5 * i, so the
                // three passes use 0, 0.5 and 1.0, and each pass is followed by two clear
                // segments.
                yield return CombineTrackParts(CreateDirtTrack(), Concat(Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBombHurdle, 1)), ApplyOscillation(Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 5)), 160, 2.5f, (float)0.5 * i)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            }

            // Same pattern with two leading bombs instead of one. The last ApplyOscillation
            // argument is fixed at 1.5, continuing the 0.5 steps of the loop above.
            yield return CombineTrackParts(CreateDirtTrack(), Concat(Concat(SpawnMany(CreateBombHurdle, 2), SpawnMany(CreateSuperBombHurdle, 1)), ApplyOscillation(Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 5)), 160, 2.5f, 1.5f)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

            for (int i = 0; i < 3; i++)
            {
                // 0.5 * (i + 4) gives 2.0, 2.5 and 3.0, so across this method that argument rises
                // in 0.5 steps from 0 to 3.0.
                yield return CombineTrackParts(CreateDirtTrack(), Concat(Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBombHurdle, 1)), ApplyOscillation(Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 5)), 160, 2.5f, (float)0.5 * (i + 4))), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
                // The lambda hands SpawnMany a factory for the two-argument CreateLoot overload
                // and asks for four medium-coin groups, where other clear segments get one.
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0.75f), 4));
            }

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));

            // Mirrors the earlier 5-pass bomb block, except that its clear segments carry the
            // four-group loot.
            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0.75f), 4));
            }
        }


        /// <summary>
        /// Yields 31 segments: ten clear warm-up segments with a health track as the seventh, then
        /// the hurdle sets of tutorialTrials with far fewer clear segments between them.
        /// </summary>
        IEnumerable<TrackSprite> completeDifficultRun()
        {
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            }
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            for (int i = 0; i < 3; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), Concat(Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBombHurdle, 1)), ApplyOscillation(Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 5)), 160, 2.5f, (float)0.5 * i)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
                // Each pass pairs the stepping set above with this one, which has two leading
                // bombs and a fixed 1.5 on every pass.
                yield return CombineTrackParts(CreateDirtTrack(), Concat(Concat(SpawnMany(CreateBombHurdle, 2), SpawnMany(CreateSuperBombHurdle, 1)), ApplyOscillation(Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 5)), 160, 2.5f, (float)1.5)), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            }
            for (int i = 0; i < 3; i++)
            {
                // Single hurdle segments with last argument 2.0, 2.5 and 3.0, run back to back
                // with no clear segment between them.
                yield return CombineTrackParts(CreateDirtTrack(), Concat(Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBombHurdle, 1)), ApplyOscillation(Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBombHurdle, 5)), 160, 2.5f, (float)0.5 * (i + 4))), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            }
            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
            for (int i = 0; i < 5; i++)
            {
                // Ends on five consecutive paired-bomb segments, with no trailing clear segment.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 2), Concat(CreateLoot(0, LootType.MediumCoins, 0.75f), CreateLoot(0, LootType.HighCoins)));
            }
        }
    }
}
