/*
 * Builds a gem tile with 20 health and no coin counts, so the constructor's rolls leave Coins at
 * 0. Breaking it then goes down the loot path, which yields exactly one diamond.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;

namespace Taptitude.Sprites
{
    public class GemMinerTile : MinerTile
    {
        /// <summary>
        /// Makes CreateLootDrop return a diamond on the first call and null on the second, which
        /// stops the loop in Die.
        /// </summary>
        private bool _diamondDropped;

        public GemMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\gem"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\gem2"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 20;
        }

        protected override Loot CreateLootDrop(Vector2 dropPosition)
        {
            if (!_diamondDropped)
            {
                _diamondDropped = true;
                return new DiamondLoot(Screen, Parent, dropPosition);
            }

            return null;
        }

        public override int SmallCoins { get { return 0; } }
        public override int LargeCoins { get { return 0; } }
    }
}
