/*
 * Button that spends one Hint upgrade and sets HintShowing on the Elematch screen only when the
 * spend succeeds. Its icon is loaded through the screen's content manager.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Taptitude.Upgrades;
using Taptitude.Screens;

namespace Taptitude.Source.Screens.Games.Elematch.Buttons
{
    public class HintButton : ElematchButton
    {
        public HintButton(ElematchScreen screen)
            : base(screen, "Hint")
        {
        }

        public override Texture2D Icon
        {
            get 
            {
                return Screen.Content.Load<Texture2D>("Icons\\Upgrades\\hint");
            }
        }

        public override bool Execute()
        {
            if (base.Execute())
            {
                // By the time this runs, base.Execute has already popped the screen.
                Screen.HintShowing = true;

                return true;
            }
            return false;
        }
    }
}
