/*
 * Ball modes in Hyper Hoops: normal, on fire, money or mini.
 */
namespace Taptitude.Screens.Games.HyperHoops
{
    public enum BBallMode
    {
        Normal,
        OnFire,
        Money,
        Mini
    }

}
