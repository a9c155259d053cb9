/*
 * States a fish can show: experience, hunger, upgrade available, labor or death.
 */
namespace Taptitude.Screens
{
    public enum FishExpression
    {
        Experience,
        Hungry,
        UpgradeAvailable,
        Labor,
        Dead,
    }
}
