/*
 * Builds an obsidian tile with 84 health and no coins whose only drops are diamonds, at odds that
 * shrink with each drop.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class ObsidianMinerTile : MinerTile
    {
        private float _chance = 1.0f;

        public ObsidianMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\obsidian"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\obsidian2"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 84;
        }

        protected override Loot CreateLootDrop(Vector2 dropPosition)
        {
            var diamond = MathUtil.RandomBool(_chance) ? new DiamondLoot(Screen, Parent, dropPosition) : null;
            // The odds for successive calls run 1.0, 0.7, 0.49, so one diamond is certain. A
            // second comes with chance 0.7 and a third with 0.343; the first miss ends the loop.
            _chance *= 0.7f;
            return diamond;
        }

        public override int SmallCoins { get { return 0; } }
        public override int LargeCoins { get { return 0; } }
    }
}
