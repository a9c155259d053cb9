/*
 * Builds a dirt tile with 3 health that gives two coins on a small-coin roll and seven on a large
 * one, and that has its own drop table.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class DirtMinerTile : MinerTile
    {
        public DirtMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\dirt2"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\dirt"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\dirt_empty"));

            IsSolid = true;
            Health = MaxHealth = 3;
        }

        protected override Loot CreateLootDrop(Vector2 dropPosition)
        {
            // Rolls a timer at 15% times luck, otherwise a diamond at 1% times luck. Die keeps
            // calling until this returns null, so several drops are possible. At luck 1 each call
            // yields something with chance 0.15 + 0.85 × 0.01 = 0.1585.
            Loot lootDrop = MathUtil.RandomBool(0.15f * Screen.LuckModifier) ? new TimerLoot(Screen, Parent, dropPosition) : null;

            if (lootDrop == null)
            {
                lootDrop = MathUtil.RandomBool(0.01f * Screen.LuckModifier) ? new DiamondLoot(Screen, Parent, dropPosition) : null;
            }

            return lootDrop;
        }

        public override int SmallCoins { get { return 2; } }
        public override int LargeCoins { get { return 7; } }
    }
}
