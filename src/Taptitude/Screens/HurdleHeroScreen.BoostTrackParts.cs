/*
 * Builds one fixed course of track segments for the hurdle screen as a lazy sequence. Every
 * segment is a dirt or boost track piece passed to CombineTrackParts together with an optional
 * hurdle set and a loot set. Plain segments pass null for hurdles and carry only low-coin loot;
 * hurdle segments get their hurdles from SpawnMany or SpawnGapGroup and add high-coin loot. The
 * course alternates runs of six plain segments with short hurdle runs, and the hurdle runs after
 * the repeated gap-group block come back in the reverse order of those before it.
 */
using System.Collections.Generic;
using Taptitude.Sprites;
using MiveNix;
using Microsoft.Xna.Framework;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Because this is an iterator, nothing is built until the caller advances it, and each
        /// advance runs the Create calls for one segment only. The sequence is finite, 74 segments
        /// in all, so the caller must handle its end.
        /// </summary>
        protected IEnumerable<TrackSprite> CreateTrackParts1()
        {
            // The opening six segments are the only dirt pieces; every later segment uses
            // CreateBoostTrack.
            for (var i = 0; i < 6; i++)
                yield return CombineTrackParts(CreateDirtTrack(), null,
                    CreateLoot(0f, LootType.LowCoins, 0f));

            // Six plain boost segments follow, each with null hurdles and a single low-coin loot
            // call whose two float arguments are both zero.
            for (var i = 0; i < 6; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null,
                    CreateLoot(0f, LootType.LowCoins, 0f));

            // The first hurdle run has four segments: one super bomb, two super boxes, two super
            // boxes, then one super bomb. Each joins, through Concat, a low-coin call with 0.75 as
            // its third argument and a high-coin call with 50 as its first.
            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // A run of six plain boost segments comes before each hurdle run and keeps it apart
            // from the one before.
            for (var i = 0; i < 6; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null,
                    CreateLoot(0f, LootType.LowCoins, 0f));

            // The second run has five segments whose hurdle counts go 1, 2, 3, 2, 1, switching
            // between super bombs and super boxes: bomb, box, bomb, box, bomb.
            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 3),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // The outer loop runs twice, so its 13 segments (six plain, seven gap groups) appear
            // back to back, 26 segments in total.
            for (var i = 0; i < 2; i++)
            {
                for (var j = 0; j < 6; j++)
                    yield return CombineTrackParts(CreateBoostTrack(), null,
                        CreateLoot(0f, LootType.LowCoins, 0f));

                // Each SpawnGapGroup call takes two hurdle groups and 75 as its third argument.
                // The first group is boxes then a bomb, and the second is a bomb then boxes.
                // Across the seven segments the boxes split 1+5, 2+4, 3+3, 3+3, 3+3, 2+4, 1+5, so
                // every segment holds six boxes and two bombs. Unlike the other hurdle segments,
                // the high-coin loot here passes 0 rather than 50 as its first argument.
                yield return CombineTrackParts(CreateBoostTrack(),
                    SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)),
                    Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 5)), 75f),
                   Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(0f, LootType.HighCoins)));

                yield return CombineTrackParts(CreateBoostTrack(),
                    SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)),
                    Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 4)), 75f),
                   Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(0f, LootType.HighCoins)));

                yield return CombineTrackParts(CreateBoostTrack(),
                    SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateBombHurdle, 1)),
                    Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75f),
                   Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(0f, LootType.HighCoins)));

                // This middle segment of the seven is the only one that uses super bombs in place
                // of bombs; its 3+3 box split matches its neighbours.
                yield return CombineTrackParts(CreateBoostTrack(),
                    SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateSuperBombHurdle, 1)),
                    Concat(SpawnMany(CreateSuperBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75f),
                   Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(0f, LootType.HighCoins)));

                yield return CombineTrackParts(CreateBoostTrack(),
                    SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 3), SpawnMany(CreateBombHurdle, 1)),
                    Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 3)), 75f),
                   Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(0f, LootType.HighCoins)));

                yield return CombineTrackParts(CreateBoostTrack(),
                    SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 2), SpawnMany(CreateBombHurdle, 1)),
                    Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 4)), 75f),
                   Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(0f, LootType.HighCoins)));

                yield return CombineTrackParts(CreateBoostTrack(),
                    SpawnGapGroup(Concat(SpawnMany(CreateBoxHurdle, 1), SpawnMany(CreateBombHurdle, 1)),
                    Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateBoxHurdle, 5)), 75f),
                   Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(0f, LootType.HighCoins)));
            }

            // After the loop, six plain segments lead into the same five-segment 1, 2, 3, 2, 1 run
            // that came before the loop.
            for (var i = 0; i < 6; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null,
                    CreateLoot(0f, LootType.LowCoins, 0f));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 3),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // The last six plain segments lead into a repeat of the first four-segment run, so the
            // course ends on hurdles rather than plain track.
            for (var i = 0; i < 6; i++)
                yield return CombineTrackParts(CreateBoostTrack(), null,
                    CreateLoot(0f, LootType.LowCoins, 0f));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBoxHurdle, 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // This final super bomb segment is the last item yielded, after which enumeration
            // ends.
            yield return CombineTrackParts(CreateBoostTrack(),
                SpawnMany(CreateSuperBombHurdle, 1),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));
        }
    }
}
