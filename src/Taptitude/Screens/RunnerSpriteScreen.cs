/*
 * Base for runner-style game screens. It turns touch IDs and keyboard flags into jump, throw, go
 * and spell button states. It builds effect and hurdle layers and a notification sprite when the
 * level loads. It also rolls loot and stacks hurdles and loot onto track sprites. The Notify and
 * Flash hooks are empty virtuals for subclasses to fill in. LoadLevel has to run before NotifyText
 * or DoStaminaPotion, because those use _notify and _effectsLayer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Screens.Games.HurdleHero;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public abstract class RunnerSpriteScreen : TaptitudeGameScreen
    {
        #region Public properties

        public RunnerSprite RunnerSprite { get; protected set; }

        /// <summary>
        /// Jump and throw read the same touch and key. _throwEnabled decides which one reports
        /// pressed, so they are never both true. _blockJump suppresses only jump, not throw.
        /// </summary>
        public bool JumpButtonPressed
        {
            get { return !_throwEnabled && !_blockJump && (_jumpTouchID != -1 || _jumpButtonKeyboardPressed); }
        }
        
        public bool ThrowButtonPressed
        {
            get { return _throwEnabled && (_jumpTouchID != -1 || _jumpButtonKeyboardPressed); }
        }
        
        public bool GoButtonPressed
        {
            // _blockGo overrides both the touch and the keyboard source for go.
            get { return !_blockGo && (_goTouchID != -1 || _goButtonKeyboardPressed); }
        }

        public bool SpellButtonPressed
        {
            get { return _spellTouchID != -1 || _spellButtonKeyboardPressed; }
        }

        public float RunnerOffsetYMax { get; protected set; }

        #endregion


        #region Fields

        protected bool _blockGo, _blockJump;
        protected ScreenLayer _effectsLayer;
        protected ScreenLayer _hurdleLayer;

        protected NotificationSprite _notify;
        protected bool _throwEnabled;
        /// <summary>
        /// A value of -1 means no touch currently holds that button; any other value is the ID of
        /// the touch pressing it.
        /// </summary>
        protected int _goTouchID = -1, _spellTouchID = -1, _jumpTouchID = -1;
        protected bool _goButtonKeyboardPressed, _jumpButtonKeyboardPressed, _spellButtonKeyboardPressed;

        #endregion


        public RunnerSpriteScreen(ScreenManager manager, LevelDescriptor lvl)
            : base(manager, lvl)
        {
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            // Both new layers share the overlay layer's camera manager.
            _effectsLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            _hurdleLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            _notify = new NotificationSprite(Content)
                       {
                           Position = new Vector2(480, 380),
                           Color = Theme.CircleColor,
                           StrokeColor = Theme.CircleStrokeColor
                       };

            // The notification sprite is attached to the upgrade HUD layer rather than to the game
            // layers.
            UpgradeHudLayer.SpriteManager.Root.Children.Add(_notify);
        }

        public virtual void UpdateProgressBars()
        {
        }

        public virtual void NotifyText(string text, float timeout)
        {
            _notify.SetText(text, timeout, ClockManager);
        }

        public virtual void NotifyHurdleCleared(HurdleSprite hurdle)
        {
        }

        public virtual void NotifyDamageDealt(int damage)
        {
        }

        public virtual void NotifyExperienceAwarded(int experience)
        {
        }

        public virtual void NotifyHealthGained(int health)
        {
        }

        public virtual void NotifyStaminaGained(int stamina)
        {
        }

        public virtual void NotifyMagicGained(int magic)
        {
        }

        public virtual void NotifyLevelUp()
        {
        }

        public virtual void FlashMagic()
        {
        }

        public virtual void FlashStamina()
        {
        }

        public void DoStaminaPotion()
        {
            // The base restore is 10. Scalemail armor makes it 12, Obsidian makes it 14, and any
            // other armor leaves it at 10.
            int staminaAmount = 10;
                    
            // if the hurdler has armor equipped, give him a bonus
            if (RunnerSprite.Equipment.Armor == HurdleHeroEquipment.ArmorType.Scalemail)
            {
                staminaAmount += 2;
            }
            else if (RunnerSprite.Equipment.Armor == HurdleHeroEquipment.ArmorType.Obsidian)
            {
                staminaAmount += 4;
            }

            // A negative consumption is how stamina gets restored here.
            RunnerSprite.ConsumeStamina(-staminaAmount);
            NotifyStaminaGained(staminaAmount);
            
            for (int i = 0; i < 20; ++i)
                            AddParticle(_effectsLayer, RunnerSprite.Position, Color.Green);
        }

        /// <summary>
        /// Lazy: the factory runs once per item as the sequence is enumerated, and runs again on
        /// every re-enumeration. A count of zero or less yields nothing.
        /// </summary>
        protected IEnumerable<T> SpawnMany<T>(Func<T> factory, int count = 1)
        {
            for(int i = 0; i < count; ++i)
                yield return factory();
        }

        /// <summary>
        /// A null b is treated as empty, but a is enumerated without a null check.
        /// </summary>
        protected IEnumerable<T> Concat<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            foreach (var item in a)
                yield return item;

            if(b != null)
            foreach (var item in b)
                yield return item;
        }

        /// <summary>
        /// A nonzero gap first yields a GapLoot spacer, followed by at most one real loot. Because
        /// this is an iterator, the random roll happens at enumeration time and happens anew on
        /// each enumeration. With gap 0 and a failed roll, the sequence is empty.
        /// </summary>
        protected IEnumerable<Loot> CreateLoot(float gap, LootType type, float chance = 0f)
        {
            if(gap != 0)
                yield return new GapLoot(gap);

            var loot = CreateLoot(type, chance);
            if(loot != null)
                yield return loot;
        }

        protected Loot CreateLoot(LootType type, float chance)
        {
            // The Luck ability ratio is added to the base chance. For example, chance 0.3 and luck
            // 0.2 give a 0.5 drop chance, and then a 0.02 chance of a one-tier boost.
            float luckyChance = RunnerSprite.GetAbilityRatio(RunnerSprite.Abilities.GetAbility("Luck"));
            if (MathUtil.RandomBool(chance + luckyChance))
            {
                //Player will get a boost in the rarity of his loot
                if (MathUtil.RandomBool(luckyChance * 0.1f))
                {
                    type = BoostType(type);
                }

                return CreateLoot(type);
            }
            else
                return null;
        }

        protected Loot CreateLoot(LootType type)
        {
            switch (type)
            {
                // Low coins give a coin 75% of the time and a dollar 25% of the time.
                case LootType.LowCoins:
                    if (MathUtil.RandomBool(0.75f))
                        return new CoinLoot(this, null, Vector2.Zero, 0f);
                    else
                        return new DollarLoot(this, null, Vector2.Zero);
                // Medium coins give a dollar 75% of the time and a dollar stack 25% of the time.
                case LootType.MediumCoins:
                    if (MathUtil.RandomBool(0.75f))
                        return new DollarLoot(this, null, Vector2.Zero);
                    else
                        return new DollarStackLoot(this, null, Vector2.Zero);
                // High coins give a dollar stack 25% of the time and a diamond 75% of the time.
                case LootType.HighCoins:
                    if (MathUtil.RandomBool(0.25f))
                        return new DollarStackLoot(this, null, Vector2.Zero);
                    else
                        return new DiamondLoot(this, null, Vector2.Zero);
                // All three upgrade tiers take the same path, which picks a random craftable
                // upgrade from the inventory service.
                case LootType.CommonUpgrade:
                case LootType.UncommonUpgrade:
                case LootType.RareUpgrade:
                    {
                        var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                        var upgrade = upgrades.GetRandomCraftableUpgrade();
                        return new UpgradeLoot(this, upgrade, null, Vector2.Zero);
                    }
                // Any other loot type falls back to a plain coin.
                default:
                    return new CoinLoot(this, null, Vector2.Zero, 0f);
            }
        }

        /// <summary>
        /// Raises a type by exactly one tier. HighCoins, RareUpgrade and any other type come back
        /// unchanged.
        /// </summary>
        protected LootType BoostType(LootType type)
        {
            
            switch (type)
            {
                case LootType.LowCoins:
                    return LootType.MediumCoins;
                case LootType.MediumCoins:
                    return LootType.HighCoins;
                case LootType.CommonUpgrade:
                    return LootType.UncommonUpgrade;
                case LootType.UncommonUpgrade:
                    return LootType.RareUpgrade;
                default:
                    return type;
            }
        }

        protected TrackSprite CombineTrackParts(TrackSprite track, IEnumerable<HurdleSprite> hurdles,
                                                IEnumerable<Loot> loots)
        {
            // Items are stacked along negative Y, starting at the track's top edge, and each is
            // centred in a slot of its own height. For example, a track of height 100 with hurdles
            // of height 20 and 30 puts their centres at -60 and -85 and leaves offset at -100.
            float offset = -track.Height / 2;
            // The value 1 is a sentinel meaning no gap has been seen. Real gap edges are offsets
            // above the track and so are not positive.
            float firstGapLoc = 1;
            if (hurdles != null)
                foreach (var h in hurdles)
                {
                    offset -= h.Height/2;
                    // Gap hurdles take up space but are not added to the track. The first gap
                    // records its near edge, the one closest to the track.
                    if (h is GapHurdleSprite == false)
                    {
                        h.Position = new Vector2(0, offset);
                        track.AddHurdle(h);
                    }
                    else if (firstGapLoc > 0)
                    {
                        firstGapLoc = offset + h.Height/2;
                    }

                    offset -= h.Height/2;
                }

            if (loots != null)
            {
                // When a gap was found, loot starts at that gap's near edge instead of after all
                // the hurdles. For example, with track height 100 and a leading gap of 40, loot
                // starts at -50 and so sits inside the gap.
                if (firstGapLoc <= 0)
                    offset = firstGapLoc;
                foreach (var l in loots)
                {
                    // Null loots are skipped without using space. A GapLoot uses space but adds
                    // nothing to the track.
                    if (l != null)
                    {
                        offset -= l.Height/2;
                        if (l is GapLoot == false)
                        {
                            l.Sprite.Position = new Vector2(0, offset);
                            track.AddLoot(l);
                        }

                        offset -= l.Height/2;
                    }
                }
            }

            return track;
        }

        /// <summary>
        /// Returns the spell's name only when this call awards its upgrade for the current level.
        /// It returns null for an unmapped spell, a missing upgrade, or an upgrade already
        /// purchased. The result of TryAward is not checked.
        /// </summary>
        public string RewardSpell(HurdleHeroEquipment.SpellType spell)
        {
            string spellUpgradeID = null;
            string spellName = "";

            switch (spell)
            {
                case HurdleHeroEquipment.SpellType.Barrier:
                    spellUpgradeID = "BarrierSpell2";
                    spellName = "Barrier";
                    break;
                case HurdleHeroEquipment.SpellType.Dash:
                    spellUpgradeID = "DashSpell2";
                    spellName = "Dash";
                    break;
                case HurdleHeroEquipment.SpellType.Shrinky:
                    spellUpgradeID = "ShrinkySpell2";
                    spellName = "Shrinky";
                    break;
            }

            if (spellUpgradeID != null)
            {
                var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                var upgrade = upgrades.GetUpgrade(spellUpgradeID);
                if (upgrade != null)
                {
                    var state = upgrade.GetUpgradeState(LevelDescriptor.ID);
                    if (!state.IsPurchased)
                    {
                        upgrade.TryAward(1);
                        return spellName;
                    }
                }
            }

            return null;
        }

        protected override void OnPaused()
        {
            base.OnPaused();
            // The keyboard flags are cleared so a key held at pause time is not reported as
            // pressed afterwards. Touch IDs are left unchanged.
            _goButtonKeyboardPressed = false;
            _jumpButtonKeyboardPressed = false;
            _spellButtonKeyboardPressed = false;
        }
    }
}
