using Microsoft.Xna.Framework;
using MiveNix.Screens;

namespace Taptitude.Screens
{
    /// <summary>
    /// A GameButton that flips IsToggled on each release, before Pressed is raised. While
    /// toggled it rests in the down colour, otherwise in the up colour.
    /// </summary>
    public class ToggleButton : GameButton
    {
        private readonly Color _offColor;
        private readonly Color _onColor;
        private bool _isToggled;

        public ToggleButton(TaptitudeGameScreen screen, ScreenLayer screenLayer)
            : this(screen, screenLayer, Theme.CircleStrokeColor, Theme.SecondaryCircleColor)
        {
        }

        public ToggleButton(TaptitudeGameScreen screen, ScreenLayer screenLayer, Color offColor, Color onColor)
            : base(screen, screenLayer, offColor, onColor)
        {
            _offColor = offColor;
            _onColor = onColor;
        }

        public bool IsToggled
        {
            get { return _isToggled; }
            set
            {
                _isToggled = value;
                ButtonUpColor = value ? _onColor : _offColor;
                if (IsEnabled)
                {
                    Border.Color = ButtonUpColor;
                }
            }
        }

        public override bool OnTouchEnd(int id, Vector2 position)
        {
            if (IsEnabled)
            {
                // The release fade of the base button then ends in the new resting colour.
                _isToggled = !_isToggled;
                ButtonUpColor = _isToggled ? _onColor : _offColor;
            }
            return base.OnTouchEnd(id, position);
        }
    }
}
