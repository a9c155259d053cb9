/*
 * A zombie monster, slower and sturdier than a skeleton, that resists bludgeoning and is weak to
 * fire. With inventory enabled it always rolls hair and hair dye, then one random equipment slot.
 * A boss gets a crown and sits one level higher. Level and coin reward come from the level's
 * Difficulty after base initialization. Kills are scored unless the zombie is under AllyInput.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.AI;

namespace SelsaVik.Objects
{
    public class Zombie : Monster
    {
        private bool boss;
        private bool inventory;

        public Zombie(bool inventory, bool boss)
        {
            this.boss = boss;
            // Each field holds a single flag cast to int, unlike the ORed masks used for skeletons
            // and slimes.
            this.damageTypeResistant = (int)Damage.DamageType.Bludgeoning;
            this.damageTypeWeakness = (int)Damage.DamageType.Fire;
            this.Statistics.Speed.Base = 3;
            this.Statistics.Vitality.Base = 6;
            this.Statistics.Defense.Base = 4;
            this.Statistics.Strength.Base = 5;
            this.Statistics.Luck.Base = 2;
            this.inventory = inventory;
        }
        
        public override void Initialize(Level level, int x, int y)
        {
            if (inventory)
            {
                // Hair
                double h = random.NextDouble();
                // Hair is full for h above 0.7 (30 percent) and balding for 0.3 to 0.7 (40
                // percent). The remaining 30 percent leaves the hair slot empty.
                if (h > 0.7)
                    this.AddItemToInventory("hair", new Item(Item.ItemType.HairFull, level.Game));
                else if (h > 0.3)
                    this.AddItemToInventory("hair", new Item(Item.ItemType.HairBalding, level.Game));

                // Hair Dye
                double hd = random.NextDouble();
                // Each of the four dyes covers a 0.2 band; h at or below 0.2 adds no dye. For
                // example, 0.45 gives dark red.
                if (hd > 0.8)
                    this.AddItemToInventory("hairDye", new Item(Item.ItemType.DyeBlack, level.Game));
                else if (hd > 0.6)
                    this.AddItemToInventory("hairDye", new Item(Item.ItemType.DyeBrown, level.Game));
                else if (hd > 0.4)
                    this.AddItemToInventory("hairDye", new Item(Item.ItemType.DyeDarkRed, level.Game));
                else if (hd > 0.2)
                    this.AddItemToInventory("hairDye", new Item(Item.ItemType.DyeWhite, level.Game));

                // Unlike hair and dye, which are always rolled, only one of these five equipment
                // slots is chosen, each with equal chance.
                int r = PhysicalObject.random.Next(0, 5);

                switch (r)
                {
                    case 0:
                        {
                            // CHEST
                            double c = PhysicalObject.random.NextDouble();
                            // Armor follows 0.2-wide bands from plate down to cloth, with nothing
                            // for c at or below 0.2.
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
                    // Bosses skip the hat roll because they receive the crown below, which keeps
                    // the hat slot to a single item.
                    case 1:
                        {
                            // HAT
                            if (boss)
                                break;

                            double c = PhysicalObject.random.NextDouble();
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
                            // Every roll above exactly 0 adds a neck item; both the 0.6 to 0.8 and
                            // 0.4 to 0.6 bands give the vitality amulet.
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
                            // Right-hand items appear only for c above 0.4, so 40 percent of these
                            // rolls leave the hand empty.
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
                            // Left hand gives shield, dagger or orb in the upper three 0.2 bands
                            // and nothing below 0.4.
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
            

            // Applied even without inventory, so every boss zombie has the crown.
            if (boss)
                this.AddItemToInventory("hat", new Item(Item.ItemType.HatCrown, level.Game));

            base.Initialize(level, x, y);

            // Set after base.Initialize. Difficulty 2 gives level 5 for a boss and 4 otherwise.
            this.Statistics.Level = (boss ? level.Difficulty + 3 : level.Difficulty + 2);

            // The reward is a coin item whose amount depends on Difficulty and on a roll from
            // Rng.Random.
            this.reward = new Item(Item.ItemType.Coin, BetterLevelGenerator.GetCoinsForDepth(level.Difficulty, Rng.Random), level.Game);

        }

        public override void OnKilled()
        {
            base.OnKilled();
            // Zombies under AllyInput still run base.OnKilled but do not raise ZombiesKilled.
            if (!(this.Input is AllyInput))
                level.Game.Scoreboard.IncreaseScore(Score.Type.ZombiesKilled, 1f);
        }
    }
}
