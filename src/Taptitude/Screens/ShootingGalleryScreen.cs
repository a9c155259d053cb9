/*
 * Runs a timed shooting-gallery level in which four horizontal tracks each run an endless
 * coroutine. Each coroutine waits until its track is activated, spawns a wave of targets that
 * either slide across or pop up, then deactivates the track and activates a random idle one. A
 * touch either fires a shot, subject to a cooldown and a magazine that forces a reload when empty,
 * or starts a reload when it lands below y 700. Hits are found by distance tests against active
 * targets. Points drive difficulty by raising target counts, shrinking target sizes, shortening
 * timings and adding simultaneously active tracks. Loot on targets adds bonus coins, moves the
 * level clock or grants upgrades, and the clock reaching zero ends the level.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix.Animation;

using Taptitude.Descriptors;
using Taptitude.Screens.Games.ShootingGallery;
using Taptitude.Sprites;
using MiveNix.Input;
using Taptitude.Upgrades;
using Taptitude.Stats;

#endregion

namespace Taptitude.Screens
{
	public class ShootingGalleryScreen : TaptitudeGameScreen 
	{
        /// <summary>
        /// Consecutive shots that hit at least one target; any miss resets it to zero, and each
        /// increase is offered to the LongestStreak stat.
        /// </summary>
        int _streak = 0;
        /// <summary>
        /// Level clock, counted down by OnUpdate while the level runs. Clock loot adds 3 s and
        /// explosion loot removes 3 s, or 1.5 s with KevlarVest. Reaching zero completes the level.
        /// </summary>
        TimeSpan _timeLeft = TimeSpan.FromSeconds(60);

        ScreenLayer _effectsLayer;
        ScreenLayer _targetLayer;

        /// <summary>
        /// Cooldown before the next shot can fire. Each shot sets it to _shotDelay, and starting a
        /// reload sets it to _reloadDelay, so a reload also blocks firing until it finishes.
        /// </summary>
        TimeSpan _shotBlockedRemaining = TimeSpan.Zero;
        /// <summary>
        /// Cooldown before another TimerLoot may spawn. It starts at the full delay, so no timer
        /// loot appears in the first _timerLootDelay of play.
        /// </summary>
        TimeSpan _timerLootBlockedRemaining = TimeSpan.Zero;

        TimeSpan _shotDelay = TimeSpan.Zero;
        TimeSpan _reloadDelay = TimeSpan.Zero;
        TimeSpan _timerLootDelay = TimeSpan.Zero;

        /// <summary>
        /// True from DoReload until FinishReload, which OnUpdate calls once _shotBlockedRemaining
        /// has run out.
        /// </summary>
        bool _fReloading = false;

        bool _fKevlarVest = false;
        bool _fAutomaticFire = false;

        /// <summary>
        /// With burst fire, dragging the held finger keeps firing until _burstRemaining reaches
        /// zero; automatic fire has no such limit.
        /// </summary>
        bool _fBurstFire = false;

        /// <summary>
        /// Shots left in the current burst. Every fired shot decrements it, including the first
        /// tap, and lifting the tracked finger restores it to 3. A burst is therefore the tap plus
        /// two more shots while dragging.
        /// </summary>
        int _burstRemaining = 3;
        int _points = 0;
        /// <summary>
        /// Number of tracks meant to be active at once: two from SetupSequences, three above 25
        /// points and four above 100. Each increment is paired with one ActivateRandomTrack call.
        /// After that, track coroutines keep the count by activating a replacement whenever a wave
        /// ends.
        /// </summary>
        int _outstandingActiveTracks = 0;
        GalleryAmmo _ammo;

        /// <summary>
        /// Id of the single touch allowed to shoot, or -1 when none is held; other fingers are
        /// ignored until it lifts.
        /// </summary>
        int _touchID = -1;
        List<GalleryTrack> _tracks = new List<GalleryTrack>();
        /// <summary>
        /// Scratch list reused by ActivateRandomTrack so no list is allocated per activation.
        /// </summary>
        List<GalleryTrack> _activationTempList = new List<GalleryTrack>();

        /// <summary>
        /// Minimum spacing between dry-fire clicks while reloading, so rapid taps do not stack the
        /// sound.
        /// </summary>
        TimeSpan _clickSoundDelay = TimeSpan.FromSeconds(0.1);
        TimeSpan _clickBlockedRemaining;
        TextSprite _reloadingSprite;

        public ShootingGalleryScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.Margin = new Thickness(400, 720, 0, 0);
        }

        /// <summary>
        /// Turns collected loot into its effect. Coin, dollar, dollar-stack and diamond loot add 1,
        /// 5, 25 and 100 bonus coins. Timer and explosion loot change the clock only while the
        /// level is still running. Upgrade loot goes to CollectUpgradeReward.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (loot is CoinLoot)
            {
                BonusCoins += 1;
            }
            else if (loot is DollarLoot)
            {
                BonusCoins += 5;
            }
            else if (loot is DollarStackLoot)
            {
                BonusCoins += 25;
            }
            else if (loot is DiamondLoot)
            {
                BonusCoins += 100;
            }
            else if (loot is TimerLoot && !IsComplete)
            {
                _timeLeft += TimeSpan.FromSeconds(3.0);
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("ClocksHit", 1);
            }
            else if (loot is ExplosionLoot && !IsComplete)
            {
                _timeLeft -= _fKevlarVest ? TimeSpan.FromSeconds(1.5) : TimeSpan.FromSeconds(3.0);
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("BangsHit", 1);
            }
            else if (loot is UpgradeLoot)
            {
                CollectUpgradeReward(loot as UpgradeLoot);
            }
        }

        /// <summary>
        /// Recomputes every upgrade-driven setting from its default, so a disabled upgrade reverts
        /// its value. The defaults are a 1 s reload, a 0.3 s shot delay, a 6-bullet magazine and
        /// single-shot fire. Within each group the first enabled upgrade checked wins; for example,
        /// QuickShots and LightningShots together give 0.2 s, not 0.1 s.
        /// </summary>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            _fKevlarVest = false;
            if (EnabledUpgrades.ContainsKey("KevlarVest"))
            {
                _fKevlarVest = true;
            }

            _reloadDelay = TimeSpan.FromSeconds(1.0);
            if (EnabledUpgrades.ContainsKey("QuickReload"))
            {
                _reloadDelay = TimeSpan.FromSeconds(0.5);
            }

            // The magazine exists only once LoadLevel has run, so before that its size is left
            // alone. AmmoBoost1 is checked first, so with several boosts enabled the earliest
            // match sets the size.
            if (_ammo != null)
            {
                if (EnabledUpgrades.ContainsKey("AmmoBoost1"))
                {
                    _ammo.MaxBullets = 8;
                }
                else if (EnabledUpgrades.ContainsKey("AmmoBoost2"))
                {
                    _ammo.MaxBullets = 10;
                }
                else if (EnabledUpgrades.ContainsKey("AmmoBoost3"))
                {
                    _ammo.MaxBullets = 12;
                }
                else
                {
                    _ammo.MaxBullets = 6;
                }
            }

            _shotDelay = TimeSpan.FromSeconds(0.3);
            if (EnabledUpgrades.ContainsKey("QuickShots"))
            {
                _shotDelay = TimeSpan.FromSeconds(0.2);
            }
            else if (EnabledUpgrades.ContainsKey("LightningShots"))
            {
                _shotDelay = TimeSpan.FromSeconds(0.1);
            }

            _fAutomaticFire = false;
            _fBurstFire = false;
            // BurstFireGun takes precedence, so the two fire-mode flags are never both true.
            if (EnabledUpgrades.ContainsKey("BurstFireGun"))
            {
                _fBurstFire = true;
            }
            else if (EnabledUpgrades.ContainsKey("AutomaticGun"))
            {
                _fAutomaticFire = true;
            }
        }

        /// <summary>
        /// Builds the effects and target layers, the ammo display, the reload label and the four
        /// tracks, and sets default timings. ResetUpgrades, run on activation, then overrides the
        /// shot, reload and magazine values.
        /// </summary>
        public override void LoadLevel()
		{
			base.LoadLevel();

            _effectsLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            _targetLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);

            _ammo = new GalleryAmmo(this);
            _ammo.Position = new Vector2(50, 710);
            _targetLayer.SpriteManager.Root.Children.Add(_ammo);

            _ammo.MaxBullets = 6;
            _shotDelay = TimeSpan.FromSeconds(0.3);
            _reloadDelay = TimeSpan.FromSeconds(1.0);
            _timerLootDelay = TimeSpan.FromSeconds(1.0);

            // Timer loot starts blocked for one full delay, while the first shot is allowed at
            // once.
            _timerLootBlockedRemaining = _timerLootDelay;
            _shotBlockedRemaining = TimeSpan.Zero;

            _burstRemaining = 3;

            // The label is created once here; DoReload and FinishReload only add it to and remove
            // it from the effects layer.
            _reloadingSprite = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts\Score"));
            _reloadingSprite.Position = _ammo.Position + new Vector2(100, 0);
            _reloadingSprite.Color = Color.White;
            _reloadingSprite.Text = "Reloading...";

            // Tracks sit at x 240 with y at 85 + n * 140 for n = 1..4, which gives 225, 365, 505
            // and 645.
            float yOff = 85;
            float yStep = 140;

            for (int i = 0; i < 4; i++)
            {
                GalleryTrack track = new GalleryTrack(this);
                track.Position = new Vector2(240, yOff + (i + 1) * yStep);
                _targetLayer.SpriteManager.Root.Children.Add(track);
                _tracks.Add(track);
            }
		}

        GalleryTarget CreateTarget(int numParts)
        {
            GalleryTarget target = new GalleryTarget(this, numParts);
            CreateLoot(target);
            return target;
        }

        /// <summary>
        /// Gives a target at most one loot, trying each kind only if the earlier rolls failed. The
        /// order is timer (25%, only once its cooldown has run out, which restarts it), explosion
        /// (10%), upgrade (5%), then diamond (25% with IceBling). Otherwise the target gets a coin
        /// if Bling is enabled, or no loot at all.
        /// </summary>
        void CreateLoot(GalleryTarget target)
        {
            Loot loot = null;

            if (_timerLootBlockedRemaining <= TimeSpan.Zero && MathUtil.RandomBool(0.25f))
            {
                _timerLootBlockedRemaining = _timerLootDelay;
                loot = new TimerLoot(this, target, Vector2.Zero);
            }
            else if (MathUtil.RandomBool(0.1f))
            {
                loot = new ExplosionLoot(this, target, Vector2.Zero);
                // Explosion loot is drawn at half size.
                loot.Sprite.Scale = new Vector2(0.5f);
            }
            else if (MathUtil.RandomBool(0.05f))
            {
                loot = new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomLootUpgrade(), target, Vector2.Zero);
            }
            else if (EnabledUpgrades.ContainsKey("IceBling") && MathUtil.RandomBool(0.25f))
            {
                loot = new DiamondLoot(this, target, Vector2.Zero);
            }
            else if (EnabledUpgrades.ContainsKey("Bling"))
            {
                loot = new CoinLoot(this, target, Vector2.Zero, 0);
            }

            if (loot != null)
            {
                target.SetLoot(loot);
            }
        }

        /// <summary>
        /// Order matters here. Upgrades are applied before the magazine is filled, so a boosted
        /// magazine starts full at its larger size rather than at 6.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            SetupSequences();
            ResetUpgrades(ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame));
            _ammo.BulletsRemaining = _ammo.MaxBullets;
        }

        /// <summary>
        /// Starts one coroutine per track, each waiting idle until its track is activated. It then
        /// activates two tracks, raising the counter before each activation to match.
        /// </summary>
        void SetupSequences()
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                ExecuteSequence(TrackSequence(_tracks[i]));
            }

            _outstandingActiveTracks++;
            ActivateRandomTrack();

            _outstandingActiveTracks++;
            ActivateRandomTrack();
        }

        /// <summary>
        /// Picks uniformly among inactive tracks. If all are active, nothing happens and the
        /// activation is dropped rather than queued.
        /// </summary>
        void ActivateRandomTrack()
        {
            _activationTempList.Clear();

            for (int i = 0; i < _tracks.Count; i++)
            {
                if (!_tracks[i].IsActive)
                {
                    _activationTempList.Add(_tracks[i]);
                }
            }

            if (_activationTempList.Count > 0)
            {
                int randomIndex = MathUtil.RandomInt(0, _activationTempList.Count);
                _activationTempList[randomIndex].IsActive = true;
            }
        }

        /// <summary>
        /// One iteration per wave: wait for activation, run the wave, clear the track, deactivate
        /// it, then activate a random idle track. The finished track is idle by then, so it can be
        /// picked again. IsComplete is only checked at the top of the loop, so a wave already
        /// running plays out.
        /// </summary>
        IEnumerable<IOperation> TrackSequence(GalleryTrack track)
        {
            while (!IsComplete)
            {
                yield return BasicOps.WaitUntil(f => { return track.IsActive; });
                yield return GetNextTrackOperation(track);
                track.Clear();
                track.IsActive = false;
                ActivateRandomTrack();
            }
        }

        List<GalleryTarget> SameSizeSpawner(int count, int numParts)
        {
            List<GalleryTarget> targets = new List<GalleryTarget>();

            for (int i = 0; i < count; i++)
            {
                GalleryTarget target = CreateTarget(numParts);
                targets.Add(target);
            }

            return targets;
        }

        /// <summary>
        /// Part counts step linearly from the initial value toward the final one without reaching
        /// it, since i / count stays below 1. For example, count 4 from 1 to 4 lerps to 1, 1.75,
        /// 2.5 and 3.25, which truncate to 1, 1, 2 and 3 parts. Math.Max keeps every target at one
        /// part or more.
        /// </summary>
        List<GalleryTarget> LerpSizeSpawner(int count, int numPartsInitial, int numPartsFinal)
        {
            List<GalleryTarget> targets = new List<GalleryTarget>();

            for (int i = 0; i < count; i++)
            {
                GalleryTarget target = CreateTarget(Math.Max(1, (int)MathHelper.Lerp(numPartsInitial, numPartsFinal, (float)i/count)));
                targets.Add(target);
            }

            return targets;
        }

        /// <summary>
        /// Even indices get numPartsA and odd indices get numPartsB, so count 3 gives A, B, A.
        /// </summary>
        List<GalleryTarget> AlternateSizeSpawner(int count, int numPartsA, int numPartsB)
        {
            List<GalleryTarget> targets = new List<GalleryTarget>();

            for (int i = 0; i < count; i++)
            {
                GalleryTarget target = CreateTarget((i % 2 == 0) ? numPartsA : numPartsB);
                targets.Add(target);
            }

            return targets;
        }

        /// <summary>
        /// Difficulty values lerp on points and are clamped at full. The count range goes from 1–3
        /// at 0 points to 3–7 at 300 points. Minimum parts fall from 4 to 1 by 200 points while the
        /// maximum stays 4. Pop-up show time goes from 4 s to 1.5 s, slide time from 3 s to 1 s and
        /// pause time from 2 s to 1 s, all by 400 points. At 150 points, for example, the counts
        /// are floor(2) = 2 and floor(5) = 5, and the minimum parts are ceil(1.75) = 2.
        /// </summary>
        IOperation GetNextTrackOperation(GalleryTrack track)
        {
            int maxPoints = 400;
            int levMax = 300;
            int shotsMax = 200;

            int g_minCount = (int)Math.Floor(MathHelper.Lerp(1, 3, Math.Min(1, (float)_points / levMax)));
            int g_maxCount = (int)Math.Floor(MathHelper.Lerp(3, 7, Math.Min(1, (float)_points / levMax)));

            int g_minParts = (int)Math.Ceiling(MathHelper.Lerp(4, 1, Math.Min(1, (float)_points / shotsMax)));
            int g_maxParts = (int)Math.Ceiling(MathHelper.Lerp(4, 4, Math.Min(1, (float)_points / shotsMax)));

            float g_speed = MathHelper.Lerp(4.0f, 1.5f, Math.Min(1, (float)_points / maxPoints));

            float g_slideDuration = MathHelper.Lerp(3.0f, 1.0f, Math.Min(1, (float)_points / maxPoints));
            float g_pauseDuration = MathHelper.Lerp(2, 1, Math.Min(1, (float)_points / maxPoints));

            List<GalleryTarget> targets = null;

            // Half the waves change size along the line, going small to large when the roll is
            // under 0.25 and large to small otherwise. When the minimum and maximum parts are
            // equal, both directions give same-size targets.
            float lerp = MathUtil.RandomFloat(0, 1);
            if (lerp < 0.5f)
            {
                int initParts = lerp < 0.25f ? g_minParts : g_maxParts;
                int finalParts = initParts == g_minParts ? g_maxParts : g_minParts;

                targets = LerpSizeSpawner(MathUtil.RandomInt(g_minCount, g_maxCount + 1), initParts, finalParts);
            }
            else
            {
                // When no range lies between the minimum and maximum parts, the first size falls
                // back to g_minParts and the second draw uses the range g_minParts to g_minParts +
                // 1.
                int additionalPartsBound = (g_minParts + 1 < g_maxParts + 1) ? MathUtil.RandomInt(g_minParts + 1, g_maxParts + 1) : g_minParts;
                int maxPartsBound = MathUtil.RandomInt(g_minParts, additionalPartsBound > g_minParts ? additionalPartsBound : (g_minParts + 1));
                targets = AlternateSizeSpawner(MathUtil.RandomInt(g_minCount, g_maxCount + 1), additionalPartsBound, maxPartsBound);
            }

            // A coin flip chooses sliding or pop-up targets, and for slides a second flip chooses
            // the side they enter from.
            if (MathUtil.RandomBool())
            {
                return SlideLine(track, targets, g_slideDuration, g_pauseDuration, MathUtil.RandomBool());
            }
            else
            {
                return PopUpLine(track, targets, g_speed, 0.4f);
            }
        }

        /// <summary>
        /// Spaces targets evenly in track-local x from -240 to 240; three targets give an increment
        /// of 120 and slots at -120, 0 and 120. All slides run in parallel, so the wave ends when
        /// the last one finishes.
        /// </summary>
        IOperation SlideLine(GalleryTrack track, List<GalleryTarget> targets, float slideDuration, float pauseDuration, bool fFromLeft)
        {
            int count = targets.Count;
            float increment = 480.0f / (count + 1);

            List<IOperation> ops = new List<IOperation>();

            int i = 0;
            foreach (GalleryTarget target in targets)
            {
                ops.Add(Slide(track, target, slideDuration, pauseDuration, fFromLeft, -240 + increment * (i + 1)));
                i++;
            }

            return BasicOps.Parallel(ops);
        }

        /// <summary>
        /// Uses the same slot spacing as SlideLine, but the i-th target rises popupDelay * i later;
        /// with 0.4 that gives 0 s, 0.4 s, 0.8 s and so on.
        /// </summary>
        IOperation PopUpLine(GalleryTrack track, List<GalleryTarget> targets, float showDuration, float popupDelay)
        {
            int count = targets.Count;
            float increment = 480.0f / (count + 1);

            List<IOperation> ops = new List<IOperation>();

            int i = 0;
            foreach (GalleryTarget target in targets)
            {
                ops.Add(PopUp(track, target, showDuration, -240 + increment * (i + 1), popupDelay * i));
                i++;
            }

            return BasicOps.Parallel(ops);
        }

        /// <summary>
        /// The target starts 500 px to one side of its slot, slides into the slot, waits, and then
        /// slides 500 px past the slot on the other side. From the left with slot x 0, for example,
        /// it moves from -500 to 0 to 500. It is shootable for the whole move. The wait lasts until
        /// f reaches pauseDuration, or ends early once the track has no active target left.
        /// </summary>
        IOperation Slide(GalleryTrack track, GalleryTarget target, float slideDuration, float pauseDuration, bool fFromLeft, float xPos)
        {
            target.Position = new Vector2(xPos, GalleryTarget.TrackVerticalOffset);

            Vector2 fromPos = target.Position;
            Vector2 toPos = target.Position;

            float slideDistance = 500;

            if (fFromLeft)
            {
                toPos = fromPos + new Vector2(slideDistance, 0);
                target.Position = target.Position - new Vector2(slideDistance, 0);
            }
            else
            {
                toPos = fromPos - new Vector2(slideDistance, 0);
                target.Position = target.Position + new Vector2(slideDistance, 0);
            }

            track.AddTarget(target);
            target.IsActive = true;

            Vector2FromToAnimation ani1 = new Vector2FromToAnimation(ClockManager);
            ani1.From = target.Position;
            ani1.To = fromPos;
            ani1.Duration = slideDuration;
            ani1.Apply = v => { target.Position = v; };

            Vector2FromToAnimation ani2 = new Vector2FromToAnimation(ClockManager);
            ani2.From = fromPos;
            ani2.To = toPos;
            ani2.Duration = slideDuration;
            ani2.Apply = v => { target.Position = v; };

            return BasicOps.SubSequence(new IOperation[] {
                BasicOps.RunClock(ani1),
                BasicOps.WaitUntil(f => { return f >= pauseDuration || !track.HasActiveTarget; }),
                BasicOps.RunClock(ani2) });
        }

        /// <summary>
        /// The target starts in its slot with zero height and grows to full size after its delay.
        /// It becomes shootable only when growing completes, unlike sliding targets. After its show
        /// time, or once the track has no active target, it shrinks back to zero height.
        /// </summary>
        IOperation PopUp(GalleryTrack track, GalleryTarget target, float showDuration, float xPos, float popupDelay)
        {
            target.Position = new Vector2(xPos, GalleryTarget.TrackVerticalOffset);

            track.AddTarget(target);

            Vector2 fromScale = new Vector2(1, 0);

            target.Scale = fromScale;

            Vector2FromToAnimation upanim = new Vector2FromToAnimation(ClockManager);
            upanim.From = fromScale;
            upanim.To = Vector2.One;
            upanim.Duration = 0.25f;
            upanim.BeginOffset = popupDelay;
            upanim.ProgressTransform = ProgressTransforms.Snake;
            upanim.Apply = v => { target.Scale = v; };
            upanim.Complete += (s, e) =>
                {
                    target.IsActive = true;
                };

            Vector2FromToAnimation downanim = new Vector2FromToAnimation(ClockManager);
            downanim.From = Vector2.One;
            downanim.To = fromScale;
            downanim.Duration = 0.25f;
            downanim.ProgressTransform = ProgressTransforms.Snake;
            downanim.Apply = v => { target.Scale = v; };

            return BasicOps.SubSequence(new IOperation[] {
                BasicOps.RunClock(upanim),
                BasicOps.WaitUntil(f => { return f >= showDuration || !track.HasActiveTarget; }),
                BasicOps.RunClock(downanim) });
        }

        /// <summary>
        /// Once the level is complete, each update only scatters three white particles across the
        /// 480 by 800 area. Before that, every timer drops by the frame time; cooldowns may go
        /// negative because all checks use less-than-or-equal-to zero.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (IsComplete)
            {
                for (int i = 0; i < 3; i++) AddParticle(_effectsLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Color.White);
            }
            else
            {
                _timeLeft -= time.ElapsedGameTime;
                _shotBlockedRemaining -= time.ElapsedGameTime;
                _timerLootBlockedRemaining -= time.ElapsedGameTime;
                _clickBlockedRemaining -= time.ElapsedGameTime;

                if (_fReloading && _shotBlockedRemaining <= TimeSpan.Zero)
                {
                    FinishReload();
                }

                if (_timeLeft <= TimeSpan.Zero)
                {
                    _timeLeft = TimeSpan.Zero;
                    OnLevelComplete();
                }
                else
                {
                    // This is an else-if chain, so at most one extra track is activated per
                    // update. Past 25 points the target rises to three tracks and past 100 points
                    // to four. Once those branches no longer apply and points exceed 200, the
                    // timer-loot cooldown grows to 1.5 s.
                    if (_points > 25 && _outstandingActiveTracks < 3)
                    {
                        _outstandingActiveTracks++;
                        ActivateRandomTrack();
                    }
                    else if (_points > 100 && _outstandingActiveTracks < 4)
                    {
                        _outstandingActiveTracks++;
                        ActivateRandomTrack();
                    }
                    else if (_points > 200)
                    {
                        _timerLootDelay = TimeSpan.FromSeconds(1.5);
                    }
                }
            }

            // The remaining time is clamped at zero for display.
            ReasonText.Text = ReasonText.Text = LevelManager.TimeConverter(Math.Max(0, (float)_timeLeft.TotalMilliseconds));
        }

        public override void UpdateScore()
        {
            Score = _points;
        }

        /// <summary>
        /// Only one touch is tracked at a time. A touch below y 700, the ammo strip, starts a
        /// reload and always clicks, even if a reload is already running; other touches shoot. The
        /// HUD flag is cleared after every touch, so a touch the upgrade HUD handled does not fire
        /// or reload.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
            if (!IsPaused && !IsComplete && _touchID == -1 && !UpgradeHudHandledInput)
            {
                _touchID = id;

                if (position.Y > 700)
                {
                    DoReload();
                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\click", SoundEffectPlayFlags.None);
                }
                else
                {
                    TryShot(position);
                }
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Dragging the tracked finger fires only with automatic or burst fire. Each attempt still
        /// passes TryShot's cooldown, so the fire rate never exceeds one shot per _shotDelay.
        /// </summary>
        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
            if (!IsPaused && !IsComplete && id == _touchID)
            {
                if (_fAutomaticFire || _fBurstFire)
                {
                    if (!UpgradeHudHandledInput)
                    {
                        bool fAttemptShot = _fAutomaticFire ? true : (_burstRemaining > 0) ? true : false;
                        if (fAttemptShot)
                        {
                            TryShot(position);
                        }
                    }
                }
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// When not blocked, fires and tests every active target on every track, so one shot can
        /// hit several overlapping targets. A hit needs the touch within NumParts * RadiusPerPart +
        /// 5 px of the target centre. That centre is the track position plus the target position
        /// plus TargetPosition; a 3-part target, for example, has a reach of three RadiusPerPart
        /// plus 5 px. While blocked during a reload, a throttled click plays instead. While blocked
        /// only by the shot cooldown, nothing happens.
        /// </summary>
        protected void TryShot(Vector2 position)
        {
            if (_shotBlockedRemaining <= TimeSpan.Zero)
            {
                _burstRemaining--;
                DoGunShot(position);

                bool fHitTarget = false;
                for (int i = 0; i < _tracks.Count; i++)
                {
                    GalleryTrack track = _tracks[i];

                    for (int j = 0; j < track.Targets.Count; j++)
                    {
                        GalleryTarget target = track.Targets[j];
                        if (target.IsActive)
                        {
                            Vector2 targetCenterPosition = track.Position + target.Position + target.TargetPosition;
                            float hitRadiusAllowance = 5; // px
                            float clickDistance = Math.Abs((targetCenterPosition - position).Length());

                            if (clickDistance <= (target.NumParts * target.RadiusPerPart) + hitRadiusAllowance)
                            {
                                fHitTarget = true;
                                target.OnHit();
                            }
                        }
                    }
                }

                if (fHitTarget)
                {
                    _streak++;
                    ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("LongestStreak", _streak);
                }
                else
                {
                    _streak = 0;
                }
            }
            else if (_fReloading && _clickBlockedRemaining <= TimeSpan.Zero)
            {
                _clickBlockedRemaining = _clickSoundDelay;
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\click", SoundEffectPlayFlags.None);
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            // A finger lifted while paused or complete also releases the tracked touch.
            if (id == _touchID)
            {
                _touchID = -1;
                // Refilling the burst on release gives each new press a fresh three-shot burst.
                _burstRemaining = 3;
            }
        }

        /// <summary>
        /// Points feed both the score and the difficulty formulas in GetNextTrackOperation and
        /// OnUpdate.
        /// </summary>
        public void AddPoints(int count, Vector2 position)
        {
            _points += count;
            ShowPoints(count, position);
        }

        /// <summary>
        /// Shows a floating "+n" that grows from nothing to five times its size while fading to
        /// transparent over one second, then removes itself from the effects layer.
        /// </summary>
        void ShowPoints(int value, Vector2 position)
        {
            Vector2 scale = new Vector2(5);
            Color color = Color.White;

            TextSprite text = new TextSprite(TaptitudeGame.ZoomUIFont);
            text.Text = "+" + value;
            text.Position = position;
            text.Scale = new Vector2(0);
            text.Color = color;

            _effectsLayer.SpriteManager.Root.Children.Add(text);

            FloatFromToAnimation ani = new FloatFromToAnimation(ClockManager)
            {
                From = 0,
                To = 1,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = v =>
                {
                    text.Color = color * (1 - v);
                    text.Scale = scale * v;
                },
            };
            ani.Start();
            ani.Complete += (s, e) => 
                {
                    _effectsLayer.SpriteManager.Root.Children.Remove(text); 
                };
        }

        /// <summary>
        /// Plays the shot, with a 20% chance of an extra whiz, and flashes at the touch point. It
        /// then starts the shot cooldown and spends a bullet. An empty magazine triggers a reload,
        /// which replaces the cooldown with the reload delay.
        /// </summary>
        void DoGunShot(Vector2 position)
        {
            bool fPlayWhiz = MathUtil.RandomBool(0.2f);
            if (fPlayWhiz)
            {
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\gun_whiz", SoundEffectPlayFlags.None);
            }
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\gun_shot", SoundEffectPlayFlags.None);

            DoExplosion(position);

            _shotBlockedRemaining = _shotDelay;
            _ammo.BulletsRemaining -= 1;

            if (_ammo.BulletsRemaining <= 0)
            {
                DoReload();
            }
        }

        /// <summary>
        /// Does nothing while a reload is running, so repeated calls neither restart the timer nor
        /// add the label twice.
        /// </summary>
        void DoReload()
        {            
            if (!_fReloading)
            {
                _shotBlockedRemaining = _reloadDelay;
                _fReloading = true;
                _effectsLayer.SpriteManager.Root.Children.Add(_reloadingSprite);
            }
        }

        /// <summary>
        /// Refills to MaxBullets, so a manual reload with bullets left still tops the magazine up
        /// fully.
        /// </summary>
        void FinishReload()
        {
            if (_fReloading)
            {
                _fReloading = false;
                _effectsLayer.SpriteManager.Root.Children.Remove(_reloadingSprite);
                _ammo.BulletsRemaining = _ammo.MaxBullets;
            }
        }

        /// <summary>
        /// Draws a white ring at the touch point on the effects layer and lets it burst as the
        /// shot's visual.
        /// </summary>
        void DoExplosion(Vector2 position)
        {
            TaptitudeCircleSprite sprite = new TaptitudeCircleSprite(TaptitudeGame.Content);
            sprite.Radius = 50;
            sprite.Color = Color.White;
            sprite.StrokeColor = Color.White;
            sprite.StrokeThickness = 10;
            sprite.Position = position;
            _effectsLayer.SpriteManager.Root.Children.Add(sprite);
            sprite.Explode(ClockManager, 3, 0.4f, 50);
        }
    }
}
