/*
 * A skeleton monster that resists slashing, piercing and bludgeoning. When built with inventory it
 * may roll one random equipment item for a single slot. A boss always receives a crown and is one
 * level above a normal skeleton. After base initialization, its level comes from the level's
 * Difficulty and its coin reward from GetCoinsForDepth. Kills count on the scoreboard unless the
 * skeleton is under AllyInput.
 */
using System;
using Microsoft.Xna.Framework;
using SelsaVik.AI;

namespace SelsaVik.Objects
{
    public class Skeleton : Monster
    {
        private bool boss;
        private bool inventory;

        /// <summary>
        /// The inventory and boss flags are only stored here; Initialize consumes them once a Level
        /// is available to build items against.
        /// </summary>
        public Skeleton(bool inventory, bool boss)
        {
            this.boss = boss;
            // The damage types are bit flags, so the OR combines all three into one int mask of
            // resistances.
            this.damageTypeResistant = (int)(Damage.DamageType.Slashing | Damage.DamageType.Piercing | Damage.DamageType.Bludgeoning);
            this.Statistics.Speed.Base = 4;
            this.Statistics.Vitality.Base = 4;
            this.Statistics.Defense.Base = 4;
            this.Statistics.Strength.Base = 5;
            this.Statistics.Luck.Base = 2;
            this.inventory = inventory;
        }
        
        public override void Initialize(Level level, int x, int y)
        {
            if (inventory)
            {
                // Next(0, 5) excludes 5, so r picks one of the five slot cases 0 to 4 with equal
                // chance. Only that one slot can get an item.
                int r = PhysicalObject.random.Next(0, 5);

                switch (r)
                {
                    case 0:
                        {
                            // CHEST
                            double c = PhysicalObject.random.NextDouble();
                            // Each roll c lies in [0, 1). In this chain each 0.2 band maps to one
                            // armor, and c at or below 0.2 adds nothing. For example, c = 0.65
                            // gives leather.
                            if (c > 0.8)
                                this.AddItemToInventory("armor", new Item(Item.ItemType.ArmorPlate, level.Game));
                            else if (c > 0.6)
                                this.AddItemToInventory("armor", new Item(Item.ItemType.ArmorLeather, level.Game));
                            else if (c > 0.4)
                                this.AddItemToInventory("armor", new Item(Item.ItemType.ArmorRobe, level.Game));
                            else if (c > 0.2)
                                this.AddItemToInventory("armor", new Item(Item.ItemType.ArmorCloth, level.Game));
                            break;
                        }
                    // A boss skips the hat roll because the crown below always takes the hat slot.
                    // Without this skip a boss could be given two hats.
                    case 1:
                        {
                            // HAT
                            if (boss)
                                break;

                            double c = PhysicalObject.random.NextDouble();
                            // The 0.5 to 0.6 band is only 10 percent wide, so the horned helmet is
                            // half as likely as the other hats; c at or below 0.2 adds no hat.
                            if (c > 0.8)
                                this.AddItemToInventory("hat", new Item(Item.ItemType.HatFeatheredCap, level.Game));
                            else if (c > 0.6)
                                this.AddItemToInventory("hat", new Item(Item.ItemType.HatHelmet, level.Game));
                            else if (c > 0.5)
                                this.AddItemToInventory("hat", new Item(Item.ItemType.HatHornedHelmet, level.Game));
                            else if (c > 0.4)
                                this.AddItemToInventory("hat", new Item(Item.ItemType.HatBandana, level.Game));
                            else if (c > 0.2)
                                this.AddItemToInventory("hat", new Item(Item.ItemType.HatWizard, level.Game));
                            break;
                        }
                    case 2:
                        {
                            // NECK
                            double c = PhysicalObject.random.NextDouble();
                            // With the final c > 0.0 branch, every roll except exactly 0 adds a
                            // neck item, and two bands give the same vitality amulet.
                            if (c > 0.8)
                                this.AddItemToInventory("neck", new Item(Item.ItemType.NeckAmuletStrength, level.Game));
                            else if (c > 0.6)
                                this.AddItemToInventory("neck", new Item(Item.ItemType.NeckAmuletVitality, level.Game));
                            else if (c > 0.4)
                                this.AddItemToInventory("neck", new Item(Item.ItemType.NeckAmuletVitality, level.Game));
                            else if (c > 0.2)
                                this.AddItemToInventory("neck", new Item(Item.ItemType.NeckCapeProtection, level.Game));
                            else if (c > 0.0)
                                this.AddItemToInventory("neck", new Item(Item.ItemType.NeckCapeSpeed, level.Game));
                            break;
                        }
                    case 3:
                        {
                            // R-HAND
                            double c = PhysicalObject.random.NextDouble();
                            // Only c above 0.4 yields a right-hand item, so this slot stays empty
                            // 40 percent of the time.
                            if (c > 0.8)
                                this.AddItemToInventory("rightHand", new Item(Item.ItemType.ItemSword, level.Game));
                            else if (c > 0.6)
                                this.AddItemToInventory("rightHand", new Item(Item.ItemType.ItemDagger, level.Game));
                            else if (c > 0.4)
                                this.AddItemToInventory("rightHand", new Item(Item.ItemType.ItemStaff, level.Game));
                            break;
                        }
                    case 4:
                        {
                            // L-HAND
                            double c = PhysicalObject.random.NextDouble();
                            // Mirrors the right-hand roll with shield, dagger and orb, and is also
                            // empty for c at or below 0.4.
                            if (c > 0.8)
                                this.AddItemToInventory("leftHand", new Item(Item.ItemType.ItemShield, level.Game));
                            else if (c > 0.6)
                                this.AddItemToInventory("leftHand", new Item(Item.ItemType.ItemDagger, level.Game));
                            else if (c > 0.4)
                                this.AddItemToInventory("leftHand", new Item(Item.ItemType.ItemOrb, level.Game));
                            break;
                        }
                }
            }
            
            // The crown is added whether or not inventory was requested, so any boss wears it.
            if (boss)
                this.AddItemToInventory("hat", new Item(Item.ItemType.HatCrown, level.Game));

            base.Initialize(level, x, y);

            // Assigned after base.Initialize, so this value is what remains once the base call
            // returns. With Difficulty 4, a boss is level 7 and a normal skeleton level 6.
            this.Statistics.Level = (boss ? level.Difficulty + 3 : level.Difficulty + 2);

            // The coin count comes from Rng.Random, a different generator from the
            // PhysicalObject.random used for the item rolls above.
            this.reward = new Item(Item.ItemType.Coin, BetterLevelGenerator.GetCoinsForDepth(level.Difficulty, Rng.Random), level.Game);

        }

        public override void OnKilled()
        {
            base.OnKilled();
            // A skeleton driven by AllyInput is not counted as a skeleton kill, but base.OnKilled
            // still runs for it.
            if (!(this.Input is AllyInput))
                level.Game.Scoreboard.IncreaseScore(Score.Type.SkeletonsKilled, 1f);
        }
    }
}
