/*
 * Represents one crafting recipe: its ID, input upgrades, output upgrade and quantity, the levels
 * it is assigned to, and two unlock flags that ClearState resets. TotalCraftPoints adds the
 * output's craft points to the cheapest producing recipe of each craftable input, recursing
 * through those recipes and caching the sum on first read. GetPrice and GetDisplayString derive a
 * price and a readable formula from the inputs.
 */
using System;
using System.Linq;
using Taptitude.Upgrades;

namespace Taptitude.Crafting
{
    public class Recipe
    {
        /// <summary>
        /// A value of -1 means the total has not been computed yet. Once set it is never
        /// recomputed, so later changes to CraftPoints are not reflected.
        /// </summary>
        int _totalCraftPoints = -1;

        public Recipe(string id)
        {
            ID = id;
            OutputQuantity = 1;
        }

        public void ClearState()
        {
            Unlocked = false;
            PipelineUnlocked = false;
        }

        public string ID { get; private set; }
        public Upgrade[] Inputs { get; set; }
        public Upgrade Output { get; set; }
        public int OutputQuantity { get; set; }
        public string UnlockLevel { get; set; }
        public string CatalystLevel { get; set; }
        public bool Unlocked { get; set; }
        public bool PipelineUnlocked { get; set; }

        public int TotalCraftPoints
        {
            get
            {
                // Example: the output has 10 craft points, input A has producing recipes totalling
                // 5 and 8, and input B has none. The result is 10 + 5 = 15, because inputs with no
                // producing recipe add nothing.
                if (_totalCraftPoints == -1)
                {
                    int totalCraftPoints = Output.CraftPoints;

                    for (int i = 0; i < Inputs.Length; i++)
                    {
                        var input = Inputs[i];

                        if (input.RecipesThatProduceThis != null && input.RecipesThatProduceThis.Count > 0)
                        {
                            // Starts at int.MaxValue so that the first producing recipe always
                            // replaces it. The guard above ensures at least one recipe is
                            // compared.
                            int bestRecipeTotal = int.MaxValue;

                            for (int j = 0; j < input.RecipesThatProduceThis.Count; j++)
                            {
                                var recipe = input.RecipesThatProduceThis[j];

                                bestRecipeTotal = Math.Min(bestRecipeTotal, recipe.TotalCraftPoints);
                            }

                            totalCraftPoints += bestRecipeTotal;
                        }
                    }

                    _totalCraftPoints = totalCraftPoints;
                }

                return _totalCraftPoints;
            }
        }

        public long GetPrice()
        {
            // The price is 1.5 times the summed input costs, cast to long and truncated. Inputs
            // costing 3 and 4 give 10.5, which becomes 10.
            return (long)(Inputs.Sum(u => (long)u.Cost) * 1.5);
        }

        internal string GetDisplayString()
        {
            // Produces text such as "X = A + B". Aggregate without a seed throws when Inputs is
            // empty.
            return Output.DisplayName + " = " + Inputs.Select(u => u.DisplayName).Aggregate((s1, s2) => s1 + " + " + s2);
        }
    }
}
