/*
 * Builds a non-solid air cell whose intact, cracked and emptied looks all share one texture.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;

namespace Taptitude.Sprites
{
    public class AirMinerTile : MinerTile
    {
        public AirMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\air"));

            CrackedFrame = Frame;
            EmptyFrame = Frame;

            IsSolid = false;
            Health = MaxHealth = int.MaxValue;

            // Drops any shimmer the base constructor added after a successful large-coin roll.
            RemoveShimmer();
        }
    }
}
