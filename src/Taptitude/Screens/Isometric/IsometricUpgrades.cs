/*
 * Defines the key strings for five isometric upgrades and adds those upgrades to a list: three
 * extra-life tiers under Lives and two player skins under Skin. Every entry is a radio toggle with
 * VisibleLevels set to the isometric level.
 */
using System.Collections.Generic;
using Taptitude.Upgrades;

namespace Taptitude.Screens.Isometric
{
    public class IsometricUpgrades
    {
        /// <summary>
        /// Upgrades are identified by these strings, so any lookup must use the same values.
        /// </summary>
        public static string ExtraLifeUpgrade1 = "IsometricExtraLife1";
        public static string ExtraLifeUpgrade2 = "IsometricExtraLife2";
        public static string ExtraLifeUpgrade3 = "IsometricExtraLife3";
        
        public static string PyramidRaiderUpgrade = "IsometricPyramidRaider";
        public static string RichManUpgrade = "IsometricRichMan";

        /// <summary>
        /// Appends to the caller's list in a fixed order: the three life tiers, then the two skins.
        /// Nothing checks for duplicates, so calling it twice adds every upgrade again.
        /// </summary>
        public static void InitUpgrades(List<Upgrade> _upgrades, UpgradeInventoryService service)
        {
            // Tier prices rise from 50000 to 250000 to 1000000 for one, two and three restarts,
            // and all three tiers share one icon.
            _upgrades.Add(new Upgrade(service, "1-UP", ExtraLifeUpgrade1)
            {
                Category = "Lives",
                IsRadioToggle = true,
                Description = new string[]{"Restart the level once after you die."},
                Cost = 50000,
                IconPath = "Icons\\Upgrades\\isometricextralife",
                VisibleLevels = new string[] { "isometric" }
            });

            _upgrades.Add(new Upgrade(service, "2-UP", ExtraLifeUpgrade2)
            {
                Category = "Lives",
                IsRadioToggle = true,
                Description = new string[] { "Restart the level twice after you die." },
                Cost = 250000,
                IconPath = "Icons\\Upgrades\\isometricextralife",
                VisibleLevels = new string[] { "isometric" }
            });

            _upgrades.Add(new Upgrade(service, "3-UP", ExtraLifeUpgrade3)
            {
                Category = "Lives",
                IsRadioToggle = true,
                Description = new string[] { "Restart the level after you die, up to three times." },
                Cost = 1000000,
                IconPath = "Icons\\Upgrades\\isometricextralife",
                VisibleLevels = new string[] { "isometric" }
            });

            // The default skin costs 0 and uses the level icon instead of an upgrade icon.
            _upgrades.Add(new Upgrade(service, "Seattle Smith", PyramidRaiderUpgrade)
            {
                Category = "Skin",
                Description = new string[]{"Play as the Pyramid Raider, Seattle Smith."},
                Cost = 0,
                IconPath = "Icons\\Levels\\isometric",
                IsRadioToggle = true,
                VisibleLevels = new string[]{"isometric"}
            });

            // The second skin costs 100000 and has its own icon.
            _upgrades.Add(new Upgrade(service, "Egbert Q. Moneybags III", RichManUpgrade)
            {
                Category = "Skin",
                Description = new string[] { "Play as the Billionaire, Egbert Q. Moneybags III." },
                Cost = 100000,
                IconPath = "Icons\\Upgrades\\isometricrich",
                IsRadioToggle = true,
                VisibleLevels = new string[] { "isometric" }
            });
        }
    }
}
