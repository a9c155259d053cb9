/*
 * Adds Bubble Popple's five purchasable upgrades to the caller's list, each tied to one of the key
 * fields below. Create gives every upgrade the same icon and shows it only on the bubblepopple
 * level, so only the name, key, cost and single description line differ.
 */
using System.Collections.Generic;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// Bubble Popple's upgrades. BubblePoppleScreen.ResetUpgrades looks them up by these keys: the
    /// next-bubble and hold slots, the element picker, and double gold and double element chance.
    /// </summary>
    public class BubblePoppleUpgrades
    {
        /// <summary>
        /// The game screen reads each of these strings back as the upgrade key, so a key here and
        /// its lookup there must stay identical.
        /// </summary>
        public static string NextUpgrade = "BubblePoppleNext";
        public static string HoldUpgrade = "BubblePoppleHold";
        public static string ElemUpgrade = "BubblePoppleElem";
        public static string GoldRewardUpgrade = "BubblePoppleGoldReward";
        public static string ElemRewardUpgrade = "BubblePoppleElemReward";

        /// <summary>
        /// The upgrades are appended in the order shown, from 10,000 up to 100,000 coins. The list
        /// belongs to the caller and may already hold other games' upgrades.
        /// </summary>
        public static void InitUpgrades(List<Upgrade> _upgrades, UpgradeInventoryService service)
        {
            _upgrades.Add(Create(service, "Next Bubble", NextUpgrade, 10000, "Shows the bubble that comes after the one you are aiming."));
            _upgrades.Add(Create(service, "Hold", HoldUpgrade, 25000, "Keep a bubble aside and swap it in when you need it."));
            _upgrades.Add(Create(service, "Elementals", ElemUpgrade, 50000, "Choose an elemental to use from your crafted resources."));
            _upgrades.Add(Create(service, "Gold Rush", GoldRewardUpgrade, 100000, "Doubles the coins earned from bonuses."));
            _upgrades.Add(Create(service, "Elemental Charm", ElemRewardUpgrade, 100000, "Doubles the chance of a bubble being elemental."));
        }

        private static Upgrade Create(UpgradeInventoryService service, string name, string key, int cost, string description)
        {
            // Description takes an array of lines, and each upgrade here has exactly one.
            return new Upgrade(service, name, key)
            {
                Description = new string[] { description },
                Cost = cost,
                IconPath = "Icons\\Levels\\bubblepopple",
                VisibleLevels = new string[] { "bubblepopple" }
            };
        }
    }
}
