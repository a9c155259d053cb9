/*
 * Builds a solid tile with int.MaxValue health whose intact, cracked and emptied frames are the
 * same texture, so damage never changes its look.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;

namespace Taptitude.Sprites
{
    public class SolidMinerTile : MinerTile
    {
        public SolidMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\solid"));

            CrackedFrame = Frame;
            EmptyFrame = Frame;

            IsSolid = true;
            Health = MaxHealth = int.MaxValue;
        }
    }
}
