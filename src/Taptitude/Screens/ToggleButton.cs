using Microsoft.Xna.Framework;
using MiveNix.Screens;

namespace Taptitude.Screens
{
    /// <summary>
    /// A GameButton that stays down: each press flips IsToggled before Pressed is raised, and a
    /// toggled button keeps its down colour.
    /// </summary>
    public class ToggleButton : GameButton
    {
        bool _isToggled;

        public ToggleButton(TaptitudeGameScreen screen, ScreenLayer screenLayer)
            : base(screen, screenLayer)
        {
        }

        public ToggleButton(TaptitudeGameScreen screen, ScreenLayer screenLayer, Color buttonUpColor, Color buttonDownColor)
            : base(screen, screenLayer, buttonUpColor, buttonDownColor)
        {
        }

        public bool IsToggled
        {
            get { return _isToggled; }
            set
            {
                _isToggled = value;
                if (IsEnabled)
                    Border.Color = _isToggled ? ButtonDownColor : ButtonUpColor;
            }
        }

        public override bool OnTouchEnd(int id, Vector2 position)
        {
            if (IsEnabled)
                _isToggled = !_isToggled;
            bool handled = base.OnTouchEnd(id, position);
            // The base fades back to the up colour; a toggled button is held down instead.
            if (IsEnabled && _isToggled)
                IsToggled = true;
            return handled;
        }
    }
}
