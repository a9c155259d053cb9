/*
 * Builds a gold tile with 3 health that nearly always carries coins. The constructor's large roll
 * at 25% times luck gives five coins and a shimmer; failing that, the small roll at 100% times
 * luck gives two.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;

namespace Taptitude.Sprites
{
    public class GoldMinerTile : MinerTile
    {
        public GoldMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\gold2"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\gold"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 3;
        }

        /// <summary>
        /// At a luck modifier of 1 the small roll is certain, so a gold tile only lacks coins when
        /// luck drops below 1.
        /// </summary>
        public override float SmallCoinChance { get { return 1.0f; } }
        public override float LargeCoinChance { get { return 0.25f; } }

        public override int SmallCoins { get { return 2; } }
        public override int LargeCoins { get { return 5; } }
    }
}
