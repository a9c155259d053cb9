/*
 * Nine Dojomon types, followed by a final All value.
 */
namespace Taptitude.Dojomon
{
    public enum DojomonType
    {
        Apprentice,
        Soldier,
        Acolyte,
        Mage,
        Rogue,
        Paladin,
        Ninja,
        Warlock,
        Shadowmancer,
        All,
    }
}
