namespace PixelArt.PixelShip
{
    /// <summary>
    /// Base of the paths that enemy ships follow.
    /// </summary>
    public abstract class Path
    {
    }
}
