/*
 * Builds the catalogue of Velraria hero items and sorts the ones not yet owned into four static
 * shop groups. InitUpgrades creates each Upgrade with the caller's service and either appends it
 * straight to the caller's list or passes it to one of the Add helpers. Each helper first appends
 * to that list, then reads IsUpgradePurchasedForAnyLevel to decide whether the item also joins a
 * group. The list and the groups hold the same instances, and the groups outlive any one call
 * because they are static. One call adds 57 items to the list, and at most 34 to Upgrades, 10 to
 * Consumables, 2 to Potions and 8 to Scrolls.
 */
using System.Collections.Generic;
using System.Linq;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// Holds the hero's items and the static shop groups that InitUpgrades fills. Every item goes
    /// into the caller's list, but only items not yet owned at that moment go into a group.
    /// </summary>
    public class VelraRiaUpgrades
    {
        /// <summary>
        /// The groups are static and InitUpgrades only appends to them. A second call adds each
        /// unowned item again, on top of the entries it already has.
        /// </summary>
        public static UpgradeGroup Upgrades = new UpgradeGroup();
        /// <summary>
        /// Consumables receives every unowned potion and every unowned scroll, so in one call it
        /// gets the union of what Potions and Scrolls receive. At most 10 entries arrive per call:
        /// 2 elixirs plus 8 scrolls.
        /// </summary>
        public static UpgradeGroup Consumables = new UpgradeGroup();
        /// <summary>
        /// Only AddPotion writes to this group, and InitUpgrades calls it just for the health and
        /// mana elixirs, so one call adds zero, one or two entries.
        /// </summary>
        public static UpgradeGroup Potions = new UpgradeGroup();
        /// <summary>
        /// Only AddScroll writes here, and the eight scrolls registered below are everything one
        /// call can add. Its entries are the same objects that sit in the caller's list and in
        /// Consumables.
        /// </summary>
        public static UpgradeGroup Scrolls = new UpgradeGroup();

        /// <summary>
        /// Adds the item to the full list and, if it is not owned at any level, to the general
        /// Upgrades group. Ownership is checked once, at registration, so an item bought afterwards
        /// stays in the group until the groups are rebuilt.
        /// </summary>
        private static void AddUpgrade(List<Upgrade> _upgrades, Upgrade upgrade)
        {
            // The list append comes before the ownership test, so the caller's list receives the
            // item whether or not it is owned. List positions therefore follow registration order
            // exactly.
            _upgrades.Add(upgrade);

            // Owned items are kept out of the group, so the group only offers things still to buy.
            if(!upgrade.IsUpgradePurchasedForAnyLevel)
            {
                // By the time this runs, the object initializer in InitUpgrades has finished, so
                // the ownership property is read on a fully configured item. Example: if Fire Bolt
                // is already owned, it is skipped here, and one call adds 33 rather than 34
                // entries to Upgrades.
                Upgrades.Add(upgrade);
            }
        }

        /// <summary>
        /// Works like AddUpgrade, but unowned items go to Consumables instead of Upgrades.
        /// </summary>
        private static void AddConsumable(List<Upgrade> _upgrades, Upgrade upgrade)
        {
            // The list append happens unconditionally, as in the other helpers. Only the group
            // that receives an unowned item differs: Consumables alone, with no second group and
            // no entry in Upgrades.
            _upgrades.Add(upgrade);

            if(!upgrade.IsUpgradePurchasedForAnyLevel)
            {
                Consumables.Add(upgrade);
            }
        }

        /// <summary>
        /// An unowned potion goes into both Consumables and Potions, so the same instance sits in
        /// two groups. It never goes into Upgrades.
        /// </summary>
        private static void AddPotion(List<Upgrade> _upgrades, Upgrade upgrade)
        {
            _upgrades.Add(upgrade);

            // IsConsumable is set on every potion, but this helper does not look at it. Group
            // membership depends only on the ownership property, so a potion owned before the call
            // ends up in the list alone.
            if(!upgrade.IsUpgradePurchasedForAnyLevel)
            {
                // Both groups hold the same object, so a change made through one group shows in
                // the other.
                Consumables.Add(upgrade);
                // Potions always holds a subset of what Consumables receives in the same call,
                // because both Add calls sit under the single ownership test.
                Potions.Add(upgrade);
            }
        }

        /// <summary>
        /// Works like AddPotion, but the second group is Scrolls instead of Potions.
        /// </summary>
        private static void AddScroll(List<Upgrade> _upgrades, Upgrade upgrade)
        {
            // Example: with Haste Scroll already owned, the eight AddScroll calls put 8 items in
            // the list but only 7 in Scrolls and 7 in Consumables.
            _upgrades.Add(upgrade);

            if(!upgrade.IsUpgradePurchasedForAnyLevel)
            {
                // Both groups hold the same object, as with potions.
                Consumables.Add(upgrade);
                // Scrolls is filled only under this test, so a scroll owned at registration
                // appears in neither Scrolls nor Consumables, even though it is in the list.
                Scrolls.Add(upgrade);
            }
        }

        /// <summary>
        /// Registers every item in a fixed order: pin, spells, potions, scrolls, then hat, hair,
        /// dye, face, neck, armour, right hand and left hand. Items added with _upgrades.Add
        /// directly are listed but never enter a shop group. The others enter one only when not yet
        /// owned.
        /// </summary>
        public static void InitUpgrades(List<Upgrade> _upgrades, UpgradeInventoryService service)
        {
            // The pin is added straight to the list, so it never appears in any shop group even
            // though it has a cost.
            _upgrades.Add(new Upgrade(service, "Personalized Pin", "VelraRiaPersonalPin")
            {
                Description = new string[]
                {
                    "Show your hero and your stats on the Live Tile for this game. The tile will be updated whenever the game data is saved. If this Upgrade is disabled, the tile will revert to normal when re-pinned or the next time the game saves. Remember to pin this game from the menu, in addition to enabling this Upgrade!",
                },
                Cost = 10000,
                IconPath = "Icons\\PinIconBackground",
                VisibleLevels = new string[] { "velraria" }
            });

            // Spells share one Category and are radio toggles. Only those added through AddUpgrade
            // can show up in the Upgrades group.
            AddUpgrade(_upgrades, new Upgrade(service, "Acid Bolt", "SpellAcidBolt")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "Hurl acidic energy to damage monsters. This spell is weak against liquid monsters."
                },
                Cost = 25000,
                IconPath = "Sprites\\Upgrades\\SpellAcid",
                VisibleLevels = new string[] { "velraria" }
            });
            // Fire Bolt matches Acid Bolt's 25000 price and Spells category. When unowned, it goes
            // to the same group, Upgrades.
            AddUpgrade(_upgrades, new Upgrade(service, "Fire Bolt", "SpellFireBolt")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                { 
                    "Hurl firey energy to damage monsters. This spell works well against furry monsters, icy monsters, and undead who still have skin. It is weak against liquid monsters."
                },
                Cost = 25000,
                IconPath = "Sprites\\Upgrades\\SpellFire",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 10000, Ice Bolt is the cheapest of the four bolt spells. In registration order
            // the bolts cost 25000, 25000, 10000 and 15000.
            AddUpgrade(_upgrades, new Upgrade(service, "Ice Bolt", "SpellIceBolt")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "Hurl icy energy to damage monsters. This spell works well against firey or liquid monsters, but undead are resistant."
                },
                Cost = 10000,
                IconPath = "Sprites\\Upgrades\\SpellIce",
                VisibleLevels = new string[] { "velraria" }
            });
            // Lightning Bolt at 15000 is the last of the four bolts. Each bolt has a scroll
            // registered later that repeats its description text word for word.
            AddUpgrade(_upgrades, new Upgrade(service, "Lightning Bolt", "SpellLightningBolt")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                { 
                    "Hurl lightning energy to damage monsters. This spell works well against watery monsters, but monsters that are not in contact with the ground are immune."
                },
                Cost = 15000,
                IconPath = "Sprites\\Upgrades\\SpellLightning",
                VisibleLevels = new string[] { "velraria" }
            });
            // Heal costs 0 and skips AddUpgrade, so it is listed but never offered in the Upgrades
            // group.
            _upgrades.Add(new Upgrade(service, "Heal", "SpellHeal")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                { 
                    "This will heal your hero."
                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\SpellHeal",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 5000, Shield is the cheapest spell that passes through AddUpgrade. Heal, at 0, is
            // cheaper but is appended straight to the list.
            AddUpgrade(_upgrades, new Upgrade(service, "Shield", "SpellShield")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "Creates a magical barrier that reduces damage temporarily."
                },
                Cost = 5000,
                IconPath = "Sprites\\Upgrades\\SpellShield",
                VisibleLevels = new string[] { "velraria" }
            });
            // Haste shares the 25000 price of Acid Bolt and Fire Bolt. Its icon path ends in
            // SpellTime rather than the spell's name, and its scroll likewise uses ScrollTime.
            AddUpgrade(_upgrades, new Upgrade(service, "Haste", "SpellHaste")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "Increases the hero's speed temporarily."
                },
                Cost = 25000,
                IconPath = "Sprites\\Upgrades\\SpellTime",
                VisibleLevels = new string[] { "velraria" }
            });
            // Summon costs 10000 yet, like Heal, goes straight to the list, so it is never offered
            // in Upgrades. The spells that can appear there are Acid Bolt, Fire Bolt, Ice Bolt,
            // Lightning Bolt, Shield and Haste.
            _upgrades.Add(new Upgrade(service, "Summon", "SpellSummonMonster")
            {
                SubpageCategory = "Spells", Category = "Spells",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Summons a monster to fight for your hero temporarily."
                                },
                Cost = 10000,
                IconPath = "Sprites\\Upgrades\\SpellDragon",
                VisibleLevels = new string[] { "velraria" }
            });

            // Potions and scrolls have IsPurchasable false and a CraftCategory. Their
            // VisibleLevels also name the crafting games, so these items appear outside velraria,
            // unlike the equipment.
            AddPotion(_upgrades, new Upgrade(service, "Elixir of Health", "ItemHealthElixir")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CanLootDrop = false,
                CraftCategory = "Velraria",
                Description = new string[] 
                {
                                        "This heals the hero, and doesn't cost any mana."
                                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ItemHealthPotion",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // The mana elixir matches the health elixir in Cost 2000, PurchaseQuantity 1,
            // CraftCategory and VisibleLevels. Only its name, id, icon and description differ.
            AddPotion(_upgrades, new Upgrade(service, "Elixir of Mana", "ItemManaElixir")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                {
                                        "This restores the hero's mana, allowing him to use more spells."
                                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ItemManaPotion",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // Each scroll mirrors a spell's description and is tagged as a consumable with
            // PurchaseQuantity 1. AddScroll places it in both Consumables and Scrolls.
            AddScroll(_upgrades, new Upgrade(service, "Heal Scroll", "ItemHealScroll")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                { 
                                        "This will heal your hero."
                                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollHeal",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // Scrolls are registered Heal first and then the bolts, whereas among the spells Heal
            // comes after the bolts. The order inside Scrolls and Consumables follows these calls,
            // not the spell order. This scroll costs 2000 against the Acid Bolt spell's 25000.
            AddScroll(_upgrades, new Upgrade(service, "Acid Bolt Scroll", "ItemAcidBoltScroll")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                {
                    "Hurl acidic energy to damage monsters. This spell is weak against liquid monsters."
                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollAcid",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // Price example: the Fire Bolt spell costs 25000 and its scroll 2000, so the spell
            // costs 12.5 times as much.
            AddScroll(_upgrades, new Upgrade(service, "Fire Bolt Scroll", "ItemFireBoltScroll")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                { 
                    "Hurl firey energy to damage monsters. This spell works well against furry monsters, icy monsters, and undead who still have skin. It is weak against liquid monsters."
                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollFire",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // The Ice Bolt Scroll costs 2000 against the spell's 10000, a ratio of 5 to 1. That is
            // the smallest gap between any bolt spell and its scroll.
            AddScroll(_upgrades, new Upgrade(service, "Ice Bolt Scroll", "ItemIceBoltScroll")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                {
                    "Hurl icy energy to damage monsters. This spell works well against firey or liquid monsters, but undead are resistant."
                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollIce",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // At 2000 against a 15000 spell, the ratio is 7.5 to 1. Like every potion and scroll,
            // its VisibleLevels lists four level keys, while each equipment item lists only
            // velraria.
            AddScroll(_upgrades, new Upgrade(service, "Lightning Bolt Scroll", "ItemLightningBoltScroll")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                { 
                    "Hurl lightning energy to damage monsters. This spell works well against watery monsters, but monsters that are not in contact with the ground are immune."
                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollLightning",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // The Shield Scroll is the scroll closest in price to its spell: Shield costs 5000, so
            // the ratio is 2.5 to 1.
            AddScroll(_upgrades, new Upgrade(service, "Shield Scroll", "ItemShieldScroll")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                {
                                        "Creates a magical barrier that reduces damage temporarily."
                                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollShield",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // This is the only scroll at 3000; every other potion and scroll costs 2000.
            AddScroll(_upgrades, new Upgrade(service, "Haste Scroll", "ItemHasteScroll")
            {
                SubpageCategory = "Items", Category = "Items",
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                {
                                        "Increases the hero's speed temporarily."
                                },
                Cost = 3000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollTime",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });
            // Summon Scroll is the last consumable registered. Its spell is only appended to the
            // list, yet this scroll goes through AddScroll and so can reach Consumables and
            // Scrolls when unowned. Its ScrollDragon icon pairs with the spell's SpellDragon.
            AddScroll(_upgrades, new Upgrade(service, "Summon Scroll", "ItemSummonMonsterScroll")
            {
                SubpageCategory = "Items", Category = "Items", 
                IsRadioToggle = true,
                IsConsumable = true,
                IsPurchasable = false,
                CraftCategory = "Velraria",
                CanLootDrop = false,
                Description = new string[] 
                {
                                        "Summons a monster to fight for your hero temporarily."
                                },
                Cost = 2000,
                PurchaseQuantity = 1,
                IconPath = "Sprites\\Upgrades\\ScrollDragon",
                VisibleLevels = new string[] { "velraria", "craftitude", "swapcraft", "craftquiz" }
            });

            // Each equipment category opens with a free "None" style entry added straight to the
            // list. It therefore never lands in the Upgrades group, only in the full list.
            _upgrades.Add(new Upgrade(service, "None", "HatNone")
            {
                SubpageCategory = "Hat", Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "No hat."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\None",
                VisibleLevels = new string[] { "velraria" }
            });
            // The hats that go through AddUpgrade cost 50000, 25000, 75000, 100000 and 2500 in
            // registration order. Upgrades therefore receives them in call order, not sorted by
            // price.
            AddUpgrade(_upgrades, new Upgrade(service, "Feathered Cap", "HatFeatheredCap")
            {
                SubpageCategory = "Hat", Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A feathered cap that makes your hero move and attack faster."
                                },
                Cost = 50000,
                IconPath = "Sprites\\Upgrades\\HatFeatheredCap",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 25000, the Wizard's Hat costs half the Feathered Cap. Its Category is Hat, which
            // is distinct from both Hair and HairDye.
            AddUpgrade(_upgrades, new Upgrade(service, "Wizard's Hat", "HatWizard")
            {
                SubpageCategory = "Hat", Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A wide-brimmed hat often worn by witches and wizards. Increases your hero's magic."
                                },
                Cost = 25000,
                IconPath = "Sprites\\Upgrades\\HatWizard",
                VisibleLevels = new string[] { "velraria" }
            });
            // Helmet costs 75000, and the Horned Helmet registered next costs 100000. That is a
            // 25000 difference between two entries whose descriptions name the same defense gain.
            AddUpgrade(_upgrades, new Upgrade(service, "Helmet", "HatHelmet")
            {
                SubpageCategory = "Hat", Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A metal helmet that improves defense."
                                },
                Cost = 75000,
                IconPath = "Sprites\\Upgrades\\HatHelmet",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 100000, Horned Helmet is the most expensive hat, forty times the 2500 Bandana.
            AddUpgrade(_upgrades, new Upgrade(service, "Horned Helmet", "HatHornedHelmet")
            {
                SubpageCategory = "Hat", Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "A metal helmet... WITH HORNS! Improves defense as well as a Helmet, but looks cooler."
                },
                Cost = 100000,
                IconPath = "Sprites\\Upgrades\\HatHornedHelmet",
                VisibleLevels = new string[] { "velraria" }
            });
            // Bandana is the last hat and the cheapest paid one. With HatNone, the Hat category
            // puts six entries in the list, of which at most five can enter Upgrades.
            AddUpgrade(_upgrades, new Upgrade(service, "Bandana", "HatBandana")
            {
                SubpageCategory = "Hat", Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A bandana to keep the sweat out of your eyes."
                                },
                Cost = 2500,
                IconPath = "Sprites\\Upgrades\\HatBandana",
                VisibleLevels = new string[] { "velraria" }
            });

            // The three hair styles all cost 0 and are added directly, so none of them enters a
            // shop group.
            _upgrades.Add(new Upgrade(service, "Bald", "HairBald")
            {
                SubpageCategory = "Hair", Category = "Hair",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "No hair at all."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\HairBald",
                VisibleLevels = new string[] { "velraria" }
            });
            // Balding, like Bald and Full, sets Cost 0 and skips every helper, so this file never
            // reads its ownership state.
            _upgrades.Add(new Upgrade(service, "Balding", "HairBalding")
            {
                SubpageCategory = "Hair", Category = "Hair",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Bald on top. Hair around the side."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\HairBalding",
                VisibleLevels = new string[] { "velraria" }
            });
            // Unlike Hat, Face, Neck, Armor and both hands, the Hair category has no entry named
            // None; all three of its entries cost 0.
            _upgrades.Add(new Upgrade(service, "Full", "HairFull")
            {
                SubpageCategory = "Hair", Category = "Hair",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A full head of hair."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\HairFull",
                VisibleLevels = new string[] { "velraria" }
            });
            // Dyes share the Hair subpage but have their own HairDye category, which keeps style
            // and colour separate. Brown is free and added directly, while the other dyes go
            // through AddUpgrade.
            _upgrades.Add(new Upgrade(service, "Brown Hair Dye", "HairDyeBrown")
            {
                SubpageCategory = "Hair", Category = "HairDye",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "For the hero that wants brown hair."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\DyeBrown",
                VisibleLevels = new string[] { "velraria" }
            });
            // White, Black and Dark Red each cost 2500 and Purple costs 5000, so the four paid
            // dyes total 12500.
            AddUpgrade(_upgrades, new Upgrade(service, "White Hair Dye", "HairDyeWhite")
            {
                SubpageCategory = "Hair", Category = "HairDye",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "For the hero that wants white hair."
                                },
                Cost = 2500,
                IconPath = "Sprites\\Upgrades\\DyeWhite",
                VisibleLevels = new string[] { "velraria" }
            });
            // On the Hair subpage, only HairDye entries can reach Upgrades, because all three Hair
            // styles are appended directly.
            AddUpgrade(_upgrades, new Upgrade(service, "Black Hair Dye", "HairDyeBlack")
            {
                SubpageCategory = "Hair", Category = "HairDye",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "For the hero that wants black hair."
                                },
                Cost = 2500,
                IconPath = "Sprites\\Upgrades\\DyeBlack",
                VisibleLevels = new string[] { "velraria" }
            });
            // Dark Red is the third dye at 2500, the same price as Bandana and Eye-Patch. Among
            // items passed to AddUpgrade, only Cloth at 1500 is cheaper.
            AddUpgrade(_upgrades, new Upgrade(service, "Dark Red Hair Dye", "HairDyeDarkRed")
            {
                SubpageCategory = "Hair", Category = "HairDye",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "For the hero that wants dark red hair."
                                },
                Cost = 2500,
                IconPath = "Sprites\\Upgrades\\DyeDarkRed",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 5000, Purple costs twice as much as the other paid dyes, and it is the last
            // HairDye entry registered.
            AddUpgrade(_upgrades, new Upgrade(service, "Purple Hair Dye", "HairDyePurple")
            {
                SubpageCategory = "Hair", Category = "HairDye",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "For the hero that wants purple hair."
                                },
                Cost = 5000,
                IconPath = "Sprites\\Upgrades\\DyePurple",
                VisibleLevels = new string[] { "velraria" }
            });

            // The free default face entry is added directly, as in the other categories.
            _upgrades.Add(new Upgrade(service, "None", "FaceNone")
            {
                SubpageCategory = "Face", Category = "Face",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Nothing on your face."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\FaceNone",
                VisibleLevels = new string[] { "velraria" }
            });
            // The three paid face items cost 20000, 2500 and 5000, so Glasses is the most
            // expensive of them.
            AddUpgrade(_upgrades, new Upgrade(service, "Glasses", "FaceGlasses")
            {
                SubpageCategory = "Face", Category = "Face",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Coke-bottle glasses. Makes your hero more intelligent and better with magic."
                                },
                Cost = 20000,
                IconPath = "Sprites\\Upgrades\\EyesGlasses",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 2500, Eye-Patch is the cheapest face item, one eighth the price of Glasses.
            AddUpgrade(_upgrades, new Upgrade(service, "Eye-Patch", "FaceEyePatch")
            {
                SubpageCategory = "Face", Category = "Face",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "An eye-patch worn by dangerous sorts."
                                },
                Cost = 2500,
                IconPath = "Sprites\\Upgrades\\EyesPatch",
                VisibleLevels = new string[] { "velraria" }
            });
            // Skull Mask closes the Face category at 5000. Its icon path starts with MaskSkull,
            // while the two before it start with Eyes, so the icon names do not follow the Face
            // prefix of the ids.
            AddUpgrade(_upgrades, new Upgrade(service, "Skull Mask", "FaceSkullMask")
            {
                SubpageCategory = "Face", Category = "Face",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A scary skull mask."
                                },
                Cost = 5000,
                IconPath = "Sprites\\Upgrades\\MaskSkull",
                VisibleLevels = new string[] { "velraria" }
            });

            // NeckNone reuses the generic None icon, as HatNone and ArmorNone do. FaceNone,
            // RHandNone and LHandNone each point to their own icon instead.
            _upgrades.Add(new Upgrade(service, "None", "NeckNone")
            {
                SubpageCategory = "Neck", Category = "Neck",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Wearing nothing."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\None",
                VisibleLevels = new string[] { "velraria" }
            });
            // The three amulets share one icon, and the two capes share another. They are told
            // apart only by name and id.
            AddUpgrade(_upgrades, new Upgrade(service, "Amulet of Strength", "NeckAmuletStrength")
            {
                SubpageCategory = "Neck", Category = "Neck",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A magical amulet that increases the strength of its wearer."
                                },
                Cost = 100000,
                IconPath = "Sprites\\Upgrades\\NeckAmulet",
                VisibleLevels = new string[] { "velraria" }
            });
            // The display name says Sorcery while the id ends in Intellect, so a lookup by one
            // word will not match the other. At 50000, it is the cheapest amulet.
            AddUpgrade(_upgrades, new Upgrade(service, "Amulet of Sorcery", "NeckAmuletIntellect")
            {
                SubpageCategory = "Neck", Category = "Neck",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A magical amulet that improves its wearer's magical abilities."
                                },
                Cost = 50000,
                IconPath = "Sprites\\Upgrades\\NeckAmulet",
                VisibleLevels = new string[] { "velraria" }
            });
            // The id ends in Vitality while the name says Health. The three amulets cost 100000,
            // 50000 and 75000, 225000 in total.
            AddUpgrade(_upgrades, new Upgrade(service, "Amulet of Health", "NeckAmuletVitality")
            {
                SubpageCategory = "Neck", Category = "Neck",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A magical amulet that improves its wearer's health and vitality."
                                },
                Cost = 75000,
                IconPath = "Sprites\\Upgrades\\NeckAmulet",
                VisibleLevels = new string[] { "velraria" }
            });
            // Both capes cost 100000, the same as Amulet of Strength, which makes 100000 the top
            // Neck price.
            AddUpgrade(_upgrades, new Upgrade(service, "Cape of Protection", "NeckCapeProtection")
            {
                SubpageCategory = "Neck", Category = "Neck",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "A red silk cape, that is tougher than it looks. Increases your hero's defense."
                },
                Cost = 100000,
                IconPath = "Sprites\\Upgrades\\NeckCape",
                VisibleLevels = new string[] { "velraria" }
            });
            // When every paid Neck item is unowned, this category adds five entries to Upgrades,
            // worth 100000 + 50000 + 75000 + 100000 + 100000 = 425000 together.
            AddUpgrade(_upgrades, new Upgrade(service, "Cape of Speed", "NeckCapeSpeed")
            {
                SubpageCategory = "Neck", Category = "Neck",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A red silk cape, that makes its wearer move faster."
                                },
                Cost = 100000,
                IconPath = "Sprites\\Upgrades\\NeckCape",
                VisibleLevels = new string[] { "velraria" }
            });

            // The free default armour entry is added directly, as in the other categories.
            _upgrades.Add(new Upgrade(service, "None", "ArmorNone")
            {
                SubpageCategory = "Armor", Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Just undies! Nothing to slow you down. Increases your heros speed."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\None",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 1500, Cloth is the cheapest item routed through AddUpgrade anywhere in
            // InitUpgrades.
            AddUpgrade(_upgrades, new Upgrade(service, "Cloth", "ArmorCloth")
            {
                SubpageCategory = "Armor", Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Just regular clothing that allows maximum maneuverability. Increases your hero's speed."
                                },
                Cost = 1500,
                IconPath = "Sprites\\Upgrades\\ArmorCloth",
                VisibleLevels = new string[] { "velraria" }
            });
            // Armour prices rise with registration order: 1500, 10000, 50000, 250000 and 1000000.
            AddUpgrade(_upgrades, new Upgrade(service, "Robes", "ArmorRobe")
            {
                SubpageCategory = "Armor", Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Dark robes, worn by spellcasters. Bulkier than normal clothing. Improves magical ability."
                                },
                Cost = 10000,
                IconPath = "Sprites\\Upgrades\\ArmorRobe",
                VisibleLevels = new string[] { "velraria" }
            });
            // Leather at 50000 is five times the price of Robes and one fifth the price of Chain
            // Armor.
            AddUpgrade(_upgrades, new Upgrade(service, "Leather Armor", "ArmorLeather")
            {
                SubpageCategory = "Armor", Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Leather armor improves defense more than clothing."
                                },
                Cost = 50000,
                IconPath = "Sprites\\Upgrades\\ArmorLeather",
                VisibleLevels = new string[] { "velraria" }
            });
            // Chain and Plate share the ArmorMail icon.
            AddUpgrade(_upgrades, new Upgrade(service, "Chain Armor", "ArmorChain")
            {
                SubpageCategory = "Armor", Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "Chain armor improves defense more than leather armor, but also hinders the hero's ability to use magic."
                },
                Cost = 250000,
                IconPath = "Sprites\\Upgrades\\ArmorMail",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 1000000, Plate Armor has the highest Cost in the file, four times Chain Armor.
            // The five paid armours total 1311500.
            AddUpgrade(_upgrades, new Upgrade(service, "Plate Armor", "ArmorPlate")
            {
                SubpageCategory = "Armor", Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "Plate armor improves defense more than chain armor, but severly hinders the hero's movement and ability to use magic."
                },
                Cost = 1000000,
                IconPath = "Sprites\\Upgrades\\ArmorMail",
                VisibleLevels = new string[] { "velraria" }
            });

            // The right and left hands are separate categories with separate "None" entries.
            // RHandDagger and LHandDagger are two distinct items that share a name, icon and
            // price.
            _upgrades.Add(new Upgrade(service, "None", "RHandNone")
            {
                SubpageCategory = "Right Hand", Category = "Right Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Nothing held in right hand."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\RHandNone",
                VisibleLevels = new string[] { "velraria" }
            });
            // The right-hand items cost 50000, 150000 and 20000, so Staff is the cheapest even
            // though it is registered last.
            AddUpgrade(_upgrades, new Upgrade(service, "Dagger", "RHandDagger")
            {
                SubpageCategory = "Right Hand", Category = "Right Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "A dagger is a quick weak weapon. Increases damage."
                },
                Cost = 50000,
                IconPath = "Sprites\\Upgrades\\ItemDagger",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 150000, the Sword costs three times the Dagger and the same as the left-hand
            // Shield.
            AddUpgrade(_upgrades, new Upgrade(service, "Sword", "RHandSword")
            {
                SubpageCategory = "Right Hand", Category = "Right Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "A sword is a strong weapon. Increases damage by more than a dagger."
                },
                Cost = 150000,
                IconPath = "Sprites\\Upgrades\\ItemSword",
                VisibleLevels = new string[] { "velraria" }
            });
            // At 20000, the Staff matches the left-hand Orb, the other hand item whose description
            // speaks of magical power.
            AddUpgrade(_upgrades, new Upgrade(service, "Staff", "RHandStaff")
            {
                SubpageCategory = "Right Hand", Category = "Right Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "A staff focuses magical power. Increases magical ability."
                },
                Cost = 20000,
                IconPath = "Sprites\\Upgrades\\ItemStaff",
                VisibleLevels = new string[] { "velraria" }
            });

            // LHandNone has its own icon path, as RHandNone does, and opens the last category
            // registered in this method.
            _upgrades.Add(new Upgrade(service, "None", "LHandNone")
            {
                SubpageCategory = "Left Hand", Category = "Left Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "Nothing held in left hand."
                                },
                Cost = 0,
                IconPath = "Sprites\\Upgrades\\LHandNone",
                VisibleLevels = new string[] { "velraria" }
            });
            // LHandDagger gets its own ownership check in AddUpgrade, so whether it enters
            // Upgrades depends only on what IsUpgradePurchasedForAnyLevel reports for this object,
            // not on RHandDagger.
            AddUpgrade(_upgrades, new Upgrade(service, "Dagger", "LHandDagger")
            {
                SubpageCategory = "Left Hand", Category = "Left Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "A dagger is a quick weak weapon. Increases damage."
                },
                Cost = 50000,
                IconPath = "Sprites\\Upgrades\\ItemDagger",
                VisibleLevels = new string[] { "velraria" }
            });
            // LHandShield has the display name "Shield", the same as the SpellShield spell. The
            // ids differ, so only the shown name repeats.
            AddUpgrade(_upgrades, new Upgrade(service, "Shield", "LHandShield")
            {
                SubpageCategory = "Left Hand", Category = "Left Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                                        "A shield increases defense."
                                },
                Cost = 150000,
                IconPath = "Sprites\\Upgrades\\ItemShield",
                VisibleLevels = new string[] { "velraria" }
            });
            // Orb is the final registration, so it is the last element appended to the caller's
            // list and, when unowned, the last entry this call adds to Upgrades.
            AddUpgrade(_upgrades, new Upgrade(service, "Orb", "LHandOrb")
            {
                SubpageCategory = "Left Hand", Category = "Left Hand",
                IsRadioToggle = true,
                Description = new string[] 
                {
                    "An orb focuses and increases magical power."
                },
                Cost = 20000,
                IconPath = "Sprites\\Upgrades\\ItemOrb",
                VisibleLevels = new string[] { "velraria" }
            });
        }
    }
}
