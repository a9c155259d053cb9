/*
 * Beam materials for throwing stars: metal or wood.
 */
namespace Taptitude.Screens
{
    public enum ThrowingStarBeamType
    {
        Metal,
        Wood,
    }
}
