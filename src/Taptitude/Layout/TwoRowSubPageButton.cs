using Microsoft.Xna.Framework.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;

namespace Taptitude.Layout
{
    /// <summary>
    /// A sub-page button whose text sits at the top of a vertical stack (_vertStack), so
    /// subclasses can add rows below the title. With twoRows the button is given room for a
    /// second row; otherwise it keeps the single-row height.
    /// </summary>
    public class TwoRowSubPageButton : SubPageButton
    {
        protected StackPanel _vertStack;
        private bool _hideArrow;

        public TwoRowSubPageButton(ScreenLayer layer, string text, bool twoRows, SpriteFont font)
            : base(layer, text, font)
        {
            _vertStack = new StackPanel
            {
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center
            };

            // The title moves from the icon row into the vertical stack, as its first child.
            _stackPanel.Children.Remove(TextBlock);
            _vertStack.Children.Add(TextBlock);
            _stackPanel.Children.Add(_vertStack);

            // A free height lets the rows below the title size the button.
            if (twoRows)
            {
                Height = float.NaN;
            }
        }

        /// <summary>
        /// Gives a two-row button back the single-row height, for buttons with nothing below the
        /// title.
        /// </summary>
        public void ShrinkToNormalHeight()
        {
            Height = c_buttonHeight;
        }

        public virtual bool HideArrow
        {
            get { return _hideArrow; }
            set
            {
                _hideArrow = value;
                _arrowImage.Frame = value ? _noArrowFrame : _arrowFrame;
            }
        }
    }
}
