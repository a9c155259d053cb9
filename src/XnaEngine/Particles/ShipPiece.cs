/*
 * Pooled particle carrying a SpaceshipSeed, which Reset clears for reuse.
 */
using XNAEngine.PixelArt;

namespace XnaEngine.Particles
{
    public class ShipPiece : Particle
    {
        public SpaceshipSeed Seed;
        public override void Reset()
        {
            base.Reset();
            Seed = null;
        }
    }
}
