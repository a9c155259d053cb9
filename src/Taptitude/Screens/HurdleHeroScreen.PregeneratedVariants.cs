using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik;
using MiveNix;
using MiveNix.Input;
using MiveNix.Physics;
using MiveNix.Screens;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// This runs forever as an operation. Each pass waits until NeedMoreTracks reports true,
        /// then spawns exactly one track, so spawning is paced by demand rather than by time.
        /// </summary>
        IEnumerable<IOperation> SpawnTracksWhenNeeded(string stageID)
        {
            while (true)
            {
                // The wait comes before the spawn, so no track is spawned until the first time
                // more are needed.
                yield return BasicOps.WaitUntil(new Func<float, bool>(NeedMoreTracks));
                SpawnNextTrack(stageID);
            }
        }

        #region Pregenerated variants
        /// <summary>
        /// This is an endless sequence. It skips stages until the one whose Id matches
        /// stageIDstart, then cycles through every stage and wraps back to the first. If no Id
        /// matches, started never becomes true, so the loop spins forever without yielding.
        /// </summary>
        IEnumerable<TrackSprite> GenerateStageUnlock(string stageIDstart)
        {
            bool started = false;
            while (true)
            {
                foreach (var theStage in _stages)
                {
                    // Once started is set, it stays set, so later laps through _stages include the
                    // stages that come before the start stage.
                    if (!started && theStage.Id == stageIDstart)
                    {
                        started = true;
                    }
                    if (!started)
                    {
                        continue;
                    }

                    // Each stage gets two dirt tracks before its unlock track and three after it,
                    // followed by all of its milestone tracks.
                    yield return CreateDirtTrack();
                    yield return CreateDirtTrack();
                    yield return CreateStageUnlockTrack(theStage);
                    yield return CreateDirtTrack();
                    yield return CreateDirtTrack();
                    yield return CreateDirtTrack();

                    // Milestone goals
                    // Get generators for each milestone from HurdleHeroStage
                    foreach (var milestoneGenerator in theStage.Milestones)
                    {
                        // Each milestone entry is a generator function, and it is called anew on
                        // every lap, so repeated laps build fresh tracks rather than reusing old
                        // ones.
                        foreach (var track in milestoneGenerator())
                        {
                            yield return track;
                        }
                    }
                }
            }
        }

        // Simple stage is a stage without a unlock track or milestones, it starts with boxes
        IEnumerable<TrackSprite> GenerateBoxHurdles()
        {
            // Randomize the spawn timing of the coins
            for (int i = 0; i < 15; ++i)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            // Show loot then hurdle so the player has time to associate hurdle = item, avoid hurdle = get coins

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle)),
                Concat(CreateLoot(0f, LootType.LowCoins, 1.0f), CreateLoot(50f, LootType.HighCoins)));

            // The coin-only gaps between hurdle tracks shrink from 15 to 10, then 5, then 2, so
            // hurdles come closer together as the sequence goes on.
            for (int i = 0; i < 10; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            // After the first hurdle, the low-coin argument drops from 1.0 to 0.75 for the rest of
            // this sequence.
            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle)),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // This gap has five coin-only tracks.
            for (int i = 0; i < 5; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle)),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // This is the shortest gap before the final paced hurdle.
            for (int i = 0; i < 2; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle)),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // Each pass yields one coin-only track followed by one hurdle track, so ten tracks in
            // all, with the bonus growing each time.
            for (int i = 0; i < 5; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));

                // Bonus loot count grows with i (1 to 5), while the high-coin offset shrinks as 50
                // - 32*i, giving 50, 18, -14, -46, -78. From the third pass on, the offset is
                // negative.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle)),
                    Concat(SpawnMany(new Func<Loot>(CreateBoxHurdleBonusLoot), i + 1), CreateLoot(50f - 32f * i, LootType.HighCoins)));
            }
        }

        // Simple stage is a stage without a unlock track or milestones, it starts with boxes
        IEnumerable<TrackSprite> GenerateBoxEnds()
        {
            // Randomize the spawn timing of the coins
            for (int i = 0; i < 10; ++i)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            // Show loot then hurdle so the player has time to associate hurdle = item, avoid hurdle = get coins

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle), 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // The gaps in the box-ends sequence shrink from 10 to 5 and then to 2.
            for (int i = 0; i < 5; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle), 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            for (int i = 0; i < 2; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle), 2),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            for (int i = 0; i < 5; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));

                // This mirrors the box-hurdle finale but spawns two box hurdles per track: bonus
                // loot count i + 1 runs from 1 to 5, and the high-coin offset 50 - 32*i goes 50,
                // 18, -14, -46, -78.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateBoxHurdle), 2),
                    Concat(SpawnMany(new Func<Loot>(CreateBoxEndBonusLoot), i + 1), CreateLoot(50f - 32f * i, LootType.HighCoins)));
            }
        }

        // Simple stage is a stage without a unlock track or milestones, it starts with boxes
        IEnumerable<TrackSprite> GenerateSuperBoxHurdles()
        {
            // Randomize the spawn timing of the coins
            for (int i = 0; i < 3; ++i)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            for (int i = 0; i < 3; ++i)
            {
                // Three stamina tracks sit between the dirt runs, before any super box hurdle
                // appears.
                yield return CombineTrackParts(CreateStaminaTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            for (int i = 0; i < 3; ++i)
            {
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            // Show loot then hurdle so the player has time to associate hurdle = item, avoid hurdle = get coins

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateSuperBoxHurdle)),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            // The gaps before the super box hurdles shrink from 5 to 2 before the alternating
            // finale.
            for (int i = 0; i < 5; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateSuperBoxHurdle)),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            for (int i = 0; i < 2; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));
            }

            yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateSuperBoxHurdle)),
                Concat(CreateLoot(0f, LootType.LowCoins, 0.75f), CreateLoot(50f, LootType.HighCoins)));

            for (int i = 0; i < 5; ++i)
            {
                // Randomize the spawn timing of the coins
                yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0f, LootType.LowCoins));

                // This is the same finale pattern with one super box hurdle per track: bonus count
                // runs from 1 to 5, and the offset goes from 50 down to -78 in steps of 32.
                yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(new Func<HurdleSprite>(CreateSuperBoxHurdle)),
                    Concat(SpawnMany(new Func<Loot>(CreateSuperBoxBonusLoot), i + 1), CreateLoot(50f - 32f * i, LootType.HighCoins)));
            }
        }
        #endregion
    }
}
