/*
 * Runs the hurdle race mini-game screen: the constructor fills four track pools, adjusts the
 * upgrade HUD layout and defines seven stages, each with a cost and an ordered list of milestone
 * functions that yield track sprites. LoadLevel builds the runner, three on-screen buttons and a
 * stack of four progress bars, then starts an async runner load whose callback gates
 * IsCustomAsyncLoadComplete. Activation detaches the upgrade HUD and shows the main menu;
 * StartRace puts it back, resets upgrades and equipment, shows the HUD and runs the track sequence
 * for the chosen stage. Each button can be held from a keyboard action or a touch, and a touch id
 * owns at most one button until it ends. Stat changes reported by the runner are summed into
 * pending fields, and potions restore health or magic with an armor-dependent bonus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Storage;
using MiveNix.Util;

using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Layout;
using Taptitude.Upgrades;

using Taptitude.Screens.Games.HurdleHero;

namespace Taptitude.Screens
{
    public partial class HurdleHeroScreen : RunnerSpriteScreen
    {
        /// <summary>
        /// Vertical position of the track line; LoadLevel subtracts the track radius and the
        /// runner's center-to-bottom distance from it to get RunnerOffsetYMax.
        /// </summary>
        private float _trackOffsetY = 600.0f;
        private float _trackSpawnOffsetXThreshold = 500.0f;
        private bool _fFlashingStamina = false;
        private bool _fFlashingMagic = false;
        private bool _fLoaded = false;
        private bool _fRaceStarted = false;
        /// <summary>
        /// Pending totals are filled by the Notify overrides below; each call adds to the running
        /// sum instead of replacing it.
        /// </summary>
        private int _pendingExp = 0;
        private int _pendingDmg = 0;
        private int _pendingHealthGained = 0;
        private int _pendingStaminaGained = 0;
        private int _pendingMagicGained = 0;
        /// <summary>
        /// Set by NotifyLevelUp; nothing here clears it, so repeated level-ups within the same span
        /// leave a single true flag.
        /// </summary>
        private bool _fPendingLevelUp = false;
        private StackPanel _progressStack;
        private ProgressElement _expProgress;
        private ProgressElement _healthProgress;
        private ProgressElement _staminaProgress;
        private ProgressElement _magicProgress;

        private TaptitudeCircleSprite _goButton;
        private TaptitudeCircleSprite _spellButton;
        private TaptitudeCircleSprite _jumpButton;
        /// <summary>
        /// Idle fill for all three circle buttons; each press handler swaps to _buttonPressedColor
        /// and each release swaps back, so the color doubles as the visible pressed state.
        /// </summary>
        private Microsoft.Xna.Framework.Color _buttonColor = Color.Blue;
        private Microsoft.Xna.Framework.Color _buttonPressedColor = Color.LightBlue;

        /// <summary>
        /// Holds a factory per track kind; each pool is created with a lambda that builds a new
        /// sprite of that kind from the argument the pool passes in.
        /// </summary>
        private List<TrackSprite> _tracks = new List<TrackSprite>();

        private TrackPool<DirtTrackSprite> _dirtTrackPool;
        private TrackPool<BoostTrackSprite> _boostTrackPool;
        private TrackPool<HealthTrackSprite> _healthTrackPool;
        private TrackPool<StaminaTrackSprite> _staminaTrackPool;
        private IEnumerator<TrackSprite> _trackSpawner;

        private List<HurdleHeroStage> _stages;
        private int _streak;
        private float _distance;

        public HurdleHeroScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Each pool is constructed with this screen and a factory lambda; the lambda only runs
            // when the pool needs a new instance of its sprite type.
            _dirtTrackPool = new TrackPool<DirtTrackSprite>(this, s => new DirtTrackSprite(s));
            _boostTrackPool = new TrackPool<BoostTrackSprite>(this, s => new BoostTrackSprite(s));
            _healthTrackPool = new TrackPool<HealthTrackSprite>(this, s => new HealthTrackSprite(s));
            _staminaTrackPool = new TrackPool<StaminaTrackSprite>(this, s => new StaminaTrackSprite(s));

            UpgradeHud.IsInventoryEnabled = false;
            UpgradeHud.PushInventoryButtonToSecondRow = true;
            UpgradeHud.IsInventoryEnabled = true;
            // Extra top spacing and a vertical, top-aligned layout for the upgrade HUD; the HUD
            // fits one more upgrade per row than its prior limit.
            UpgradeHud.OverflowStackMargin = new Thickness(0, 120, 0, 0);
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Top;
            UpgradeHud.ButtonMargin = 1.0f;
            UpgradeHud.MaxUpgradesPerRow = UpgradeHud.MaxUpgradesPerRow + 1;

            // Base multiplier for stage costs; at 1 the costs run 0, 500, 1000, 2000, 4000, 8000
            // and 12000.
            var unitCost = 1;
            
            // Stages are stored in unlock order; within each stage the Milestones array is run in
            // order, so swapping entries changes the sequence of track the player meets. Stages
            // with SpellReward set grant that spell; the others leave it unset.
            _stages = new List<HurdleHeroStage>
            {
                new HurdleHeroStage
                {
                    // The first stage costs nothing, so it is available from the start.
                    Name = "Newbtastic",
                    Id = "Newbtastic",
                    Cost = 0,
                    Milestones = new Func<IEnumerable<TrackSprite>>[]
                    {
                        Milestone1,
                        Milestone2,
                        Milestone3,
                        Milestone4,
                        Milestone5,
                        Milestone6,
                        EasyBooster1
                    }
                },
                new HurdleHeroStage
                {
                    Name = "Beginner's Pass",
                    Id = "BeginnersPass",
                    Cost = (int)(500.0f * unitCost),
                    SpellReward = HurdleHeroEquipment.SpellType.Barrier,
                    Milestones = new Func<IEnumerable<TrackSprite>>[] 
                    { 
                        Milestone7,
                        EasyBooster1,
                        Milestone8,
                        EasyBooster1,
                        Milestone9,
                        BigBooster1
                    }
                },
                new HurdleHeroStage
                {
                    Name = "Nico's Narrows",
                    Id = "NicosNarrows",
                    Cost = (int)(1000.0f * unitCost),
                     Milestones = new Func<IEnumerable<TrackSprite>>[] 
                    { 
                        Milestone10,
                        EasyBooster2,
                        Milestone11,
                        EasyBooster2,
                        Milestone12,
                        BigBooster2
                    }
                },
                new HurdleHeroStage
                {
                    Name = "Bart's Byway",
                    Id = "BartsByway",
                    Cost = (int)(2000.0f * unitCost),
                    SpellReward = HurdleHeroEquipment.SpellType.Dash,
                    Milestones = new Func<IEnumerable<TrackSprite>>[] 
                    { 
                        Milestone13,
                        EasyBooster3,
                        Milestone14,
                        EasyBooster3,
                        Milestone15,
                        BigBooster3
                    }
                },
                new HurdleHeroStage
                {
                    Name = "Toby's Trail of Terror",
                    Id = "TobysTrail",
                    Cost = (int)(4000.0f * unitCost),
                    Milestones = new Func<IEnumerable<TrackSprite>>[] 
                    { 
                        Milestone16,
                        EasyBooster4,
                        Milestone17,
                        EasyBooster4,
                        Milestone18,
                        BigBooster4
                    }
                },
                new HurdleHeroStage
                {
                    Name = "Sam's Starry Way",
                    Id = "SamsStarryWay",
                    Cost = (int)(8000.0f * unitCost),
                    SpellReward = HurdleHeroEquipment.SpellType.Shrinky,
                    Milestones = new Func<IEnumerable<TrackSprite>>[] 
                    { 
                        Milestone19,
                        EasyBooster5,
                        Milestone20,
                        EasyBooster5,
                        Milestone21,
                        BigBooster5
                    }
                },
                new HurdleHeroStage
                {
                    Name = "Rudy's Route",
                    Id = "RudysRoute",
                    Cost = (int)(12000.0f * unitCost),
                    Milestones = new Func<IEnumerable<TrackSprite>>[] 
                    { 
                        Milestone22,
                        EasyBooster6,
                        Milestone23,
                        EasyBooster6,
                        Milestone24,
                        BigBooster6,
                        MilestoneFinished
                    }
                }
            };
        }

        /// <summary>
        /// Loot values are added to BonusCoins only while the race is incomplete; base handling
        /// still runs first in every case.
        /// </summary>
        public override void OnLootCollected(Taptitude.Sprites.Loot loot)
        {
            base.OnLootCollected(loot);

            if (!IsComplete)
            {
                // Fixed coin values per loot kind: coin 1, dollar 5, dollar stack 25, diamond 100.
                // For example two coins and a diamond add 102. Upgrade loot adds no coins and is
                // passed to CollectUpgradeReward instead.
                if (loot is CoinLoot) BonusCoins += 1;
                else if (loot is DollarLoot) BonusCoins += 5;
                else if (loot is DollarStackLoot) BonusCoins += 25;
                else if (loot is DiamondLoot) BonusCoins += 100;

                else if (loot is UpgradeLoot) CollectUpgradeReward(loot as UpgradeLoot);
            }
        }

        /// <summary>
        /// Extends the base reset so the runner's equipment goes back to its starting state
        /// whenever upgrades reset, including at every StartRace.
        /// </summary>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            RunnerSprite.ResetEquipment();
        }

        protected override void OnUpgradeSelected(Upgrades.Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);

            // The name is checked before TryConsume, so only the matching potion loses a charge;
            // one unit is taken from the stock for this level ID, and if that fails the effect is
            // skipped.
            if (upgrade.SerializeName == "HealthPotion" && upgrade.TryConsume(LevelDescriptor.ID, 1))
            {
                DoHealthPotion();
            }
            else if (upgrade.SerializeName == "StaminaPotion" && upgrade.TryConsume(LevelDescriptor.ID, 1))
            {
                DoStaminaPotion();
            }
            else if (upgrade.SerializeName == "MagicPotion" && upgrade.TryConsume(LevelDescriptor.ID, 1))
            {
                DoMagicPotion();
            }
        }

        /// <summary>
        /// The score sprite sits at x 240 and y 295, or y 215 when the top 80 pixels of the screen
        /// are usable.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            ScoreSprite.Position = new Vector2(
                240,
                295 - (TaptitudeGame.CanUseTop80Pixels() ? 80 : 0));
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Builds the runner's look from four textures; only the head frame gets an explicit
            // origin of (15, 24) and no sprite effects.
            var costume = new LittleDudeCostume
            {
                Head = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\head"), new Vector2(15, 24), SpriteEffects.None),
                Body = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\body")),
                Hand = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\hand")),
                Foot = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\boot"))
            };

            RunnerSprite = new RunnerSprite(costume, this);
            // The runner's lowest allowed Y keeps its bottom resting on the track's top edge:
            // track line minus track radius minus the runner's center-to-bottom distance.
            RunnerOffsetYMax = _trackOffsetY - TrackSprite.BaseRadius - RunnerSprite.DistanceFromCenterToBottom;

            // The three buttons share one style, radius 50, and sit at y 730 with x 70, 240 and
            // 410, which spaces them evenly across the bottom of the screen.
            _goButton = new TaptitudeCircleSprite(Content)
            {
                Radius = 50,
                Color = _buttonColor,
                StrokeColor = Microsoft.Xna.Framework.Color.White,
                StrokeThickness = 4.0f,
                Position = new Vector2(70, 730),
                TextScale = new Vector2(0.6f),
                TextColor = Microsoft.Xna.Framework.Color.White,
                Text = "Go"
            };

            _spellButton = new TaptitudeCircleSprite(Content)
            {
                Radius = 50,
                Color = _buttonColor,
                StrokeColor = Microsoft.Xna.Framework.Color.White,
                StrokeThickness = 4.0f,
                Position = new Vector2(240, 730),
                TextScale = new Vector2(0.6f),
                TextColor = Microsoft.Xna.Framework.Color.White,
                Text = "Spell"
            };

            _jumpButton = new TaptitudeCircleSprite(Content)
            {
                Radius = 50,
                Color = _buttonColor,
                StrokeColor = Microsoft.Xna.Framework.Color.White,
                StrokeThickness = 4.0f,
                Position = new Vector2(410, 730),
                TextScale = new Vector2(0.6f),
                TextColor = Microsoft.Xna.Framework.Color.White,
                Text = "Jump"
            };

            // The 150 top margin shrinks to 70 when the top 80 pixels are usable, matching the
            // score sprite's shift.
            _progressStack = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(20, 150 - (TaptitudeGame.CanUseTop80Pixels() ? 80 : 0), 20, 0),
                VerticalAlignment = VerticalAlignment.Top
            };

            // Bars are stacked top to bottom as experience, health, magic, stamina; the experience
            // bar gets a 15 bottom margin and the next two get 5, setting their spacing.
            _expProgress = new ProgressElement(TaptitudeGame.Content)
            {
                Margin = new Thickness(0, 0, 0, 15),
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = 25,
                Width = 440,
                Color = Microsoft.Xna.Framework.Color.Gold
            };
            _progressStack.Children.Add(_expProgress);

            _healthProgress = new ProgressElement(TaptitudeGame.Content)
            {
                Margin = new Thickness(0, 0, 0, 5),
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = 25,
                Width = 440,
                Color = Microsoft.Xna.Framework.Color.Lerp(Microsoft.Xna.Framework.Color.Red, Microsoft.Xna.Framework.Color.DarkRed, 0.5f)
            };
            _progressStack.Children.Add(_healthProgress);

            _magicProgress = new ProgressElement(TaptitudeGame.Content)
            {
                Margin = new Thickness(0, 0, 0, 5),
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = 25,
                Width = 440,
                Color = Microsoft.Xna.Framework.Color.Blue
            };
            _progressStack.Children.Add(_magicProgress);

            _staminaProgress = new ProgressElement(TaptitudeGame.Content)
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = 25,
                Width = 440,
                Color = Microsoft.Xna.Framework.Color.Green
            };
            _progressStack.Children.Add(_staminaProgress);

            // With the 150 top margin the bars span 150-175, 190-215, 220-245 and 250-275, so
            // these points fall near the vertical middle of the experience, health, magic and
            // stamina bars.
            ExperienceLocation = new Vector2(240, 160);
            HealthLocation = new Vector2(240, 200);
            MagicLocation = new Vector2(240, 235);
            StaminaLocation = new Vector2(240, 265);

            // Starts the runner's async load last, after every sprite and bar exists.
            LoadData();
        }

        private void LoadData()
        {
            // The completion callback only raises _fLoaded; IsCustomAsyncLoadComplete stays false
            // until this runs.
            RunnerSprite.LoadAsync(() =>
            {
                _fLoaded = true;
            });
        }

        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                // Loading finishes only when both the base loading and the runner's own async load
                // report done.
                return base.IsCustomAsyncLoadComplete && _fLoaded;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The upgrade HUD is detached while the menu shows; StartRace reattaches it if Parent
            // is null.
            UpgradeHud.Parent.Children.Remove(UpgradeHud);

            ShowMainMenu();
        }

        /// <summary>
        /// Runner state is flushed before base deactivation, and the same order holds for phone
        /// deactivation and closing.
        /// </summary>
        protected override void OnDeactivated()
        {
            RunnerSprite.FlushState();
            base.OnDeactivated();
        }

        public override void OnPhoneDeactivated()
        {
            RunnerSprite.FlushState();
            base.OnPhoneDeactivated();
        }

        public override void OnPhoneClosing()
        {
            RunnerSprite.FlushState();
            base.OnPhoneClosing();
        }

        /// <summary>
        /// Begin and end actions share one handler; the flag tells whether the button is being
        /// released.
        /// </summary>
        protected override void OnBeginAction(object sender, MiveNix.Input.ActionEventArgs e)
        {
            base.OnBeginAction(sender, e);
            OnAction(sender, e, false);
        }

        protected override void OnEndAction(object sender, MiveNix.Input.ActionEventArgs e)
        {
            base.OnEndAction(sender, e);
            OnAction(sender, e, true);
        }

        private void OnAction(object sender, MiveNix.Input.ActionEventArgs e, bool end)
        {
            // Keyboard input is ignored while paused or after completion, so a key released then
            // leaves the keyboard pressed flag and the pressed color unchanged.
            if (IsPaused || IsComplete) return;

            // A press only registers if the button isn't already held, but a release always clears
            // it. A press on an already held button falls through to the later checks, which fail
            // because the action name differs, so nothing happens.
            if (e.Action.Name == "DPadRight")
            {
                if (!GoButtonPressed || end)
                {
                    _goButtonKeyboardPressed = !end;
                    _goButton.Color = end ? _buttonColor : _buttonPressedColor;
                    return;
                }
            }

            if (e.Action.Name == "A")
            {
                if (!JumpButtonPressed || end)
                {
                    _jumpButtonKeyboardPressed = !end;
                    _jumpButton.Color = end ? _buttonColor : _buttonPressedColor;

                    // Releasing jump clears IgnoreJump so the next press can jump again.
                    if (end) RunnerSprite.IgnoreJump = false;
                    return;
                }
            }

            if (e.Action.Name == "B")
            {
                if (!SpellButtonPressed || end)
                {
                    _spellButtonKeyboardPressed = !end;
                    _spellButton.Color = end ? _buttonColor : _buttonPressedColor;
                    // Spell casting follows the button: press begins the spell, release ends it.
                    if (!end) RunnerSprite.BeginSpell();
                    else RunnerSprite.EndSpell();
                }
            }
        }

        /// <summary>
        /// Touches are hit-tested on begin and on move, so sliding a finger onto a button presses
        /// it.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (IsPaused || IsComplete) return;

            HitTestButtons(id, position);
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (IsPaused || IsComplete) return;
            
            HitTestButtons(id, position);
        }

        private void HitTestButtons(int id, Vector2 position)
        {
            // Only the top sprite under the point counts; each touch id may own only one button,
            // so an id already owning another button is not allowed to claim a second.
            var interactive = _effectsLayer.SpriteManager.Root.HitTestPoint(position);
            if (interactive == _goButton && !GoButtonPressed && id != _spellTouchID && id != _jumpTouchID)
            {
                _goTouchID = id;
                _goButton.Color = _buttonPressedColor;
            }
            else if (interactive == _spellButton && !SpellButtonPressed && id != _goTouchID && id != _jumpTouchID)
            {
                _spellTouchID = id;
                _spellButton.Color = _buttonPressedColor;
                RunnerSprite.BeginSpell();
            }
            else if (interactive == _jumpButton && !JumpButtonPressed && id != _goTouchID && id != _spellTouchID && !RunnerSprite.IsJumping && !RunnerSprite.IgnoreJump)
            {
                _jumpTouchID = id;
                _jumpButton.Color = _buttonPressedColor;
            }
        }

        /// <summary>
        /// Releases are not gated by pause or completion, so a finger lifted during a pause still
        /// frees its button. An id of -1 marks a button as unowned.
        /// </summary>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (id == _goTouchID)
            {
                _goTouchID = -1;
                _goButton.Color = _buttonColor;
            }

            if (id == _spellTouchID)
            {
                _spellTouchID = -1;
                RunnerSprite.EndSpell();
                _spellButton.Color = _buttonColor;
            }

            if (id == _jumpTouchID)
            {
                // Clearing IgnoreJump on release mirrors the keyboard path and re-arms the jump
                // button.
                RunnerSprite.IgnoreJump = false;
                _jumpTouchID = -1;
                _jumpButton.Color = _buttonColor;
            }
        }

        /// <summary>
        /// Screen points near the matching progress bars, set in LoadLevel.
        /// </summary>
        public Vector2 ExperienceLocation { get; private set; }
        public Vector2 HealthLocation { get; private set; }
        public Vector2 StaminaLocation { get; private set; }
        public Vector2 MagicLocation { get; private set; }

        /// <summary>
        /// Damage adds to the pending total instead of showing at once; for example 3 and then 4
        /// leave 7 pending.
        /// </summary>
        public override void NotifyDamageDealt(int damage)
        {
            _pendingDmg += damage;
        }

        public override void NotifyExperienceAwarded(int experience)
        {
            _pendingExp += experience;
        }

        public override void NotifyHealthGained(int health)
        {
            _pendingHealthGained += health;
        }

        public override void NotifyStaminaGained(int stamina)
        {
            _pendingStaminaGained += stamina;
        }

        public override void NotifyMagicGained(int magic)
        {
            _pendingMagicGained += magic;
        }

        public override void NotifyLevelUp()
        {
            _fPendingLevelUp = true;
        }

        /// <summary>
        /// Base heal is 10; Scalemail adds 2 for 12 and Obsidian adds 4 for 14. Healing is applied
        /// as negative damage and also reported through NotifyHealthGained, then 20 pink particles
        /// burst at the runner.
        /// </summary>
        public void DoHealthPotion()
        {
            var healthGained = 5 * 2;
            if (RunnerSprite.Equipment.Armor == HurdleHeroEquipment.ArmorType.Scalemail)
                healthGained += 2;
            else if (RunnerSprite.Equipment.Armor == HurdleHeroEquipment.ArmorType.Obsidian)
                healthGained += 4;

            RunnerSprite.TakeDamage(-healthGained);
            NotifyHealthGained(healthGained);
            for (int i = 0; i < 20; i++) AddParticle(_effectsLayer, RunnerSprite.Position, Microsoft.Xna.Framework.Color.Pink);
        }

        /// <summary>
        /// Same amounts as the health potion (10, 12 or 14 by armor), applied as negative magic
        /// use, reported through NotifyMagicGained, with 20 blue particles.
        /// </summary>
        public void DoMagicPotion()
        {
            var magicGained = 5 * 2;
            if (RunnerSprite.Equipment.Armor == HurdleHeroEquipment.ArmorType.Scalemail)
                magicGained += 2;
            else if (RunnerSprite.Equipment.Armor == HurdleHeroEquipment.ArmorType.Obsidian)
                magicGained += 4;

            RunnerSprite.ConsumeMagic(-magicGained);
            NotifyMagicGained(magicGained);
            for (int i = 0; i < 20; i++) AddParticle(_effectsLayer, RunnerSprite.Position, Microsoft.Xna.Framework.Color.Blue);
        }

        /// <summary>
        /// Creates a 0.75-scale text sprite at startLocation, moves it to finishLocation on the
        /// screen's clock and removes it from the effects root in the completion callback so
        /// finished labels don't pile up.
        /// </summary>
        public void DoTextAnimation(string text, Microsoft.Xna.Framework.Color textColor, Vector2 startLocation, Vector2 finishLocation, float beginOffset)
        {
            var highDmg = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts\Score"))
            {
                Text = text,
                Color = textColor,
                Position = startLocation,
                Scale = new Vector2(0.75f)
            };
            _effectsLayer.SpriteManager.Root.Children.Add(highDmg);

            highDmg.MoveTo(finishLocation, beginOffset, ClockManager, () =>
            {
                _effectsLayer.SpriteManager.Root.Children.Remove(highDmg);
            });
        }

        /// <summary>
        /// The order matters: the HUD is reattached, upgrades and equipment reset, HUD and runner
        /// shown and bars refreshed before the stage's track sequence starts.
        /// </summary>
        private void StartRace(string stageID)
        {
            _fRaceStarted = true;

            if (UpgradeHud.Parent == null)
                UpgradeHudLayer.LayoutManager.RootElement.Children.Add(UpgradeHud);

            // The inventory service comes from the service cache for this game instance.
            ResetUpgrades(ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame));

            ShowHUD();
            ShowRunner();
            UpdateProgressBars();
            ExecuteSequence(TrackSequence(stageID));
        }

        /// <summary>
        /// Each element is added only if it has no parent, so calling this on every race start
        /// never adds a duplicate.
        /// </summary>
        private void ShowHUD()
        {
            if (_progressStack.Parent == null)
                _effectsLayer.LayoutManager.RootElement.Children.Add(_progressStack);

            if (_goButton.Parent == null)
                _effectsLayer.SpriteManager.Root.Children.Add(_goButton);

            if (_spellButton.Parent == null)
                _effectsLayer.SpriteManager.Root.Children.Add(_spellButton);

            if (_jumpButton.Parent == null)
                _effectsLayer.SpriteManager.Root.Children.Add(_jumpButton);
        }
    }
}
