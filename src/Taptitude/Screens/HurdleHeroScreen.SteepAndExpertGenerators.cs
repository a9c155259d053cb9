/*
 * Builds two fixed, finite track sequences, one for steep mode and one for expert mode, as lazy
 * iterators: each step yields a TrackSprite from CombineTrackParts, given a track body, a hurdle
 * set (null for a track with none) and loot. Because they use yield return, no track is built
 * until the caller pulls it, and each pull calls the Create and SpawnMany helpers again, so every
 * yielded track gets its own sprites. The steep sequence yields 34 tracks and the expert sequence
 * yields 33, and each ends with a dirt track holding eight high-coin loot items.
 */
using System;
using System.Collections.Generic;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    /// <summary>
    /// screen for steeple chase
    /// </summary>
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {

        #region Non Public implementation

        #region Steep procedural generators

        /// <summary>
        /// Yields warm-up dirt and health tracks, then growing loot and boost tracks, then ten
        /// oscillating hurdle combos, then loot and boost again before the final dirt track.
        /// </summary>
        private IEnumerable<TrackSprite> GenerateTracksSteep()
        {
            //three dirt tracks to start
            for (int i = 0; i < 3; i++)
            {
                // Every track carries at least one medium-coin loot item, even when it has no
                // hurdles.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }
            //two health tracks
            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

            //increasing number of loot tracks
            for (int i = 0; i < 5; i++)
            {
                // The count i + 1 gives 1, 2, 3, 4 and 5 loot items across the five tracks.
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0f), i + 1));
            }

            //boost tracks
            for (int i = 0; i < 4; i++)
            {
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

            //double hurdle combo
            for (int i = 0; i < 10; i++)
            {

                // The hurdle list is one bomb, two super bombs and one bomb, in that order, and is
                // passed to ApplyOscillation with 300 and 1.5f. The last argument changes by
                // index: even i uses i·π/3 and odd i uses i·π/2. For example, i = 2 gives about
                // 2.09 and i = 3 gives about 4.71, so neighbouring tracks do not share a value.
                // Loot is a medium-coin item at 0 and a high-coin item at 50.
                yield return CombineTrackParts(CreateDirtTrack(), ApplyOscillation(Concat(Concat(SpawnMany(CreateBombHurdle, 1), SpawnMany(CreateSuperBombHurdle, 2)), SpawnMany(CreateBombHurdle, 1)), 300, 1.5f, i % 2 == 0 ? i * (float)Math.PI / 3 : i * (float)Math.PI / 2), Concat(CreateLoot(0, LootType.MediumCoins), CreateLoot(50, LootType.HighCoins, 0)));
            }

            //increasing number of loot tracks
            for (int i = 0; i < 5; i++)
            {
                // Same growing loot ramp as before, 1 to 5 medium-coin items.
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0f), i + 1));
            }

            //boost tracks
            for (int i = 0; i < 4; i++)
            {
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

            //come back to dirt
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.HighCoins, 0f), 8));
        }

        /// <summary>
        /// Yields the same warm-up as the steep sequence, then plain bomb-hurdle tracks, a loot
        /// ramp and boosts. After that come five oscillating super-bomb streams with one plain
        /// track among them, then boosts and the final dirt track.
        /// </summary>
        private IEnumerable<TrackSprite> GenerateTracksExpert()
        {
            //three dirt tracks to start
            for (int i = 0; i < 3; i++)
            {
                // These tracks match the start of the steep sequence, so both modes open the same
                // way.
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

            //two health tracks
            for (int i = 0; i < 2; i++)
            {
                yield return CombineTrackParts(CreateHealthTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

            //increasing number of loot tracks
            for (int i = 0; i < 5; i++)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0f), i + 1));
            }

            //double hurdle track
            yield return CombineTrackParts(CreateDirtTrack(),
                SpawnMany(CreateBombHurdle, 3),
                Concat(CreateLoot(0, LootType.MediumCoins), CreateLoot(50, LootType.HighCoins, 0)));


            // This track has four bomb hurdles, between two three-hurdle tracks.
            yield return CombineTrackParts(CreateDirtTrack(),
                SpawnMany(CreateBombHurdle, 4),
                Concat(CreateLoot(0, LootType.MediumCoins), CreateLoot(50, LootType.HighCoins, 0)));

            //double hurdle track
            yield return CombineTrackParts(CreateDirtTrack(),
                SpawnMany(CreateBombHurdle, 3),
                Concat(CreateLoot(0, LootType.MediumCoins), CreateLoot(50, LootType.HighCoins, 0)));

            //increasing number of loot tracks
            for (int i = 0; i < 5; i++)
            {
                // Loot ramp again, 1 to 5 items, placed between the hurdle block and the boosts.
                yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.MediumCoins, 0f), i + 1));
            }

            //boost tracks
            for (int i = 0; i < 4; i++)
            {
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

            //expanding and contracting hurdle stream
            yield return CombineTrackParts(CreateDirtTrack(),
                ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 3),
                30, 3, 30),
                Concat(CreateLoot(30, LootType.MediumCoins), CreateLoot(80, LootType.HighCoins, 0)));


            // A plain three-bomb track with no oscillation, placed between the first and second
            // oscillating streams.
            yield return CombineTrackParts(CreateDirtTrack(),
                SpawnMany(CreateBombHurdle, 3),
                Concat(CreateLoot(0, LootType.MediumCoins), CreateLoot(50, LootType.HighCoins, 0)));

            //expanding and contracting hurdle stream
            yield return CombineTrackParts(CreateDirtTrack(),
                ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 3),
                30, 3, 0),
                Concat(CreateLoot(30, LootType.MediumCoins), CreateLoot(80, LootType.HighCoins, 0)));

            //expanding and contracting hurdle stream
            yield return CombineTrackParts(CreateDirtTrack(),
                ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 3),
                30, 3, 30),
                Concat(CreateLoot(30, LootType.MediumCoins), CreateLoot(80, LootType.HighCoins, 0)));

            //expanding and contracting hurdle stream
            yield return CombineTrackParts(CreateDirtTrack(),
                ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 3),
                30, 3, 60),
                Concat(CreateLoot(30, LootType.MediumCoins), CreateLoot(80, LootType.HighCoins, 0)));

            //expanding and contracting hurdle stream
            yield return CombineTrackParts(CreateDirtTrack(),
                ApplyOscillation(SpawnMany(CreateSuperBombHurdle, 3),
                30, 3, 90),
                Concat(CreateLoot(30, LootType.MediumCoins), CreateLoot(80, LootType.HighCoins, 0)));

            //boost tracks
            for (int i = 0; i < 4; i++)
            {
                // Four boost tracks follow the oscillating streams and come before the final loot
                // track.
                yield return CombineTrackParts(CreateBoostTrack(), null, CreateLoot(0, LootType.MediumCoins, 0));
            }

            //come back to dirt and loot
            yield return CombineTrackParts(CreateDirtTrack(), null, SpawnMany(() => CreateLoot(LootType.HighCoins, 0f), 8));
        }


        #endregion

        #endregion
    }
}
