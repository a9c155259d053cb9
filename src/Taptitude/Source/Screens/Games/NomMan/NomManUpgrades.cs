/*
 * Declares the Nom-Man upgrade keys and registers the matching shop entries. The screen looks
 * these key strings up in its enabled upgrades, so a renamed key stops that upgrade from taking
 * effect there. InitUpgrades appends five upgrades to the given list, all visible only on the
 * nomman level.
 */
using System.Collections.Generic;
using Taptitude.Upgrades;
using Taptitude.Screens.NomMan;
using MiveNix.Util;


namespace Taptitude.Source.Screens.Games.NomMan
{
    public class NomManUpgrades
    {
        /// <summary>
        /// The screen checks this key to tell the engine to grant an extra life.
        /// </summary>
        public static string OneUpUpgrade = "UpgradeNomManOneUp";

        public static string TapGesture = "UpgradeNomManTapInput";
        public static string SwipeGesture = "UpgradeNomManSwipeInput";
        public static string ClassicMap = "UpgradeNomManClassicMap";
        public static string MapPackOne = "UpgradeNomManMapPack1";

        /// <summary>
        /// Tap and swipe share the Input category, and the two maps share MapPack; all four are
        /// flagged as radio toggles. The 1-Up sits alone in ExtraLives and is not a toggle.
        /// </summary>
        public static void InitUpgrades(List<Upgrade> _upgrades, UpgradeInventoryService service)
        {
            // Free, which matches the screen's fallback to tap steering when no input upgrade is
            // enabled.
            _upgrades.Add(new Upgrade(service, "Tap Controls", TapGesture)
            {
                Category = "Input",
                Description = new string[]{
                    "Control NomMan by tapping in the direction you want him to go. Tap to the left of NomMan to make him go left. Tap to the right of NomMan to make him go right."},
                IsRadioToggle = true,
                Cost = 0,
                IconPath = "Icons\\Upgrades\\collect",
                VisibleLevels = new string[] { "nomman" }
            });

            _upgrades.Add(new Upgrade(service, "Swipe Controls", SwipeGesture)
            {
                Category = "Input",
                Description = new string[]{
                    "Control NomMan by swiping in the direction you want him to go. Swipe left to go left. Swipe right to go right. It doesn't matter where on the screen you swipe."},
                IsRadioToggle = true,
                Cost = 1000,
                IconPath = "Icons\\Upgrades\\collect",
                VisibleLevels = new string[] { "nomman" }
            });

            // At 100000, this is the most expensive entry here.
            _upgrades.Add(new Upgrade(service, "1-Up", OneUpUpgrade)
            {
                Category = "ExtraLives",
                Description = new string[] { "NomMan starts with one additional life." },
                Cost = 100000,
                IconPath = "Icons\\Levels\\nomman",
                VisibleLevels = new string[] { "nomman" }
            });

            // Costs nothing, while the map pack costs 10000.
            _upgrades.Add(new Upgrade(service, "Classic Map", ClassicMap)
            {
                Category = "MapPack",
                IsRadioToggle = true,
                Description = new string[] { "Play just the original Nom-Man maze." },
                Cost = 0,
                IconPath = "Images\\NomMan\\classic",
                VisibleLevels = new string[] { "nomman" }
            });

            _upgrades.Add(new Upgrade(service, "Map Pack #1", MapPackOne)
            {
                Category = "MapPack",
                IsRadioToggle = true,
                Description = new string[] { "Adds 3 more mazes, and some variations on the color scheme to Nom-Man." },
                Cost = 10000,
                IconPath = "Images\\NomMan\\mappack1",
                VisibleLevels = new string[] { "nomman" }
            });
        }
    }
}
