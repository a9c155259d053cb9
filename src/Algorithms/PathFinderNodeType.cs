/*
 * Lists node states as distinct powers of two, so they can be combined with bitwise OR.
 */
#region

using Microsoft.Xna.Framework;

#endregion

namespace Algorithms
{
    public enum PathFinderNodeType
    {
        Start = 1,
        End = 2,
        Open = 4,
        Close = 8,
        Current = 16,
        Path = 32,
    }
}
