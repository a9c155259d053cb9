/*
 * Builds the moon-mining shop catalogue: a fixed set of public string ids and one static method
 * that appends a matching Upgrade object for each id to a list the caller supplies. InitUpgrades
 * creates seven tiered groups of five entries each (beam, energy, jet-pack, fuel, life support,
 * radar, inventory) plus three refill consumables, thirty-eight entries in all. Every entry gets
 * the same service instance the caller passes in. The class keeps no state between calls. The
 * public constants let other code name the same ids that are handed to the constructors here, and
 * within each group the tiers are added cheapest first.
 */
using System.Collections.Generic;
using System.Linq;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// Has no instance members, only constants and one static method, so an instance would carry
    /// nothing. Each id constant below is used exactly once inside InitUpgrades, as the third
    /// constructor argument after the service and the display name. Adding a new id therefore takes
    /// both a constant here and a matching Add call in InitUpgrades.
    /// </summary>
    public class MoonMinerUpgrades
    {
        /// <summary>
        /// The three refill ids mark the only consumable entries. Each is built with Category
        /// "Consumable", IsConsumable true, IsRadioToggle false, CraftCategory "Mining", cost 50000
        /// and PurchaseQuantity 1, and no SubpageCategory is set. They are also the only entries
        /// whose VisibleLevels lists four levels ("moonminer", "craftitude", "swapcraft",
        /// "craftquiz") rather than just "moonminer". This one becomes "Disintigrator Battery" and
        /// is added just before the Basic Battery tier.
        /// </summary>
        public const string EnergyRefill = "MoonMinerEnergyRefill";
        /// <summary>
        /// The field name says fuel, but the stored string names the jet-pack. Anything that
        /// matches by text sees the value, not the field name. Its entry, "Jetpack Fuel Tank", is
        /// added at the head of the fuel group rather than the jet-pack group, and it shares the
        /// fueltank icon with the five FuelUpgrade tiers.
        /// </summary>
        public const string FuelRefill = "MoonMinerJetpackRefill";
        /// <summary>
        /// Becomes the "Oxygen Tank" consumable at the head of the life-support group. It shares
        /// the airtank icon with the AirUpgrade tiers, but it is filed under Category "Consumable",
        /// not "Life Support".
        /// </summary>
        public const string AirRefill = "MoonMinerAirRefill";

        /// <summary>
        /// Beam tier ids 1 to 5 become Green, Red, Blue, Golden and Platinum Beam at costs 0,
        /// 20000, 100000, 500000 and 5000000. The same five-price ladder is written out separately
        /// in all seven tiered groups, so changing one group's prices leaves the others as they
        /// are. All beam tiers use Category "Beam", SubpageCategory "Beam Upgrades", IsRadioToggle
        /// true and the gun icon.
        /// </summary>
        public const string GunUpgrade1 = "MoonMinerGunUpgrade1";
        /// <summary>
        /// Red Beam costs 20000, the first paid tier. It is the first step up from the free tier 1,
        /// so there is no ratio to the previous price.
        /// </summary>
        public const string GunUpgrade2 = "MoonMinerGunUpgrade2";
        /// <summary>
        /// Blue Beam costs 100000, which is 20000 × 5.
        /// </summary>
        public const string GunUpgrade3 = "MoonMinerGunUpgrade3";
        /// <summary>
        /// Golden Beam costs 500000, which is 100000 × 5.
        /// </summary>
        public const string GunUpgrade4 = "MoonMinerGunUpgrade4";
        /// <summary>
        /// Platinum Beam costs 5000000, which is 500000 × 10, the only tenfold step on the ladder.
        /// Its description is the same text as tiers 2 to 4, so only tier 1 reads differently in
        /// this group.
        /// </summary>
        public const string GunUpgrade5 = "MoonMinerGunUpgrade5";

        /// <summary>
        /// Energy tier ids become Basic, Efficent, Enlarged, Nuclear and Cold-Fusion Battery, with
        /// display names spelled exactly as written in the code. They use Category "Energy" and
        /// SubpageCategory "Energy Upgrades". The EnergyRefill consumable uses the same energytank
        /// icon but sits under "Consumable". In the appended list these five follow that refill
        /// directly.
        /// </summary>
        public const string EnergyUpgrade1 = "MoonMinerEnergyUpgrade1";
        /// <summary>
        /// Costs 20000, like every other tier-2 entry.
        /// </summary>
        public const string EnergyUpgrade2 = "MoonMinerEnergyUpgrade2";
        /// <summary>
        /// Costs 100000. Its description is shared with tiers 2, 4 and 5.
        /// </summary>
        public const string EnergyUpgrade3 = "MoonMinerEnergyUpgrade3";
        /// <summary>
        /// Costs 500000, five times tier 3.
        /// </summary>
        public const string EnergyUpgrade4 = "MoonMinerEnergyUpgrade4";
        /// <summary>
        /// Costs 5000000, the top of the energy ladder.
        /// </summary>
        public const string EnergyUpgrade5 = "MoonMinerEnergyUpgrade5";

        /// <summary>
        /// Jet-pack tier ids become Basic, Powerful and Advanced "Jet-Pack", then "Rocket-Fueled
        /// Jetpack" and "Anti-Grav Jetpack". The hyphenation differs between the first three and
        /// the last two display names. Category is "Jetpack" while SubpageCategory is "Jet-Pack
        /// Upgrades", so any comparison against these strings has to use each value exactly as
        /// written. This group has no refill entry of its own; the fuel group holds the "Jetpack
        /// Fuel Tank".
        /// </summary>
        public const string JetpackUpgrade1 = "MoonMinerJetpackUpgrade1";
        /// <summary>
        /// Costs 20000. All jet-pack tiers use the flying icon.
        /// </summary>
        public const string JetpackUpgrade2 = "MoonMinerJetpackUpgrade2";
        /// <summary>
        /// Costs 100000. Its description matches tiers 2, 4 and 5.
        /// </summary>
        public const string JetpackUpgrade3 = "MoonMinerJetpackUpgrade3";
        /// <summary>
        /// Costs 500000. Its display name is spelled "Jetpack" without the hyphen.
        /// </summary>
        public const string JetpackUpgrade4 = "MoonMinerJetpackUpgrade4";
        /// <summary>
        /// Costs 5000000, the top jet-pack tier.
        /// </summary>
        public const string JetpackUpgrade5 = "MoonMinerJetpackUpgrade5";

        /// <summary>
        /// Fuel tier ids become Basic, Efficent, Enlarged, Dual-Fuel and Experimental tanks under
        /// Category "Fuel" and SubpageCategory "Fuel Upgrades". They follow the FuelRefill
        /// consumable in the list and share its fueltank icon.
        /// </summary>
        public const string FuelUpgrade1 = "MoonMinerFuelUpgrade1";
        /// <summary>
        /// Costs 20000.
        /// </summary>
        public const string FuelUpgrade2 = "MoonMinerFuelUpgrade2";
        /// <summary>
        /// Costs 100000. Its description is shared with the other paid fuel tiers.
        /// </summary>
        public const string FuelUpgrade3 = "MoonMinerFuelUpgrade3";
        /// <summary>
        /// Costs 500000; its display name is "Dual-Fuel Tank".
        /// </summary>
        public const string FuelUpgrade4 = "MoonMinerFuelUpgrade4";
        /// <summary>
        /// Costs 5000000, the top fuel tier.
        /// </summary>
        public const string FuelUpgrade5 = "MoonMinerFuelUpgrade5";

        /// <summary>
        /// Air tier ids become Basic Life Support, Improved Filtration, Enlarged Tank, Two Oxygen
        /// Tanks and Advanced Life Support. "Life Support" is the only tiered Category value that
        /// contains a space, and its SubpageCategory is "Life Support Upgrades". The AirRefill
        /// consumable is added just before these five.
        /// </summary>
        public const string AirUpgrade1 = "MoonMinerAirUpgrade1";
        /// <summary>
        /// Costs 20000.
        /// </summary>
        public const string AirUpgrade2 = "MoonMinerAirUpgrade2";
        /// <summary>
        /// Costs 100000.
        /// </summary>
        public const string AirUpgrade3 = "MoonMinerAirUpgrade3";
        /// <summary>
        /// Costs 500000.
        /// </summary>
        public const string AirUpgrade4 = "MoonMinerAirUpgrade4";
        /// <summary>
        /// Costs 5000000, the top life-support tier.
        /// </summary>
        public const string AirUpgrade5 = "MoonMinerAirUpgrade5";

        /// <summary>
        /// Radar tier ids become Basic, Improved, Advanced, Alien-Tech and Deep-Mining Radar under
        /// Category "Radar", all with the helmet icon. This group has no consumable, so its five
        /// entries follow the last life-support tier directly.
        /// </summary>
        public const string RadarUpgrade1 = "MoonMinerRadarUpgrade1";
        /// <summary>
        /// Costs 20000. Its description is shared with tiers 3 to 5.
        /// </summary>
        public const string RadarUpgrade2 = "MoonMinerRadarUpgrade2";
        /// <summary>
        /// Costs 100000.
        /// </summary>
        public const string RadarUpgrade3 = "MoonMinerRadarUpgrade3";
        /// <summary>
        /// Costs 500000.
        /// </summary>
        public const string RadarUpgrade4 = "MoonMinerRadarUpgrade4";
        /// <summary>
        /// Costs 5000000.
        /// </summary>
        public const string RadarUpgrade5 = "MoonMinerRadarUpgrade5";

        /// <summary>
        /// Inventory tier ids become Basic, Large, Advanced and Extra Backpack, then "Shrink-Ray
        /// Technology", whose display name drops the word backpack. All use Category "Inventory"
        /// and the treasure icon, and this group is the last one appended.
        /// </summary>
        public const string InventoryUpgrade1 = "MoonMinerInventoryUpgrade1";
        /// <summary>
        /// Costs 20000.
        /// </summary>
        public const string InventoryUpgrade2 = "MoonMinerInventoryUpgrade2";
        /// <summary>
        /// Costs 100000.
        /// </summary>
        public const string InventoryUpgrade3 = "MoonMinerInventoryUpgrade3";
        /// <summary>
        /// Costs 500000.
        /// </summary>
        public const string InventoryUpgrade4 = "MoonMinerInventoryUpgrade4";
        /// <summary>
        /// Costs 5000000, and it is the last entry InitUpgrades adds.
        /// </summary>
        public const string InventoryUpgrade5 = "MoonMinerInventoryUpgrade5";

        /// <summary>
        /// Only appends with List.Add, in the order written. It never clears the list or checks for
        /// ids already present, so calling it twice on one list leaves two entries for every id. A
        /// null list throws NullReferenceException on the first Add before anything is added, and
        /// if a constructor throws partway, the earlier entries stay in the list. Starting from an
        /// empty list, Green Beam lands at index 0, Disintigrator Battery at 5, Jetpack Fuel Tank
        /// at 16, Oxygen Tank at 22, Basic Radar at 28 and Shrink-Ray Technology at 37. A list
        /// holding n entries ends with n + 38.
        /// </summary>
        public static void InitUpgrades(List<Upgrade> _upgrades, UpgradeInventoryService service)
        {
            #region Beam upgrades
            // Disintigrator Beams

            // Basic - Green Beam
            _upgrades.Add(new Upgrade(service, "Green Beam", GunUpgrade1)
            {
                Category = "Beam",
                SubpageCategory = "Beam Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Your basic disintegration ray." },
                Cost = 0,
                IconPath = "Images\\MoonMiner\\icons\\gun",
                VisibleLevels = new[] {"moonminer"}
            });
            // Second - Red Beam
            _upgrades.Add(new Upgrade(service, "Red Beam", GunUpgrade2)
            {
                Category = "Beam",
                SubpageCategory = "Beam Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your disintigration ray, so you can mine that moon faster." },
                Cost = 20000,
                IconPath = "Images\\MoonMiner\\icons\\gun",
                VisibleLevels = new[] { "moonminer" }
            });
            // Third - Blue beam
            _upgrades.Add(new Upgrade(service, "Blue Beam", GunUpgrade3)
            {
                Category = "Beam",
                SubpageCategory = "Beam Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your disintigration ray, so you can mine that moon faster." },
                Cost = 100000,
                IconPath = "Images\\MoonMiner\\icons\\gun",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fourth - Golden Beam
            _upgrades.Add(new Upgrade(service, "Golden Beam", GunUpgrade4)
            {
                Category = "Beam",
                SubpageCategory = "Beam Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your disintigration ray, so you can mine that moon faster." },
                Cost = 500000,
                IconPath = "Images\\MoonMiner\\icons\\gun",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fith - Platinum Beam
            _upgrades.Add(new Upgrade(service, "Platinum Beam", GunUpgrade5)
            {
                Category = "Beam",
                SubpageCategory = "Beam Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your disintigration ray, so you can mine that moon faster." },
                Cost = 5000000,
                IconPath = "Images\\MoonMiner\\icons\\gun",
                VisibleLevels = new[] { "moonminer" }
            });
            #endregion
            #region Energy upgrades
            // Energy Upgrades
            _upgrades.Add(new Upgrade(service, "Disintigrator Battery", EnergyRefill)
            {   
                Category = "Consumable",
                IsRadioToggle = false,
                IsConsumable = true,
                CraftCategory = "Mining",
                Description = new[] { "Refills the energy in the disintigrator ray gun." },
                Cost = 50000,
                PurchaseQuantity = 1,
                IconPath = "Images\\MoonMiner\\icons\\energytank",
                VisibleLevels = new[] { "moonminer", "craftitude", "swapcraft", "craftquiz" }
            });
            // Basic - Normal Battery
            _upgrades.Add(new Upgrade(service, "Basic Battery", EnergyUpgrade1)
            {
                Category = "Energy",
                SubpageCategory = "Energy Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Basic power for your disintegration ray." },
                Cost = 0,
                IconPath = "Images\\MoonMiner\\icons\\energytank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Second - Efficient Battery
            _upgrades.Add(new Upgrade(service, "Efficent Battery", EnergyUpgrade2)
            {
                Category = "Energy",
                SubpageCategory = "Energy Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades the energy reserves for our disintegration ray." },
                Cost = 20000,
                IconPath = "Images\\MoonMiner\\icons\\energytank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Third - Large Battery
            _upgrades.Add(new Upgrade(service, "Enlarged Battery", EnergyUpgrade3)
            {
                Category = "Energy",
                SubpageCategory = "Energy Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades the energy reserves for our disintegration ray." },
                Cost = 100000,
                IconPath = "Images\\MoonMiner\\icons\\energytank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fourth - Nuclear Battery
            _upgrades.Add(new Upgrade(service, "Nuclear Battery", EnergyUpgrade4)
            {
                Category = "Energy",
                SubpageCategory = "Energy Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades the energy reserves for our disintegration ray." },
                Cost = 500000,
                IconPath = "Images\\MoonMiner\\icons\\energytank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fith - Cold Fusion Battery
            _upgrades.Add(new Upgrade(service, "Cold-Fusion Battery", EnergyUpgrade5)
            {
                Category = "Energy",
                SubpageCategory = "Energy Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades the energy reserves for our disintegration ray." },
                Cost = 5000000,
                IconPath = "Images\\MoonMiner\\icons\\energytank",
                VisibleLevels = new[] { "moonminer" }
            });
            #endregion
            #region Jetpack upgrades
            // Jetpack Upgrades
            // Basic - Normal Jetpack
            _upgrades.Add(new Upgrade(service, "Basic Jet-Pack", JetpackUpgrade1)
            {
                Category = "Jetpack",
                SubpageCategory = "Jet-Pack Upgrades",
                IsRadioToggle = true,
                Description = new[] { "A basic jetpack to get around in space." },
                Cost = 0,
                IconPath = "Images\\MoonMiner\\icons\\flying",
                VisibleLevels = new[] { "moonminer" }
            });
            // Second - Strong Jetpack
            _upgrades.Add(new Upgrade(service, "Powerful Jet-Pack", JetpackUpgrade2)
            {
                Category = "Jetpack",
                SubpageCategory = "Jet-Pack Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jet-pack, so can reach higher places before needing to land." },
                Cost = 20000,
                IconPath = "Images\\MoonMiner\\icons\\flying",
                VisibleLevels = new[] { "moonminer" }
            });
            // Third - Advanced Jetpack
            _upgrades.Add(new Upgrade(service, "Advanced Jet-Pack", JetpackUpgrade3)
            {
                Category = "Jetpack",
                SubpageCategory = "Jet-Pack Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jet-pack, so can reach higher places before needing to land." },
                Cost = 100000,
                IconPath = "Images\\MoonMiner\\icons\\flying",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fourth - Rocket-Fueled Jetpack
            _upgrades.Add(new Upgrade(service, "Rocket-Fueled Jetpack", JetpackUpgrade4)
            {
                Category = "Jetpack",
                SubpageCategory = "Jet-Pack Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jet-pack, so can reach higher places before needing to land." },
                Cost = 500000,
                IconPath = "Images\\MoonMiner\\icons\\flying",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fith - Anti-Gravity Jetpack
            _upgrades.Add(new Upgrade(service, "Anti-Grav Jetpack", JetpackUpgrade5)
            {
                Category = "Jetpack",
                SubpageCategory = "Jet-Pack Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jet-pack, so can reach higher places before needing to land." },
                Cost = 5000000,
                IconPath = "Images\\MoonMiner\\icons\\flying",
                VisibleLevels = new[] { "moonminer" }
            });
            #endregion
            #region Fuel upgrades
            // Fuel Upgrades
            _upgrades.Add(new Upgrade(service, "Jetpack Fuel Tank", FuelRefill)
            {
                Category = "Consumable",
                IsRadioToggle = false,
                IsConsumable = true,
                CraftCategory = "Mining",
                Description = new[] { "Refills the fuel in the jetpack." },
                Cost = 50000,
                PurchaseQuantity = 1,
                IconPath = "Images\\MoonMiner\\icons\\fueltank",
                VisibleLevels = new[] { "moonminer", "craftitude", "swapcraft", "craftquiz" }
            });
            // Basic - Normal Fuel
            _upgrades.Add(new Upgrade(service, "Basic Fuel-Tank", FuelUpgrade1)
            {
                Category = "Fuel",
                SubpageCategory = "Fuel Upgrades",
                IsRadioToggle = true,
                Description = new[] { "A basic fuel-tank to power the jetpack." },
                Cost = 0,
                IconPath = "Images\\MoonMiner\\icons\\fueltank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Second - Efficent Fuel
            _upgrades.Add(new Upgrade(service, "Efficent Fuel-Tank", FuelUpgrade2)
            {
                Category = "Fuel",
                SubpageCategory = "Fuel Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jetpack's fuel-tank so it can be used more before running out." },
                Cost = 20000,
                IconPath = "Images\\MoonMiner\\icons\\fueltank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Third - Large Fuel
            _upgrades.Add(new Upgrade(service, "Enlarged Fuel-Tank", FuelUpgrade3)
            {
                Category = "Fuel",
                SubpageCategory = "Fuel Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jetpack's fuel-tank so it can be used more before running out." },
                Cost = 100000,
                IconPath = "Images\\MoonMiner\\icons\\fueltank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fourth - Dual Jetpack Fuel Tank
            _upgrades.Add(new Upgrade(service, "Dual-Fuel Tank", FuelUpgrade4)
            {
                Category = "Fuel",
                SubpageCategory = "Fuel Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jetpack's fuel-tank so it can be used more before running out." },
                Cost = 500000,
                IconPath = "Images\\MoonMiner\\icons\\fueltank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fifth - Experimental Jetpack Fuel Tank
            _upgrades.Add(new Upgrade(service, "Experimental Fuel-Tank", FuelUpgrade5)
            {
                Category = "Fuel",
                SubpageCategory = "Fuel Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your jetpack's fuel-tank so it can be used more before running out." },
                Cost = 5000000,
                IconPath = "Images\\MoonMiner\\icons\\fueltank",
                VisibleLevels = new[] { "moonminer" }
            });
            #endregion
            #region Air upgrades

            // Air Upgrades
            _upgrades.Add(new Upgrade(service, "Oxygen Tank", AirRefill)
            {
                Category = "Consumable",
                IsRadioToggle = false,
                IsConsumable = true,
                CraftCategory = "Mining",
                Description = new[] { "Refills the air in the life support." },
                Cost = 50000,
                PurchaseQuantity = 1,
                IconPath = "Images\\MoonMiner\\icons\\airtank",
                VisibleLevels = new[] { "moonminer", "craftitude", "swapcraft", "craftquiz" }
            });
            // Basic - Normal Filtration Life Support
            _upgrades.Add(new Upgrade(service, "Basic Life Support", AirUpgrade1)
            {
                Category = "Life Support",
                SubpageCategory = "Life Support Upgrades",
                IsRadioToggle = true,
                Description = new[] { "A basic life support system." },
                Cost = 0,
                IconPath = "Images\\MoonMiner\\icons\\airtank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Second - Efficent Filtration
            _upgrades.Add(new Upgrade(service, "Improved Filtration", AirUpgrade2)
            {
                Category = "Life Support",
                SubpageCategory = "Life Support Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your life support system, so you can stay away from your ship longer." },
                Cost = 20000,
                IconPath = "Images\\MoonMiner\\icons\\airtank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Third - Large Tank
            _upgrades.Add(new Upgrade(service, "Enlarged Tank", AirUpgrade3)
            {
                Category = "Life Support",
                SubpageCategory = "Life Support Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your life support system, so you can stay away from your ship longer." },
                Cost = 100000,
                IconPath = "Images\\MoonMiner\\icons\\airtank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fourth - Two Tanks
            _upgrades.Add(new Upgrade(service, "Two Oxygen Tanks", AirUpgrade4)
            {
                Category = "Life Support",
                SubpageCategory = "Life Support Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your life support system, so you can stay away from your ship longer." },
                Cost = 500000,
                IconPath = "Images\\MoonMiner\\icons\\airtank",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fith - Advanced Life Support
            _upgrades.Add(new Upgrade(service, "Advanced Life Support", AirUpgrade5)
            {
                Category = "Life Support",
                SubpageCategory = "Life Support Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your life support system, so you can stay away from your ship longer." },
                Cost = 5000000,
                IconPath = "Images\\MoonMiner\\icons\\airtank",
                VisibleLevels = new[] { "moonminer" }
            });
            #endregion
            #region Radar upgrades
            // Radar Upgrades
            // Basic - Normal Radar
            _upgrades.Add(new Upgrade(service, "Basic Radar", RadarUpgrade1)
            {
                Category = "Radar",
                SubpageCategory = "Radar Upgrades",
                IsRadioToggle = true,
                Description = new[] { "A basic radar to detect gems on the moon." },
                Cost = 0,
                IconPath = "Images\\MoonMiner\\icons\\helmet",
                VisibleLevels = new[] { "moonminer" }
            });
            // Second - Improved Radar
            _upgrades.Add(new Upgrade(service, "Improved Radar", RadarUpgrade2)
            {
                Category = "Radar",
                SubpageCategory = "Radar Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your radar system, so you can detect gems deeper in the moon." },
                Cost = 20000,
                IconPath = "Images\\MoonMiner\\icons\\helmet",
                VisibleLevels = new[] { "moonminer" }
            });
            // Third - Advanced Radar
            _upgrades.Add(new Upgrade(service, "Advanced Radar", RadarUpgrade3)
            {
                Category = "Radar",
                SubpageCategory = "Radar Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your radar system, so you can detect gems deeper in the moon." },
                Cost = 100000,
                IconPath = "Images\\MoonMiner\\icons\\helmet",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fourth - Alien Tech Radar
            _upgrades.Add(new Upgrade(service, "Alien-Tech Radar", RadarUpgrade4)
            {
                Category = "Radar",
                SubpageCategory = "Radar Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your radar system, so you can detect gems deeper in the moon." },
                Cost = 500000,
                IconPath = "Images\\MoonMiner\\icons\\helmet",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fith - Deep Mining Radar
            _upgrades.Add(new Upgrade(service, "Deep-Mining Radar", RadarUpgrade5)
            {
                Category = "Radar",
                SubpageCategory = "Radar Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your radar system, so you can detect gems deeper in the moon." },
                Cost = 5000000,
                IconPath = "Images\\MoonMiner\\icons\\helmet",
                VisibleLevels = new[] { "moonminer" }
            });
            #endregion
            #region Inventory upgrades
            // Inventory Upgrades
            // Basic - Normal Backpack
            _upgrades.Add(new Upgrade(service, "Basic Backpack", InventoryUpgrade1)
            {
                Category = "Inventory",
                SubpageCategory = "Inventory Upgrades",
                IsRadioToggle = true,
                Description = new[] { "A basic backpack to collect gems in." },
                Cost = 0,
                IconPath = "Images\\MoonMiner\\icons\\treasure",
                VisibleLevels = new[] { "moonminer" }
            });
            // Second - Improved Backpack
            _upgrades.Add(new Upgrade(service, "Large Backpack", InventoryUpgrade2)
            {
                Category = "Inventory",
                SubpageCategory = "Inventory Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your backpack, so you can hold more gems before returning to your ship." },
                Cost = 20000,
                IconPath = "Images\\MoonMiner\\icons\\treasure",
                VisibleLevels = new[] { "moonminer" }
            });
            // Third - Advanced Backpack
            _upgrades.Add(new Upgrade(service, "Advanced Backpack", InventoryUpgrade3)
            {
                Category = "Inventory",
                SubpageCategory = "Inventory Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your backpack, so you can hold more gems before returning to your ship." },
                Cost = 100000,
                IconPath = "Images\\MoonMiner\\icons\\treasure",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fourth - Extra Backpack
            _upgrades.Add(new Upgrade(service, "Extra Backpack", InventoryUpgrade4)
            {
                Category = "Inventory",
                SubpageCategory = "Inventory Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your backpack, so you can hold more gems before returning to your ship." },
                Cost = 500000,
                IconPath = "Images\\MoonMiner\\icons\\treasure",
                VisibleLevels = new[] { "moonminer" }
            });
            // Fith - Mini-Backpack
            _upgrades.Add(new Upgrade(service, "Shrink-Ray Technology", InventoryUpgrade5)
            {
                Category = "Inventory",
                SubpageCategory = "Inventory Upgrades",
                IsRadioToggle = true,
                Description = new[] { "Upgrades your backpack, so you can hold more gems before returning to your ship." },
                Cost = 5000000,
                IconPath = "Images\\MoonMiner\\icons\\treasure",
                VisibleLevels = new[] { "moonminer" }
            });
            #endregion
        }
    }
}
