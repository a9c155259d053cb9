/*
 * Control whose four colors resolve in three steps: a value set on the control itself, otherwise
 * the same color from ColorParent, otherwise a shared static default. ColorParent returns null
 * here, so only overriding types inherit. For example, an item inside a group whose SelectedColor
 * was set to Blue reports Blue unless the item sets its own.
 */
using Microsoft.Xna.Framework;
using MiveNix.Screens;
using MiveNix.Util;


namespace MiveNix.Layout
{
	public abstract class ZoomUIControl : Control
	{
        /// <summary>
        /// Mutable statics: changing one affects every control that has no override anywhere along
        /// its ColorParent chain.
        /// </summary>
        public static Color DefaultItemColor = Color.White;
        public static Color DefaultSelectedColor = Color.DarkOrange;
        public static Color DefaultTextColor = Color.White;
        public static Color DefaultSelectedTextColor = Color.DarkOrange;

        /// <summary>
        /// Null means unset. Once a value is assigned, these setters offer no way back to inherited
        /// lookup.
        /// </summary>
        private Color? _itemColor;
        private Color? _selectedColor;
        private Color? _textColor;
        private Color? _selectedTextColor;

        public ZoomUIControl(ScreenLayer layer) : base (layer) {}

        public virtual ZoomUIControl ColorParent { get { return null; }}

        public Color ItemColor
        {
            get
            {
                if (_itemColor.HasValue)
                    return _itemColor.Value;
                if (ColorParent != null)
                    return ColorParent.ItemColor;
                return DefaultItemColor;
            }
            set { _itemColor = value; }
        }

        public Color SelectedColor
        {
            get
            {
                if (_selectedColor.HasValue)
                    return _selectedColor.Value;
                if (ColorParent != null)
                    return ColorParent.SelectedColor;
                return DefaultSelectedColor;
            }
            set { _selectedColor = value; }
        }

        /// <summary>
        /// Virtual so that subclasses can push the value into their own text elements when it is
        /// set.
        /// </summary>
        public virtual Color TextColor
        {
            get
            {
                if (_textColor.HasValue)
                    return _textColor.Value;
                if (ColorParent != null)
                    return ColorParent.TextColor;
                return DefaultTextColor;
            }
            set { _textColor = value; }
        }

        public Color SelectedTextColor
        {
            get
            {
                if (_selectedTextColor.HasValue)
                    return _selectedTextColor.Value;
                if (ColorParent != null)
                    return ColorParent.SelectedTextColor;
                return DefaultSelectedTextColor;
            }
            set { _selectedTextColor = value; }
        }

    }
}
