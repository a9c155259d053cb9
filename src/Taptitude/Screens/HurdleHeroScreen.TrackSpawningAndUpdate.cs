using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Layout;
using Taptitude.Sprites;
using Taptitude.Stats;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        #region Runner
        /// <summary>
        /// Attaches the runner to the hurdle layer only when it has no parent, so calling this more
        /// than once never adds it twice; the position is reset on every call.
        /// </summary>
        void ShowRunner()
        {
            if (RunnerSprite.Parent == null)
            {
                _hurdleLayer.SpriteManager.Root.Children.Add(RunnerSprite);
            }

            RunnerSprite.Position = new Vector2(
                100,
                RunnerOffsetYMax);
        }
        #endregion

        #region Update Progress Bars
        /// <summary>
        /// Bars are refreshed only once the race has started; before that the progress values are
        /// left as they were.
        /// </summary>
        public override void UpdateProgressBars()
        {
            if (_fRaceStarted)
            {
                UpdateExpProgress();
                UpdateHealthProgress();
                UpdateStaminaProgress();
                UpdateMagicProgress();
            }
        }

        public override void FlashStamina()
        {
            // The flag keeps a second flash from starting while one is running, so two animations
            // never fight over the stroke color and the color captured as the original is never
            // the red mid-flash value.
            if (!_fFlashingStamina)
            {
                _fFlashingStamina = true;

                // Captured before the animation starts so the completion handler can restore the
                // exact prior color.
                Color orig = _staminaProgress.StrokeColor;

                // 0.15 seconds per leg with auto-reverse and two repeats, so the stroke goes to
                // red and back twice.
                var animation = new ColorFromToAnimation(ClockManager)
                {
                    From = orig,
                    To = Color.Red,
                    Duration = 0.15,
                    RepeatCount = 2,
                    AutoReverse = true,

                    Apply = (v) => { _staminaProgress.StrokeColor = v; },
                };

                animation.Start();

                // The handler is attached after Start; this relies on the animation not completing
                // synchronously inside Start.
                animation.Complete += (s, e) =>
                {
                    // Clearing the flag here is what allows the next flash; if Complete never
                    // fired, no later flash would run.
                    this._fFlashingStamina = false;

                    // Make sure it's back how it was.
                    _staminaProgress.StrokeColor = orig;
                };
            }
        }

        public override void FlashMagic()
        {
            // Same guard as the stamina flash: one magic flash at a time, and the original color
            // is read only when no flash is in progress.
            if (!_fFlashingMagic)
            {
                _fFlashingMagic = true;

                Color orig = _magicProgress.StrokeColor;

                var animation = new ColorFromToAnimation(ClockManager)
                {
                    From = orig,
                    To = Color.Red,
                    Duration = 0.15,
                    RepeatCount = 2,
                    AutoReverse = true,

                    Apply = (v) => { _magicProgress.StrokeColor = v; },
                };

                animation.Start();

                animation.Complete += (s, e) =>
                {
                    this._fFlashingMagic = false;

                    // Make sure it's back how it was.
                    _magicProgress.StrokeColor = orig;
                };
            }
        }

        /// <summary>
        /// Progress is the fraction of the way through the current level. For example, with 150
        /// experience, 100 needed for this level and 200 for the next, the bar is
        /// (150-100)/(200-100) = 0.5.
        /// </summary>
        void UpdateExpProgress()
        {
            _expProgress.Progress =
                ((float)RunnerSprite.Experience - (float)RunnerSprite.ExperienceNeededForCurrentLevel) / ((float)RunnerSprite.ExperienceNeededForNextLevel - (float)RunnerSprite.ExperienceNeededForCurrentLevel);
        }

        /// <summary>
        /// The cast to float keeps this from being integer division, which would give 0 for
        /// anything short of full health.
        /// </summary>
        void UpdateHealthProgress()
        {
            _healthProgress.Progress =
                (float)RunnerSprite.CurrentHealth / RunnerSprite.TotalHealth;
        }

        void UpdateStaminaProgress()
        {
            _staminaProgress.Progress =
                (float)RunnerSprite.CurrentStamina / RunnerSprite.TotalStamina;
        }

        void UpdateMagicProgress()
        {
            _magicProgress.Progress =
                (float)RunnerSprite.CurrentMagic / RunnerSprite.TotalMagic;
        }
        #endregion

        #region Track Spawner

        /// <summary>
        /// Each operation adds its tracks when run, in the order yielded: a gap group, then health
        /// and dirt tracks, then the track holding the stage unlock hurdle.
        /// </summary>
        IEnumerable<IOperation> TrackSequence(string stageID)
        {
            #region Stage 1
            
            // Speed Demon 7 (new Easy Booster)
            yield return new DefaultOperation()
            {
                Work = (_, __) => AddTrack(StandardTrackSpawner(SpawnGapGroup(
                    Enumerable.Range(0, 6).Select(i =>
                        {
                            // Each gap hurdle is lifted so its bottom edge sits TrackSprite.BaseRadius
                            // above the track's centre line (its top edge); the same placement is repeated in the
                            // booster and milestone sequences below.
                            var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                            hurdle.Position = new Vector2(
                                0,
                                -TrackSprite.BaseRadius - hurdle.Height / 2);
                            return hurdle;
                        }),
                    DefaultTrackSpawner(), 200)))
            };

            yield return new DefaultOperation()
            {
                Work = (_,__) => AddTrack(
                    StandardTrackSpawner(
                        new[] { 
                            CreateHealthTrack(), CreateDirtTrack(), 
                            CreateHealthTrack(), CreateDirtTrack() }))
            };

            yield return new DefaultOperation()
            {
                Work = (_, __) => AddTrack(CreateStageUnlockTrack(_stages.First(s => s.Id == stageID)))
            };
            // Then the stage's course, a track whenever one is needed (SpawnTracksWhenNeeded).
            foreach (var op in SpawnTracksWhenNeeded(stageID)) yield return op;
            #endregion
        }

        /// <summary>
        /// The elapsed time is not used; the decision depends only on how far the last track has
        /// scrolled. An empty list always asks for a track.
        /// </summary>
        bool NeedMoreTracks(float elapsed)
        {
            // if no tracks, spawn one
            // if last track is less than a certain distance past the screen width, spawn one
            return _tracks.Count < 1 ||
                _tracks[_tracks.Count - 1].Position.X < _trackSpawnOffsetXThreshold;
        }

        /// <summary>
        /// Finished tracks are removed first so that the last entry in the list, which AddTrack
        /// positions against, is still on screen.
        /// </summary>
        void SpawnNextTrack(string stageIDStart)
        {
            RemoveFinishedTracks();

            // When the current sequence runs out, or no sequence exists yet, it restarts from the
            // beginning of the stage's sequence, so the course loops.
            if (_trackSpawner == null ||
                !_trackSpawner.MoveNext())
            {
                _trackSpawner = GenerateStageUnlock(stageIDStart).GetEnumerator();

                // The return value is not checked. If the stage ID matches no case, the new
                // sequence is empty and Current is the default value, null, which AddTrack is then
                // given.
                _trackSpawner.MoveNext();
            }

            AddTrack(_trackSpawner.Current);
        }

        /// <summary>
        /// Only tracks whose right edge has passed x = 0 are removed. Because positions are
        /// centres, a track 400 wide is removed once its centre is below -200.
        /// </summary>
        void RemoveFinishedTracks()
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackSprite track = _tracks[i];

                // if track is not in view anymore, remove it, along with all the hurdles
                if (track.Position.X + (track.Width / 2) < 0)
                {
                    // The index is stepped back after RemoveAt, so the element that moves into
                    // this slot is still checked.
                    _tracks.RemoveAt(i);
                    track.Parent.Children.Remove(track);

                    // Hurdles, loot and the room a milestone widened it by are cleared before the
                    // track goes back to its pool, so a reused track does not bring them back.
                    track.ClearHurdles();
                    track.ClearLoots();
                    track.Width = TrackSprite.BaseRadius * 2;

                    ReleaseTrack(track);

                    i--;
                }
            }
        }

        /// <summary>
        /// Each pool is tried in turn until one accepts the track. The empty body is there because
        /// only the side effect of Release matters. A track none of them accepts is just dropped.
        /// </summary>
        void ReleaseTrack(TrackSprite track)
        {
            if (!_dirtTrackPool.Release(track) &&
                !_boostTrackPool.Release(track) &&
                !_healthTrackPool.Release(track) &&
                !_staminaTrackPool.Release(track)) { }
        }

        /// <summary>
        /// Tracks are placed end to end. The new track's left edge goes at the previous track's
        /// right edge, and all tracks share the first track's Y. The first track starts with its
        /// left edge at x = 0 and y = _trackOffsetY.
        /// </summary>
        void AddTrack(TrackSprite track)
        {
            // get current position
            // get last track middle + track width

            var pos = _tracks.Count > 0 ?
                _tracks[_tracks.Count - 1].Position + new Vector2(_tracks[_tracks.Count - 1].Width / 2, 0) :
                new Vector2(0, _trackOffsetY);

            var halfWidth = track.Width / 2;

            track.Position = new Vector2(
                pos.X + halfWidth,
                pos.Y);

            // The recalculated pos is never read after this line.
            pos = track.Position + new Vector2(halfWidth, 0);

            _hurdleLayer.SpriteManager.Root.Children.Add(track);
            _tracks.Add(track);
        }
        #endregion

        #region Track Spawners
        /// <summary>
        /// This is an iterator, so each milestone's tracks are created only when the spawner
        /// reaches them, at the moment they are needed. An unknown stage ID yields nothing.
        /// </summary>
        IEnumerable<TrackSprite> GetNextTrackSpawner(string stageIDstart)
        {
            switch (stageIDstart)
            {
                #region Stage 1

                // Speed Demon
                case "SD1":
                    // Only the first track of Milestone1 is used; its second track is skipped.
                    yield return Milestone1().First();
                    foreach (var track in Milestone2()) yield return track;
                    foreach (var track in Milestone3()) yield return track;
                    foreach (var track in Milestone4()) yield return track;
                    foreach (var track in Milestone5()) yield return track;
                    foreach (var track in Milestone6()) yield return track;
                    foreach (var track in EasyBooster1()) yield return track;
                    foreach (var track in Milestone7()) yield return track;
                    foreach (var track in Milestone8()) yield return track;
                    foreach (var track in Milestone9()) yield return track;
                    foreach (var track in Milestone10()) yield return track;
                    foreach (var track in BigBooster1()) yield return track;
                    foreach (var track in Milestone11()) yield return track;
                    foreach (var track in Milestone12()) yield return track;
                    foreach (var track in EasyBooster2()) yield return track;
                    foreach (var track in Milestone13()) yield return track;
                    
                    foreach (var track in Milestone14()) yield return track;
                    foreach (var track in Milestone15()) yield return track;
                    foreach (var track in BigBooster2()) yield return track;
                    foreach (var track in Milestone16()) yield return track;
                    foreach (var track in EasyBooster3()) yield return track;
                    foreach (var track in Milestone17()) yield return track;
                    foreach (var track in Milestone18()) yield return track;
                    foreach (var track in BigBooster3()) yield return track;
                    foreach (var track in Milestone19()) yield return track;
                    foreach (var track in EasyBooster4()) yield return track;
                    foreach (var track in Milestone20()) yield return track;
                    foreach (var track in Milestone21()) yield return track;
                    foreach (var track in BigBooster4()) yield return track;
                    foreach (var track in Milestone22()) yield return track;
                    foreach (var track in EasyBooster5()) yield return track;
                    foreach (var track in Milestone23()) yield return track;
                    foreach (var track in Milestone24()) yield return track;
                    foreach (var track in BigBooster5()) yield return track;
                    foreach (var track in MilestoneFinished()) yield return track;
                    break;
                #endregion
            }
        }

        #region Stage 1
        IEnumerable<TrackSprite> Milestone1()
        {
            // The trailing number is passed the same way by many spawners below, apparently as
            // spacing between the paired hurdle groups; values such as 178, 262 and 346 step it
            // along within a milestone.
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateGapHurdle(RunnerSprite.JumpHeight / 2.5f), 200);
            // SetLoot takes an index as its first argument where one is given. Several calls below
            // repeat the same index; what happens then is up to SetLoot.
            yield return StandardTrackSpawner(
                ApplyOscillation(SpawnGapGroup(Enumerable.Range(1, 9).Select(i => CreateBoxHurdle()), DefaultTrackSpawner(), RunnerSprite.GapSize * 0.4f), RunnerSprite.JumpHeight / 2, 2, -1)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> Milestone2()
        {
            yield return StandardTrackSpawner(
                ApplyOscillation(Helper(CreateBoxHurdle(), null, null, null, null), RunnerSprite.JumpHeight/8, 2.00f, 0.00f),
                CreateGapHurdle(RunnerSprite.JumpHeight / 2.50f), 178);
            yield return StandardTrackSpawner(Helper(null, CreateBoxHurdle(), null, null, null), 262);
            yield return StandardTrackSpawner(Helper(null, null, CreateBoxHurdle(), null, null), 346);
        }

        IEnumerable<TrackSprite> Milestone3()
        {
            yield return StandardTrackSpawner(
                ApplyOscillation(Helper(CreateBoxHurdle(), null, null, null, null), RunnerSprite.JumpHeight / 8, 2.00f, 0.00f),
                CreateGapHurdle(RunnerSprite.JumpHeight / 2.50f), 178);
            yield return StandardTrackSpawner(Helper(null, CreateBoxHurdle(), null, null, null), 262);
            yield return StandardTrackSpawner(Helper(null, null, CreateBoxHurdle(), null, null), 345);
            yield return StandardTrackSpawner(Helper(null, null, null, CreateBoxHurdle(), null), 346);
        }

        IEnumerable<TrackSprite> Milestone4()
        {
            yield return StandardTrackSpawner(CreateSuperBoxHurdle(), CreateGapHurdle(RunnerSprite.JumpHeight / 2.25f), 200);
            yield return StandardTrackSpawner(CreateHealthTrack());
            yield return StandardTrackSpawner(Milestone4Helper(CreateBoxHurdle()), 100).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(Milestone4Helper(CreateBoxHurdle()), 100).SetLoot(3, new HealthLoot(this));
            yield return StandardTrackSpawner(CreateStaminaTrack());
        }

        IEnumerable<TrackSprite> Milestone5()
        {
            yield return StandardTrackSpawner(Milestone4Helper(CreateBoxHurdle()), 100);

            for (int i = 0; i < 3; i++)
            {
                yield return StandardTrackSpawner(CreateHealthTrack());
                yield return StandardTrackSpawner(Milestone4Helper(CreateBoxHurdle()), 100);
            }
        }

        IEnumerable<TrackSprite> Milestone6()
        {
            yield return StandardTrackSpawner(Milestone4Helper(CreateBoxHurdle()), 200);
            yield return StandardTrackSpawner(CreateStaminaTrack());
            yield return StandardTrackSpawner(
                CreateBombHurdle(),
                CreateBoxHurdle(),
                CreateBoxHurdle(),
                CreateBoxHurdle(),
                CreateBoxHurdle())
               .SetLoot(1, new MagicLoot(this));
            yield return StandardTrackSpawner(
                CreateSuperBoxHurdle(),
                CreateSuperBoxHurdle(),
                CreateSuperBoxHurdle());
        }

        IEnumerable<TrackSprite> EasyBooster1()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 6).Select(i =>
                    {
                        var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                        hurdle.Position = new Vector2(
                            0,
                            -TrackSprite.BaseRadius - hurdle.Height / 2);
                        return hurdle;
                    }),
                DefaultTrackSpawner(), 200)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f));

            yield return StandardTrackSpawner(
                CreateGapHurdle(RunnerSprite.JumpHeight / 2.1f),
                CreateGapHurdle(RunnerSprite.JumpHeight / 2.1f),
                200);
        }

        IEnumerable<TrackSprite> Milestone7()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 6).Select(i =>
                    {
                        var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                        hurdle.Position = new Vector2(
                            0,
                            -TrackSprite.BaseRadius - hurdle.Height / 2);
                        return hurdle;
                    }),
                DefaultTrackSpawner(), 200));

            yield return StandardTrackSpawner(ApplyOscillation(
                SpawnGapGroup(
                    Enumerable.Range(0, 20).Select(i => this.CreateBoxHurdle()),
                    DefaultTrackSpawner(), RunnerSprite.GapSize * 0.4f),
                RunnerSprite.JumpHeight * 0.25f, 2.00f, -0.25f));
        }

        IEnumerable<TrackSprite> Milestone8()
        {
            yield return StandardTrackSpawner(Milestone4Helper(CreateBoxHurdle()));
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateGapHurdle(RunnerSprite.JumpHeight / 3.25f), 200);
            yield return StandardTrackSpawner(CreateStaminaTrack());
            yield return StandardTrackSpawner(CreateGapHurdle(RunnerSprite.JumpHeight / 3.5f), CreateBoxHurdle(), 200);
            yield return StandardTrackSpawner(CreateHealthTrack());
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200);
            yield return StandardTrackSpawner(CreateGapHurdle(RunnerSprite.JumpHeight / 3.75f), CreateGapHurdle(RunnerSprite.JumpHeight / 3.75f), 200);
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200);
            yield return StandardTrackSpawner(
                ApplyOscillation(SpawnGapGroup(Enumerable.Range(1, 9).Select(i => CreateBoxHurdle()), Enumerable.Range(1, 9).Select(i => CreateBoxHurdle()), RunnerSprite.GapSize * 0.4f), RunnerSprite.JumpHeight / 2, 2, -1f)).SetLoot(4, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> Milestone9()
        {
            yield return StandardTrackSpawner(
                CreateBombHurdle(),
                ApplyOscillation(SpawnGapGroup(Enumerable.Range(1, 9).Select(i => CreateBoxHurdle()), DefaultTrackSpawner(), RunnerSprite.GapSize * 0.4f), RunnerSprite.JumpHeight / 2, 2, -1f));

            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 6).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200));

            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200);
        }

        IEnumerable<TrackSprite> BigBooster1()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                    {
                        var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                        hurdle.Position = new Vector2(
                            0,
                            -TrackSprite.BaseRadius - hurdle.Height / 2);
                        return hurdle;
                    }),
                DefaultTrackSpawner(), 200)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(4, new CoinLoot(this, null, Vector2.Zero, 0f));

            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                    {
                        var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                        hurdle.Position = new Vector2(
                            0,
                            -TrackSprite.BaseRadius - hurdle.Height / 2);
                        return hurdle;
                    }),
                DefaultTrackSpawner(), 200));
        }

        IEnumerable<TrackSprite> Milestone10()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 10).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 1.8f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200));

            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200);
            
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 10).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 1.8f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 225));
        }

        IEnumerable<TrackSprite> EasyBooster2()
        {
            yield return StandardTrackSpawner(
                Enumerable.Range(0, 9).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 2.1f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                })).SetLoot(new HealthLoot(this));
        }

        IEnumerable<TrackSprite> Milestone11()
        {
            yield return StandardTrackSpawner(CreateBombHurdle(), CreateBoxHurdle(), 200).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(DefaultTrackSpawner(), CreateBoxHurdle(), 200);
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8)).SetLoot(2, new StarLoot(this));
            yield return StandardTrackSpawner(WaveTrackSpawner(CreateBoxHurdle(), CreateGapHurdleRow(8), 200)).SetLoot(2, new MagicLoot(this));
        }

        IEnumerable<TrackSprite> Milestone12()
        {
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(4)
                .CreateOffset(RunnerSprite.JumpHeight / 10.5f)
                .CreateStudder(0.5f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(5, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(6, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(4)
                .CreateOffset(RunnerSprite.JumpHeight / 5.5f)
                .CreateStudder(0.5f)).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(4, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(5, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> BigBooster2()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(4, new StarLoot(this));

            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200));
        }

        IEnumerable<TrackSprite> Milestone13()
        {
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateMiddle().CreateAndOffset(), CreateBoxHurdle(), 200).SetLoot(2, new MagicLoot(this));
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle(), 200);
            
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(8)
                .CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(5, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> EasyBooster3()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(2, new HealthLoot(this)).SetLoot(6, new StarLoot(this));
        }

        IEnumerable<TrackSprite> Milestone14()
        {
            yield return StandardTrackSpawner(CreateGapHurdle(RunnerSprite.JumpHeight / 3.5f), CreateBuilderHurdle()
                .CreateRow(4)
                .CreateAndOffset(), 182).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(4)
                .CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(4)
                .CreateOffset(RunnerSprite.JumpHeight / 3.5f)
                .CreateMiddle(), CreateBoxHurdle(), 182).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(4,new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> Milestone15()
        {
            for (int i = 0; i < 5; i++)
            {
                yield return StandardTrackSpawner(CreateBuilderHurdle().CreateMiddle().CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(4, new CoinLoot(this, null, Vector2.Zero, 0f));
            }
            for (int i = 0; i < 5; i++)
            {
                yield return StandardTrackSpawner(CreateBoxHurdle());
            }
        }

        IEnumerable<TrackSprite> BigBooster3()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(1, new StarLoot(this)).SetLoot(6, new MagicLoot(this));
        }

        IEnumerable<TrackSprite> Milestone16()
        {
            for (int i = 0; i < 10; i++)
            {
                yield return StandardTrackSpawner(
                    CreateBoxHurdle()).SetLoot(new CoinLoot(this, null, Vector2.Zero, 0f));
            }
        }

        IEnumerable<TrackSprite> EasyBooster4()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(2, new HealthLoot(this)).SetLoot(6, new StarLoot(this));
        }

        IEnumerable<TrackSprite> Milestone17()
        {
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(8)
                .CreateMiddle().CreateAndOffset()).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(8)
                .CreateMiddle().CreateAndOffset()).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> Milestone18()
        {
            for (int i = 0; i < 2; i++)
            {
                yield return StandardTrackSpawner(CreateBuilderHurdle()
                    .CreateRow(8)
                    .CreateMiddle().CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(4, new CoinLoot(this, null, Vector2.Zero, 0f));
                // JumpHeight / JumpHeight is always 1, so this offset is the same constant
                // whatever the jump height is. Two lines down, the expression is 1 - 0.8 = 0.2.
                yield return StandardTrackSpawner(CreateBuilderHurdle()
                    .CreateRow(8)
                    .CreateOffset(RunnerSprite.JumpHeight / RunnerSprite.JumpHeight).CreateMiddle().CreateAndOffset()).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(5, new CoinLoot(this, null, Vector2.Zero, 0f));
            }

            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateOffset(RunnerSprite.JumpHeight / 3.0f).CreateStudder(0.6f));

            yield return StandardTrackSpawner(CreateHealthTrack());

            for (int i = 0; i < 5; i++)
            {
                yield return StandardTrackSpawner(CreateBuilderHurdle()
                    .CreateRow(4).CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
                yield return StandardTrackSpawner(CreateBuilderHurdle()
                    .CreateRow(4)
                    .CreateOffset(RunnerSprite.JumpHeight / RunnerSprite.JumpHeight - 0.8f)
                    .CreateMiddle()
                    .CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
                yield return StandardTrackSpawner(CreateBuilderHurdle()
                    .CreateRow(4)
                    .CreateOffset(RunnerSprite.JumpHeight / 80f)
                    .CreateHalf()
                    .CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f));
            }
        }

        IEnumerable<TrackSprite> BigBooster4()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(1, new StarLoot(this)).SetLoot(6, new MagicLoot(this));
        }

        IEnumerable<TrackSprite> Milestone19()
        {
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateMiddle().CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateMiddle().CreateAndOffset()).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateButton());
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateMiddle().CreateAndOffset()).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> EasyBooster5()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(2, new HealthLoot(this)).SetLoot(6, new StarLoot(this));
        }

        IEnumerable<TrackSprite> Milestone20()
        {
            
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateMiddle().CreateAndOffset()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(4, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateHalf().CreateBelow());
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateMiddle().CreateAndOffset()).SetLoot(2, new MagicLoot(this));
        }

        IEnumerable<TrackSprite> Milestone21()
        {
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateMiddle().CreateAndOffset()).SetLoot(1, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateRow(8).CreateMiddle().CreateAndOffset()).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> BigBooster5()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(1, new StarLoot(this)).SetLoot(6, new MagicLoot(this));
        }

        IEnumerable<TrackSprite> Milestone22()
        {
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateHalf().CreateAbove()
                ).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateRow(8)
                .CreateAndOffset()
                ).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(
                CreateBuilderHurdle().CreateMiddle(),
                CreateBuilderHurdle().CreateMiddle());
        }

        IEnumerable<TrackSprite> EasyBooster6()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(2, new HealthLoot(this)).SetLoot(6, new StarLoot(this));
        }

        IEnumerable<TrackSprite> Milestone23()
        {
            
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateMiddle(), CreateBoxHurdle());
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateHalf().CreateSuperiorAlpha().CreateSuperiorBeta(),
                CreateBoxHurdle());
        }

        IEnumerable<TrackSprite> Milestone24()
        {
            yield return StandardTrackSpawner(CreateBuilderHurdle()
                .CreateHalf()
                .CreateOffset(RunnerSprite.JumpHeight / 3.65f)
                .CreateAlpha()
                .CreateBeta()
                .CreateGammaAlpha()
                .CreateGammaBeta(),
                CreateBoxHurdle());
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateMiddle()).SetLoot(2, new CoinLoot(this, null, Vector2.Zero, 0f)).SetLoot(3, new CoinLoot(this, null, Vector2.Zero, 0f));
            yield return StandardTrackSpawner(CreateBuilderHurdle().CreateHalf().CreateInferiorAlpha().CreateInferiorBeta(), CreateBoxHurdle()).SetLoot(0, new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        IEnumerable<TrackSprite> BigBooster6()
        {
            yield return StandardTrackSpawner(SpawnGapGroup(
                Enumerable.Range(0, 8).Select(i =>
                {
                    var hurdle = CreateGapHurdle(RunnerSprite.JumpHeight / 3.0f);
                    hurdle.Position = new Vector2(
                        0,
                        -TrackSprite.BaseRadius - hurdle.Height / 2);
                    return hurdle;
                }),
                DefaultTrackSpawner(), 200)).SetLoot(1, new StarLoot(this)).SetLoot(6, new MagicLoot(this));
        }

        IEnumerable<TrackSprite> MilestoneFinished()
        {
            yield return StandardTrackSpawner(ApplyOscillation(SpawnGapGroup(Enumerable.Range(1, 9).Select(i => CreateBoxHurdle()), DefaultTrackSpawner(), RunnerSprite.GapSize * 0.4f), RunnerSprite.JumpHeight / 2, 2, -1));
            yield return StandardTrackSpawner(CreateBoxHurdle(), CreateBoxHurdle()).SetLoot(new CoinLoot(this, null, Vector2.Zero, 0f));
        }

        #endregion
        #endregion

        #region Helpers

#if REPEAT_OF_HurdleHeroScreen_TrackPartsAndGapGroups
        // assumes equal number of hurdles in each spawner
        IEnumerable<HurdleSprite> SpawnGapGroup(
            IEnumerable<HurdleSprite> bottom, IEnumerable<HurdleSprite> top, float gap)
        {
            var bottomEnumerator = bottom.GetEnumerator();
            var topEnumerator = top.GetEnumerator();

            bool moveNext = true;

            while (moveNext)
            {
                // The && short-circuits. When bottom runs out, top is not advanced, and the loop
                // ends on that pass.
                if ((moveNext = bottomEnumerator.MoveNext() && topEnumerator.MoveNext()) == true)
                {
                    var bo = bottomEnumerator.Current;
                    var to = topEnumerator.Current;

                    if (bo != null) bo.Position -= new Vector2(0, gap / 2);
                    if (to != null) to.Position += new Vector2(0, gap / 2);

                    yield return bo;
                    yield return to;
                }
            }
        }
#endif

        /// <summary>
        /// Apply an oscillation to a hurdle spawner.
        /// y = hurdle.Position.Y + amplitude * sin(2 * pi * frequency * t + phase)
        /// </summary>
        IEnumerable<HurdleSprite> ApplyOscillation(
            IEnumerable<HurdleSprite> spawner, float amplitude, float frequency, float phase = 0)
        {
            // t goes up by 0.1 for each item taken from the spawner, nulls included. With
            // frequency 2, one full sine cycle covers 5 items.
            float t = 0;

            // One pass over the spawner: CombineTrackParts and StandardTrackSpawner enumerate every
            // hurdle, so an endless repeat here never returned (mended from while (true)).
            for (int pass = 0; pass < 1; pass++)
            {
                // Enumerating the spawner again after it finishes re-runs any lazy Select, which
                // creates new hurdle objects instead of reusing the earlier ones.
                foreach (var hurdle in spawner)
                {
                    if (hurdle != null)
                    {
                        // The offset is added to the current position, so a hurdle that is yielded
                        // more than once has its offsets stacked.
                        hurdle.Position += new Vector2(0,
                            amplitude * (float)Math.Sin(2 * Math.PI * frequency * t + phase));
                        yield return hurdle;
                    }

                    t += 0.1f;
                }
            }
        }

        #endregion

        #region Track Creators

        TrackSprite CreateStageUnlockTrack(HurdleHeroStage stage)
        {
            var track = CreateDirtTrack();
            var hurdle = new StageUnlockHurdleSprite(this, stage);
            // Puts the unlock hurdle's bottom edge on the top surface of the track.
            hurdle.Position = new Vector2(0, -track.Height / 2 - hurdle.Height / 2);
            track.AddHurdle(hurdle);
            return track;
        }

        TrackSprite CreateDirtTrack()
        {
            // Pooled tracks are handed back by ReleaseTrack once they scroll off screen, so state
            // left on a track carries over unless it is cleared there.
            DirtTrackSprite track = _dirtTrackPool.Aquire();
            return track;
        }

        TrackSprite CreateBoostTrack()
        {
            BoostTrackSprite track = _boostTrackPool.Aquire();
            return track;
        }

        TrackSprite CreateHealthTrack()
        {
            HealthTrackSprite track = _healthTrackPool.Aquire();
            return track;
        }

        TrackSprite CreateStaminaTrack()
        {
            StaminaTrackSprite track = _staminaTrackPool.Aquire();
            return track;
        }

        #endregion

        #region Hurdles
        HurdleSprite CreateBoxHurdle()
        {
            BoxHurdleSprite hurdle = new BoxHurdleSprite(this);
            return hurdle;
        }

        HurdleSprite CreateSuperBoxHurdle()
        {
            SuperBoxHurdleSprite hurdle = new SuperBoxHurdleSprite(this);
            return hurdle;
        }

        HurdleSprite CreateBombHurdle()
        {
            BombHurdleSprite hurdle = new BombHurdleSprite(this);
            return hurdle;
        }

        HurdleSprite CreateSuperBombHurdle()
        {
            SuperBombHurdleSprite hurdle = new SuperBombHurdleSprite(this);
            return hurdle;
        }

        HurdleSprite CreateStarHurdle()
        {
            StarHurdleSprite hurdle = new StarHurdleSprite(this);
            return hurdle;
        }

        HurdleSprite CreateSuperStarHurdle()
        {
            SuperStarHurdleSprite hurdle = new SuperStarHurdleSprite(this);
            return hurdle;
        }

        GapHurdleSprite CreateGapHurdle(float height)
        {
            GapHurdleSprite hurdle = new GapHurdleSprite(height);
            return hurdle;
        }

        GapLoot CreateGapLoot(float height)
        {
            GapLoot hurdle = new GapLoot(height);
            return hurdle;
        }
        #endregion

        #region Update
        /// <summary>
        /// When the runner dies, the level is completed exactly once; the IsComplete check stops
        /// OnLevelComplete from running again on later frames.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);
            if (RunnerSprite.IsDead && !IsComplete)
            {
                OnLevelComplete();
            }

            // After completion, the frame only draws celebration particles. Gameplay updates and
            // hit tests stop, and 480x800 is used as the screen area.
            if (IsComplete)
            {
                for (int i = 0; i < 3; i++)
                {
                    AddParticle(_effectsLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Color.White);
                }
            }
            else if (_fRaceStarted)
            {
                // The order matters. Tracks move before hit testing so collisions use this frame's
                // positions, and notifications are shown after the hits that queue them.
                UpdateRunner(time);
                UpdateTracks(time);

                HitTestHurdles(time);
                HitTestLoots(time);

                ProcessNotifications(time);
            }
        }

        /// <summary>
        /// Pending totals gathered during the frame each become one floating notice, then all are
        /// reset. A gain that arrives while the bar is already full, or experience at the level
        /// cap, is discarded without a notice.
        /// </summary>
        void ProcessNotifications(GameEngineTime time)
        {
            if (_pendingDmg > 0)
            {
                DoTextAnimation("-" + _pendingDmg.ToString(), Color.Red, RunnerSprite.Position, HealthLocation, 0);
            }
            if (_pendingExp > 0 &&
                RunnerSprite.Level < RunnerSprite.LevelCap)
            {
                DoTextAnimation("+" + _pendingExp.ToString(), Color.Gold, RunnerSprite.Position, ExperienceLocation, 0);
            }
            if (_pendingHealthGained > 0 && RunnerSprite.CurrentHealth < RunnerSprite.TotalHealth)
            {
                DoTextAnimation("+" + _pendingHealthGained.ToString(), Color.Pink, RunnerSprite.Position, HealthLocation, 0);
            }
            if (_pendingStaminaGained > 0 && RunnerSprite.CurrentStamina < RunnerSprite.TotalStamina)
            {
                DoTextAnimation("+" + _pendingStaminaGained.ToString(), Color.Green, RunnerSprite.Position, StaminaLocation, 0);
            }
            if (_pendingMagicGained > 0 && RunnerSprite.CurrentMagic < RunnerSprite.TotalMagic)
            {
                DoTextAnimation("+" + _pendingMagicGained.ToString(), Color.Blue, RunnerSprite.Position, MagicLocation, 0);
            }
            if (_fPendingLevelUp)
            {
                DoTextAnimation("Level Up!", Color.White, RunnerSprite.Position, ExperienceLocation, 2);

                for (int i = 0; i < 20; i++)
                {
                    AddParticle(_effectsLayer, RunnerSprite.Position, Color.White);
                }
            }

            // The reset happens whether or not a notice was shown, so suppressed gains do not wait
            // to appear in a later frame.
            _fPendingLevelUp = false;
            _pendingDmg = 0;
            _pendingExp = 0;
            _pendingHealthGained = 0;
            _pendingStaminaGained = 0;
            _pendingMagicGained = 0;
        }

        void UpdateRunner(GameEngineTime time)
        {
            RunnerSprite.Update(time);
            if (RunnerSprite.IsCastEffectEnabled)
                for (int i = 0; i < 1; i++)
                {
                    AddParticle(_effectsLayer, RunnerSprite.Position + MathUtil.RandomVector2(RunnerSprite.BoundingRectHack.Min, RunnerSprite.BoundingRectHack.Max), Color.LightBlue);
                }
        }

        void UpdateTracks(GameEngineTime time)
        {
            // Tracks scroll left by the runner's horizontal speed times the frame time, and 50
            // scrolled units count as one unit of distance. For example, a velocity of 300 over
            // 0.5 seconds moves tracks 150 and adds 3 to _distance.
            float distance = RunnerSprite.Velocity.X * (float)time.ElapsedGameTime.TotalSeconds;
            _distance += distance / 50.0f;
            // The stat is recorded every frame, and SetValueIfBetter keeps only the largest value.
            ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("LongestLife", _distance);

            BoundingRect anchor = RunnerSprite.BoundingRectHack;
            anchor.Min += RunnerSprite.Position;
            anchor.Max += RunnerSprite.Position;

            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackSprite track = _tracks[i];
                track.Position -= new Vector2(distance, 0);

                // Track effects apply only while the runner is on the ground and its horizontal
                // span overlaps the track; vertical position is not checked.
                if (!RunnerSprite.IsJumping)
                {
                    BoundingRect rect = track.BoundingRectangle(1.0f);
                    rect.Min += track.Position;
                    rect.Max += track.Position;

                    if (rect.Left <= anchor.Right && rect.Right >= anchor.Left)
                        track.ApplyRunnerEffect(time, RunnerSprite);
                }

                for (int j = 0; j < track.Hurdles.Count; j++)
                {
                    HurdleSprite hurdle = track.Hurdles[j];
                    hurdle.Update(time);
                }
            }
        }

        void HitTestHurdles(GameEngineTime time)
        {
            // Five units are taken off every side of the runner's box, so a hit needs real overlap
            // and not just touching edges.
            float shrink = 5.0f;    // To make collision less sensitive
            BoundingRect anchor = RunnerSprite.BoundingRectHack;
            anchor.Min += RunnerSprite.Position + new Vector2(shrink, shrink);
            anchor.Max += RunnerSprite.Position - new Vector2(shrink, shrink);

            for (int k = 0; k < _tracks.Count; k++)
            {
                TrackSprite track = _tracks[k];

                for (int i = 0; i < track.Hurdles.Count; i++)
                {
                    HurdleSprite hurdle = track.Hurdles[i];

                    // Hurdles that are destroyed or cleared are skipped, so each hurdle is hit,
                    // cleared or missed at most once, unless OnMissed leaves it neither destroyed
                    // nor cleared and it keeps being tested.
                    if (!hurdle.Destroyed && !hurdle.Cleared)
                    {
                        BoundingRect hurdleRect = hurdle.Bounds;
                        hurdleRect.Min += hurdle.Position + track.Position;
                        hurdleRect.Max += hurdle.Position + track.Position;

                        // An overlap counts as a hit even in mid-jump, and it breaks the streak.
                        if (BoundingRect.Intersect(anchor, hurdleRect))
                        {
                            hurdle.OnHit(RunnerSprite);
                            _streak = 0;
                            continue;
                        }
                        else if (RunnerSprite.IsJumping &&
                            hurdleRect.Right < anchor.Left &&
                            hurdleRect.Bottom > anchor.Bottom)
                        {
                            _streak++;
                            hurdle.OnCleared(RunnerSprite);

                            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("ObstaclesJumped", 1);
                            ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("JumpingStreak", _streak);
                        }
                        else if (!RunnerSprite.IsJumping &&
                            hurdleRect.Right < anchor.Left)
                        {
                            hurdle.OnMissed(RunnerSprite);
                        }
                    }
                }
            }
        }

        void HitTestLoots(GameEngineTime time)
        {
            float shrink = 5.0f;    // To make collision less sensitive
            BoundingRect anchor = RunnerSprite.BoundingRectHack;
            anchor.Min += RunnerSprite.Position + new Vector2(shrink, shrink);
            anchor.Max += RunnerSprite.Position - new Vector2(shrink, shrink);

            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackSprite track = _tracks[i];
                // Goes backwards because CollectLoot may remove the item from Loots, and walking
                // down means removals do not skip the next item.
                for (int j = track.Loots.Count - 1; j > -1; j--)
                {
                    Loot loot = track.Loots[j];
                    BoundingRect lootRect = loot.Sprite.BoundingRectangle(1.0f);
                    lootRect.Min += loot.Sprite.Position + track.Position;
                    lootRect.Max += loot.Sprite.Position + track.Position;

                    if (BoundingRect.Intersect(anchor, lootRect))
                    {
                        track.CollectLoot(loot);
                    }
                }
            }
        }
        #endregion

        #region Miscellaneous events
        public override void UpdateScore()
        {
            Score = BonusCoins;
        }

        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            base.OnZoomUIExit(sender, e);

            // Leaving the menu before the race starts goes back to the game's page in the menu.
            if (!_fRaceStarted)
                this.OnExitRequested(new ExitRequestEventArgs(ExitRequestType.MainMenu));
        }
        #endregion

        #region Menus
        void ShowMainMenu()
        {
            // The game is paused before the menu is built and pushed, so no gameplay update runs
            // while it is shown.
            base.IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            Page page = BuildMainMenu(base.OverlayLayer);

            base.ZoomUI.PushPage(page);
            FinishShowZoomUI();
        }
        #endregion
    }
}
