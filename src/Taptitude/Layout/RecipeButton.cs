/*
 * Extends a two-row subpage button with a horizontal strip of ingredient icons, appended under the
 * button's text in the inherited vertical stack. Each call to AddInputIngredient appends a
 * separator and a 32-pixel icon loaded from the upgrade's icon path. The first separator is "="
 * and every later one is "+", so two ingredients read "= icon + icon".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Upgrades;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Layout
{
    public class RecipeButton : TwoRowSubPageButton
    {
        //-----------------------------------------------------------------------------------------
        #region Members
        private int _ingredientCount;
        /// <summary>
        /// Holds the separators and icons in the order they were added. The negative top and bottom
        /// margins pull the strip closer to the rows around it.
        /// </summary>
        private StackPanel _ingredientStack;
        private SpriteFont _font;
        #endregion

        //-----------------------------------------------------------------------------------------
        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="RecipeButton"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        public RecipeButton(ScreenLayer layer, string text, SpriteFont font)
            : base(layer, text, true, font)
        {
            _font = font;
            _ingredientStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5,-10, 0, -10)
            };

            // _vertStack comes from the base button. The strip is added after whatever rows the
            // base constructor put there.
            _vertStack.Children.Add(_ingredientStack);
        }
        #endregion

        //-----------------------------------------------------------------------------------------
        #region Public Methods
        public void AddInputIngredient(Upgrade ingredientUpgrade, ContentManager content)
        {
            TextBlock plusText = new TextBlock(_font)
            {
                Text = "=",
                Color = Color.LightGreen,
                Margin = new Thickness(5, 0, 5, 0),
                Scale = new Vector2(0.75f)
            };

            _ingredientStack.Children.Add(plusText);

            // _ingredientCount is still zero for the first ingredient, so only that one keeps "="
            // and every later one gets "+".
            if( _ingredientCount > 0)
                plusText.Text = "+";

            // Loading uses the caller's ContentManager and the upgrade's IconPath, so that asset
            // must exist in the content the manager can reach.
            Image icon = new Image()
            {
                Frame = new Frame(content.Load<Texture2D>(ingredientUpgrade.IconPath)),
                Width = 32,
                Height = 32,
                VerticalAlignment = VerticalAlignment.Center,
            };

            _ingredientStack.Children.Add(icon);

            // The count only grows; there is no method here that removes ingredients.
            _ingredientCount++;
        }
        #endregion
    }
}
