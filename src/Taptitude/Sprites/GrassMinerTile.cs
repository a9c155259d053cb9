/*
 * Builds a grass tile with 2 health that uses the base coin odds and drop table. The Grass1
 * variant from MinerTile.Create starts at 1 health and already cracked.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;

namespace Taptitude.Sprites
{
    public class GrassMinerTile : MinerTile
    {
        public GrassMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\grass2"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\grass"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\grass_empty"));

            IsSolid = true;
            Health = MaxHealth = 2;
        }
    }
}
