/*
 * Defines tile kinds as single-bit values, with Unknown as zero, plus four exit directions.
 */
namespace SelsaVik.Objects
{
    public enum TileType
    {
        /// <summary>
        /// Zero sets no bit, so it is also the default of an unset tile value.
        /// </summary>
        Unknown = 0,
        Floor = 1 << 0,
        Wall = 1 << 1,
        Ceiling = 1 << 2,
        Pit = 1 << 3,
        Lava = 1 << 4,
        Water = 1 << 5,
        UpStairs = 1 << 6,
        DownStairs = 1 << 7,
        ClosedDoor = 1 << 8,
        OpenDoor = 1 << 9,
        LockedDoor = 1 << 10,
        DungeonEntrance = 1 << 11,
    }
}

namespace SelsaVik
{
    /// <summary>
    /// With implicit values from zero, an unset direction defaults to North.
    /// </summary>
    public enum ExitDirection
    {
        North,
        South,
        West,
        East,
    }
}
