/*
 * Button that spends one SlowMo upgrade and, when the spend succeeds, sets the screen's Slow flag.
 */
using Microsoft.Xna.Framework.Graphics;

using Taptitude.Upgrades;
using Taptitude.Screens;

namespace Taptitude.Source.Screens.Games.Elematch.Buttons
{
    public class SlowMoButton : ElematchButton
    {
        public SlowMoButton(ElematchScreen screen)
            : base(screen, "SlowMo")
        {
        }

        public override bool Enabled
        {
            get
            {
                // The button is disabled while Slow is true, so no further unit is spent while the
                // flag is set. base.Execute calls this override, so the check also guards
                // consumption.
                return !Screen.Slow && base.Enabled;
            }
        }

        public override Texture2D Icon
        {
            get
            {
                return Screen.Content.Load<Texture2D>("Icons\\Upgrades\\slowmo");
            }
        }

        public override bool Execute()
        {
            if (base.Execute())
            {
                Screen.Slow = true;

                return true;
            }
            return false;
        }
    }
}
