/*
 * State of one crafting slot: its recipe, quantity, accumulated craft points and whether the
 * pipeline is crafted. IsFinished compares the points with the recipe cost scaled to the quantity.
 * Recipe is resolved from the CraftingService's RecipeBook on first use and cached until RecipeID
 * changes.
 */
using MiveNix.Core;
using MiveNix.Util;

namespace Taptitude.Crafting
{
    public class CraftSlot
    {
        private Recipe _recipe = null;
        private string _recipeID = null;

        public CraftSlot(int index, TaptitudeGame game)
        {
            TaptitudeGame = game;
            Index = index;
            // Defaults to 1; nothing in this class reads it.
            BoostMultiplier = 1;
        }

        public bool IsFinished
        {
            get
            {
                bool fFinished = false;
                if (RecipeID != null)
                {
                    // With DoPipeline the cost is TotalCraftPoints; otherwise it is only
                    // Output.CraftPoints.
                    int cost = DoPipeline ? Recipe.TotalCraftPoints : Recipe.Output.CraftPoints;
                    // Required points scale per OutputQuantity batch, with multiplication before
                    // integer division: cost 100, Quantity 3 and OutputQuantity 2 need 300/2 =
                    // 150.
                    fFinished = CraftPoints >= cost * Quantity / Recipe.OutputQuantity;
                }
                return fFinished;
            }
        }

        public bool HasNotifiedFinished { get; set; }

        public Recipe Recipe
        {
            get
            {
                // A null lookup is not cached, so it is retried on every access.
                if (_recipe == null && RecipeID != null)
                {
                    var craftingService = ServiceCache<CraftingService>.Get(TaptitudeGame);
                    _recipe = craftingService.RecipeBook.GetRecipe(RecipeID);
                }
                return _recipe;
            }
        }

        public int Index { get; private set; }
        public bool Unlocked { get; set; }
        public int Cost { get; set; }
        public string RecipeID
        {
            get { return _recipeID; }
            // Dropping the cache makes Recipe resolve the new ID on its next access.
            set { _recipeID = value; _recipe = null; }
        }
        public int Quantity { get; set; }
        public int CraftPoints { get; set; }
        public bool DoPipeline { get; set; }
        public float BoostMultiplier { get; set; }
        public TaptitudeGame TaptitudeGame { get; private set; }
    }
}
