/*
 * Runs the crafting level as a loop of paused ZoomUI menus and two spinning wheels, driven by the
 * CraftitudeState field. OnUpdate opens the work bench page from Loading. Choosing a slot there
 * leads OnZoomUIExit into BeginCraftInteraction, which attaches the controls and slides in a
 * category wheel, and selecting a category builds a matching ingredient wheel. Ingredients placed
 * with "+" become sprites on the bench; Try Craft looks up a recipe from them and opens the craft
 * page, while Recipe opens a browser whose craft buttons set _recipe so OnUpdate moves on to the
 * craft page. Each Show*Menu method tears the wheels down with EndCraftInteraction and pauses, and
 * OnZoomUIExit then reads State, _slot and _recipe to submit the craft, reset, or return to the
 * wheels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Input;
using MiveNix.Audio;
using MiveNix.Util;
using MiveNix.Screens;
using MiveNix.Layout;

using Taptitude.Upgrades;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Layout;
using Taptitude.Crafting;

namespace Taptitude.Screens
{
    /// <summary>
    /// The screen pauses itself whenever one of its ZoomUI pages is open, and touch handling, wheel
    /// updates and control updates are all skipped while it is paused or complete.
    /// </summary>
    public class CraftitudeGameScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Holds the buttons, the quantity text and both notifiers, which are attached in
        /// BeginCraftInteraction and detached in EndCraftInteraction while the layer itself lasts
        /// as long as the screen.
        /// </summary>
        ScreenLayer UILayer { get; set; }
        /// <summary>
        /// Holds the two wheels and the placed ingredient sprites; OnTouchBegin hit-tests this
        /// layer's sprite root to find a placed ingredient to remove.
        /// </summary>
        ScreenLayer GameplayLayer { get; set; }

        /// <summary>
        /// Read by OnUpdate to open menus and by OnZoomUIExit to decide what a closing menu leads
        /// to. It starts at Loading, so the first unpaused update opens the work bench.
        /// </summary>
        CraftitudeState State = CraftitudeState.Loading;

        /// <summary>
        /// Shows the selected category's name, passed with a 0.75 duration argument, when the
        /// category wheel lands on a new selectable slice.
        /// </summary>
        NotificationSprite _categoryNotifier;
        /// <summary>
        /// Shows the display name of the selected ingredient in the same way, placed below the
        /// category notifier.
        /// </summary>
        NotificationSprite _ingredientNotifier;

        /// <summary>
        /// The three buttons and the text block are created once in LoadLevel and reused; UpdateUI
        /// recomputes their enabled states on every unpaused update.
        /// </summary>
        GameButton _addIngredientButton;
        GameButton _craftButton;
        GameButton _recipesButton;
        TextBlock _quantityTextBlock;
        
        /// <summary>
        /// Both wheels are rebuilt as new objects every time they are shown, and
        /// EndCraftInteraction sets an attached wheel's field back to null. Code touching them
        /// checks for null and for a Parent, since a wheel can exist but be detached after sliding
        /// away.
        /// </summary>
        SpinnerSprite _categorySpinner;
        SpinnerSprite _ingredientSpinner;
        /// <summary>
        /// Outlives the wheels: the key "categories" holds the category wheel's angle and each
        /// category name holds the angle of that category's ingredient wheel. The Build methods
        /// read it so a rebuilt wheel starts where it was left.
        /// </summary>
        Dictionary<string, float> _spinnerRotations = new Dictionary<string, float>();

        int _lastTouchId = -1;
        /// <summary>
        /// The sprite that took the current touch in OnTouchBegin. OnTouchMove and OnFlick forward
        /// input only to the wheel equal to it, and OnTouchEnd does not clear it.
        /// </summary>
        Sprite _lastHitSprite;

        /// <summary>
        /// Ingredient sprites on the bench in the order they were added, each with its Upgrade in
        /// Tag. TryCraft builds the ingredient list in this order, and UpdateUI counts it against
        /// inventory.
        /// </summary>
        List<FrameSprite> _craftSprites = new List<FrameSprite>();
        /// <summary>
        /// Snapshot taken by ClearCraftSprites when the wheels are torn down for a menu, and
        /// re-added by BeginCraftInteraction when the player returns to the wheels.
        /// </summary>
        List<FrameSprite> _oldCraftSprites = new List<FrameSprite>();
        /// <summary>
        /// One movement per placed sprite from the latest ArrangeCraftSprites call, kept so the
        /// next call can stop them.
        /// </summary>
        List<Vector2FromToAnimation> _craftSpriteAnimations = new List<Vector2FromToAnimation>();
        /// <summary>
        /// Centre of the row of placed ingredients; the x of 240 is half of the 480 width that the
        /// right-hand wheel's position is measured from.
        /// </summary>
        Vector2 _midPosition = new Vector2(240f, 175f);

        /// <summary>
        /// Work bench slot chosen on the work bench page. ShowWorkBenchMenu clears it, so closing
        /// that page without a choice leaves the level.
        /// </summary>
        CraftSlot _slot;
        /// <summary>
        /// Recipe waiting to be shown or submitted. TryCraft and the recipe pages set it,
        /// BuildCraftPage takes and clears it, and the craft page's Craft button sets it again for
        /// OnZoomUIExit.
        /// </summary>
        Recipe _recipe;
        /// <summary>
        /// Number of crafts read from the craft page's slider when Craft is pressed; reset to 1
        /// whenever a craft is submitted or abandoned.
        /// </summary>
        int _recipeQuantity = 1;
        /// <summary>
        /// Set by the recipe page's pipeline button; it switches the craft page to coin pricing and
        /// is passed on to WorkBench.TryCraft.
        /// </summary>
        bool _doPipeline;
        /// <summary>
        /// Craft points from claimed slots, added in the claim handler and copied into Score by
        /// UpdateScore.
        /// </summary>
        float _score;

        /// <summary>
        /// Sets up the shared upgrade HUD as a horizontal strip along the bottom that shows only
        /// the inventory button.
        /// </summary>
        public CraftitudeGameScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            FinishTransitionLength = 0.5f;

            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.ShowInventoryButtonOnly = true;
            UpgradeHud.Orientation = Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Creates the two overlay layers and the reusable controls. Nothing is attached to a layer
        /// root here; the controls wait for BeginCraftInteraction, and every button starts disabled
        /// until UpdateUI enables it.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            this.UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            this.GameplayLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // The three buttons are stacked in the top centre by their top margins: Recipe at 5,
            // Try Craft at 250 and "+" at 400.
            _addIngredientButton = new GameButton(this, UILayer)
            {
                Margin = new Thickness(5f, 400f, 5f, 5f),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                SuperText = "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"1.0\">+</Text>",
                IsEnabled = false
            };
            // Each button's handler only forwards to a Try method, which reads the current wheel
            // selection at the moment of the press.
            _addIngredientButton.Pressed += (s, e) => { TryAddIngredient(); };

            _recipesButton = new GameButton(this, UILayer)
            {
                Margin = new Thickness(5f, 5f, 5f, 5f),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                SuperText = "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.5\">Recipe</Text>",
                IsEnabled = false
            };
            _recipesButton.Pressed += (s, e) => { TryShowRecipes(); };

            _craftButton = new GameButton(this, UILayer)
            {
                Margin = new Thickness(5f, 250f, 5f, 5f),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                SuperText = "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.5\">Try<NewLine/>Craft</Text>",
                IsEnabled = false
            };
            _craftButton.Pressed += (s, e) => { TryCraft(); };

            // Shows how many of the selected ingredient are still free to place, as computed by
            // UpdateUI.
            _quantityTextBlock = new TextBlock(TaptitudeGame.ZoomUIFont)
            {
                Margin = new Thickness(5f, 5f, 5f, 5f),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            _categoryNotifier = new NotificationSprite(Content)
            {
                Color = Theme.CircleColor,
                StrokeColor = Color.White,
                Position = new Vector2(480f, 600f)
            };

            _ingredientNotifier = new NotificationSprite(Content)
            {
                Color = Theme.SecondaryCircleColor,
                StrokeColor = Color.White,
                Position = new Vector2(480f, 650f)
            };
        }

        /// <summary>
        /// The score display is turned off after loading, although UpdateScore still copies the
        /// claimed craft points into Score.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = false;
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        /// <summary>
        /// Menu transitions are checked before the wheels and controls are updated, and none of it
        /// runs while a menu has the screen paused.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsComplete)
            {
                if (!IsPaused)
                {
                    // Loading is the state at start-up and after ResetGame, so this reopens the
                    // work bench after every submitted or cancelled craft.
                    if (State == CraftitudeState.Loading)
                    {
                        ShowWorkBenchMenu();
                    }
                    else if (State == CraftitudeState.RecipesMenu)
                    {
                        // A recipe set while in RecipesMenu comes from a "Craft Now" or pipeline
                        // button on the recipe pages. ShowCraftMenu changes State to CraftMenu and
                        // BuildCraftPage clears _recipe, so this opens the craft page once.
                        if (_recipe != null)
                        {
                            ShowCraftMenu();
                        }
                    }

                    // The wheels are updated before the controls, so the buttons and the count
                    // reflect a new selection in the same update.
                    UpdateSpinners(time);
                    UpdateUI(time);
                }
            }
            else
            {
                // Once the level is complete, a particle is spawned at a random spot every update
                // as a celebration effect.
                AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480f, 800f)), Theme.ParticleColor);
            }
        }

        /// <summary>
        /// Each wheel is updated only while it is attached. Its selected slice is read before and
        /// after Update, and a change onto a selectable slice triggers the matching handler.
        /// </summary>
        protected void UpdateSpinners(GameEngineTime time)
        {
            if (_categorySpinner != null && _categorySpinner.Parent != null)
            {
                PieSlice lastSelection = _categorySpinner.SelectedSlice;

                _categorySpinner.Update(time);

                PieSlice newSelection = _categorySpinner.SelectedSlice;

                // Saved on every update, so the category wheel's angle survives being torn down
                // and rebuilt.
                _spinnerRotations["categories"] = _categorySpinner.Rotation;

                // Only a change onto a selectable slice reacts; landing on a locked placeholder
                // leaves the ingredient wheel and notifier as they are.
                if (lastSelection != newSelection && newSelection != null && newSelection.IsSelectable)
                {
                    OnCategoryChanged();
                }
            }

            if (_ingredientSpinner != null && _ingredientSpinner.Parent != null)
            {
                PieSlice lastSelection = _ingredientSpinner.SelectedSlice;

                _ingredientSpinner.Update(time);

                PieSlice newSelection = _ingredientSpinner.SelectedSlice;

                if (_ingredientSpinner.SelectedSlice != null)
                {
                    // Rotation is remembered per category name (stored in the first child's Tag),
                    // so switching categories and coming back restores the wheel's position.
                    _spinnerRotations[_ingredientSpinner.SelectedSlice.Children[0].Tag as string] = _ingredientSpinner.Rotation; 
                }

                // The rotation above is saved before this check, so a wheel resting on a locked
                // slice still has its angle remembered.
                if (lastSelection != newSelection && newSelection != null && newSelection.IsSelectable)
                {
                    OnIngredientChanged();
                }
            }
        }

        /// <summary>
        /// Recomputes the controls from the wheels and the bench. The text and colour are reset
        /// first, so with no selectable ingredient the count is blank.
        /// </summary>
        void UpdateUI(GameEngineTime time)
        {
            // True only when the ingredient wheel is attached and rests on a selectable slice;
            // locked placeholders and a hidden wheel disable both "+" and Recipe.
            bool ingredient = _ingredientSpinner != null && _ingredientSpinner.Parent != null && _ingredientSpinner.SelectedSlice != null && _ingredientSpinner.SelectedSlice.IsSelectable;

            // At most three ingredients can be placed at once, and crafting needs at least two.
            _addIngredientButton.IsEnabled = ingredient && _craftSprites.Count < 3;
            _recipesButton.IsEnabled = ingredient;
            // The craft button depends only on the bench, so it stays usable after three
            // ingredients have sent the wheels away.
            _craftButton.IsEnabled = _craftSprites.Count > 1;

            _quantityTextBlock.Text = "";
            _quantityTextBlock.Color = Color.LightGreen;

            if (ingredient)
            {
                Upgrade ingredientUpgrade = _ingredientSpinner.SelectedSlice.Tag as Upgrade;
                // Inventory is looked up by level ID, the same key used when the craft page
                // consumes ingredients.
                UpgradeState state = ingredientUpgrade.GetUpgradeState(LevelDescriptor.ID);

                int count = state.Quantity;

                // The available count subtracts copies of this ingredient already placed on the
                // bench, so the "+" button cannot add more than the inventory holds.
                for (int i = 0; i < _craftSprites.Count; i++)
                {
                    FrameSprite sprite = _craftSprites[i];
                    Upgrade ingredient2Upgrade = sprite.Tag as Upgrade;

                    if (ingredient2Upgrade == ingredientUpgrade)
                    {
                        count--;
                    }
                }

                // For example, with 2 in stock and one copy already placed, count is 1; placing
                // another makes it 0, so the text turns red and "+" is disabled.
                _quantityTextBlock.Text = "x " + LevelManager.CountConverter(Math.Max(0, count));

                if (count < 1)
                {
                    _quantityTextBlock.Color = Color.Red;
                    _addIngredientButton.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Score reflects only craft points claimed from finished slots since this screen was
        /// created.
        /// </summary>
        public override void UpdateScore()
        {
            Score = _score;
        }

        /// <summary>
        /// Plays a sound, swaps the ingredient wheel for the new category through a sequence, and
        /// shows the category name held in the selected slice's first child Tag.
        /// </summary>
        void OnCategoryChanged()
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\pop2", SoundEffectPlayFlags.None);
            ExecuteSequence(ShowIngredientSpinner());
            _categoryNotifier.SetText(_categorySpinner.SelectedSlice.Children[0].Tag as string, 0.75f, ClockManager);              
        }

        /// <summary>
        /// The selected slice's Tag is the ingredient Upgrade set in BuildIngredientSpinner.
        /// </summary>
        void OnIngredientChanged()
        {

            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\pop2", SoundEffectPlayFlags.None);
            _ingredientNotifier.SetText((_ingredientSpinner.SelectedSlice.Tag as Upgrade).DisplayName, 0.75f, ClockManager);
        }

        /// <summary>
        /// A touch is claimed even when it hits nothing, so later touches are ignored until it
        /// ends. The category wheel is tested before the ingredient wheel, and each is tested by
        /// distance from its centre.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // Only one touch is tracked at a time. A spinner within its radius plus 15 px takes
            // the touch first; otherwise tapping a placed ingredient removes it.
            if (!IsPaused && !IsComplete && _touchID == -1)
            {
                _touchID = id;

                if (_categorySpinner != null)
                {
                    Vector2 delta = position - _categorySpinner.Position;

                    // For the 300 radius, a touch up to 315 from the wheel's centre goes to the
                    // wheel.
                    if (delta.Length() <= _categorySpinner.Radius + 15f)
                    {
                        _categorySpinner.OnTouchBegin(id, position);
                        _lastHitSprite = _categorySpinner;
                        return;
                    }
                }

                if (_ingredientSpinner != null)
                {
                    Vector2 delta = position - _ingredientSpinner.Position;

                    if (delta.Length() <= _ingredientSpinner.Radius + 15f)
                    {
                        _ingredientSpinner.OnTouchBegin(id, position);
                        _lastHitSprite = _ingredientSpinner;
                        return;
                    }
                }


                // Any sprite under the point is recorded, but it is acted on here only when it is
                // one of the placed ingredients.
                _lastHitSprite = GameplayLayer.SpriteManager.Root.HitTestPoint(position);

                FrameSprite removeSprite = null;

                foreach (var sprite in _craftSprites)
                {
                    if (sprite == _lastHitSprite)
                    {
                        removeSprite = sprite;
                        break;
                    }
                }

                if (removeSprite != null)
                {
                    TryRemoveIngredient(removeSprite);
                }
            }
        }

        /// <summary>
        /// Id of the single tracked touch, or -1 when none. EndCraftInteraction also resets it
        /// whenever the wheels are torn down for a menu.
        /// </summary>
        int _touchID = -1;

        /// <summary>
        /// Drags are forwarded only for the tracked touch and only to the wheel that took its
        /// start.
        /// </summary>
        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete && id == _touchID)
            {
                if (_lastHitSprite == _categorySpinner && _categorySpinner != null)
                {
                    _categorySpinner.OnTouchMove(id, position);
                    return;
                }
                else if (_lastHitSprite == _ingredientSpinner && _ingredientSpinner != null)
                {
                    _ingredientSpinner.OnTouchMove(id, position);
                    return;
                }
            }
        }

        /// <summary>
        /// Frees tracking for a new touch. _lastHitSprite is kept, so OnFlick can still reach the
        /// wheel that was dragged.
        /// </summary>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (_touchID == id)
            {
                _lastTouchId = _touchID;
                _touchID = -1;
            }
        }

        /// <summary>
        /// Flicks carry no touch id, so the target wheel is chosen by _lastHitSprite alone and
        /// receives the flick's delta.
        /// </summary>
        protected override void OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            base.OnFlick(position, delta, timeStamp);

            if (!IsPaused && !IsComplete)
            {
                if (_lastHitSprite == _categorySpinner && _categorySpinner != null)
                {
                    _categorySpinner.OnFlick(delta);
                    return;
                }
                else if (_lastHitSprite == _ingredientSpinner && _ingredientSpinner != null)
                {
                    _ingredientSpinner.OnFlick(delta);
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the recipe browser for the selected ingredient, which lists the recipes that
        /// produce it rather than the ones that use it.
        /// </summary>
        private void TryShowRecipes()
        {
            if (_ingredientSpinner != null && _ingredientSpinner.SelectedSlice != null && _ingredientSpinner.SelectedSlice.IsSelectable)
            {
                Upgrade upgrade = _ingredientSpinner.SelectedSlice.Tag as Upgrade;
                ShowRecipesMenu(upgrade);
            }
        }

        /// <summary>
        /// Places a copy of the selected ingredient on the bench. Selectability and the stock limit
        /// are not checked here; UpdateUI decides when the "+" button is enabled.
        /// </summary>
        private void TryAddIngredient()
        {
            if (_ingredientSpinner != null && _ingredientSpinner.SelectedSlice != null)
            {
                // The Upgrade comes from the slice Tag set in BuildIngredientSpinner.
                Upgrade ingredientUpgrade = _ingredientSpinner.SelectedSlice.Tag as Upgrade;

                FrameSprite sprite = new FrameSprite(new Frame(Content.Load<Texture2D>(ingredientUpgrade.IconPath)))
                {
                    // The sprite starts at the ingredient icon's position on the wheel, so
                    // ArrangeCraftSprites animates it from the wheel to its bench slot.
                    Position = _ingredientSpinner.SelectedSlice.Children[0].GetRootPosition(),
                    Scale = new Vector2(1.5f),
                    Tag = ingredientUpgrade
                };

                // The sprite is added to both the layer and the list before arranging, so it
                // receives a slot in the new layout.
                GameplayLayer.SpriteManager.Root.Children.Add(sprite);
                _craftSprites.Add(sprite);
                ArrangeCraftSprites();

                // The wheels slide away once three ingredients are placed. TryRemoveIngredient
                // brings the category wheel back when the count drops from three or more to below
                // three.
                if (_craftSprites.Count >= 3)
                {
                    if (_categorySpinner != null)
                    {
                        ExecuteSequence(HideSpinnerLeft(_categorySpinner));
                    }

                    if (_ingredientSpinner != null)
                    {
                        ExecuteSequence(HideSpinnerRight(_ingredientSpinner));
                    }
                }
            }
        }

        /// <summary>
        /// Removes a tapped ingredient and closes the gap by re-centring the rest.
        /// </summary>
        private void TryRemoveIngredient(FrameSprite removeSprite)
        {
            int initialCount = _craftSprites.Count;

            GameplayLayer.SpriteManager.Root.Children.Remove(removeSprite);
            _craftSprites.Remove(removeSprite);

            ArrangeCraftSprites();

            // For example, going from 3 to 2 brings the wheel back, while going from 2 to 1 does
            // not, since the wheel was never sent away.
            if (_craftSprites.Count < 3 && initialCount >= 3)
            {
                ShowCategorySpinner();
            }
        }

        /// <summary>
        /// Looks up a recipe from the placed ingredients in placement order and opens the craft
        /// page; a null result from GetRecipe leads to the failure page.
        /// </summary>
        private void TryCraft()
        {
            List<Upgrade> ingredients = new List<Upgrade>();

            foreach (FrameSprite sprite in _craftSprites)
            {
                Upgrade upgrade = sprite.Tag as Upgrade;

                ingredients.Add(upgrade);
            }

            var recipeBook = ServiceCache<CraftingService>.Get(TaptitudeGame).RecipeBook;
            _recipe = recipeBook.GetRecipe(ingredients);

            ShowCraftMenu();
        }

        /// <summary>
        /// Returns to Loading so the next unpaused update reopens the work bench, and clears the
        /// slot and the pending craft settings.
        /// </summary>
        private void ResetGame()
        {
            State = CraftitudeState.Loading;
            _slot = null;
            _recipe = null;
            _recipeQuantity = 1;
            _doPipeline = false;
        }

        #region Spinner Stuff

        /// <summary>
        /// Detaches the placed ingredients from the bench while the wheels are torn down to show a
        /// menu.
        /// </summary>
        private void ClearCraftSprites()
        {
            // A copy of the placed ingredients is kept so that BeginCraftInteraction can restore
            // them when the player returns from a menu.
            _oldCraftSprites = new List<FrameSprite>(_craftSprites);

            // Walks backwards so removing entries does not shift the ones still to visit.
            for (int i = _craftSprites.Count - 1; i >= 0; i--)
            {
                GameplayLayer.SpriteManager.Root.Children.Remove(_craftSprites[i]);
                _craftSprites.Remove(_craftSprites[i]);
            }
        }

        /// <summary>
        /// Animates every placed sprite from where it is now to its slot in a centred row. With two
        /// sprites the slots are at x = 185.5 and 294.5; with one it is 240.
        /// </summary>
        private void ArrangeCraftSprites()
        {
            // Movements still in flight are stopped first, so an older animation cannot keep
            // pulling a sprite toward its previous slot.
            foreach (Vector2FromToAnimation anim in _craftSpriteAnimations)
            {
                anim.Stop();
            }

            _craftSpriteAnimations.Clear();

            float border = 45f;
            float width = 64f;
            // The sprites are centred on _midPosition, spaced 109 px apart (64 width + 45 border).
            // For example, three sprites sit at x = 131, 240 and 349.
            float drawx = _midPosition.X - (width + border) * ((_craftSprites.Count - 1) / 2f);

            foreach (FrameSprite sprite in _craftSprites)
            {
                // Copied so each Apply closure moves its own sprite.
                FrameSprite localSprite = sprite;

                Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager)
                {
                    From = localSprite.Position,
                    To = new Vector2(drawx, _midPosition.Y),
                    Duration = 0.75f,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = (v) =>
                    {
                        localSprite.Position = v;
                    }
                };

                anim.Start();

                _craftSpriteAnimations.Add(anim);

                drawx += width + border;
            }
        }

        /// <summary>
        /// Returns from a menu to the wheels: attaches the controls, restores the ingredients saved
        /// by ClearCraftSprites and slides the category wheel in when fewer than three are placed.
        /// The controls are added without a Parent check, so EndCraftInteraction must have detached
        /// them first.
        /// </summary>
        private void BeginCraftInteraction()
        {
            State = CraftitudeState.SpinnerScreen;

            // The notifiers go on UILayer's sprite tree, and the buttons and text go on its layout
            // tree.
            UILayer.SpriteManager.Root.Children.Add(_categoryNotifier);
            UILayer.SpriteManager.Root.Children.Add(_ingredientNotifier);

            UILayer.LayoutManager.RootElement.Children.Add(_addIngredientButton);
            UILayer.LayoutManager.RootElement.Children.Add(_recipesButton);
            UILayer.LayoutManager.RootElement.Children.Add(_craftButton);
            UILayer.LayoutManager.RootElement.Children.Add(_quantityTextBlock);

            //This forces a re-layout of the UI.
            _craftButton.IsEnabled = !_craftButton.IsEnabled;
            _craftButton.IsEnabled = !_craftButton.IsEnabled;

            _recipesButton.IsEnabled = !_recipesButton.IsEnabled;
            _recipesButton.IsEnabled = !_recipesButton.IsEnabled;

            _addIngredientButton.IsEnabled = !_addIngredientButton.IsEnabled;
            _addIngredientButton.IsEnabled = !_addIngredientButton.IsEnabled;

            // Restored sprites keep their last positions, and ArrangeCraftSprites then animates
            // them into their slots.
            foreach (FrameSprite sprite in _oldCraftSprites)
            {
                GameplayLayer.SpriteManager.Root.Children.Add(sprite);
                _craftSprites.Add(sprite);
            }

            ArrangeCraftSprites();

            // With three ingredients restored the wheels stay away, matching the state
            // TryAddIngredient left them in.
            if (_craftSprites.Count < 3)
            {
                ShowCategorySpinner();
            }
        }

        /// <summary>
        /// Tears down everything BeginCraftInteraction attached and detaches both wheels, leaving
        /// the rotation memory intact. Each Show*Menu method calls it before pausing the screen.
        /// </summary>
        private void EndCraftInteraction()
        {
            _touchID = -1;

            // The placed sprites are snapshotted here, which is what lets a menu return to the
            // same bench.
            ClearCraftSprites();

            // Each notifier is removed from whatever parent holds it, cast to TreeNode<Sprite>.
            if (_ingredientNotifier.Parent != null)
                ((_ingredientNotifier.Parent as TreeNode<Sprite>).Children).Remove(_ingredientNotifier);

            if (_categoryNotifier.Parent != null)
                ((_categoryNotifier.Parent as TreeNode<Sprite>).Children).Remove(_categoryNotifier);

            if (_addIngredientButton.Parent != null)
                (UILayer.LayoutManager.RootElement.Children).Remove(_addIngredientButton);

            if (_recipesButton.Parent != null)
                (UILayer.LayoutManager.RootElement.Children).Remove(_recipesButton);

            if (_craftButton.Parent != null)
                (UILayer.LayoutManager.RootElement.Children).Remove(_craftButton);

            if (_quantityTextBlock.Parent != null)
                (UILayer.LayoutManager.RootElement.Children).Remove(_quantityTextBlock);

            // An attached wheel's field is cleared so later null checks treat it as gone; a wheel
            // that already slid off and was detached keeps its field.
            if (_categorySpinner != null && _categorySpinner.Parent != null)
            {
                (_categorySpinner.Parent as TreeNode<Sprite>).Children.Remove(_categorySpinner);
                _categorySpinner = null;
            }

            if (_ingredientSpinner != null && _ingredientSpinner.Parent != null)
            {
                (_ingredientSpinner.Parent as TreeNode<Sprite>).Children.Remove(_ingredientSpinner);
                _ingredientSpinner = null;
            }
        }

        /// <summary>
        /// Rebuilds the category wheel, which also tops up fundamental ingredients, and slides it
        /// in from the left.
        /// </summary>
        private void ShowCategorySpinner()
        {
            BuildCategorySpinner();

            if (_categorySpinner != null)
            {
                ExecuteSequence(ShowSpinnerLeft(_categorySpinner));
            }
        }

        /// <summary>
        /// As an iterator, none of this runs until ExecuteSequence steps through it. The new wheel
        /// is built from the category selected at the moment the old wheel finishes leaving.
        /// </summary>
        private IEnumerable<IOperation> ShowIngredientSpinner()
        {
            if (_ingredientSpinner != null)
            {
                // The existing ingredient wheel finishes sliding out before the new one is built.
                // The sequence resumes after SubSequence, so a later category change may already
                // have removed or replaced it, and its parent is checked again.
                yield return BasicOps.SubSequence(HideSpinnerRight(_ingredientSpinner));

                if (_ingredientSpinner != null && _ingredientSpinner.Parent != null)
                {
                    (_ingredientSpinner.Parent as TreeNode<Sprite>).Children.Remove(_ingredientSpinner);
                }
            }

            // Without a category wheel or a selection, no ingredient wheel is shown.
            if (_categorySpinner != null && _categorySpinner.SelectedSlice != null)
            {
                BuildIngredientSpinner();

                yield return BasicOps.SubSequence(ShowSpinnerRight(_ingredientSpinner));
            }
        }

        /// <summary>
        /// Builds the category wheel from the recipe book's ingredient categories: one equal slice
        /// per category, each slice Tag holding the category's ingredient list and its icon's Tag
        /// holding the category name. For example, 4 categories give slices of 0.25 each.
        /// </summary>
        private void BuildCategorySpinner()
        {
            if (_categorySpinner != null && _categorySpinner.Parent != null)
            {
                (_categorySpinner.Parent as TreeNode<Sprite>).Children.Remove(_categorySpinner);
            }

            // On its first build the category wheel starts at angle 0, matching its SelectedAngle
            // of 0.
            if (!_spinnerRotations.ContainsKey("categories"))
            {
                _spinnerRotations["categories"] = 0;
            }

            float radius = 300f;

            _categorySpinner = new SpinnerSprite(this)
            {
                Radius = radius,
                SelectedAngle = 0f,
                SpinType = SpinnerSprite.SpinnerType.Right,
                Rotation = _spinnerRotations["categories"]
            };

            CraftingService craftingService = ServiceCache<CraftingService>.Get(TaptitudeGame);
            // Used as the slice fraction below; with no categories the loop does not run and the
            // wheel has no slices.
            int categoryCount = craftingService.RecipeBook.IngredientCategories.Keys.Count;

            int offset = 0;

            foreach (KeyValuePair<string, List<Upgrade>> kv in craftingService.RecipeBook.IngredientCategories)
            {
                PieSlice pieSlice = new PieSlice(1f / categoryCount)
                {
                    Color = Color.Black,
                    SelectedColor = Color.Gray,
                    StrokeColor = Theme.CircleColor,
                    StrokeThickness = 2f,
                    Tag = kv.Value
                };

                // The icon name is the category name with spaces removed and lower-cased, so a
                // category called "Raw Metals" loads the icon "rawmetals" from the Craftitude
                // images folder.
                string iconPath = "Images\\Craftitude\\" + kv.Key.Replace(" ", "").ToLower();

                // The name is inverted: "visible" stays true only when no ingredient in the
                // category is unlocked for crafting. Such a category shows a placeholder icon and
                // cannot be selected.
                bool visible = true;

                for (int i = 0; i < kv.Value.Count; i++)
                {
                    Upgrade u = kv.Value[i];

                    if (u.IsUnlockedForCrafting)
                    {
                        visible = false;

                        // Fundamental ingredients (ones no recipe produces) are topped up to 100,
                        // or 500 with MasterWorkBench, every time the category wheel is built.
                        // They are never reduced when above that amount. For example, a stock of
                        // 30 is awarded 70.
                        if (u.RecipesThatProduceThis == null || u.RecipesThatProduceThis.Count == 0)
                        {
                            UpgradeState state = u.GetUpgradeState(LevelDescriptor.ID);

                            int awardQuantity = EnabledUpgrades.ContainsKey("MasterWorkBench") ? 500 : 100;

                            if (state.Quantity < awardQuantity)
                            {
                                u.TryAward(awardQuantity - state.Quantity);
                            }
                        }
                    }
                }

                if (visible)
                {
                    iconPath = "Icons\\howtoplay";
                    pieSlice.IsSelectable = false;
                    pieSlice.SelectedColor = pieSlice.Color;
                }

                // The icon sits 64 in from the rim along the slice's local x axis, at 236 for the
                // 300 radius.
                FrameSprite sprite = new FrameSprite(new Frame(Content.Load<Texture2D>(iconPath)))
                {
                    Scale = new Vector2(1.5f),
                    Position = new Vector2(radius - 64f, 0f),
                };

                pieSlice.Children.Add(sprite);

                pieSlice.Children[0].Tag = kv.Key;

                // Selectable categories are inserted at the front in their original order; locked
                // ones are appended after them.
                if (visible)
                {
                    _categorySpinner.AddSlice(pieSlice);
                }
                else
                {
                    // For example, categories A (locked), B, C (locked) and D end up in the order
                    // B, D, A, C.
                    _categorySpinner.InsertSlice(offset++, pieSlice);
                }
            }
        }

        /// <summary>
        /// Builds the ingredient wheel for the category wheel's current selection, which the caller
        /// must have checked is non-null. Each slice's Tag is its ingredient Upgrade.
        /// </summary>
        private void BuildIngredientSpinner()
        {
            List<Upgrade> ingredients = _categorySpinner.SelectedSlice.Tag as List<Upgrade>;
            string categoryName = _categorySpinner.SelectedSlice.Children[0].Tag as string;

            if (!_spinnerRotations.ContainsKey(categoryName))
            {
                // A first visit to a category starts at Pi, matching the ingredient wheel's
                // SelectedAngle of Pi, since that wheel sits on the right and is read from its
                // left edge.
                _spinnerRotations[categoryName] = MathHelper.Pi;
            }

            float radius = 300f;

            _ingredientSpinner = new SpinnerSprite(this)
            {
                Radius = radius,
                SelectedAngle = MathHelper.Pi,
                SpinType = SpinnerSprite.SpinnerType.Left,
                Rotation = _spinnerRotations[categoryName]
            };

            int offset = 0;

            foreach (Upgrade ingredient in ingredients)
            {
                // Slices share the circle equally, so a category with 5 ingredients gives slices
                // of 0.2 each.
                PieSlice pieSlice = new PieSlice(1f / ingredients.Count)
                {
                    Color = Color.Black,
                    SelectedColor = Color.Gray,
                    StrokeColor = Theme.SecondaryCircleColor,
                    StrokeThickness = 2f,
                    Tag = ingredient
                };

                string visiblePath = ingredient.IconPath;

                if (!ingredient.IsUnlockedForCrafting)
                {
                    visiblePath = "Icons\\howtoplay";
                    pieSlice.IsSelectable = false;
                    pieSlice.SelectedColor = pieSlice.Color;
                }

                // Icons are turned by Pi, the same angle as this wheel's SelectedAngle.
                FrameSprite sprite = new FrameSprite(new Frame(Content.Load<Texture2D>(visiblePath)))
                {
                    Scale = new Vector2(1.5f),
                    Position = new Vector2(radius - 64f, 0f),
                    Rotation = MathHelper.Pi
                };

                pieSlice.Children.Add(sprite);

                // Every slice carries the same category name, so whichever slice is selected gives
                // UpdateSpinners the rotation key.
                pieSlice.Children[0].Tag = categoryName;

                // Unlocked ingredients are inserted at the front in their original order, and
                // locked placeholders go to the end, just as for categories.
                if (!ingredient.IsUnlockedForCrafting)
                {
                    _ingredientSpinner.AddSlice(pieSlice);
                }
                else
                {
                    _ingredientSpinner.InsertSlice(offset++, pieSlice);
                }
            }
        }

        /// <summary>
        /// With the 300 radius the wheel's centre starts at x = -350 and ends at x = -180, so its
        /// rim reaches x = 120.
        /// </summary>
        private IEnumerable<IOperation> ShowSpinnerLeft(SpinnerSprite spinner)
        {
            // The spinner starts just off-screen left and slides 170 px right, leaving only part
            // of the 300 px wheel visible.
            spinner.Position = new Vector2(-spinner.Radius - 50f, 450f);

            // The wheel is attached only when it is detached, so showing a wheel still on the
            // layer does not add it twice.
            if (spinner.Parent == null)
            {
                GameplayLayer.SpriteManager.Root.Children.Add(spinner);
            }

            Action<Vector2> apply = (v) =>
            {
                spinner.Position = v;
            };

            Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager)
            {
                From = spinner.Position,
                To = spinner.Position + new Vector2(170f, 0f),
                Duration = 0.5,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = apply
            };

            yield return BasicOps.RunClock(anim);
        }

        /// <summary>
        /// Mirror of ShowSpinnerLeft: with the 300 radius the centre starts at x = 830 and ends at
        /// 660, so the rim reaches x = 360.
        /// </summary>
        private IEnumerable<IOperation> ShowSpinnerRight(SpinnerSprite spinner)
        {
            spinner.Position = new Vector2(480f + spinner.Radius + 50f, 450f);

            if (spinner.Parent == null)
            {
                GameplayLayer.SpriteManager.Root.Children.Add(spinner);
            }

            Action<Vector2> apply = (v) =>
            {
                spinner.Position = v;
            };

            Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager)
            {
                From = spinner.Position,
                To = spinner.Position - new Vector2(170f, 0f),
                Duration = 0.5,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = apply
            };

            yield return BasicOps.RunClock(anim);
        }

        /// <summary>
        /// Slides the wheel to x = -350 and y = 430, 20 above where it was shown, then detaches it
        /// once the sequence resumes. The Parent check covers a wheel that EndCraftInteraction
        /// already detached during the slide.
        /// </summary>
        private IEnumerable<IOperation> HideSpinnerLeft(SpinnerSprite spinner)
        {
            Action<Vector2> apply = (v) =>
            {
                spinner.Position = v;
            };

            Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager)
            {
                From = spinner.Position,
                To = new Vector2(-spinner.Radius - 50f, 430f),
                Duration = 0.5,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = apply
            };

            yield return BasicOps.RunClock(anim);

            if (spinner.Parent != null)
            {
                (spinner.Parent as TreeNode<Sprite>).Children.Remove(spinner);
            }
        }

        /// <summary>
        /// Mirror of HideSpinnerLeft toward x = 830 for the 300 radius, detaching the wheel at the
        /// end.
        /// </summary>
        private IEnumerable<IOperation> HideSpinnerRight(SpinnerSprite spinner)
        {
            Action<Vector2> apply = (v) =>
            {
                spinner.Position = v;
            };

            Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager)
            {
                From = spinner.Position,
                To = new Vector2(480f + spinner.Radius + 50f, 430f),
                Duration = 0.5,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = apply
            };

            yield return BasicOps.RunClock(anim);

            if (spinner.Parent != null)
            {
                (spinner.Parent as TreeNode<Sprite>).Children.Remove(spinner);
            }
        }

        #endregion

        /// <summary>
        /// The standard pause menu is replaced by the work bench, which also handles leaving the
        /// level when no slot is chosen.
        /// </summary>
        protected override void ShowPauseMenu(bool fUpgradePage)
        {
            ShowWorkBenchMenu();
        }

        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            base.OnZoomUIExit(sender, e);

            // What happens after a menu closes depends on the state that opened it, and on which
            // of _slot and _recipe the buttons filled in before closing.
            if (State == CraftitudeState.WorkBenchMenu)
            {
                if (_slot == null)
                {
                    OnExitRequested(new ExitRequestEventArgs(ExitRequestType.MainMenu));
                }
                else
                {
                    BeginCraftInteraction();
                }
            }
            else if (State == CraftitudeState.CraftCanceled)
            {
                // A cancelled slot goes through ResetGame, so the work bench page is built again
                // on the next unpaused update.
                ResetGame();
            }
            else if (State == CraftitudeState.CraftMenu)
            {
                // The craft is submitted only when both a slot and a recipe were chosen. If the
                // fail page was shown or Cancel was pressed, the player goes back to the wheels
                // with the same slot.
                if (_recipe != null && _slot != null)
                {
                    var workBench = ServiceCache<CraftingService>.Get(TaptitudeGame).WorkBench;
                    // The slot, the slider quantity and the pipeline flag chosen on the craft page
                    // are handed to the work bench here.
                    workBench.TryCraft(_slot, _recipe, _recipeQuantity, _doPipeline);

                    // Resetting leads back through ShowWorkBenchMenu, whose EndCraftInteraction
                    // overwrites the snapshot with the now empty bench, so the next craft starts
                    // with no ingredients placed.
                    ResetGame();
                }
                else
                {
                    // The pending craft settings are cleared but _slot is kept, so the wheels
                    // return for the same slot with the previously placed ingredients.
                    _recipe = null;
                    _recipeQuantity = 1;
                    _doPipeline = false;

                    BeginCraftInteraction();
                }
            }
            else if (State == CraftitudeState.RecipesMenu)
            {
                // When the recipes page closes through "Craft Now", _recipe is set and OnUpdate
                // opens the craft page instead of returning to the wheels.
                if (_recipe == null)
                {
                    BeginCraftInteraction();
                }
            }
        }

        #region Workbench Menu

        /// <summary>
        /// Opens the work bench page with the screen paused; _slot is cleared so that only a slot
        /// button can set it.
        /// </summary>
        private void ShowWorkBenchMenu()
        {
            State = CraftitudeState.WorkBenchMenu;

            EndCraftInteraction();

            _slot = null;

            IsPaused = true;
            OnPaused();

            BeginShowZoomUI();
            Page workBenchPage = BuildWorkBenchPage(this.OverlayLayer);
            this.ZoomUI.PushPage(workBenchPage);
            FinishShowZoomUI();
        }

        /// <summary>
        /// Opens the craft page for the pending _recipe. EndCraftInteraction runs first so the
        /// placed ingredients are snapshotted and can return if the page is cancelled.
        /// </summary>
        private void ShowCraftMenu()
        {
            State = CraftitudeState.CraftMenu;

            EndCraftInteraction();

            IsPaused = true;
            OnPaused();

            BeginShowZoomUI();
            Page craftPage = BuildCraftPage(this.OverlayLayer);
            this.ZoomUI.PushPage(craftPage);
            FinishShowZoomUI();
        }

        /// <summary>
        /// Opens the recipe browser for one ingredient, with the same teardown and pause steps as
        /// the other menus.
        /// </summary>
        private void ShowRecipesMenu(Upgrade output)
        {
            State = CraftitudeState.RecipesMenu;

            EndCraftInteraction();

            IsPaused = true;
            OnPaused();

            BeginShowZoomUI();
            Page recipesPage = BuildRecipesPage(this.OverlayLayer, output);
            this.ZoomUI.PushPage(recipesPage);
            FinishShowZoomUI();
        }

        /// <summary>
        /// Builds the recipe browser page for an ingredient: its stock and description, then a list
        /// of unlocked producing recipes, the single recipe's ingredients inline, or a message when
        /// none can be shown. ForceRecipeUnlock lists locked recipes too.
        /// </summary>
        private Page BuildRecipesPage(ScreenLayer layer, Upgrade output)
        {
            Page page = new Page(layer, output.DisplayName);

            Group outputStatusGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
            UpgradeState state = output.GetUpgradeState(LevelDescriptor.ID);
            SuperSubpageButton outputButton = TaptitudeGame.ZoomUiBuilder.BuildIngredientButton(layer, output, state.Quantity);
            outputButton.HideArrow = true;
            outputStatusGroup.AddItem(outputButton);
            var description = TaptitudeGame.ZoomUiBuilder.BuildUpgradeDescription(layer, output);
            outputStatusGroup.AddItem(description);
            page.AddGroup(outputStatusGroup);

            // A deferred query, evaluated again by Count, by the foreach and by First.
            var recipes = output.RecipesThatProduceThis.Where(r => r.Unlocked || TaptitudeGame.ForceRecipeUnlock);
            int recipeCount = recipes.Count();

            if (recipeCount > 1)
            {
                Group moreInfoGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                moreInfoGroup.Text = "Recipes";

                foreach (Recipe r in recipes)
                {
                    // Copied for the press handler so each button opens its own recipe.
                    Recipe recipe = r;
                    var recipeButton = TaptitudeGame.ZoomUiBuilder.BuildRecipeButton(layer, recipe);
                    recipeButton.Text = "";
                    recipeButton.HideArrow = false;
                    // The detail page is built when the button is pressed rather than up front.
                    recipeButton.Pressed += (s, e) =>
                    {
                        recipeButton.SubPage = BuildRecipePage(layer, recipe);
                    };
                    moreInfoGroup.AddItem(recipeButton);
                }

                page.AddGroup(moreInfoGroup);
            }
            else if (recipeCount == 1)
            {
                BuildRecipeIngredientsPartial(layer, page, recipes.First());
            }
            else if (recipeCount <= 0)
            {
                Group group = new Group(layer, TaptitudeGame.ZoomUIFont);

                // Locked recipes and an uncraftable ingredient get different messages; the second
                // describes the top-up done in BuildCategorySpinner.
                if (output.RecipesThatProduceThis.Count > 0)
                {
                    group.AddItem(TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "No Recipes Unlocked" }));
                }
                else
                {
                    group.AddItem(TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "This is a fundamental ingredient and it cannot be crafted.",
                                                                                      "You are given up to 100 each time you start Craftitude (or 500 with Master Work Bench upgrade)." }));
                }

                page.AddGroup(group);
            }

            return page;
        }

        /// <summary>
        /// Builds a detail page for one recipe: its preview button, then the same ingredient list
        /// and craft options as the single-recipe browser.
        /// </summary>
        private Page BuildRecipePage(ScreenLayer layer, Recipe recipe)
        {
            Page page = new Page(layer, "Recipe");

            Group previewGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
            var subButton = TaptitudeGame.ZoomUiBuilder.BuildRecipeButton(layer, recipe);
            previewGroup.AddItem(subButton);
            page.AddGroup(previewGroup);

            BuildRecipeIngredientsPartial(layer, page, recipe);

            return page;
        }

        /// <summary>
        /// Adds the ingredient requirements and craft actions for one recipe to a page. Both
        /// actions set _recipe and close the ZoomUI; in RecipesMenu that leaves _recipe set, and
        /// OnUpdate opens the craft page. This holds on nested pages too, so the recipe used is the
        /// one on the page where the button was pressed.
        /// </summary>
        private void BuildRecipeIngredientsPartial(ScreenLayer layer, Page page, Recipe recipe)
        {
            Group ingredientGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            // Craft Now carries the level's icon and is removed again further down when inventory
            // cannot cover one craft.
            SuperSubpageButton craftButton = new SuperSubpageButton(layer, "Craft Now", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + LevelDescriptor.ID)),
                HideArrow = true
            };

            craftButton.Pressed += (s, e) =>
            {
                _recipe = recipe;
                page.ZoomUI.Close();
            };

            ingredientGroup.AddItem(craftButton);

            // Counts how many times each input appears, so inputs [A, A, B] give A = 2 and B = 1.
            Dictionary<Upgrade, int> ingredientQuantities = new Dictionary<Upgrade, int>();

            foreach (Upgrade u in recipe.Inputs)
            {
                if (!ingredientQuantities.ContainsKey(u))
                {
                    ingredientQuantities[u] = 1;
                }
                else
                {
                    ingredientQuantities[u]++;
                }
            }

            bool fullyCraftable = true;

            foreach (Upgrade u in ingredientQuantities.Keys)
            {
                Upgrade ingredient = u;

                var ingredientButton = TaptitudeGame.ZoomUiBuilder.BuildIngredientButton(layer, ingredient, ingredientQuantities[ingredient]);
                ingredientButton.SetValue1("Requires:  " + LevelManager.CountConverter(ingredientQuantities[ingredient]));

                UpgradeState state = ingredient.GetUpgradeState(LevelDescriptor.ID);
                // For example, needing 2 with 1 in stock leaves needed = 1, which marks the
                // ingredient with a cross. Only a single craft is checked here.
                int needed = ingredientQuantities[ingredient] - state.Quantity;

                if (needed > 0)
                {
                    ingredientButton.AddStatus(new Frame(Content.Load<Texture2D>("Icons\\x")));
                    fullyCraftable = false;
                }
                else
                {
                    ingredientButton.AddStatus(new Frame(Content.Load<Texture2D>("Icons\\check")));
                }

                ingredientButton.SetValue2("Inventory:  " + LevelManager.CountConverter(state.Quantity));

                // Tapping an ingredient opens its own recipe browser, so the player can follow a
                // chain down to fundamental ingredients.
                ingredientButton.Pressed += (s, e) =>
                {
                    ingredientButton.SubPage = BuildRecipesPage(layer, ingredient);
                };

                ingredientGroup.AddItem(ingredientButton);
            }

            page.AddGroup(ingredientGroup);

            // "Craft Now" is added first and then removed when any ingredient is short, so it
            // appears only when one craft can be fully paid from inventory.
            if (!fullyCraftable)
            {
                ingredientGroup.RemoveItem(craftButton);
            }

            // Pipeline options depend on the recipe's pipeline being unlocked, which the work
            // bench page does when a craft of that recipe is claimed.
            if (recipe.PipelineUnlocked || TaptitudeGame.ForceRecipeUnlock)
            {
                bool craftCase = false;

                // The pipeline is offered only when at least one input can itself be crafted;
                // otherwise a pipeline would equal an ordinary craft.
                foreach (var ingredient in recipe.Inputs)
                {
                    if (ingredient.RecipesThatProduceThis != null && ingredient.RecipesThatProduceThis.Count > 0)
                    {
                        craftCase = true;
                        break;
                    }
                }

                if (craftCase)
                {
                    Group pipelineGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                    // Pipeline price for a single craft, at least 1 coin unless recipes are
                    // force-unlocked. Without enough coins the button is shown but has no press
                    // handler.
                    int price = TaptitudeGame.ForceRecipeUnlock ? 0 : Math.Max(1, recipe.Output.SellValue * recipe.OutputQuantity);
                    bool enoughCoins = inventory.GetCoinCount() >= price;
                    UpgradeStoreZoomUIButton pipelineButton = new UpgradeStoreZoomUIButton(layer, "Craft Pipeline Now", price, true, TaptitudeGame.ZoomUiBuilder.CoinIcon, TaptitudeGame.ZoomUIFont)
                    {
                        Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Images\\Craftitude\\pipeline")),
                        HideArrow = true
                    };

                    if (enoughCoins)
                    {
                        pipelineButton.Pressed += (s, e) =>
                        {
                            _doPipeline = true;
                            _recipe = recipe;
                            page.ZoomUI.Close();
                        };
                    }

                    pipelineGroup.AddItem(pipelineButton);

                    var description = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] {
                        "Since you have crafted this before, you can spend coins to start a Pipeline for this recipe.",
                        "A Pipeline crafts the recipe using the total CP cost of crafting every ingredient involved from scratch."
                    });

                    pipelineGroup.AddItem(description);
                    page.AddGroup(pipelineGroup);
                }
            }
        }

        /// <summary>
        /// Builds the craft page: a failure message when no recipe matched, or the recipe with its
        /// output, a quantity slider, a pipeline cost for pipelines, and Craft and Cancel buttons.
        /// </summary>
        private Page BuildCraftPage(ScreenLayer layer)
        {
            Page page = new Page(layer, "Craftitude");

            Group recipeGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
            Group craftGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            // The pending recipe is taken and cleared here, so the recipes-menu branch in OnUpdate
            // does not reopen this page every frame. The Craft button puts it back into _recipe
            // for OnZoomUIExit to submit.
            Recipe recipe = _recipe;
            _recipe = null;

            if (recipe == null)
            {
                //We weren't given a recipe, lets show something funny.
                int failMessage = MathUtil.RandomInt(0, 6);

                string message;

                switch (failMessage)
                {
                    case 0:
                        message = "Nope";
                        break;
                    case 1:
                        message = "Not a recipe...";
                        break;
                    case 2:
                        message = "That's not a thing!";
                        break;
                    case 3:
                        message = "Nope";
                        break;
                    case 4:
                        message = "You just made a mess.";
                        break;
                    default:
                        message = "Failure";
                        break;
                }

                SuperSubpageButton recipeButton = new SuperSubpageButton(layer, message, TaptitudeGame.ZoomUIFont) 
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\x")), 
                    HideArrow = true
                };

                recipeGroup.AddItem(recipeButton);
            }
            else
            {
                // Discovering a combination unlocks the recipe right away, before the player
                // confirms the craft.
                if (!recipe.Unlocked)
                {
                    // The recipe is unlocked by ID through the recipe book, and a share button is
                    // offered with the recipe's display string.
                    ServiceCache<CraftingService>.Get(TaptitudeGame).RecipeBook.UnlockRecipe(recipe.ID);

                    ZoomUIButton newRecipeButton = new ZoomUIButton(layer, "New Recipe Unlocked!", TaptitudeGame.ZoomUIFont)
                    {
                        Icon = new Frame(Content.Load<Texture2D>("Icons\\unlock"))
                    };
                    recipeGroup.AddItem(newRecipeButton);

                    ZoomUIButton shareButton = TaptitudeGame.ZoomUiBuilder.BuildShareButton(layer,
                        "New Recipe",
                        "I just discovered a new recipe in #Taptitude. " + recipe.GetDisplayString(),
                        new Uri("http://game.example"));

                    recipeGroup.AddItem(shareButton);
                }

                var recipeButton = TaptitudeGame.ZoomUiBuilder.BuildRecipeButton(layer, recipe);
                recipeGroup.AddItem(recipeButton);

                var desc = TaptitudeGame.ZoomUiBuilder.BuildUpgradeDescription(layer, recipe.Output);

                recipeGroup.AddItem(desc);
            }

            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

            // Both stay null on the failure page; the closures below read quantityButton only
            // after the recipe branch has assigned it.
            SliderControl quantityButton = null;
            UpgradeStoreZoomUIButton coinButton = null;

            // Cost of a pipeline for the slider's current quantity: quantity × output sell value ×
            // output batch size, or zero when recipes are force-unlocked. For example, 3 crafts of
            // a recipe whose output sells for 4 coins in batches of 2 cost 3 × 4 × 2 = 24 coins.
            // It reads quantityButton lazily, so it must only be called after the slider is
            // assigned below.
            Func<int> pipeLineCostComputer = () => TaptitudeGame.ForceRecipeUnlock ? 0 : quantityButton.Value * recipe.Output.SellValue * recipe.OutputQuantity;

            if (recipe != null)
            {
                int maxValue = 1;

                if (_doPipeline)
                {
                    // The pipeline quantity is capped by how many full pipelines the player can
                    // afford and by 100 (500 with MasterWorkBench). For example, with 50 coins and
                    // a cost of 8 per pipeline, 50 / 8 = 6 gives a cap of 6. The divisor is at
                    // least 1, as for the pipeline price.
                    maxValue = (int)Math.Min(EnabledUpgrades.ContainsKey("MasterWorkBench") ? 500 : 100,  inventory.GetCoinCount() / Math.Max(1, recipe.Output.SellValue * recipe.OutputQuantity));
                    // Starts with the price of one pipeline, then binds its value to the cost
                    // computer so it follows the slider.
                    coinButton = new UpgradeStoreZoomUIButton(layer, "Cost", recipe.Output.SellValue * recipe.OutputQuantity, true, TaptitudeGame.ZoomUiBuilder.CoinIcon, TaptitudeGame.ZoomUIFont)
                    {
                        Icon = new Frame(Content.Load<Texture2D>("Images\\Craftitude\\pipeline")),
                        HideArrow = true
                    };
                    coinButton.BindCoinValue(pipeLineCostComputer);
                }
                else
                {
                    // Without a pipeline, the quantity is limited by the scarcest input relative
                    // to how many of it one craft consumes. Duplicate inputs count together, so a
                    // recipe needing two of an ingredient with 5 in stock allows 5 / 2 = 2 crafts.
                    // The slider's lower bound stays 1 even when this result is 0.
                    maxValue = recipe.Inputs.Min((u) =>
                    {
                        UpgradeState state = u.GetUpgradeState(LevelDescriptor.ID);
                        int needed = recipe.Inputs.Count(u2 => u == u2);
                        return state.Quantity / needed;
                    });
                }

                // The slider runs from 1 up to the computed limit, or up to 100 when recipes are
                // force-unlocked.
                quantityButton = new SliderControl(layer, "Quantity", TaptitudeGame.ZoomUIFont, 1, TaptitudeGame.ForceRecipeUnlock ? 100 : maxValue);

                if (recipe.OutputQuantity > 1)
                {
                    quantityButton.ExtendedQuantityText = "  (Batch of " + LevelManager.CountConverter(recipe.OutputQuantity) + ")";
                }

                craftGroup.AddItem(quantityButton);

                if (coinButton != null)
                {
                    craftGroup.AddItem(coinButton);
                }
            }

            // Continue on the failure page returns to the wheels, since it closes without setting
            // _recipe.
            string craftText = recipe == null ? "Continue" : "Craft";

            if (_doPipeline)
            {
                craftText = "Craft Pipeline";
            }

            SuperSubpageButton craftNowButton = new SuperSubpageButton(layer, craftText, TaptitudeGame.ZoomUIFont)
            {
                Icon = recipe == null ? new Frame(Content.Load<Texture2D>("Icons\\quit")) : new Frame(Content.Load<Texture2D>("Icons\\Levels\\craftitude")),
                HideArrow = true
            };

            // Craft stores the recipe and the slider value for OnZoomUIExit and pays for the craft
            // before closing.
            craftNowButton.Pressed += (s, e) =>
            {
                if (recipe != null)
                {
                    _recipe = recipe;
                    
                    if (quantityButton != null)
                    {
                        _recipeQuantity = quantityButton.Value;
                    }

                    if (_doPipeline)
                    {
                        // Coins are charged, or ingredients consumed, when Craft is pressed,
                        // before the work bench receives the craft in OnZoomUIExit. Cancel closes
                        // the page without touching inventory.
                        inventory.AddCoins(-pipeLineCostComputer());
                    }
                    else
                    {
                        foreach (Upgrade ingredient in recipe.Inputs)
                        {
                            // Each entry in Inputs is consumed separately, so a duplicated
                            // ingredient is consumed once per occurrence, _recipeQuantity each
                            // time.
                            ingredient.TryConsume(LevelDescriptor.ID, _recipeQuantity);
                        }
                    }
                }

                page.ZoomUI.Close();
            };

            craftGroup.AddItem(craftNowButton);

            page.AddGroup(recipeGroup);
            page.AddGroup(craftGroup);

            if (recipe != null)
            {
                if (quantityButton != null)
                {
                    // The button's value line is polled, so it follows the slider; for example, 5
                    // crafts at 12 points each show 60 before CountConverter formats the number.
                    craftNowButton.BindValue1(() =>
                        {
                            // Pipelines award the recipe's total craft points for the whole chain;
                            // an ordinary craft awards only the output's own points.
                            int points = _doPipeline ? recipe.TotalCraftPoints : recipe.Output.CraftPoints;
                            return LevelManager.CountConverter(quantityButton.Value * points) + " CP";
                        });
                }
                
                // Cancel is only offered with a recipe; it closes without setting _recipe, so
                // OnZoomUIExit returns to the wheels.
                Group cancelGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                page.AddGroup(cancelGroup);

                ZoomUIButton cancelButton = new ZoomUIButton(layer, "Cancel", TaptitudeGame.ZoomUIFont)
                {
                    Icon = new Frame(Content.Load<Texture2D>("Icons\\quit"))
                };

                cancelButton.Pressed += (s, e) =>
                {
                    page.ZoomUI.Close();
                };

                cancelGroup.AddItem(cancelButton);
            }

            return page;
        }

        /// <summary>
        /// Builds the work bench page: a claim button that becomes active once a slot finishes, and
        /// one button per craft slot to choose it or cancel its craft. Choosing a slot sets _slot
        /// and closes, which OnZoomUIExit turns into the wheels.
        /// </summary>
        private Page BuildWorkBenchPage(ScreenLayer layer)
        {
            // The title follows the MasterWorkBench upgrade, the same key that raises the
            // ingredient floor and the pipeline cap.
            Page page = new Page(layer, EnabledUpgrades.ContainsKey("MasterWorkBench") ? "Master Work Bench" : "Work Bench");

            Group resourceGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

            CraftingService serv = ServiceCache<CraftingService>.Get(TaptitudeGame);
            WorkBench workBench = serv.WorkBench;

            Group finishedGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
            page.AddGroup(finishedGroup);

            // Dimmed to a quarter of full white until a finished slot appears.
            var ingredientButton = new SuperSubpageButton(layer, "Claim Finished Crafts", TaptitudeGame.ZoomUIFont)
            {
                Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + LevelDescriptor.ID)),
                HideArrow = true,
                IconColor = Color.White * 0.25f,
                TextColor = Color.White * 0.25f
            };

            finishedGroup.AddItem(ingredientButton);

            bool fAddedPressed = false;

            ingredientButton.BindValue1(() =>
            {
                // This binding is polled while the page is shown. The fAddedPressed flag makes
                // sure the claim handler is attached only once, the first time a finished slot
                // appears; before that, pressing the dimmed button does nothing.
                if (workBench.HasFinishedSlot && !fAddedPressed)
                {
                    fAddedPressed = true;
                    ingredientButton.TextColor = Color.White;
                    ingredientButton.IconColor = Color.White;
                    ingredientButton.Pressed += (s, e) =>
                    {
                        // Counts units of any output whose SerializeName is "city", for the
                        // CitiesCrafted stat.
                        int cityCount = 0;
                        CraftingService cServ = ServiceCache<CraftingService>.Get(TaptitudeGame);
                        for (int i = 0; i < workBench.CraftSlots.Count; i++)
                        {
                            CraftSlot slot = workBench.CraftSlots[i];

                            if (slot.IsFinished)
                            {
                                // Claiming a slot unlocks pipelines for its recipe;
                                // BuildRecipeIngredientsPartial offers the "Craft Pipeline Now"
                                // option only for recipes with pipelines unlocked.
                                cServ.RecipeBook.UnlockPipeline(slot.Recipe.ID);

                                Upgrade output = slot.Recipe.Output;
                                // Points accumulate over all slots claimed here and end up in both
                                // the score and the CraftPointsClaimed stat.
                                _score += slot.CraftPoints;

                                // The output is awarded in the slot's quantity through
                                // CollectUpgradeReward.
                                CollectUpgradeReward(output, slot.Quantity);

                                if (output.SerializeName == "city")
                                {
                                    cityCount += slot.Quantity;
                                }

                                // The stat name is built from the output's SerializeName, so each
                                // output keeps its own craft count.
                                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("CraftCount_" + output.SerializeName, slot.Quantity);

                                // The finished slot is cancelled after its rewards and stats are
                                // recorded, which frees it for a new craft.
                                cServ.WorkBench.CancelCraft(slot, false);
                            }
                        }

                        // OnZoomUIExit has no branch for CraftClaimed, so closing the menu after a
                        // claim leads only into OnLevelComplete.
                        State = CraftitudeState.CraftClaimed;

                        ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("CraftPointsClaimed", _score);

                        if (cityCount > 0)
                        {
                            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("CitiesCrafted", cityCount);
                        }

                        // Work bench and inventory storage are flushed after every claimed slot
                        // has been processed, so all the awards are persisted together before the
                        // level completes.
                        cServ.WorkBench.FlushStorage();
                        ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).FlushStorage();

                        page.ZoomUI.Close();
                        // The level completes right after the claim, after which OnUpdate only
                        // spawns particles.
                        OnLevelComplete();
                    };
                }

                if (!workBench.HasFinishedSlot)
                {
                    return "No Finished Crafts";
                }
                else
                {
                    return "Tap To Claim!";
                }
            });

            Action tryCancel = null;
            // Cancelling from a slot sets CraftCanceled, so OnZoomUIExit resets and the Loading
            // state reopens the work bench on the next update.
            void addCancel() { State = CraftitudeState.CraftCanceled; page.ZoomUI.Close(); }
            tryCancel = addCancel;

            // Every slot button receives the same cancel callback.
            for (int i = 0; i < workBench.CraftSlots.Count; i++)
            {
                // Declared inside the loop so each select callback captures its own slot.
                CraftSlot slot = workBench.CraftSlots[i];

                TwoRowSubPageButton workBenchSlot = TaptitudeGame.ZoomUiBuilder.BuildCraftSlotButton(layer, ZoomUI, slot, () =>
                {
                    _slot = slot;
                    page.ZoomUI.Close();
                }, tryCancel);

                resourceGroup.AddItem(workBenchSlot);
            }

            page.AddGroup(resourceGroup);

            return page;
        }

        #endregion

        /// <summary>
        /// States read by OnUpdate and OnZoomUIExit; SpinnerScreen is set while the wheels are in
        /// use.
        /// </summary>
        private enum CraftitudeState
        {
            Loading,
            WorkBenchMenu,
            SpinnerScreen,
            CraftMenu,
            RecipesMenu,
            CraftClaimed,
            CraftCanceled
        }

        /// <summary>
        /// A named item that raises PropertyChanged for Name whenever the value actually changes.
        /// </summary>
        public class TestItem : INotifyPropertyChanged
        {
            private string _name;

            public TestItem(string name)
            {
                this.Name = name;
            }

            public string Name
            {
                get { return _name; }
                set
                {
                    // Assigning the same name again raises no event.
                    if (_name != value)
                    {
                        _name = value;
                        RaisePropertyChanged("Name");
                    }
                }
            }

            private void RaisePropertyChanged(string property)
            {
                // The handler is copied before the null check, so an unsubscribe between the check
                // and the call cannot leave a null delegate to invoke.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(property));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
