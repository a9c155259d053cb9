/*
 * An item with a type, a quantity and, for some types, a sprite; collecting it applies its effect
 * to the level or the game. Coins add their quantity to the game's coin total. A second map or key
 * on the same level becomes a coin reward instead. Upgrade, consumable, potion and boss-type items
 * ask the game's UpgradeHandler for a concrete item and copy its sprite and quantity onto this
 * one. Some of those also collect the concrete item in turn. Types with no case in OnCollected do
 * nothing when collected.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SelsaVik.Objects
{
    public class Item
    {
        /// <summary>
        /// Unknown comes first, so default(ItemType) is Unknown.
        /// </summary>
        public enum ItemType {
            Unknown,

            Coin,
            Map,
            Key,
            Upgrade,
            Consumable,
            Minotaur,
            Dragon,

            ArmorNone,
            ArmorCloth,
            ArmorRobe,
            ArmorLeather,
            ArmorChain,
            ArmorPlate,

            HatFeatheredCap,
            HatHelmet,
            HatHornedHelmet,
            HatBandana,
            HatCrown,
            HatWizard,

            DyeBlack,
            DyeWhite,
            DyeBrown,
            DyeDarkRed,
            DyePurple,

            HairFull,
            HairBalding,

            FaceSkullMask,
            FaceGlasses,
            FaceEyePatch,

            NeckAmuletStrength,
            NeckAmuletIntellect,
            NeckAmuletVitality,
            NeckCapeSpeed,
            NeckCapeProtection,

            ItemDagger,
            ItemSword,
            ItemStaff,
            ItemShield,
            ItemOrb,

            ScrollABolt,
            ScrollFBolt,
            ScrollIBolt,
            ScrollLBolt,

            PotionHealth,
            PotionMana,
            PotionExperience

        }

        private Sprite sprite;
        public Sprite Sprite { get { return sprite; } }

        private int quantity;
        public int Quantity { get { return quantity; } }

        private GameWrapper engine;

        private ItemType type;
        public ItemType Type { get { return type; } }

        public Item(ItemType type, GameWrapper engine)
        {
            // Quantity defaults to 1.
            init(type, 1, engine);
        }

        public Item(ItemType type, int quantity, GameWrapper engine)
        {
            init(type, quantity, engine);
        }

        public Item(ItemType type, Texture2D texture, int quantity, GameWrapper engine)
        {
            init(type, quantity, engine);

            // This is set after init, so it replaces any coin, map or key sprite that init picked.
            // The sprite covers the whole texture.
            sprite = new Sprite(texture, new Rectangle(0, 0, texture.Width, texture.Height));
        }
        
        private void init(ItemType type, int quantity, GameWrapper engine)
        {
            this.engine = engine;
            this.type = type;
            this.quantity = quantity;

            // Only these three types get a sprite here. Every other type keeps a null sprite
            // unless the texture constructor or OnCollected sets one.
            switch (type)
            {
                case ItemType.Coin: sprite = engine.ObjectContentLoader.Coin; break;
                case ItemType.Map: sprite = engine.ObjectContentLoader.Map; break;
                case ItemType.Key: sprite = engine.ObjectContentLoader.Key; break;
            }
        }

        public void OnCollected(Level level)
        {
            switch (type)
            {
                case ItemType.Coin:
                    level.Game.CollectedCoins += quantity;
                    break;
                case ItemType.Map:
                    // A duplicate map is turned into one depth's worth of coins. Those coins are
                    // collected at once through the Coin case, so the game's coin total rises by
                    // that amount.
                    if (level.HasMap) 
                    {
                        Item coin = new Item(Item.ItemType.Coin, BetterLevelGenerator.GetCoinsForDepth(level.Difficulty, Rng.Random), this.engine);
                        coin.OnCollected(level);
                    }
                    else
                    {
                        level.HasMap = true;
                    }
                    break;
                case ItemType.Key:
                    if (level.HasKey) {
                        Item coin = new Item(Item.ItemType.Coin, BetterLevelGenerator.GetCoinsForDepth(level.Difficulty, Rng.Random), this.engine);
                        coin.OnCollected(level);
                    } else {
                        level.HasKey = true;
                    }
                    break;
                case ItemType.Upgrade:
                    // For this type, quantity is passed to the handler as its argument rather than
                    // used as a stack size.
                    Item upgItem = level.Game.UpgradeHandler.GetUpgrade(quantity);
                    // The resolved item's sprite and quantity are copied onto this item. Code that
                    // reads Sprite or Quantity after collection therefore sees what was actually
                    // granted.
                    sprite = upgItem.sprite;
                    quantity = upgItem.quantity;
                    // Collecting the resolved item applies its own effect, which may recurse into
                    // another case of this switch.
                    upgItem.OnCollected(level);
                    break;
                case ItemType.Consumable:
                    Item consumableItem = level.Game.UpgradeHandler.GetConsumable(quantity);
                    sprite = consumableItem.Sprite;
                    quantity = consumableItem.Quantity;
                    consumableItem.OnCollected(level);
                    break;
                case ItemType.PotionHealth:
                    // The potion is looked up by a fixed name instead of by quantity. Only its
                    // sprite and quantity are copied.
                    Item potionItem = level.Game.UpgradeHandler.GetUpgrade("ItemHealthElixir");
                    sprite = potionItem.Sprite;
                    quantity = potionItem.Quantity;
                    break;
                case ItemType.Minotaur:
                    Item minotaurItem = level.Game.UpgradeHandler.GetUpgrade("minotaur");
                    sprite = minotaurItem.Sprite;
                    quantity = minotaurItem.Quantity;
                    minotaurItem.OnCollected(level);
                    break;
                case ItemType.Dragon:
                    Item dragonItem = level.Game.UpgradeHandler.GetUpgrade("dragon");
                    sprite = dragonItem.Sprite;
                    quantity = dragonItem.Quantity;
                    break;
            }
        }
    }
}
