/*
 * Builds, as lazy iterators, the ordered list of track segments for a standard level and for a
 * trials of death level. Each yielded segment comes from CombineTrackParts, given a surface
 * sprite, a hurdle set or null, and a loot set. It is only constructed when the caller advances
 * the enumeration, so enumerating again reruns every Create call. Both tracks alternate coin-only
 * stretches with hurdle clusters that pay medium coins at offset 0 and high coins at offset 50.
 * The standard track yields 74 segments and the trials track 69, so adding or removing a yield
 * changes level length.
 */
using System.Collections.Generic;

namespace Taptitude.Screens
{
    using Sprites;

    /// <summary>
    /// Represents the level / track screen
    /// </summary>
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Create the track for a regular level
        /// </summary>
        /// <returns>what the track looks like</returns>
        private IEnumerable<TrackSprite> CreateStandardTrack()
        {
            // The level opens with six dirt segments, each passing null for hurdles and carrying
            // only low coins at offset 0.
            for (var k = 0; k < 6; k++)
            {
                yield return CombineTrackParts(this.CreateDirtTrack(), null, this.CreateLoot(0, LootType.LowCoins, 0f));
            }

            // From here to the end of the method, every segment uses boost track as its surface.
            for (var k = 0; k < 5; k++)
            {
                yield return CombineTrackParts(this.CreateBoostTrack(), null, this.CreateLoot(0, LootType.LowCoins, 0f));
            }

            // This is the first hurdle segment, with two super box hurdles. Concat joins the
            // medium coins at offset 0 and the high coins at offset 50 into one loot set.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 2),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 2),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            for (var k = 0; k < 5; k++)
            {
                yield return CombineTrackParts(this.CreateBoostTrack(), null, this.CreateLoot(0, LootType.LowCoins, 0f));
            }

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 2),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            // Bombs first appear here, three in one segment, right after the super box pairs.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateBombHurdle, 3),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            for (var k = 0; k < 5; k++)
            {
                yield return CombineTrackParts(this.CreateBoostTrack(), null, this.CreateLoot(0, LootType.LowCoins, 0f));
            }

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 2),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            // This loot uses the two-argument CreateLoot overload wrapped in SpawnMany with a
            // count of 1. The neighbouring segments call the offset overload directly.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 2),
                                  this.Concat(this.SpawnMany(() => this.CreateLoot(LootType.MediumCoins, 0.75f), 1),
                                              this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateBombHurdle, 4),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateBombHurdle, 3),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            // The coin-only rest stretches grow from five to ten segments from here on, between
            // the harder hurdle clusters.
            for (var k = 0; k < 10; k++)
            {
                yield return CombineTrackParts(this.CreateBoostTrack(), null, this.CreateLoot(0, LootType.LowCoins, 0f));
            }

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateBombHurdle, 1),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateBombHurdle, 2),
                                  this.Concat(this.SpawnMany(() => this.CreateLoot(LootType.MediumCoins, 0.75f), 1),
                                              this.CreateLoot(50, LootType.HighCoins, 0f)));

            // Super bomb hurdles enter the track here, two in one segment, again with the
            // SpawnMany-wrapped medium coin loot.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 2),
                                  this.Concat(this.SpawnMany(() => this.CreateLoot(LootType.MediumCoins, 0.75f), 1),
                                              this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 1),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            for (var k = 0; k < 10; k++)
            {
                yield return CombineTrackParts(this.CreateBoostTrack(), null, this.CreateLoot(0, LootType.LowCoins, 0f));
            }

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 1),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            // Super boxes return in threes, so the cluster here runs one super bomb, then three,
            // three and four hurdles.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 3),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 3),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            // At four super bombs, this segment holds the most hurdles in this cluster.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 4),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            for (var k = 0; k < 10; k++)
            {
                yield return CombineTrackParts(this.CreateBoostTrack(), null, this.CreateLoot(0, LootType.LowCoins, 0f));
            }

            // The closing cluster runs seven hurdle segments back to back, with no rest segments
            // between them. Hurdle counts range from one to four, mixing super box and super bomb,
            // and the method ends after the last one.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 1),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 2),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 3),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 4),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 3),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBoxHurdle, 2),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));

            // This last segment has one super bomb, so the level finishes on a lighter hurdle than
            // the four before it.
            yield return
                CombineTrackParts(this.CreateBoostTrack(), this.SpawnMany(this.CreateSuperBombHurdle, 1),
                                  this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));
        }

        /// <summary>
        /// Create the track for a trials of death level
        /// </summary>
        /// <returns>what the track looks like</returns>
        private IEnumerable<TrackSprite> CreateTrialsOfDeathTrack()
        {
            // On plain segments this track pays medium coins, where the standard track pays low
            // coins.
            for (var k = 0; k < 3; k++)
            {
                yield return CombineTrackParts(this.CreateDirtTrack(), null, this.CreateLoot(0, LootType.MediumCoins, 0f));
            }

            // Two stamina track segments sit between the opening dirt runs. Every other segment in
            // this method uses dirt.
            for (var k = 0; k < 2; k++)
            {
                yield return CombineTrackParts(this.CreateStaminaTrack(), null, this.CreateLoot(0, LootType.MediumCoins, 0f));
            }

            for (var k = 0; k < 3; k++)
            {
                yield return CombineTrackParts(this.CreateDirtTrack(), null, this.CreateLoot(0, LootType.MediumCoins, 0f));
            }

            // Each of these twenty segments holds one super bomb, passed through ApplyOscillation
            // with 400 and 2f. The last argument grows by 3.1415927 / 7 per segment: k = 0 gives
            // 0, k = 7 gives about 3.14, k = 14 about 6.28, and k = 19 about 8.53.
            for (var k = 0; k < 20; k++)
            {
                yield return CombineTrackParts(
                    this.CreateDirtTrack(),
                    this.ApplyOscillation(this.SpawnMany(this.CreateSuperBombHurdle, 1), 400, 2f, k * 3.1415927f / 7),
                    this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));
            }

            // Three coin-only dirt segments separate the oscillating run from the six reward
            // rounds.
            for (var k = 0; k < 3; k++)
            {
                yield return CombineTrackParts(this.CreateDirtTrack(), null, this.CreateLoot(0, LootType.MediumCoins, 0f));
            }

            // Each of the six rounds yields three segments: a hurdle cluster, a trials loot
            // segment and a trials bonus loot segment. The loop therefore contributes 18 segments.
            for (var level = 0; level < 6; level++)
            {
                // Nested Concat builds a five-hurdle cluster in this order: two bombs, one super
                // bomb, then two bombs. ApplyOscillation gets 30, 20f and a fixed 0f, so every
                // round gets the same cluster. Its loot uses offset 30 rather than 0.
                yield return CombineTrackParts(
                    this.CreateDirtTrack(),
                    this.ApplyOscillation(
                        this.Concat(
                            this.Concat(this.SpawnMany(this.CreateBombHurdle, 2), this.SpawnMany(this.CreateSuperBombHurdle, 1)),
                            this.SpawnMany(this.CreateBombHurdle, 2)),
                        30, 20f, 0f),
                    this.CreateLoot(30, LootType.MediumCoins, 0.75f));

                // The reward count grows with the round: level 0 spawns one trials loot and level
                // 5 spawns six.
                yield return CombineTrackParts(this.CreateDirtTrack(), null, this.SpawnMany(this.CreateTrialsLoot, level + 1));

                // Bonus loot follows the same level + 1 count, so across the six rounds
                // CreateTrialsLoot and CreateTrialsBonusLoot are each requested 1 + 2 + ... + 6 =
                // 21 times.
                yield return CombineTrackParts(this.CreateDirtTrack(), null, this.SpawnMany(this.CreateTrialsBonusLoot, level + 1));
            }

            // The final run mirrors the earlier oscillating run but spawns two super bombs per
            // segment and passes 2.2f instead of 2f. The last argument again steps by 3.1415927 /
            // 7 per segment, and the method ends after the twentieth segment.
            for (var k = 0; k < 20; k++)
            {
                yield return CombineTrackParts(
                    this.CreateDirtTrack(),
                    this.ApplyOscillation(this.SpawnMany(this.CreateSuperBombHurdle, 2), 400, 2.2f, k * 3.1415927f / 7),
                    this.Concat(this.CreateLoot(0, LootType.MediumCoins, 0.75f), this.CreateLoot(50, LootType.HighCoins, 0f)));
            }
        }
    }
}
