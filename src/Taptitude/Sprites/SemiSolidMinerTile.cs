/*
 * Builds a tough tile that looks like the unbreakable solid one until worn to 500 of its 1000
 * health, when it shows the rock texture. TnT's 100-point blasts need ten hits to break it.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;

namespace Taptitude.Sprites
{
    public class SemiSolidMinerTile : MinerTile
    {
        public SemiSolidMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\solid"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock2"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 1000;
        }
    }
}
