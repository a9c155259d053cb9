/*
 * Picks a random upgrade from a list, weighted so cheaper upgrades come up more often. Add and
 * Remove keep a running cost total in step with the list, and GetRandom reads both.
 */
using System;
using System.Collections.Generic;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class UpgradeGroup
    {
        private List<Upgrade> upgrades = new List<Upgrade>();
        /// <summary>
        /// Sum of Cost over the list; GetRandom divides each cost by it.
        /// </summary>
        private int total;

        public void Add(Upgrade upgrade)
        {
            total += upgrade.Cost;
            upgrades.Add(upgrade);
        }

        public void Remove(Upgrade upgrade)
        {
            total -= upgrade.Cost;
            upgrades.Remove(upgrade);
        }

        public Upgrade GetRandom(Random random)
        {
            if (upgrades.Count == 0)
            {
                return null;
            }
            if (upgrades.Count == 1)
            {
                return upgrades[0];
            }

            double offset = random.NextDouble();

            foreach (Upgrade upgrade in upgrades)
            {
                // Each band is (1 - cost/total)/(n-1), and the bands sum to 1. For example, costs
                // 1 and 3 give bands of 0.75 and 0.25.
                double probability = (double)upgrade.Cost / (double)total;
                probability = 1 - probability;
                probability /= upgrades.Count - 1;
                // Bands are taken in list order, and offset shrinks until it falls inside one.
                if (offset < probability)
                {
                    return upgrade;
                }
                offset -= probability;
            }
            return null;
        }
    }
}
