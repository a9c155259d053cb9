/*
 * Four miner directions: left, above, right and below.
 */
namespace Taptitude.Sprites
{
    public enum MinerDirection
    {
        Left,
        Above,
        Right,
        Below
    }
}
