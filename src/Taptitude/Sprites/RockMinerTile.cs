/*
 * Builds a rock tile with 5 health that gives three coins on a small-coin roll and ten on a large
 * one, with a drop table richer in diamonds than the base.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class RockMinerTile : MinerTile
    {
        public RockMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock2"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 5;
        }

        protected override Loot CreateLootDrop(Vector2 dropPosition)
        {
            // Rolls a timer at 10% times luck, otherwise a diamond at 5% times luck. At luck 1 a
            // call yields something with chance 0.1 + 0.9 × 0.05 = 0.145, and Die repeats until a
            // call yields nothing.
            Loot lootDrop = MathUtil.RandomBool(0.1f * Screen.LuckModifier) ? new TimerLoot(Screen, Parent, dropPosition) : null;

            if (lootDrop == null)
            {
                lootDrop = MathUtil.RandomBool(0.05f * Screen.LuckModifier) ? new DiamondLoot(Screen, Parent, dropPosition) : null;
            }

            return lootDrop;
        }

        public override int SmallCoins { get { return 3; } }
        public override int LargeCoins { get { return 10; } }
    }
}
