/*
 * A zoom UI button that carries an On/Off state, shown by a small right-aligned label. Pressing it
 * flips the state, or, when IsRadio is set, only switches it on; it then gives its page focus
 * before the base press handling runs.
 */
using MiveNix.Screens;
using MiveNix.Layout;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using MiveNix.Animation;

namespace Taptitude.Layout
{
    public class ToggleZoomUIButton : ZoomUIButton
    {
        TextBlock _onOff;

        public ToggleZoomUIButton(ScreenLayer layer, string text, SpriteFont font) :
            base(layer, text, font)
        {
            _onOff = new TextBlock(font)
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(10, 0, 10, 0),
                Text = "Off",
                Scale = new Vector2(0.5f),
                Color = Color.Turquoise
            };
            Children.Add(_onOff);
        }

        bool _on;

        public bool IsRadio { get; set; }

        protected override void OnPressed()
        {
            // A radio button that is already on stays on; only pressing an off one changes it.
            if (!IsRadio || !On)
            {
                On = !On;
            }
            this.Group.Page.HasFocus = true;
            base.OnPressed();
        }

        public bool On
        {
            get
            {
                return _on;
            }
            set
            {
                // The setter keeps the label in step with the state: "On" in turquoise, "Off" in
                // dark red.
                _on = value;
                if (_on)
                {
                    _onOff.Text = "On";
                    _onOff.Color = Color.Turquoise;
                }
                else
                {
                    _onOff.Text = "Off";
                    _onOff.Color = Color.DarkRed;
                }
            }
        }
    }
}
