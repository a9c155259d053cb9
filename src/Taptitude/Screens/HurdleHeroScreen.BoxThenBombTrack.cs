/*
 * Builds this screen's hurdle course as an ordered, lazily produced sequence of track segments.
 * Each segment comes from CombineTrackParts, which takes a track piece, an optional hurdle group
 * (null for none) and a loot group. The course runs in a fixed order: a ten-segment opening with
 * coins only, four rounds of a box-hurdle pattern, a two-segment dirt break, then four rounds of
 * the same pattern with bomb hurdles. That makes 84 segments in all.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        #region Initialisation
        /// <summary>
        /// Being an iterator, the body runs only as the caller enumerates, so no sprite is created
        /// when the method is called. Enumerating the result again calls every factory again and
        /// builds fresh pieces.
        /// </summary>
        protected virtual IEnumerable<TrackSprite> BuildTrackSprites()
        {
            // Opening segments pass null for hurdles and carry medium coins only.
            for (var i = 0; i < 3; ++i)
                yield return CombineTrackParts(CreateDirtTrack(), null, 
                    CreateLoot(0, LootType.MediumCoins));

            // Health tracks come before stamina tracks, two of each, between two runs of three
            // dirt segments.
            for (var i = 0; i < 2; ++i)
                yield return CombineTrackParts(CreateHealthTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

            for (var i = 0; i < 2; ++i)
                yield return CombineTrackParts(CreateStaminaTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

            for (var i = 0; i < 3; ++i)
                yield return CombineTrackParts(CreateDirtTrack(), null, 
                    CreateLoot(0, LootType.MediumCoins));

            // Each of the four rounds yields nine segments: two gap groups, two coin-only, three
            // box runs and two coin-only, so 4 × 9 = 36.
            for (var i = 0; i < 4;++i )
            {
                // SpawnGapGroup gets two concatenated hurdle lists plus 75. The first list is one
                // super box then one super bomb; the second is one super bomb then five super
                // boxes. The loot pairs medium coins given 0.75f with high coins at 0.
                for (var j = 0; j < 2; ++j)
                    yield return CombineTrackParts(CreateDirtTrack(), 
                        SpawnGapGroup(
                            Concat(
                                SpawnMany(CreateSuperBoxHurdle, 1),
                                SpawnMany(CreateSuperBombHurdle, 1)),
                            Concat(
                                SpawnMany(CreateSuperBombHurdle, 1),
                                SpawnMany(CreateSuperBoxHurdle, 5)),
                                75),
                        Concat(
                            CreateLoot(0, LootType.MediumCoins, 0.75f), 
                            CreateLoot(0, LootType.HighCoins)));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

                // Box counts go 2, 3, 2 across these three segments. Each one pairs medium coins
                // at 0 with 0.75f and high coins at 50.
                yield return CombineTrackParts(CreateDirtTrack(), 
                    SpawnMany(CreateBoxHurdle, 2),
                    Concat(
                        CreateLoot(0, LootType.MediumCoins, 0.75f),
                        CreateLoot(50, LootType.HighCoins)));

                yield return CombineTrackParts(CreateDirtTrack(), 
                    SpawnMany(CreateBoxHurdle, 3),
                    Concat(
                        CreateLoot(0, LootType.MediumCoins, 0.75f),
                        CreateLoot(50, LootType.HighCoins)));

                yield return CombineTrackParts(CreateDirtTrack(), 
                    SpawnMany(CreateBoxHurdle, 2),
                    Concat(
                        CreateLoot(0, LootType.MediumCoins, 0.75f),
                        CreateLoot(50, LootType.HighCoins)));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));
            }

            // Two coin-only dirt segments separate the box section from the bomb section.
            for (int i = 0; i < 2; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

            // Matches the box rounds with bomb hurdles, again nine segments per round. The gap
            // lists are larger here: two bombs plus one super bomb, then one super bomb plus ten
            // bombs.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 2; j++)
                    yield return CombineTrackParts(CreateDirtTrack(),
                        SpawnGapGroup(
                            Concat(
                                SpawnMany(CreateBombHurdle, 2),
                                SpawnMany(CreateSuperBombHurdle, 1)),
                            Concat(
                                SpawnMany(CreateSuperBombHurdle, 1),
                                SpawnMany(CreateBombHurdle, 10)),
                                75),
                        Concat(
                            CreateLoot(0, LootType.MediumCoins, 0.75f),
                            CreateLoot(0, LootType.HighCoins)));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

                // Bomb counts go 2, 3, 2, with the same loot pairing as the box runs.
                yield return CombineTrackParts(CreateDirtTrack(), 
                    SpawnMany(CreateBombHurdle, 2),
                    Concat(
                        CreateLoot(0, LootType.MediumCoins, 0.75f),
                        CreateLoot(50, LootType.HighCoins)));

                yield return CombineTrackParts(CreateDirtTrack(), 
                    SpawnMany(CreateBombHurdle, 3),
                    Concat(
                        CreateLoot(0, LootType.MediumCoins, 0.75f),
                        CreateLoot(50, LootType.HighCoins)));

                yield return CombineTrackParts(CreateDirtTrack(), 
                    SpawnMany(CreateBombHurdle, 2),
                    Concat(
                        CreateLoot(0, LootType.MediumCoins, 0.75f),
                        CreateLoot(50, LootType.HighCoins)));

                // Each round closes with two coin-only segments, so the whole course ends on plain
                // dirt.
                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));

                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0, LootType.MediumCoins));
            }
        }
        #endregion
    }
}
