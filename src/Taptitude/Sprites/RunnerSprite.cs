/*
 * Drives the player's runner in the Hurdle Hero game. Each Update call advances storage, the
 * active spell, health, stamina and magic regeneration, then horizontal and vertical velocity, and
 * finally the run or stand animation and landing. Input comes from the owning screen's go and jump
 * buttons, and changes to health, stamina or magic are pushed back to the screen's progress bars.
 * Experience, ability values and unlocked checkpoints are written and read as XML through Save and
 * Load, and the storage object is marked dirty when they change. Top speed, jump strength and
 * regen intervals interpolate linearly between fixed bounds by an ability's ratio to its maximum,
 * and a matching equipment item scales them by 1.2.
 */
namespace Taptitude.Sprites
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MiveNix.Animation;
    using MiveNix.Core;
    using MiveNix.Graphics;
    using MiveNix.Util;
    using System.Collections.Generic;
    using Taptitude.Screens;
    using Taptitude.Screens.Games.HurdleHero;
    using System.Xml.Linq;
    using Taptitude.Stats;

    public class RunnerSprite : LittleDude
    {
        /// <summary>
        /// Game time at which the current dash took effect; zero means UpdateSpell has not stamped
        /// it yet.
        /// </summary>
        private TimeSpan _dashBeginTime;
        /// <summary>
        /// Countdown during which boosting past normal top speed costs no stamina; DoSandalsBoost
        /// sets it to one second and UpdateRunnerVelocity subtracts each frame's time from it,
        /// letting it go negative.
        /// </summary>
        private TimeSpan _ignoreStaminaBoostCost;
        /// <summary>
        /// _jumpBeginTime marks the start of a jump, _jumpConsumeTime the last stamina charge
        /// during the rise, and _jumpEndTime the moment the fall began, which is zero until then.
        /// </summary>
        private TimeSpan _jumpBeginTime;
        private TimeSpan _jumpConsumeTime;
        private TimeSpan _jumpEndTime;
        /// <summary>
        /// Game times of the last one-point regen tick for each bar; UpdateRegen measures elapsed
        /// time against these.
        /// </summary>
        private TimeSpan _healthRegenTimeLast;
        private TimeSpan _staminRegenTimeLast;
        private TimeSpan _magicRegenTimeLast;
        /// <summary>
        /// Countdown during which the stamina-boosted top speed is halved after boost stamina ran
        /// out.
        /// </summary>
        private TimeSpan _noStaminaPenalty;
        private LittleDudeCostume _costume;

        HurdleHeroStorage _storage;
        /// <summary>
        /// BeginSpell sets one of these cast flags; IsCasting is true while any of them is set.
        /// </summary>
        bool _fCastingRejuvinate;
        bool _fCastingDash;
        bool _fCastingBarrier;
        bool _fCastingShrinky;
        /// <summary>
        /// Seconds left of the visible cast effect, set to 1 on each cast and read by
        /// IsCastEffectEnabled.
        /// </summary>
        float _castDuration;

        /// <summary>
        /// Uniform scale applied to both the sprite and its hit box while Shrinky is active.
        /// </summary>
        float _shrinkyScale = 0.5f;

        /// <summary>
        /// Barrier charge from 0 to 5, growing by one per second while Barrier is cast; its whole
        /// part is the number of orbiting shields.
        /// </summary>
        float _barrierCharge;
        /// <summary>
        /// Orbiting shield sprites, oldest first; TakeDamage removes index 0 for each absorbed hit.
        /// </summary>
        List<TaptitudeCircleSprite> _barrierSprites = new List<TaptitudeCircleSprite>();

        /// <summary>
        /// Speed bounds interpolated by the Speed ability in GetMaxRunnerSpeed; half of _maxSpeed
        /// also picks between the two jump poses.
        /// </summary>
        float _minSpeed = 100;
        float _maxSpeed = 500;
        /// <summary>
        /// Extra speed from SetBoostSpeed; it raises both the floor and the ceiling of the
        /// horizontal speed clamp.
        /// </summary>
        float _boostSpeed;
        /// <summary>
        /// Stamina needed to start a jump, and also the charge for each 0.25 s the rise is held.
        /// </summary>
        int _jumpStaminaCost = 5;

        /// <summary>
        /// Equipment and Abilities must exist and Level and MaxLevel must be set before
        /// SetBarStatsFromLevel and SetAbilityPointsFromLevel read them; the result is a level-1
        /// runner with full bars.
        /// </summary>
        public RunnerSprite(LittleDudeCostume costume, RunnerSpriteScreen screen)
            : base(costume, screen.ClockManager)
        {
            _costume = costume;
            this.Screen = screen;
            this.Equipment = new HurdleHeroEquipment();

            _storage = new HurdleHeroStorage(this);

            this.DecelerationMultiplier = 1.0f;
            this.StaminaBoostSpeedMultiplier = 1.0f;
            this.JumpPowerMultiplier = 1.0f;
            this.MaxLevel = 100;
            this.LevelCap = 40;
            this.Level = 1;
            this.Experience = 0;

            this.Abilities = new HurdleHeroAbilities(5);
            this.SetBarStatsFromLevel();
            this.SetAbilityPointsFromLevel();
            this.CheckpointsUnlocked = new List<string>();
        }

        public void LoadAsync(Action continuation)
        {
            _storage.LoadAsync(continuation);
        }

        /// <summary>
        /// Marks storage dirty even when nothing has changed, then asks it to flush.
        /// </summary>
        public void FlushState()
        {
            _storage.IsDirty = true;
            _storage.FlushAsync(true);
        }

        /// <summary>
        /// Writes Experience as an attribute on root and adds Abilities and Checkpoints children,
        /// one Checkpoint element per unlocked id in list order. Level is not written because Load
        /// derives it from Experience.
        /// </summary>
        public void Save(XElement root)
        {
            root.SetAttributeValue("Experience", this.Experience);

            XElement abilMapXml = new XElement("Abilities");
            this.Abilities.Save(abilMapXml);
            root.Add(abilMapXml);

            XElement checkpointsXml = new XElement("Checkpoints");
            for(int i=0; i<this.CheckpointsUnlocked.Count; i++)
            {
                string checkpoint = this.CheckpointsUnlocked[i];
                XElement atom = new XElement("Checkpoint");
                atom.SetValue(checkpoint);

                checkpointsXml.Add(atom);
            }
            root.Add(checkpointsXml);
        }

        public void Load(XElement root)
        {
            // The Experience attribute must be present and hold an integer; the Checkpoints
            // element is optional and leaves the list empty when absent.
            this.Experience = int.Parse(root.Attribute("Experience").Value);
            XElement abilMapXml = root.Element("Abilities");
            this.Abilities.Load(abilMapXml);

            this.CheckpointsUnlocked.Clear();
            XElement checkpointsXml = root.Element("Checkpoints");
            if (checkpointsXml != null)
            {
                foreach (XElement atom in checkpointsXml.Elements("Checkpoint"))
                {
                    string checkpoint = atom.Value;
                    this.CheckpointsUnlocked.Add(checkpoint);
                }
            }

            // Level is rebuilt from experience, bar totals are recomputed with all three bars
            // refilled to full, and free ability points are recomputed against the loaded ability
            // values.
            this.Level = this.LevelForExperience(this.Experience);
            this.SetBarStatsFromLevel();
            this.SetAbilityPointsFromLevel();
        }

        /// <summary>
        /// Rebuilds equipment from the screen's enabled upgrades. Each slot starts empty and the
        /// first matching key in each if/else chain wins, so with both DashSpell2 and BarrierSpell2
        /// enabled the spell is Dash. Boots and armor also swap the costume's foot and body
        /// textures, falling back to the plain ones.
        /// </summary>
        public void ResetEquipment()
        {
            this.Equipment.LeftRing = HurdleHeroEquipment.RingType.None;
            this.Equipment.RightRing = HurdleHeroEquipment.RingType.None;
            this.Equipment.Boots = HurdleHeroEquipment.BootsType.None;
            this.Equipment.Armor = HurdleHeroEquipment.ArmorType.None;
            this.Equipment.Spell = HurdleHeroEquipment.SpellType.Rejuvinate;

            if (Screen.EnabledUpgrades.ContainsKey("DashSpell2"))
                this.Equipment.Spell = HurdleHeroEquipment.SpellType.Dash;
            else if (Screen.EnabledUpgrades.ContainsKey("BarrierSpell2"))
                this.Equipment.Spell = HurdleHeroEquipment.SpellType.Barrier;
            else if (Screen.EnabledUpgrades.ContainsKey("ShrinkySpell2"))
                this.Equipment.Spell = HurdleHeroEquipment.SpellType.Shrinky;

            if (Screen.EnabledUpgrades.ContainsKey("RingOfConstitution"))
                this.Equipment.RightRing = HurdleHeroEquipment.RingType.Constitution;
            else if (Screen.EnabledUpgrades.ContainsKey("RingOfHealth"))
                this.Equipment.RightRing = HurdleHeroEquipment.RingType.Health;
            else if (Screen.EnabledUpgrades.ContainsKey("RingOfIntelligence"))
                this.Equipment.RightRing = HurdleHeroEquipment.RingType.Intelligence;
            
            if (Screen.EnabledUpgrades.ContainsKey("RingOfEndurance"))
                this.Equipment.LeftRing = HurdleHeroEquipment.RingType.Endurance;
            else if (Screen.EnabledUpgrades.ContainsKey("RingOfStamina"))
                this.Equipment.LeftRing = HurdleHeroEquipment.RingType.Stamina;
            else if (Screen.EnabledUpgrades.ContainsKey("RingOfMagic"))
                this.Equipment.LeftRing = HurdleHeroEquipment.RingType.Magic;

            if (Screen.EnabledUpgrades.ContainsKey("HHSpeedBoots"))
            {
                this.Equipment.Boots = HurdleHeroEquipment.BootsType.Speed;
                _costume.Foot = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\speedboot"));
            }
            else if (Screen.EnabledUpgrades.ContainsKey("JumpBoots"))
            {
                this.Equipment.Boots = HurdleHeroEquipment.BootsType.Jump;
                _costume.Foot = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\jumpboot"));
            }
            else if (Screen.EnabledUpgrades.ContainsKey("BerserkerBoots"))
            {
                this.Equipment.Boots = HurdleHeroEquipment.BootsType.Berserker;
                _costume.Foot = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\berserkerboot"));
            }
            else
            {
                _costume.Foot = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\boot"));
            }

            if (Screen.EnabledUpgrades.ContainsKey("HHLeatherArmor"))
            {
                this.Equipment.Armor = HurdleHeroEquipment.ArmorType.Leather;
                _costume.Body = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\leatherarmor"));
            }
            else if (Screen.EnabledUpgrades.ContainsKey("HHScalemailArmor"))
            {
                this.Equipment.Armor = HurdleHeroEquipment.ArmorType.Scalemail;
                _costume.Body = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\scalemailarmor"));
            }
            else if (Screen.EnabledUpgrades.ContainsKey("HHObsidianArmor"))
            {
                this.Equipment.Armor = HurdleHeroEquipment.ArmorType.Obsidian;
                _costume.Body = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\obsidianarmor"));
            }
            else
            {
                _costume.Body = new Frame(Screen.Content.Load<Texture2D>(@"Images\HurdleHero\body"));
            }

            this.ApplyCostume(_costume);

            // Totals are recomputed for the new rings, and current values are only lowered to fit,
            // never raised: at level 1, removing the Health ring with 60 of 75 health leaves 50 of
            // 50.
            this.TotalHealth = this.TotalHealthForCurrentLevel;
            this.TotalStamina = this.TotalStaminaForCurrentLevel;
            this.TotalMagic = this.TotalMagicForCurrentLevel;

            this.CurrentHealth = Math.Min((float)(this.TotalHealth), this.CurrentHealth);
            this.CurrentStamina = Math.Min((float)(this.TotalStamina), this.CurrentStamina);
            this.CurrentMagic = Math.Min((float)(this.TotalMagic), this.CurrentMagic);

            this.Screen.UpdateProgressBars();
        }

        /// <summary>
        /// Gives one second of free stamina boost, cancels any low-stamina penalty, and sets
        /// horizontal speed straight to the boosted top speed while keeping vertical speed.
        /// </summary>
        public void DoSandalsBoost()
        {
            _ignoreStaminaBoostCost = TimeSpan.FromSeconds(1.0);
            _noStaminaPenalty = TimeSpan.Zero;
            this.Velocity = new Vector2(this.GetMaxRunnerSpeed() * this.StaminaBoostSpeedMultiplier, this.Velocity.Y);
        }

        /// <summary>
        /// Spends a point only while AbilityPoints is positive and the ability is below
        /// MaxAbilityValue; the free points are then recomputed from the level rather than
        /// decremented.
        /// </summary>
        public void IncreaseAbility(HurdleHeroAbility ability)
        {
            if (this.AbilityPoints > 0)
            {
                if (ability.Value < this.Abilities.MaxAbilityValue)
                {
                    ability.Value += 1;
                    this.SetAbilityPointsFromLevel();
                    _storage.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Refunds a point only while the value is above 1, so every ability keeps at least 1.
        /// </summary>
        public void DecreaseAbility(HurdleHeroAbility ability)
        {
            if (ability.Value > 1)
            {
                ability.Value -= 1;
                this.SetAbilityPointsFromLevel();
                _storage.IsDirty = true;
            }
        }

        /// <summary>
        /// Duplicate ids are ignored; a new id is flushed to storage right away.
        /// </summary>
        public void UnlockCheckpoint(string id)
        {
            if (!this.CheckpointsUnlocked.Contains(id))
            {
                this.CheckpointsUnlocked.Add(id);
                _storage.IsDirty = true;
                _storage.FlushAsync(true);
            }
        }

        /// <summary>
        /// Experience only grows below LevelCap, and one call gains at most one level even when the
        /// amount covers more. For example, level 1 with 0 experience gaining 200 passes both the
        /// 15 needed for level 2 and the 150 for level 3, but ends at level 2. The bars refresh in
        /// every case.
        /// </summary>
        public void AddExperience(int amount)
        {
            if (this.Level < this.LevelCap)
            {
                this.Experience += amount;
                _storage.IsDirty = true;

                if (this.Experience >= this.ExperienceNeededForNextLevel)
                {
                    // we leved up!
                    this.DoLevelUp();
                }
            }

            this.Screen.UpdateProgressBars();
        }

        /// <summary>
        /// Positive amounts damage and negative amounts heal, clamped to 0..TotalHealth. While any
        /// shield exists, a positive hit is absorbed by the oldest one instead of health, and the
        /// charge drops by one so that shield can regrow while Barrier is cast. Healing is added to
        /// the HealthRegenerated stat as a positive value.
        /// </summary>
        public void TakeDamage(float amount)
        {
            if (this.IsDead == false)
            {
                if (amount > 0.0f && _barrierSprites.Count > 0)
                {
                    _barrierCharge = Math.Max(0.0f, _barrierCharge - 1.0f);

                    TaptitudeCircleSprite barrierSprite = _barrierSprites[0];
                    // Tag holds the orbit animation stored in UpdateSpell; it is stopped before
                    // the shield explodes.
                    FloatFromToAnimation rotation = barrierSprite.Tag as FloatFromToAnimation;
                    rotation.Stop();
                    barrierSprite.Explode(this.Screen.ClockManager, 5, 0.5f, 40.0f);
                    _barrierSprites.Remove(barrierSprite);
                }
                else
                    this.CurrentHealth = Math.Min((float)this.TotalHealth, Math.Max(0.0f, this.CurrentHealth - amount));

                if (amount < 0.0f)
                {
                    ServiceCache<StatsService>.Get(this.Screen.TaptitudeGame).AddStatValue("HealthRegenerated", -amount);
                }

                // Berserker boots turn a surviving hit into stamina, even one a shield absorbed:
                // 10 damage calls ConsumeStamina(-2), which restores 2 and counts them as
                // regenerated.
                if (this.CurrentHealth <= 0.0f)
                    this.Die();
                else if (amount > 0f && this.Equipment.Boots == HurdleHeroEquipment.BootsType.Berserker)
                    this.ConsumeStamina(amount * -0.2f);
            }

            this.Screen.UpdateProgressBars();
        }

        /// <summary>
        /// Negative amounts restore stamina; the result is clamped to 0..TotalStamina, and restored
        /// amounts feed the StaminaRegenerated stat. A dead runner's stamina is unchanged, but the
        /// bars still refresh.
        /// </summary>
        public void ConsumeStamina(float amount)
        {
            if (this.IsDead == false)
            {
                this.CurrentStamina = Math.Min((float)this.TotalStamina,
                    Math.Max(0.0f, this.CurrentStamina - amount));

                if (amount < 0.0f)
                {
                    ServiceCache<StatsService>.Get(this.Screen.TaptitudeGame).AddStatValue("StaminaRegenerated", -amount);
                }
            }

            this.Screen.UpdateProgressBars();
        }

        /// <summary>
        /// Same clamping as ConsumeStamina, with no stat recorded.
        /// </summary>
        public void ConsumeMagic(float amount)
        {
            if (this.IsDead == false)
            {
                this.CurrentMagic = Math.Min((float)this.TotalMagic,
                    Math.Max(0.0f, this.CurrentMagic - amount));
            }

            this.Screen.UpdateProgressBars();
        }

        /// <summary>
        /// Ends any active spell and starts the equipped one with a fresh one-second cast effect.
        /// Shrinky toggles: the shrink state is captured first, so a second cast while shrunk
        /// forces EndSpellCore to restore full scale and then skips shrinking again. Setting
        /// IsJumping sends Update down its airborne branch, so the resized runner settles onto the
        /// ground line.
        /// </summary>
        public void BeginSpell()
        {
            bool fCastingShrinky = _fCastingShrinky;
            bool forceClear = fCastingShrinky && this.Equipment.Spell == HurdleHeroEquipment.SpellType.Shrinky;

            this.EndSpellCore(forceClear);

            _castDuration = 1.0f;

            if (this.Equipment.Spell == HurdleHeroEquipment.SpellType.Rejuvinate)
            {
                _fCastingRejuvinate = true;
                return;
            }

            if (this.Equipment.Spell == HurdleHeroEquipment.SpellType.Dash)
            {
                _fCastingDash = true;
                return;
            }

            if (this.Equipment.Spell == HurdleHeroEquipment.SpellType.Barrier)
            {
                _fCastingBarrier = true;
                return;
            }

            if (this.Equipment.Spell == HurdleHeroEquipment.SpellType.Shrinky)
            {
                if (!fCastingShrinky)
                {
                    _fCastingShrinky = true;
                    this.Scale = new Vector2(_shrinkyScale);
                    this.IsJumping = true;
                }

                return;
            }
        }

        public void EndSpell()
        {
            this.EndSpellCore(false);
        }

        /// <summary>
        /// Clears the first active spell it finds, checked in the order dash, shrinky, rejuvinate,
        /// barrier. Shrinky ends only when force is true, which happens on a second Shrinky cast or
        /// when magic runs out, so a plain EndSpell leaves the runner small. Ending a dash in
        /// mid-air zeroes horizontal speed.
        /// </summary>
        public void EndSpellCore(bool force)
        {
            if (_fCastingDash)
            {
                _dashBeginTime = TimeSpan.Zero;

                if (this.IsJumping)
                {
                    this.Velocity = new Vector2(0.0f, this.Velocity.Y);
                }

                _fCastingDash = false;
                return;
            }

            if (_fCastingShrinky)
            {
                if (force)
                {
                    this.Scale = new Vector2(1.0f);
                    _fCastingShrinky = false;
                    this.IsJumping = true;
                }

                return;
            }

            if (_fCastingRejuvinate)
            {
                _fCastingRejuvinate = false;
                return;
            }

            if (_fCastingBarrier)
            {
                _fCastingBarrier = false;
            }
        }

        public void Die()
        {
            this.IsDead = true;
        }

        public void SetBoostSpeed(float boostSpeed)
        {
            _boostSpeed = boostSpeed;
        }

        public Vector2 Velocity { get; set; }

        public void Update(GameEngineTime time)
        {
            _storage.Update(time);
            // UpdateSpell runs before UpdateRunnerVelocity so that a new dash has its begin time
            // stamped before its half-second timeout is checked.
            UpdateSpell(time);
            UpdateRegen(time);
            this.UpdateRunnerVelocity(time);

            if (!IsJumping)
            {
                if (this.Velocity.X > 0)
                {
                    float speedAtWhichTheyRun = 30.0f;

                    // The run animation rate follows speed: at 300 units per second StepsPerSecond
                    // is 300 / 30 = 10, with a floor of 1.
                    StepsPerSecond = Math.Max(1, Velocity.X / speedAtWhichTheyRun); // at least 1 second to run a loop

                    if (!IsRunning)
                    {
                        IsRunning = true;
                        this.Run();
                    }
                }
                else
                {
                    IsRunning = false;
                    this.Stand();
                }
            }
            else
            {
                // In the air, Y is integrated from the vertical velocity, where negative is
                // upward, and clamped at the ground line; the runner counts as landed once Y
                // reaches it. Shrinky lowers that line by 10.
                float maxY = this.Screen.RunnerOffsetYMax;
                if (_fCastingShrinky)
                {
                    maxY += 10f;
                }

                this.Position = new Vector2(this.Position.X,
                    Math.Min(maxY, this.Position.Y + this.Velocity.Y * (float)time.ElapsedGameTime.TotalSeconds));

                this.IsJumping = (this.Position.Y < maxY);
            }
        }

        /// <summary>
        /// Picks a per-second magic drain for the active spell and charges it scaled by frame time;
        /// at 60 frames per second Rejuvinate's 20 per second costs about 0.33 per frame. If the
        /// bar can't cover a frame's cost, the spell is force-ended and the magic bar flashes.
        /// </summary>
        private void UpdateSpell(GameEngineTime time)
        {
            float magicDrainPerSecond = 0.0f;

            if (_fCastingRejuvinate)
            {
                magicDrainPerSecond = 20.0f;
            }
            else if (_fCastingDash)
            {
                // The dash start is stamped on the first update after casting, since BeginSpell
                // takes no time argument.
                if (_dashBeginTime == TimeSpan.Zero)
                {
                    _dashBeginTime = time.TotalGameTime;
                }

                magicDrainPerSecond = 50.0f;
            }
            else if (_fCastingShrinky)
            {
                magicDrainPerSecond = 10.0f;
                // Only Shrinky counts its cast effect down; Barrier ends the effect at full
                // charge, and the other spells keep it until they end.
                _castDuration -= (float)time.ElapsedGameTime.TotalSeconds;
            }
            else if (_fCastingBarrier)
            {
                if (_barrierCharge < 5.0f)
                {
                    magicDrainPerSecond = 20.0f;
                    // For example, charge 2.3 with one shield floors to 2, so one new shield is
                    // added this frame.
                    _barrierCharge = Math.Min(5.0f, _barrierCharge + 1.0f * (float)time.ElapsedGameTime.TotalSeconds);

                    double barrierCount = Math.Floor(_barrierCharge);
                    double numNewBarrierSprites = barrierCount - _barrierSprites.Count;

                    float rotationRadius = 25f;
                    float vertOffset = 20f;

                    float rotationBeginRadian = 0f;
                    // New shields continue from the newest one: its position is shifted back to
                    // the orbit centre at (0, -20), turned into an angle, and advanced by a fifth
                    // of a turn (72 degrees), so up to five shields sit evenly spaced.
                    if (_barrierSprites.Count > 0)
                    {
                        {
                            Vector2 pos = _barrierSprites[_barrierSprites.Count - 1].Position;
                            pos = new Vector2(pos.X, pos.Y + vertOffset);
                            pos.Normalize();
                            float radian = MathUtil.UnitVectorToRotation(pos);
                            rotationBeginRadian = radian + MathHelper.TwoPi / 5f;
                        }
                    }

                    for (int i = 0; i < numNewBarrierSprites; i++)
                    {
                        // Each shield starts at the top of the orbit, and a looping full-turn
                        // rotation animation places it from then on; the lambda captures this
                        // shield, so each animation moves only its own sprite.
                        TaptitudeCircleSprite barrierSprite = new TaptitudeCircleSprite(this.Screen.Content)
                        {
                            Radius = 10f,
                            Color = Color.Lavender,
                            StrokeColor = Color.Purple,
                            StrokeThickness = 2f,
                            Position = new Vector2(0, -rotationRadius - vertOffset),
                        };

                        FloatFromToAnimation rotation = new FloatFromToAnimation(this.Screen.ClockManager);
                        rotation.From = rotationBeginRadian;
                        rotation.To = rotationBeginRadian + MathHelper.TwoPi;
                        rotation.RepeatCount = int.MaxValue;
                        rotation.Apply = (v) =>
                            {
                                Vector2 spritePos = MathUtil.RotationToUnitVector(v);
                                spritePos *= rotationRadius;
                                spritePos = new Vector2(spritePos.X, spritePos.Y - vertOffset);
                                barrierSprite.Position = spritePos;
                            };
                        rotation.Start();

                        barrierSprite.Tag = rotation;
                        _barrierSprites.Add(barrierSprite);
                        this.Children.Add(barrierSprite);

                        rotationBeginRadian += MathHelper.TwoPi / 5f;
                    }
                }
                else
                {
                    // At full charge the drain stays zero and the cast effect ends, but the
                    // Barrier flag stays set until the spell is ended.
                    _castDuration = 0f;
                }
            }

            float magicToConsume = magicDrainPerSecond * (float)time.ElapsedGameTime.TotalSeconds;
            if (magicToConsume > 0f)
            {
                if (this.CurrentMagic >= magicToConsume)
                {
                    this.ConsumeMagic(magicToConsume);
                }
                else
                {
                    this.EndSpellCore(true);
                    Screen.FlashMagic();
                }
            }
        }

        /// <summary>
        /// Each bar gains one point when more than its regen interval has passed since its last
        /// tick, so a bar gains at most one point per call. Stamina doesn't regenerate in the air,
        /// and magic doesn't while any spell is cast. Health heals through TakeDamage(-1), so the
        /// healing is counted in stats.
        /// </summary>
        private void UpdateRegen(GameEngineTime time)
        {
            double healthTimeDelta = (time.TotalGameTime - _healthRegenTimeLast).TotalSeconds;
            double staminaTimeDelta = (time.TotalGameTime - _staminRegenTimeLast).TotalSeconds;
            double magicTimeDelta = (time.TotalGameTime - _magicRegenTimeLast).TotalSeconds;

            if (healthTimeDelta > this.GetHealthRegenRate())
            {
                this.TakeDamage(-1.0f);
                _healthRegenTimeLast = time.TotalGameTime;
            }

            if (staminaTimeDelta > this.GetStaminaRegenRate() && !IsJumping)
            {
                this.ConsumeStamina(-1.0f);
                _staminRegenTimeLast = time.TotalGameTime;
            }

            if (magicTimeDelta > this.GetMagicRegenRate() && !this.IsCasting)
            {
                this.ConsumeMagic(-1.0f);
                _magicRegenTimeLast = time.TotalGameTime;
            }
        }

        /// <summary>
        /// Returns seconds per point, the inverse of points per second. Ratio 0 gives 1 point per
        /// second, an interval of 1 s; ratio 1 gives 20 (0.05 s), or 24 with the Constitution ring.
        /// Casting Rejuvinate adds 10, so ratio 0 becomes 11, about 0.091 s.
        /// </summary>
        private float GetHealthRegenRate()
        {
            float minRate = 1.0f;
            float maxRate = 20.0f;
            float equipMultiplier = this.Equipment.RightRing == HurdleHeroEquipment.RingType.Constitution ? 1.2f : 1.0f;
            float rate = equipMultiplier * MathHelper.Lerp(minRate, maxRate, this.GetAbilityRatio("Constitution"));
            if (_fCastingRejuvinate)
            {
                rate += 10.0f;
            }

            return 1.0f / rate;
        }

        /// <summary>
        /// Same scheme, driven by Endurance and the left Endurance ring, and also sped up by
        /// Rejuvinate.
        /// </summary>
        private float GetStaminaRegenRate()
        {
            float minRate = 1.0f;
            float maxRate = 20.0f;
            float equipMultiplier = this.Equipment.LeftRing == HurdleHeroEquipment.RingType.Endurance ? 1.2f : 1.0f;
            float rate = equipMultiplier * MathHelper.Lerp(minRate, maxRate, this.GetAbilityRatio("Endurance"));
            if (_fCastingRejuvinate)
            {
                rate += 10.0f;
            }

            return 1.0f / rate;
        }

        /// <summary>
        /// Same scheme, driven by Intelligence and the right Intelligence ring; Rejuvinate gives no
        /// bonus here.
        /// </summary>
        private float GetMagicRegenRate()
        {
            float minRate = 1.0f;
            float maxRate = 20.0f;
            float equipMultiplier = this.Equipment.RightRing == HurdleHeroEquipment.RingType.Intelligence ? 1.2f : 1.0f;
            float rate = equipMultiplier * MathHelper.Lerp(minRate, maxRate, this.GetAbilityRatio("Intelligence"));
            return 1.0f / rate;
        }

        /// <summary>
        /// Tuning values read by UpdateRunnerVelocity and ComputeVerticalVelocity; the constructor
        /// sets the three multipliers to 1 and leaves the flags false and HaltUntilJumpVelocity at
        /// 0.
        /// </summary>
        public float DecelerationMultiplier { get; set; }
        public float StaminaBoostSpeedMultiplier { get; set; }
        public bool MaintainVelocityDuringJump { get; set; }
        public bool IgnoreInitialJumpCost { get; set; }
        public bool CutSpeedWhenNoStamina { get; set; }
        public float HaltUntilJumpVelocity { get; set; }
        public float JumpPowerMultiplier { get; set; }

        /// <summary>
        /// Holding go accelerates by the boosted top speed each second, so from rest top speed is
        /// reached in about one second; letting go decelerates at that rate times
        /// DecelerationMultiplier. When StaminaBoostSpeedMultiplier is above 1, speed beyond the
        /// normal maximum costs 30 stamina per second unless the free-boost countdown is running.
        /// </summary>
        private void UpdateRunnerVelocity(GameEngineTime time)
        {
            float maxRunnerSpeed = this.GetMaxRunnerSpeed();
            float maxStaminaRunnerSpeed = maxRunnerSpeed * this.StaminaBoostSpeedMultiplier;

            if (_noStaminaPenalty > TimeSpan.Zero)
            {
                maxStaminaRunnerSpeed *= 0.5f;

                _noStaminaPenalty -= time.ElapsedGameTime;
            }

            float speedDelta = -maxStaminaRunnerSpeed * this.DecelerationMultiplier;
            if (Screen.GoButtonPressed)
            {
                speedDelta = maxStaminaRunnerSpeed;
            }

            float deltaSeconds = (float)(time.ElapsedGameTime.TotalSeconds);
            float velocityDelta = speedDelta * deltaSeconds;
            float velX = this.Velocity.X + velocityDelta;

            if (StaminaBoostSpeedMultiplier > 1.0f && velX > maxRunnerSpeed)
            {
                float staminaCost = _ignoreStaminaBoostCost > TimeSpan.Zero ? 0f : 30f * (float)time.ElapsedGameTime.TotalSeconds;

                if (CurrentStamina >= staminaCost)
                {
                    this.ConsumeStamina(staminaCost);
                }
                else
                {
                    // Out of stamina, speed falls back to the normal maximum, and with
                    // CutSpeedWhenNoStamina the boosted top speed is also halved for two seconds.
                    if (CutSpeedWhenNoStamina)
                    {
                        _noStaminaPenalty = TimeSpan.FromSeconds(2.0);
                    }
                    velX = maxRunnerSpeed;
                }
            }

            // Horizontal speed is clamped between _boostSpeed and the boosted top speed plus
            // _boostSpeed; a top speed of 300 with a boost of 50 gives 50..350.
            float velXRestricted = Math.Max(_boostSpeed, Math.Min(maxStaminaRunnerSpeed + _boostSpeed, velX));
            float velY = this.ComputeVerticalVelocity(velXRestricted, time);

            // A dash adds 300 to horizontal speed and cancels vertical motion for half a second.
            // Zeroing _jumpBeginTime makes a jump in progress measure from game start, so its
            // falling phase begins once the game has run longer than the longest hold.
            if (_fCastingDash)
            {
                velXRestricted += 300.0f;
                velY = 0.0f;
                _jumpBeginTime = TimeSpan.Zero;

                if ((time.TotalGameTime.TotalSeconds - _dashBeginTime.TotalSeconds) > 0.5)
                {
                    if (IsJumping)
                    {
                        velXRestricted = 0.0f;
                    }

                    this.EndSpell();
                }
            }

            _ignoreStaminaBoostCost -= time.ElapsedGameTime;

            // In the air with MaintainVelocityDuringJump, X keeps its last value, or
            // HaltUntilJumpVelocity when that is set; on the ground, a nonzero
            // HaltUntilJumpVelocity holds the runner still.
            if (this.IsJumping)
            {
                if (this.MaintainVelocityDuringJump)
                {
                    velXRestricted = this.HaltUntilJumpVelocity == 0.0f ? Velocity.X : this.HaltUntilJumpVelocity;
                }
            }
            else if (this.HaltUntilJumpVelocity != 0.0f)
            {
                velXRestricted = 0f;
            }

            Velocity = new Vector2(velXRestricted, velY);
        }

        /// <summary>
        /// Returns vertical speed, negative meaning up. A jump starts only on a press while
        /// grounded with IgnoreJump clear, and costs 5 stamina unless IgnoreInitialJumpCost is set.
        /// Starting sets IgnoreJump, which this method does not clear. Speeds above 250 use the
        /// legs pose, lower speeds the other pose.
        /// </summary>
        private float ComputeVerticalVelocity(float velX, GameEngineTime time)
        {
            float jumpApex = 300.0f;
            float velY = 0.0f;
            float velJumpLegsInitial = -200.0f;
            float velJumpAirJordanInitial = -400.0f;
            float velJumpAirJordanFinal = 0.0f;
            float velJumpInitial = MathHelper.Lerp(velJumpLegsInitial, velJumpAirJordanInitial, this.GetAbilityRatio("Jump") * this.JumpPowerMultiplier);
            bool onlyLegsJump = velX > _maxSpeed / 2;

            if (this.Screen.JumpButtonPressed && !this.IsJumping && !this.IgnoreJump)
            {
                if (this.CurrentStamina >= _jumpStaminaCost || this.IgnoreInitialJumpCost)
                {
                    this.IsJumping = true;
                    this.IgnoreJump = true;
                    this.IsRunning = false;
                    if (onlyLegsJump)
                    {
                        this.JumpLegsBack();
                    }
                    else
                    {
                        this.JumpAirJordan();
                    }

                    _jumpBeginTime = time.TotalGameTime;
                    _jumpConsumeTime = _jumpBeginTime;
                    _jumpEndTime = TimeSpan.Zero;
                    velY = velJumpLegsInitial;
                }
                else
                {
                    Screen.FlashStamina();
                }
            }
            else if (this.IsJumping)
            {
                // While rising, stamina is charged at 5 per 0.25 s held (20 per second), and
                // upward speed eases from velJumpInitial to 0 over maxStretchJumpTime. That time
                // runs from 0.25 s at ratio 0 to 1 s at ratio 1, times 1.2 with jump boots; Jump
                // ratio 0.5 gives a start speed of -300.
                float jumpSeconds = (float)(time.TotalGameTime - _jumpBeginTime).TotalSeconds;
                float sinceLastConsumeSeconds = (float)(time.TotalGameTime - _jumpConsumeTime).TotalSeconds;
                float consumeIncrement = 0.25f;
                float maxJumpTimeSec = 1.0f;
                float requiredStamina = _jumpStaminaCost * (sinceLastConsumeSeconds / consumeIncrement);

                float equipMultiplier = this.Equipment.Boots == HurdleHeroEquipment.BootsType.Jump ? 1.2f : 1.0f;
                float maxStretchJumpTime = equipMultiplier * MathHelper.Lerp(consumeIncrement, maxJumpTimeSec, this.GetAbilityRatio("Jump") * this.JumpPowerMultiplier);

                // Letting go, running short of stamina or reaching the longest hold starts the
                // fall, but not within the first 0.125 s, so a quick tap still rises briefly.
                if (this.CurrentStamina < requiredStamina ||
                    !this.Screen.JumpButtonPressed ||
                    jumpSeconds >= maxStretchJumpTime)
                {
                    if (jumpSeconds > consumeIncrement * 0.5f)
                    {
                        _jumpConsumeTime = TimeSpan.Zero;

                        if (_jumpEndTime == TimeSpan.Zero)
                        {
                            _jumpEndTime = time.TotalGameTime;
                        }

                        if (onlyLegsJump)
                        {
                            this.JumpLegsForward();
                        }
                        else
                        {
                            this.JumpAirJordan();
                        }

                        // Fall speed ramps from 0 to 300 over half a second after the fall begins,
                        // then stays at 300.
                        float totalDecelSeconds = (float)(time.TotalGameTime - _jumpEndTime).TotalSeconds;
                        float decelDuration = 0.5f;

                        velY = Math.Min(jumpApex, MathHelper.Lerp(velJumpAirJordanFinal, jumpApex, totalDecelSeconds / decelDuration));

                    }
                    else
                    {
                        this.ConsumeStamina(requiredStamina);
                        _jumpConsumeTime = time.TotalGameTime;
                        velY = MathHelper.Lerp(velJumpInitial, 0f, jumpSeconds / maxStretchJumpTime);
                    }
                }
                else
                {
                    this.ConsumeStamina(requiredStamina);
                    _jumpConsumeTime = time.TotalGameTime;
                    velY = MathHelper.Lerp(velJumpInitial, 0f, jumpSeconds / maxStretchJumpTime);
                }
            }

            return velY;
        }

        public float GetAbilityRatio(string ability)
        {
            return this.GetAbilityRatio(this.Abilities.GetAbility(ability));
        }

        /// <summary>
        /// Ability value divided by MaxAbilityValue: the 0..1 factor every interpolation in this
        /// class uses.
        /// </summary>
        public float GetAbilityRatio(HurdleHeroAbility ability)
        {
            return ((float)(ability.Value)) / ((float)(this.Abilities.MaxAbilityValue));
        }

        /// <summary>
        /// A Speed ratio of 0.5 gives Lerp(100, 500, 0.5) = 300, or 360 with speed boots.
        /// </summary>
        public float GetMaxRunnerSpeed()
        {
            float minSpeed = _minSpeed;
            float maxSpeed = _maxSpeed;
            float equipMultiplier = this.Equipment.Boots == HurdleHeroEquipment.BootsType.Speed ? 1.2f : 1.0f;
            return equipMultiplier * MathHelper.Lerp(minSpeed, maxSpeed, this.GetAbilityRatio("Speed"));
        }

        public int Level { get; protected set; }
        public int MaxLevel { get; protected set; }
        public int LevelCap { get; protected set; }
        public int Experience { get; protected set; }
        public int AbilityPoints { get; protected set; }
        public int TotalHealth { get; protected set; }
        public int TotalStamina { get; protected set; }
        public int TotalMagic { get; protected set; }
        public float CurrentHealth { get; protected set; }
        public float CurrentStamina { get; protected set; }
        public float CurrentMagic { get; protected set; }

        public bool IsDead { get; protected set; }
        public bool IsRunning { get; private set; }
        public bool IsJumping { get; private set; }

        public bool IsCasting
        {
            get
            {
                return _fCastingRejuvinate || _fCastingDash || _fCastingBarrier || _fCastingShrinky;
            }
        }

        /// <summary>
        /// True while a spell is active and its cast effect has time left.
        /// </summary>
        public bool IsCastEffectEnabled
        {
            get
            {
                return IsCasting && _castDuration > 0.0f;
            }
        }

        public bool IgnoreJump 
        { 
            get; 
            set; 
        }

        public BoundingRect BoundingRectHack
        {
            get
            {
                // Hit box around the sprite centre, 30 wide and 59 tall; both corners are scaled
                // by 0.5 while shrunk.
                BoundingRect rect = new BoundingRect(new Vector2(-15, -34), new Vector2(15, 25));

                if (_fCastingShrinky)
                {
                    rect.Min *= _shrinkyScale;
                    rect.Max *= _shrinkyScale;
                }

                return rect;
            }
        }

        public HurdleHeroEquipment Equipment { get; protected set; }

        public RunnerSpriteScreen Screen { get; private set; }
        public HurdleHeroAbilities Abilities { get; protected set; }

        /// <summary>
        /// The offset from the center of the runner to his bottom - essentially the amount the runner is sticking out of the ground
        /// </summary>
        public float DistanceFromCenterToBottom
        {
            get
            {
                return 20;
            }
        }

        /// <summary>
        /// Rise of a fully held jump. ComputeVerticalVelocity eases the upward speed linearly from
        /// its start value to 0 over the longest hold, so the rise is half that speed times the hold.
        /// </summary>
        public float JumpHeight
        {
            get
            {
                // At ratio 1 without jump boots, the start speed is 400 and the hold 1 s, giving a
                // height of 200; at ratio 0 it is 200 × 0.25 / 2 = 25.
                float ratio = this.GetAbilityRatio("Jump") * this.JumpPowerMultiplier;
                float hold = (this.Equipment.Boots == HurdleHeroEquipment.BootsType.Jump ? 1.2f : 1.0f) * MathHelper.Lerp(0.25f, 1.0f, ratio);
                return MathHelper.Lerp(200.0f, 400.0f, ratio) * hold / 2;
            }
        }

        /// <summary>Height of the runner's hit box: the smallest opening the runner fits through.</summary>
        public float GapSize
        {
            get { return this.BoundingRectHack.Height; }
        }

        public List<string> CheckpointsUnlocked { get; protected set; }

        /// <summary>
        /// Bar totals grow with level from 50 at level 1 to 500 at MaxLevel, plus 25 for the
        /// matching ring. With MaxLevel 100, level 40 gives 50 + 450 × 39 / 99 ≈ 227.
        /// </summary>
        public int TotalHealthForCurrentLevel
        {
            get
            {
                int bonusDueToRing = (this.Equipment.RightRing == HurdleHeroEquipment.RingType.Health) ? 25 : 0;
                return bonusDueToRing + (int)MathHelper.Lerp(50.0f, 500.0f, ((float)(this.Level - 1)) / ((float)(this.MaxLevel - 1)));
            }
        }

        public int TotalStaminaForCurrentLevel
        {
            get
            {
                int bonusDueToRing = (this.Equipment.LeftRing == HurdleHeroEquipment.RingType.Stamina) ? 25 : 0;
                return bonusDueToRing + (int)MathHelper.Lerp(50.0f, 500.0f, ((float)(this.Level - 1)) / ((float)(this.MaxLevel - 1)));
            }
        }

        public int TotalMagicForCurrentLevel
        {
            get
            {
                int bonusDueToRing = (this.Equipment.LeftRing == HurdleHeroEquipment.RingType.Magic) ? 25 : 0;
                return bonusDueToRing + (int)MathHelper.Lerp(50.0f, 500.0f, ((float)(this.Level - 1)) / ((float)(this.MaxLevel - 1)));
            }
        }

        public int ExperienceNeededForCurrentLevel
        {
            get
            {
                return this.ExperienceForLevel(this.Level);
            }
        }

        public int ExperienceNeededForNextLevel
        {
            get
            {
                return this.ExperienceForLevel(this.Level + 1);
            }
        }

        /// <summary>
        /// Counts up while the next level's threshold has been reached: 150 experience passes level
        /// 2 (15) and level 3 (150) but not level 4 (495), so it returns 3.
        /// </summary>
        private int LevelForExperience(int exp)
        {
            int i = 1;
            while ((i <= this.MaxLevel) &&
                (this.ExperienceForLevel(i + 1) <= exp))
            {
                ++i;
            }

            return i;
        }

        /// <summary>
        /// Free points are the level's allowance minus the sum of all ability values, so they fall
        /// as abilities are raised.
        /// </summary>
        private void SetAbilityPointsFromLevel()
        {
            this.AbilityPoints = this.AbilityPointsForLevel(this.Level);

            foreach (HurdleHeroAbility ability in this.Abilities.Values)
            {
                this.AbilityPoints -= ability.Value;
            }
        }

        /// <summary>
        /// Gives 55 points at level 1, plus 5 per level up to 30 and 6 per level from 31 on; level
        /// 30 has 200 and level 40 has 260.
        /// </summary>
        private int AbilityPointsForLevel(int lvl)
        {
            int bonus = 25;
            bonus += 30;

            int pts = bonus;
            for (int l = 2; l <= lvl; ++l)
            {
                pts += l < 31 ? 5 : 6;
            }

            return pts;
        }

        /// <summary>
        /// Cubic curve with integer division: level 2 needs 15 × (5 × 1 / 4) = 15, level 3 needs 15
        /// × (40 / 4) = 150, and level 1 needs 0.
        /// </summary>
        private int ExperienceForLevel(int level)
        {
            int baseLevel = 1;
            return 15 * ((5 * (int)Math.Pow(level - baseLevel, 3)) / 4);
        }

        /// <summary>
        /// Raises the level by one, within LevelCap, and recomputes ability points. Bar totals stay
        /// unchanged until SetBarStatsFromLevel or ResetEquipment runs.
        /// </summary>
        private void DoLevelUp()
        {
            if (this.Level < this.LevelCap)
            {
                this.Level += 1;
                this.SetAbilityPointsFromLevel();

                _storage.IsDirty = true;
                this.Screen.NotifyLevelUp();
            }
        }

        /// <summary>
        /// Recomputes the bar totals and refills all three bars; used at construction and after
        /// loading.
        /// </summary>
        private void SetBarStatsFromLevel()
        {
            this.TotalHealth = this.TotalHealthForCurrentLevel;
            this.TotalStamina = this.TotalStaminaForCurrentLevel;
            this.TotalMagic = this.TotalMagicForCurrentLevel;

            this.CurrentHealth = this.TotalHealth;
            this.CurrentStamina = this.TotalStamina;
            this.CurrentMagic = this.TotalMagic;
        }
    }
}
