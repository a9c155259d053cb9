namespace Isometric
{
    /// <summary>
    /// Sizes shared by the isometric game's logic.
    /// </summary>
    public static class IsometricGame
    {
        /// <summary>
        /// Lateral size of one tile in world units.
        /// </summary>
        public const int TILE_SIZE = 32;
    }
}
