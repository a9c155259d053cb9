using System.Collections.Generic;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// Elematch's upgrades. The two it consumes, Hint and SlowMo, are in the shared list and name
    /// "elematch" among their levels, so the game adds none of its own.
    /// </summary>
    public class ElematchUpgrades
    {
        public static void InitUpgrades(List<Upgrade> _upgrades, UpgradeInventoryService service)
        {
        }
    }
}
