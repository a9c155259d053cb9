/*
 * Builds a purple gem tile with 60 health and no coins whose only drops are diamonds, at odds
 * halved after every call.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class PurpleGemMinerTile : MinerTile
    {
        private float _chance = 1.0f;

        public PurpleGemMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\purpgem"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\purpgem2"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 60;
        }

        protected override Loot CreateLootDrop(Vector2 dropPosition)
        {
            var diamond = MathUtil.RandomBool(_chance) ? new DiamondLoot(Screen, Parent, dropPosition) : null;
            // The odds run 1.0, 0.5, 0.25, so one diamond is certain. A second comes with chance
            // 0.5 and a third with 0.125; the first miss ends the loop in Die.
            _chance *= 0.5f;
            return diamond;
        }

        public override int SmallCoins { get { return 0; } }
        public override int LargeCoins { get { return 0; } }
    }
}
