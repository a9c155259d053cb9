/*
 * Builds the crafting catalogue and keeps track of which recipes are unlocked. InitRecipes reads
 * an ingredients JSON content file into consumable upgrades and a recipes JSON file into Recipe
 * objects. It assigns each recipe a level, links inputs and outputs both ways, and derives costs,
 * output quantities and craft points. It then groups ingredients by category and starts an
 * asynchronous load of unlock flags through a StorageSystem, which uses Load and Save as its XML
 * format. Lookup methods find recipes by ID or by a set of ingredients. The unlock methods mark
 * storage dirty so that Update and FlushStorage persist the change. InitRecipes must run first,
 * since Recipes and _recipeStorage are only assigned there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Taptitude.Descriptors;
using Taptitude.Storage;
using Taptitude.Upgrades;
using MiveNix.Util;

namespace Taptitude.Crafting
{
    public class RecipeBook : IDataContext
    {
        // Helper class to store recipe name with recipe data
        class RecipeHelper
        {
            /// <summary>
            /// The recipe's JSON object; only its first property is used.
            /// </summary>
            public JObject          recipe;
            /// <summary>
            /// The first property of the recipe object. Its name is the output upgrade's name and
            /// its value is an array of input names.
            /// </summary>
            public JProperty        product;
        }

        /// <summary>
        /// Assigned in InitRecipes; receives Load/Save calls through this IDataContext.
        /// </summary>
        StorageSystem _recipeStorage;

        public RecipeBook(TaptitudeGame game)
        {
            TaptitudeGame = game;
            IsLoaded = false;
        }

        public void InitRecipes()
        {
            var upgradeService = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

            var container = new Microsoft.Xna.Framework.Content.ContentManager(TaptitudeGame.Services, TaptitudeGame.Content.RootDirectory);
            var stream = container.Load<System.IO.Stream>("Craftitude\\ingredients");
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            var root = Newtonsoft.Json.Linq.JToken.ReadFrom(new Newtonsoft.Json.JsonTextReader(new System.IO.StreamReader(stream))) as Newtonsoft.Json.Linq.JArray;

            // Default VisibleLevels for any ingredient entry that does not list its own.
            string[] visibleLevels = new string[] { "craftitude", "swapcraft", "craftquiz" };
                
            int insertOrder = 0;
            // Each JSON entry becomes a non-purchasable, non-droppable consumable with a
            // placeholder cost of 1. That cost is replaced later if recipes produce it. Upgrades
            // are inserted in file order, and the same serialize name also builds the icon path.
            foreach (var u in from i in root.Children<JObject>()
                              select new Upgrade(upgradeService, (string)i["Name"], GetSerializeName((string)i["Name"]))
                              {
                                  CraftCategory = (string)i["CraftCategory"],
                                  SubpageCategory = (string)i["CraftCategory"],
                                  IsConsumable = true,
                                  CanLootDrop = false,
                                  PurchaseQuantity = 1,
                                  Description = i["Description"].Select(d => (string)d).ToArray(),
                                  Cost = 1,
                                  IsPurchasable = false,
                                  IconPath = "Images\\Craftitude\\" + GetSerializeName((string)i["Name"]),
                                  VisibleLevels = i["VisibleLevels"] == null ? visibleLevels : i["VisibleLevels"].Select(v => (string)v).ToArray(),
                                  IsGeneratedFromIngredientFile = true
                              })
            {
                upgradeService.InsertUpgrade(u, insertOrder++);
            }

            // Load recipe file
            stream = container.Load<System.IO.Stream>("Craftitude\\recipes");
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            var recipeRoot = Newtonsoft.Json.Linq.JToken.ReadFrom(new Newtonsoft.Json.JsonTextReader(new System.IO.StreamReader(stream))) as Newtonsoft.Json.Linq.JArray;
            // Unloading comes only after both streams have been fully parsed.
            container.Unload();

            var recipeHelpers = from r in recipeRoot.Children<JObject>()
                                select new RecipeHelper { recipe = r, product = r.Children<JProperty>().First() };

            // Inputs and Output are resolved by name through the upgrade service. The ID comes
            // from GetRecipeId, so it encodes the output and every input in file order.
            Recipes = (from r in recipeHelpers
                       select new Recipe(GetRecipeId(r.product))
                      {
                          // Load inputs
                          Inputs = (from i in r.product.Value as JArray
                                    select upgradeService.GetUpgrade((string)i)).ToArray(),
                          Output = upgradeService.GetUpgrade(r.product.Name)
                      }).ToList();

            // Seeds the base ingredients. Every recipe input must be one of these or the output of
            // an earlier recipe in file order; otherwise the loop below throws.
            List<Upgrade> ingredients = new List<Upgrade>();
            ingredients.Add(upgradeService.GetUpgrade("quark"));
            ingredients.Add(upgradeService.GetUpgrade("red"));
            ingredients.Add(upgradeService.GetUpgrade("green"));
            ingredients.Add(upgradeService.GetUpgrade("blue"));

            var levels = (from v in TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes 
                         where v.ID != "taptitude_retired"
                         from l in v.Levels
                         select l).ToList();

            // Requiring at least as many recipes as levels keeps the integer division below at one
            // or more.
            if (levels.Count > Recipes.Count)
            {
                throw new Exception("Unexpected recipe or level count");
            }

            // Fixup catalyst and unlock levels in round-robin fashion

            int recipesPerLevel = Recipes.Count / levels.Count;
            // Round-robin example with 10 recipes and 4 levels: recipesPerLevel is 2, so recipes
            // 0–7 fill levels 0–3 two at a time. The index then wraps to 0 and recipesPerLevel
            // drops to 1, so recipe 8 gets level 0 and recipe 9 gets level 1.
            int levelIndex = 0;
            int count = 0;
            foreach(var recipe in Recipes)
            {
                recipe.CatalystLevel = levels[levelIndex].ID;
                recipe.UnlockLevel = recipe.CatalystLevel;
                
                if (++count >= recipesPerLevel)
                {
                    levelIndex++;

                    if (levelIndex >= levels.Count)
                    {
                        levelIndex = 0;

                        recipesPerLevel = 1;  // trigger "overflow" handling
                    }

                    count = 0;
                }

                var u = recipe.Output;

                // Recipes without a resolved output get a level but are not linked or checked.
                if (u != null)
                {
                    u.RecipesThatProduceThis.Add(recipe);
                    
                    // The output is added before its inputs are checked, so ingredients accumulate
                    // in recipe order.
                    if (!ingredients.Contains(u))
                    {
                        ingredients.Add(u);
                    }

                    foreach (var ingredient in recipe.Inputs)
                    {
                        // The Contains check stops a recipe that lists the same input twice from
                        // being registered twice.
                        if (!ingredient.RecipesThatRequireThis.Contains(recipe))
                        {
                            ingredient.RecipesThatRequireThis.Add(recipe);
                        }

                        if (!ingredients.Contains(ingredient))
                        {
                            throw new Exception("Input: \"" + ingredient.DisplayName + "\" has not been encountered");
                        }
                    }
                }
            }

            // Build ingredient category list

            IngredientCategories = new Dictionary<string, List<Upgrade>>();
            int max = 0;

            // Ingredients are processed in the order they were added. GetPrice reads the current
            // input costs, so a price depends on the costs already updated earlier in this loop.
            foreach (var ingredient in ingredients)
            {
                long totalCost = 0;
                long count2 = 0;
                foreach (var recipe in ingredient.RecipesThatProduceThis)
                {
                    totalCost += recipe.GetPrice();
                    count2++;
                }

                if (count2 > 0)
                {
                    // Example: producing recipes priced 30 and 50 average to 40. A file-generated
                    // ingredient takes cost 40. For any other ingredient, each producing recipe
                    // instead yields 40 divided by its unit cost: a cost of 20 with
                    // PurchaseQuantity 2 gives 40 / 10 = 4, and the result is at least 1.
                    // CraftPoints become (int)(40^0.6) = 9.
                    int avgCost = (int)(totalCost / count2);
                    if (ingredient.IsGeneratedFromIngredientFile)
                    {
                        ingredient.Cost = avgCost;
                    }
                    else
                    {
                        foreach (var recipe in ingredient.RecipesThatProduceThis)
                        {
                            recipe.OutputQuantity = Math.Max(1, avgCost / (ingredient.Cost / ingredient.PurchaseQuantity));
                        }
                    }
                    ingredient.CraftPoints = (int)Math.Pow(avgCost, 0.6);
                }

                max = Math.Max(max, ingredient.Cost);

                // Categories are created lazily, and each list keeps the ingredient order.
                if (!IngredientCategories.ContainsKey(ingredient.CraftCategory))
                {
                    IngredientCategories[ingredient.CraftCategory] = new List<Upgrade>();
                }

                IngredientCategories[ingredient.CraftCategory].Add(ingredient);
            }

            // Listens for the RecipeBook upgrade purchase; see OnUpgradeStateChanged.
            upgradeService.UpgradeStateChanged += OnUpgradeStateChanged;

            // Load storage now so that we know if recipe book has been unlocked
            _recipeStorage = ServiceCache<CloudStorageManager>.Get(TaptitudeGame).GetStorageSystem(CloudStorageManager.RecipeStorageName);

            TryLoad();

            // On a storage change, all flags are cleared before reloading. Load only sets recipes
            // present in the data, so recipes absent from the new data end up locked.
            ServiceCache<CloudStorageManager>.Get(TaptitudeGame).StorageChanged += (s, e) =>
            {
                foreach (var r in Recipes)
                {
                    r.ClearState();
                }

                TryLoad();
            };
        }

        void TryLoad()
        {
            // Stays false until the load callback runs, so FlushStorage writes nothing while a
            // load is in progress.
            IsLoaded = false;

            _recipeStorage.LoadAsync(this, () =>
                {
                    IsLoaded = true;
                });
        }

        public void OnUpgradeStateChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var upgrade = sender as Upgrade;

                // Purchasing the upgrade whose serialize name is "RecipeBook", on any level,
                // unlocks every recipe.
                if (upgrade != null && upgrade.SerializeName == "RecipeBook" && upgrade.IsUpgradePurchasedForAnyLevel)
                {
                    UnlockAll();
                }
            }
        }

        public void FlushStorage()
        {
            if (IsLoaded)
            {
                _recipeStorage.FlushAsync(this);
            }
        }

        string GetSerializeName(string name)
        {
            // For example, "Red Dust" becomes "reddust".
            return name.Replace(" ", "").ToLower();
        }

        string GetRecipeId(JProperty product)
        {
            var values = product.Value as JArray;

            // Example: output "steam" with inputs ["water","fire"] gives the ID
            // "steam=water+fire". This must match the IDs that Save writes for Load to find them.
            var id = product.Name + "=" + values.Select(v => (string)v).Aggregate((a, b) => a + "+" + b);

            return id;
        }

        public void Load(XElement root)
        {
            // Elements with unknown IDs are skipped. Unlocked is required and parsed with
            // bool.Parse, while PipelineUnlocked is optional and keeps its current value when
            // absent.
            foreach (var child in root.Elements("Recipe"))
            {
                var id = child.Attribute("ID").Value;
                var recipe = GetRecipe(id);

                if (recipe != null)
                {
                    recipe.Unlocked = bool.Parse(child.Attribute("Unlocked").Value);

                    var pipelineUnlockedAttribute = child.Attribute("PipelineUnlocked");
                    if (pipelineUnlockedAttribute != null)
                    {
                        recipe.PipelineUnlocked = bool.Parse(pipelineUnlockedAttribute.Value);
                    }
                }
            }
        }

        public void Save(XElement root)
        {
            // Writes one element per recipe with both flags, in Recipes order.
            for (int i = 0; i < Recipes.Count; i++)
            {
                var r = Recipes[i];
                var element = new XElement("Recipe",
                                    new XAttribute("ID", r.ID), 
                                    new XAttribute("Unlocked", r.Unlocked),
                                    new XAttribute("PipelineUnlocked", r.PipelineUnlocked));

                root.Add(element);
            }
        }

        public Recipe GetRecipe(string id)
        {
            // Linear scan that returns the first recipe with the ID, or null.
            IEnumerable<Recipe> recipes = from r in Recipes
                   where r.ID == id
                   select r;

            var result = recipes.FirstOrDefault();

            return result;
        }

        /// <summary>
        /// Treats the ingredients as a multiset: each recipe input consumes one matching entry, and
        /// leftover entries are allowed. For example, [red, red, blue] matches inputs [red, blue]
        /// but not [blue, blue]. Among matches, the recipe with the highest output CraftPoints
        /// wins; ties go to more inputs, and full ties keep the earlier recipe. Returns null when
        /// nothing matches.
        /// </summary>
        public Recipe GetRecipe(List<Upgrade> ingredients)
        {
            Recipe outputRecipe = null;

            foreach (var recipe in Recipes)
            {
                int ingredientCount = ingredients.Count;

                // A recipe needing more items than were supplied can never match.
                if (recipe.Inputs.Length > ingredientCount)
                {
                    continue;
                }

                // A copy, so that removals do not alter the caller's list.
                List<Upgrade> remaining = new List<Upgrade>(ingredients);
                bool match = true;
                for (int i = 0; i < recipe.Inputs.Length; i++)
                {
                    if (remaining.Contains(recipe.Inputs[i]))
                    {
                        remaining.Remove(recipe.Inputs[i]);
                    }
                    else
                    {
                        match = false;
                        break;
                    }
                }

                if (match)
                {
                    if (outputRecipe == null || 
                         outputRecipe.Output.CraftPoints < recipe.Output.CraftPoints ||
                        (outputRecipe.Output.CraftPoints == recipe.Output.CraftPoints &&
                         outputRecipe.Inputs.Count() < recipe.Inputs.Count()))
                    {
                        outputRecipe = recipe;
                    }
                }
            }

            return outputRecipe;
        }

        public void UnlockAll()
        {
            foreach (var r in Recipes)
            {
                // Storage is marked dirty only when a flag actually changes from false, so
                // repeated unlocks cause no extra saves.
                bool unlockedState = !r.Unlocked;
                
                r.Unlocked = true;

                if (unlockedState)
                {
                    _recipeStorage.IsDirty = true;
                }
            }
        }

        public void UnlockRecipe(string id)
        {
            // Unknown IDs are silently ignored.
            Recipe r = GetRecipe(id);

            if (r != null)
            {
                bool unlockedState = !r.Unlocked;

                r.Unlocked = true;

                if (unlockedState)
                {
                    _recipeStorage.IsDirty = true;
                }
            }
        }

        public void UnlockPipeline(string id)
        {
            // Same pattern as UnlockRecipe, but for PipelineUnlocked.
            Recipe r = GetRecipe(id);

            if (r != null)
            {
                bool unlockedState = !r.PipelineUnlocked;

                r.PipelineUnlocked = true;

                if (unlockedState)
                {
                    _recipeStorage.IsDirty = true;
                }
            }
        }

        public void Update(MiveNix.Core.GameEngineTime time)
        {
            // Passes this book as the data context, so the storage system can call Save when it
            // persists.
            _recipeStorage.Update(time, this);
        }

        public bool                                             IsLoaded { get; protected set; }
        public List<Recipe>                                     Recipes {get; protected set;}
        public Dictionary<string, List<Upgrade>>                IngredientCategories { get; protected set; }
        public TaptitudeGame                                    TaptitudeGame { get; protected set; }
    }
}
