/*
 * Builds the zoom-UI pages and items for crafting: a page for an active craft slot, a yes/no
 * confirmation page, a share button, a recipe button, a group listing resource requirements
 * against the player's inventory, and helpers for finding and randomizing levels, fitting text to
 * a font and width, and loading icons once. BuildActiveSlotPage is the main path and uses most of
 * the other builders, reading the game's level manager, coin inventory and crafting work bench
 * through TaptitudeGame and ServiceCache. The onSlotCanceled callback does two jobs there: when it
 * is present the boost, catalyst and cancel groups appear and it runs after a boost or a confirmed
 * cancel; when it is null the page is read-only and lists craftable games instead. The icon frames
 * and the unlimited release descriptor are cached in fields and loaded on first use.
 */
namespace Taptitude.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework.Graphics;
    using Taptitude.Crafting;
    using Taptitude.Descriptors;
    using Taptitude.Screens;
    using Taptitude.Upgrades;
    using MiveNix.Animation;
    using MiveNix.Core;
    using MiveNix.Graphics;
    using MiveNix.Layout;
    using MiveNix.Screens;
    using MiveNix.Util;
    using TalreRia;

    /// <summary>
    /// Class to build zoom ui.
    /// </summary>
    public partial class TaptitudeZoomUIBuilder
    {
        /// <summary>
        /// Gets the game of this instance.
        /// </summary>
        public TaptitudeGame TaptitudeGame {get; private set;}

        /// <summary>
        /// Builds the active slot page.
        /// </summary>
        /// <param name='layer'>
        /// Layer.
        /// </param>
        /// <param name='slot'>
        /// Slot.
        /// </param>
        /// <param name='recipe'>
        /// Recipe.
        /// </param>
        /// <param name='outputUpgrade'>
        /// Output upgrade.
        /// </param>
        /// <param name='slotButton'>
        /// Slot button.
        /// </param>
        /// <param name='onSlotCanceled'>
        /// On slot canceled.
        /// </param>
        public Page BuildActiveSlotPage(ScreenLayer layer, ZoomUI zoomUI, CraftSlot slot, Recipe recipe, Upgrade outputUpgrade, SuperSubpageButton slotButton, Action onSlotCanceled)
        {
            // Page.
            Page activeSlotPage = new Page(layer, outputUpgrade.DisplayName);
            
            // Navigation group.
            Group navigationGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
            // The navigation group is added to the page before it is filled; the items added below
            // still show up in it because the page holds the group itself.
            activeSlotPage.AddGroup(navigationGroup);
            
            // Output.
            SuperSubpageButton outputSubpageButton = this.BuildActiveSlotButton(layer, slot, recipe, outputUpgrade);
            // The output button has no arrow and is 1.2 times its built height, so a height of 50
            // becomes 60, to stand out above the other navigation items.
            outputSubpageButton.HideArrow = true;
            outputSubpageButton.Height *= 1.2f;
            navigationGroup.AddItem(outputSubpageButton);
            
            // Input.
            RecipeButton inputSubpageButton = this.BuildRecipeButton(layer, recipe);
            // BuildRecipeButton fills the button with the output's name and icon as well as its
            // ingredients; clearing the text and using an empty Frame leaves only the input
            // ingredients visible, since the output is already shown above.
            inputSubpageButton.Text = "";
            inputSubpageButton.Icon = new Frame();
            navigationGroup.AddItem(inputSubpageButton);
            
            // Stats.
            ItemBase statsSubpageButton = this.BuildStatsButton(layer, "taptitude_" + outputUpgrade.SerializeName, null, null);
            // BuildStatsButton can return null for an upgrade whose "taptitude_" key has no stats,
            // so the button is added only when one was built.
            if (statsSubpageButton != null)
            {
                navigationGroup.AddItem(statsSubpageButton);
            }
            
            // Upgrade Description.
            TextFlowItem outputDescription = this.BuildUpgradeDescription(layer, outputUpgrade);
            // The description goes last in the navigation group, below the output, input and stats
            // items.
            navigationGroup.AddItem(outputDescription);
            
            // A finished slot gets none of the boost, catalyst or cancel groups; only the
            // navigation group and, with no callback, the craftable games group.
            if (!slot.IsFinished)
            {
                // Boost crafting speed.
                if (slot.BoostMultiplier == 1f && onSlotCanceled != null)
                {
                    Group boostGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont) {Text = "Boost"};
                    UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);

                    // The cost scales with the whole stack being crafted: a quantity of 3 of an
                    // output that sells for 50 coins costs 150 coins to boost.
                    int boostCost = slot.Quantity * slot.Recipe.Output.SellValue;
                    // The button is built with the cost and coin icon whether or not the player
                    // can pay, so the price is always visible.
                    UpgradeStoreZoomUIButton boostButton = new UpgradeStoreZoomUIButton(layer, "Boost Craft", boostCost, true, this.CoinIcon, this.TaptitudeGame.ZoomUIFont)
                    {
                        Icon = new Frame(layer.Screen.Content.Load<Texture2D>("Images\\Craftitude\\boost")),
                        HideArrow = true
                    };
                    
                    // The press handler is attached only when the coin count covers the cost at
                    // build time; otherwise the button shows but pressing it does nothing.
                    if (inventory.GetCoinCount() >= boostCost)
                    {
                        boostButton.Pressed += delegate {
                            
                            // Coins are taken first with a negative amount and flushed, then the
                            // work bench boosts the slot by a factor of 2, then the caller's
                            // callback runs so the page can be rebuilt with the new state.
                            inventory.AddCoinsAndFlush(-boostCost);
                            
                            ServiceCache<CraftingService>.Get(this.TaptitudeGame).WorkBench.BoostCraft(slot, 2);
                            onSlotCanceled();
                        };
                    }

                    // The description text matches the factor of 2 passed to BoostCraft in the
                    // press handler; change both together.
                    TextFlowItem boostDescription = this.BuildDescription(layer, new[] {
                        "Boost this craft to speed it up!",
                        "It will craft twice as fast and Catalyzing will be twice as effective."
                    });

                    boostGroup.AddItem(boostButton);
                    boostGroup.AddItem(boostDescription);
                    activeSlotPage.AddGroup(boostGroup);
                }

                // Catalyze using this recipe
                if (recipe.CatalystLevel != null && onSlotCanceled != null)
                {
                    // The catalyst level is found by matching the recipe's CatalystLevel against
                    // every level ID; if no level matches, no catalyst group is built.
                    List<LevelDescriptor> levels = this.TaptitudeGame.LevelManager.AllLevels;
                    LevelDescriptor lev = levels.Where(lvl => { return lvl.ID == recipe.CatalystLevel; }).FirstOrDefault();
                    if (lev != null)
                    {
                        List<VolumeDescriptor> volumes = this.TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes;
                        // The level must also belong to a volume of the current release, because
                        // the play-or-locked button needs the volume's star requirement; a level
                        // in no volume gets no group.
                        VolumeDescriptor volumeDescriptor = volumes.Where(v => { return v.Levels.Contains(lev); }).FirstOrDefault();

                        if (volumeDescriptor != null)
                        {
                            Group group = new Group(layer, this.TaptitudeGame.ZoomUIFont)
                            {
                                Text = "Catalyst"
                            };
                            
                            // The level is shown as locked when the volume needs more stars than
                            // the player has; the button's text is then replaced with the level's
                            // own name.
                            ItemBase levelButton = this.BuildPlayOrLockedButton(layer, volumeDescriptor, lev, volumeDescriptor.StarRequirement > this.TaptitudeGame.CurrentStars, zoomUI.Parser, layer.Screen);
                            (levelButton as ButtonBase).Text = lev.Name;

                            group.AddItem(levelButton);
                            // The craft points shown already include any boost: 10 craft points
                            // per star with a multiplier of 2 gives 20, passed through
                            // CountConverter and shown with a leading "+" in light green.
                            string cpPerCatalyst = LevelManager.CountConverter(lev.CraftPointsPerStar * slot.BoostMultiplier) + " CP Per Star";
                            ZoomUIButton cpButton = new ZoomUIButton(layer, "+" + cpPerCatalyst, this.TaptitudeGame.ZoomUIFont);
                            cpButton.TextColor = Microsoft.Xna.Framework.Color.LightGreen;

                            ZoomUIButton boostButton = cpButton;
                            // The boost icon marks the craft-point button only when the slot has
                            // been boosted, so the player can see why the number is higher.
                            if (slot.BoostMultiplier > 1)
                            {
                                boostButton.Icon = new Frame(layer.Screen.Content.Load<Texture2D>("Images\\Craftitude\\boost"));
                            }

                            group.AddItem(boostButton);
                            activeSlotPage.AddGroup(group);
                        }
                    }
                }


                // Cancel Craft
                if (onSlotCanceled != null)
                {
                    // The cancel button opens a sub page rather than cancelling at once, so a
                    // craft is only thrown away after the player confirms.
                    Group buttonGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
                    SubPageButton cancelButton = new SubPageButton(layer, "Cancel Craft", this.TaptitudeGame.ZoomUIFont);
                    cancelButton.Icon = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\x"));
                    buttonGroup.AddItem(cancelButton);
                    
                    // The confirmation text warns that ingredients are lost; CancelCraft is called
                    // with true and the caller's callback runs afterwards to refresh the view.
                    cancelButton.SubPage = this.BuildConfirmationPage(layer, "If you cancel this craft you will not get the ingredients back and the slot will become empty again.", 
                        delegate {
                            
                            ServiceCache<CraftingService>.Get(this.TaptitudeGame).WorkBench.CancelCraft(slot, true);
                            onSlotCanceled();
                        },
                        delegate {
                            
                            // On "No" the confirmation page forgets its last focused item and is
                            // popped off the zoom UI, returning to the slot page with no change to
                            // the craft.
                            cancelButton.SubPage.LastFocusItem = null;
                            activeSlotPage.ZoomUI.PopPage();
                        });
                
                    activeSlotPage.AddGroup(buttonGroup);
                }
            }

            // Craftable games.
            if (onSlotCanceled == null) {
                // With no callback the page is read-only and instead lists levels that pass
                // IsCraftableGame and whose ID is the literal "craftitude"; the filter is
                // evaluated lazily while the loop below runs.
                IEnumerable<LevelDescriptor> craftableLevels = this.TaptitudeGame.LevelManager.AllLevels.Where(lvl => { return this.IsCraftableGame(lvl) && lvl.ID == "craftitude"; });
                Group levelGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
                // The flag keeps an empty group off the page when no matching level belongs to a
                // volume.
                bool hasCraftableLevels = false;
                foreach (LevelDescriptor lev in craftableLevels)
                {
                    List<VolumeDescriptor> volumes = this.TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes;
                    // Each level is looked up in the current release's volumes the same way as the
                    // catalyst level; levels in no volume are skipped.
                    VolumeDescriptor volumeDescriptor = volumes.Where(v => { return v.Levels.Contains(lev); }).FirstOrDefault();
                    
                    if (volumeDescriptor != null)
                    {
                        hasCraftableLevels = true;
                        // The locked state comes from comparing the volume's star requirement with
                        // the player's current stars, as for the catalyst button.
                        ItemBase levelButton = this.BuildPlayOrLockedButton(layer, volumeDescriptor, lev, volumeDescriptor.StarRequirement > this.TaptitudeGame.CurrentStars, zoomUI.Parser, layer.Screen);
                        (levelButton as ButtonBase).Text = lev.Name;
                        
                        levelGroup.AddItem(levelButton);
                    }
                }
                
                if (hasCraftableLevels)
                {
                    activeSlotPage.AddGroup(levelGroup);
                }
            }
            
            return activeSlotPage;
        }

        /// <summary>
        /// Builds the confirmation page.
        /// </summary>
        /// <returns>
        /// The confirmation page.
        /// </returns>
        /// <param name='layer'>
        /// Layer.
        /// </param>
        /// <param name='detailText'>
        /// Detail text.
        /// </param>
        /// <param name='onConfirm'>
        /// On confirm.
        /// </param>
        /// <param name='onCancel'>
        /// On cancel.
        /// </param>
        public Page BuildConfirmationPage(ScreenLayer layer, string detailText, Action onConfirm, Action onCancel)
        {
            // Page.
            Page confirmPage = new Page(layer, "Are you sure?");
                
            // Group.
            Group confirmGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
                
            // Detail text.
            if (detailText != null)
            {
                // The detail text is optional; with null the page has only the two buttons.
                TextFlowItem detailTextItem = this.BuildDescription(layer, new[] { detailText });
                confirmGroup.AddItem(detailTextItem);
            }
                
            // Confirm.
            ZoomUIButton confirmButton = new ZoomUIButton(layer, "Yes", this.TaptitudeGame.ZoomUIFont);
            confirmButton.Icon = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\check"));
            // The callbacks are wrapped in delegates, so they are invoked only when a button is
            // pressed, never while the page is built.
            confirmButton.Pressed += delegate { onConfirm(); };
            confirmGroup.AddItem(confirmButton);
                    
            // Cancel.
            ZoomUIButton cancelButton = new ZoomUIButton(layer, "No", this.TaptitudeGame.ZoomUIFont);
            cancelButton.Icon = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\x"));
            // What "No" does is left to the caller; in the cancel-craft flow above it clears focus
            // and pops this page.
            cancelButton.Pressed += delegate { onCancel(); };
            confirmGroup.AddItem(cancelButton);
            
            confirmPage.AddGroup(confirmGroup);
                
            return confirmPage;
        }
        
        /// <summary>
        /// Builds the share button.
        /// </summary>
        /// <returns>
        /// The share button.
        /// </returns>
        /// <param name='layer'>
        /// Layer.
        /// </param>
        /// <param name='titleText'>
        /// Title Text.
        /// </param>
        /// <param name='messageText'>
        /// Message Text.
        /// </param>
        /// <param name='link'>
        /// Link.
        /// </param>
        public ZoomUIButton BuildShareButton(ScreenLayer layer, string titleText, string messageText, Uri link)
        {
            ZoomUIButton shareButton = new ZoomUIButton(layer, "Share This!", this.TaptitudeGame.ZoomUIFont);
            shareButton.Icon = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\share"));
            shareButton.Pressed += delegate
            {
                // Sharing goes through the platform services, with message before title in the
                // call, followed by a telemetry event keyed "share_button" that carries the title.
                ServiceCache<PlatformServices>.Get(this.TaptitudeGame).ShareLink(messageText, titleText, link);
                this.TaptitudeGame.TalreRia.QueueTelemetry("share_button", titleText);   
            }; 
            
            return shareButton;
        }
        
        /// <summary>
        /// Builds the recipe button.
        /// </summary>
        /// <returns>
        /// The recipe button.
        /// </returns>
        /// <param name='layer'>
        /// Layer.
        /// </param>
        /// <param name='recipe'>
        /// Recipe.
        /// </param>
        public RecipeButton BuildRecipeButton(ScreenLayer layer, Recipe recipe)
        {
            Upgrade output = recipe.Output;
            // The button shows the recipe's output name and icon with no arrow; callers may clear
            // these to show only the ingredients.
            RecipeButton recipeButton = new RecipeButton(layer, output.DisplayName, this.TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(this.TaptitudeGame.Content.Load<Texture2D>(output.IconPath)),
                HideArrow = true
            };

            // Each input is added in array order, so ingredients appear in the same order as in
            // the recipe.
            for (int i = 0; i < recipe.Inputs.Length; i++)
            {
                recipeButton.AddInputIngredient(recipe.Inputs[i], this.TaptitudeGame.Content);
            }
            
            return recipeButton;
        }

        /// <summary>
        /// Builds the resource requirement group.
        /// </summary>
        /// <returns>
        /// The resource requirement group.
        /// </returns>
        /// <param name='layer'>
        /// Layer.
        /// </param>
        /// <param name='resourceRequirement'>
        /// Resource requirement.
        /// </param>
        public Group BuildResourceRequirementGroup(ScreenLayer layer, ResourceRequirement resourceRequirement)
        {
            Group requirementGroup = new Group(layer, this.TaptitudeGame.ZoomUIFont);
            // Zero or negative coins and a null or empty consumable list both count as nothing
            // required, giving a single "No Resources Required" item.
            if (resourceRequirement.Coins <= 0 && (resourceRequirement.ConsumableResources == null || resourceRequirement.ConsumableResources.Count == 0))
            {
                SuperSubpageButton requirementSubpageButton = new SuperSubpageButton(layer, "No Resources Required", this.TaptitudeGame.ZoomUIFont) { HideArrow = true };
                requirementGroup.AddItem(requirementSubpageButton);
            }
            else
            {
                UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
                // The coin row shows the required amount and the player's current coin count, both
                // through CountConverter, with a check or an x from CanAffordCoins.
                if (resourceRequirement.Coins > 0)
                {
                    SuperSubpageButton coinsSubpageButton = new SuperSubpageButton(layer, "Coins", this.TaptitudeGame.ZoomUIFont) { HideArrow = true, Icon = this.CoinIcon };
                    coinsSubpageButton.SetValue1("Requires:  " + LevelManager.CountConverter((float)resourceRequirement.Coins));
                    coinsSubpageButton.SetValue2("You Have:  " + LevelManager.CountConverter((float)inventory.GetCoinCount()));
                    if (resourceRequirement.CanAffordCoins())
                    {
                        coinsSubpageButton.AddStatus(new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\check")));
                    }
                    else
                    {
                        coinsSubpageButton.AddStatus(new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\x")));
                    }

                    requirementGroup.AddItem(coinsSubpageButton);
                }

                // The null check is repeated here because the else branch is also reached when
                // only coins are required.
                if (resourceRequirement.ConsumableResources != null && resourceRequirement.ConsumableResources.Count > 0)
                {
                    foreach (ConsumableResource resource in resourceRequirement.ConsumableResources)
                    {
                        // Create a subpage item to display each ingredient
                        ConsumableResource ingredient = resource;
                        // Each consumable's upgrade is looked up by its ID to get the display name
                        // and icon for its row.
                        Upgrade ingredientUpgrade = inventory.GetUpgrade(ingredient.UpgradeID);
                        SuperSubpageButton ingredientSubpageButton = new SuperSubpageButton(layer, ingredientUpgrade.DisplayName, this.TaptitudeGame.ZoomUIFont) { HideArrow = true, Icon = new Frame(layer.Screen.Content.Load<Texture2D>(ingredientUpgrade.IconPath)) };
                        ingredientSubpageButton.SetValue1("Required:  " + LevelManager.CountConverter((float)ingredient.Count));
                        // The amount owned is read from the upgrade's state under the key
                        // "craftitude"; whether the row gets a check or an x is decided by
                        // CanAffordConsumableResource, not by this displayed number.
                        ingredientSubpageButton.SetValue2("You Have:  " + LevelManager.CountConverter((float)ingredientUpgrade.GetUpgradeState("craftitude").Quantity));

                        if (resourceRequirement.CanAffordConsumableResource(ingredient))
                        {
                            ingredientSubpageButton.AddStatus(new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\check")));
                        }
                        else
                        {
                            ingredientSubpageButton.AddStatus(new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\x")));
                        }
                        
                        requirementGroup.AddItem(ingredientSubpageButton);
                    }
                }
            }
            
            return requirementGroup;
        }

        /// <summary>
        /// Returns the first volume of the current release whose level list contains the given
        /// level, or null when none does, the same result as the LINQ lookups in
        /// BuildActiveSlotPage.
        /// </summary>
        private VolumeDescriptor FindVolumeDescriptor(LevelDescriptor lvl)
        {
            VolumeDescriptor volumeDescriptor = null;
            foreach (VolumeDescriptor volume in this.TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes)
            {
                if (volume.Levels.Contains(lvl))
                {
                    volumeDescriptor = volume;
                    break;
                }
            }

            return volumeDescriptor;
        }

        /// <summary>
        /// Picks a random level for a button from the "taptitude_unlimited" release, stores it in
        /// the button's Tag and sets the button icon from the level's ID; the excludeLocked
        /// argument is not read.
        /// </summary>
        private void RandomizeButtonIcon(SubPageButton random, bool excludeLocked)
        {
            // The unlimited release descriptor is fetched once and kept in a field for later
            // calls.
            if (this._unlimitedReleaseDescriptor == null) { this._unlimitedReleaseDescriptor = this.TaptitudeGame.LevelManager.GetGameReleaseDescriptor("taptitude_unlimited"); }
            int currentStars = this.TaptitudeGame.CurrentStars;

            VolumeDescriptor descriptor = null;
            // Volumes are drawn at random until one passes: the volume with ID "taptitude_retired"
            // is always rejected, and outside a preview release so is any volume needing more
            // stars than the player has.
            while (descriptor == null)
            {
                descriptor = this._unlimitedReleaseDescriptor.Volumes[MathUtil.RandomInt(0, this._unlimitedReleaseDescriptor.Volumes.Count)];
                if (descriptor.ID == "taptitude_retired" || (!this.TaptitudeGame.LevelManager.GameReleaseDescriptor.IsPreview && currentStars < descriptor.StarRequirement))
                {
                    descriptor = null;
                }
            }

            // Once a volume is chosen, a level is picked at random from it, so a volume with few
            // levels gives each of them a higher chance than a level in a large volume.
            LevelDescriptor level = descriptor.Levels[MathUtil.RandomInt(0, descriptor.Levels.Count)];
            random.Tag = level;
            random.Icon = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + level.ID));
        }

        /// <summary>
        /// Sanitizes the input text. Sometimes characters are in the file but not the rendered font. Make sure the text fits in a given width. MeasureString does not account for characters off the font that are added so we build the string in letter by letter and stop just before we exceed the size.
        /// </summary>
        /// <returns>
        /// The text to is sanitized.
        /// </returns>
        /// <param name='text'>
        /// Text.
        /// </param>
        /// <param name='maxWidth'>
        /// Max width.
        /// </param>
        /// <param name='font'>
        /// Font.
        /// </param>
        public static string SanitizeText(string text, float maxWidth, SpriteFont font)
        {
            // Measures without the index correction, the same as calling the four-argument
            // overload with false.
            return SanitizeText(text, maxWidth, font, false);
        }
        
        /// <summary>
        /// Sanitizes the text.
        /// </summary>
        /// <returns>
        /// The text.
        /// </returns>
        /// <param name='text'>
        /// Text.
        /// </param>
        /// <param name='maxWidth'>
        /// Max width.
        /// </param>
        /// <param name='font'>
        /// Font.
        /// </param>
        /// <param name='correctIndexFix'>
        /// Correct index fix.
        /// </param>
        public static string SanitizeText(string text, float maxWidth, SpriteFont font, bool correctIndexFix)
        {
            // The input string is never changed; missing characters are replaced in the copy, and
            // the width check reads this copy, so replaced spaces are measured instead of the
            // missing glyphs.
            string result = text;
            
            for (int i = 0; i < text.Length; i++)
            {
                if (!font.Characters.Contains(text[i]))
                {
                    // Replace swaps every occurrence of the missing character at once, so later
                    // occurrences are already spaces when the loop reaches them.
                    result = result.Replace(text[i],' ');
                }

                // Without the correction the measured prefix stops before character i; with it the
                // prefix includes character i.
                int maxOffset = i;
                if (correctIndexFix)
                {
                    maxOffset = i + 1;
                }
                // A maxWidth of zero or less turns off truncation and only replaces missing
                // characters. With the correction, "abc" at 10 per character and a width of 25
                // measures "a" at 10, "ab" at 20, then "abc" at 30, which is too wide, so the
                // result is "ab".
                if (maxWidth > 0 && font.MeasureString(result.Substring(0, maxOffset)).X > maxWidth)
                {
                    // When the first measured prefix is already too wide there is nothing to keep,
                    // so the result is empty; otherwise the last measured character is dropped and
                    // the loop stops.
                    if (maxOffset > 0)
                    {
                        result = result.Substring(0, maxOffset - 1);
                        break;
                    }
                    else
                    {
                        result = "";
                        break;
                    }                    
                }
            }
            
            return result;
        }

        /// <summary>
        /// Gets the star icon.
        /// </summary>
        public Frame StarIcon
        {
            get
            {
                // The frame is replaced when it has no texture, so the star texture is loaded on
                // first access and the same frame is returned afterwards.
                if (this._star.Texture == null)
                {
                    this._star = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\star"));
                }
                return this._star;
            }
        }
        
        /// <summary>
        /// Gets the coin icon.
        /// </summary>
        public Frame CoinIcon
        {
            get
            {
                // The coin icon is loaded on first access the same way; the boost button and the
                // coin requirement row both use this property.
                if (this._coin.Texture == null)
                {
                    this._coin = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\coin"));
                }
                return this._coin;
            }
        }
        
        /// <summary>
        /// Gets the credit icon.
        /// </summary>
        public Frame CreditIcon
        {
            get
            {
                // The credit icon follows the same load-once pattern as the star and coin icons.
                if (this._credit.Texture == null)
                {
                    this._credit = new Frame(this.TaptitudeGame.Content.Load<Texture2D>("Icons\\credit"));
                }
                return this._credit;
            }
        }
    }
}
