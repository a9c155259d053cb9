/*
 * Defines three lazy iterators that script the order of track segments for a run. Each step yields
 * one segment built by CombineTrackParts from a ground piece, an optional hurdle group and loot.
 * Because they use yield return, a segment is created only when the caller pulls the next one. All
 * three share one shape: plain lead-in segments, then three hurdle segments separated by five and
 * then two plain ones, then five rounds pairing a plain segment with a hurdle segment whose extra
 * loot grows each round.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SelsaVik;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Yields 30 segments in all: 10 lead-in, three hurdle segments with 5 and 2 plain ones
        /// between them, and 10 from the closing loop. Every hurdle group here is two super box
        /// hurdles.
        /// </summary>
        IEnumerable<TrackSprite> GetTrackParts()
        {
            //empty track so the entire track doesn't get spawned at once and a slight delay before the first coin
            for (int i = 0; i < 10; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            // A hurdle segment differs from a plain one by passing a hurdle group instead of null,
            // and by merging two loot calls with Concat.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxHurdle, 2), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 5; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            
            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxHurdle, 2), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 2; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxHurdle, 2), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
                // In round i the hurdle loot is spawned i + 1 times, so 1 to 5. The first argument
                // to the high-coin loot drops by 32 each round: 50, 18, -14, -46, -78 for i = 0 to
                // 4.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxHurdle, 2), Concat(SpawnMany(CreateHurdleLoot, i + 1), CreateLoot(50 - 32 * i, LootType.HighCoins, 0f)));
            }
        }

        /// <summary>
        /// Yields 31 segments. It uses a single bomb hurdle per hurdle segment, and a lead-in of
        /// nine plain segments.
        /// </summary>
        protected IEnumerable<TrackSprite> GetTrackPartsGauntlet()
        {
            for (int i = 0; i < 3; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            // This is the only place in these iterators where the ground is the health track
            // rather than dirt. It sits between two runs of three dirt segments.
            for (int i = 0; i < 3; i++)
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.LowCoins));

            for (int i = 0; i < 3; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 1), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 5; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 1), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 2; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 1), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
                // Follows the same ramp as GetTrackParts: gauntlet loot is spawned 1 to 5 times,
                // and the high-coin argument falls from 50 to -78.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 1), Concat(SpawnMany(CreateGauntletLoot, i + 1), CreateLoot(50 - 32 * i, LootType.HighCoins, 0f)));
            }

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // The final segment doubles the bomb hurdles to two, after one last plain segment.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBombHurdle, 2), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0f)));
        }

        /// <summary>
        /// Yields 32 segments. It has the 10-segment lead-in of GetTrackParts followed by the
        /// gauntlet layout, using super bomb hurdles and loot.
        /// </summary>
        protected IEnumerable<TrackSprite> GetSuperBombTrackPartsGauntlet()
        {
            for (int i = 0; i < 10; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 1), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 5; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 1), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 2; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 1), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins)));

            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
                // Super bomb loot grows from 1 to 5 copies over the five rounds, while the
                // high-coin argument falls by 32 each round.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 1), Concat(SpawnMany(CreateSuperBombLoot, i + 1), CreateLoot(50 - 32 * i, LootType.HighCoins, 0f)));
            }

            yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
            // The closing pair ends on two super bomb hurdles, the only double hurdle in this
            // iterator.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBombHurdle, 2), Concat(CreateLoot(0, LootType.LowCoins, 0.75f), CreateLoot(50, LootType.HighCoins, 0f)));
        }
    }
}
