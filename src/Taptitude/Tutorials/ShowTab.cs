/*
 * Wraps a single 70 by 70 tutorial button, drawn on the overlay layer of the TutorialScreen passed
 * in, whose press calls Show on that screen.
 */
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Audio;
using MiveNix.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Layout;
using Taptitude.Screens;
using MiveNix.Util;

namespace Taptitude.Tutorials
{
    public class ShowTab : Element
    {
        public ShowTab(TutorialScreen screen)
        {
            var showTutorialButton = new GameButton(screen.Content, screen.OverlayLayer, Color.White, Color.Gray)
            {
                Width = 70,
                Height = 70,
                SuperText = "<Text Font=\"Fonts\\TaptitudeZoomUI\"><Image Source=\"Images\\tutorial\" Width=\"64\" Height=\"64\"/></Text>",
            };
            // The handler captures screen, so each press shows the same screen this tab was built
            // for.
            showTutorialButton.Pressed += (s,e) => {  screen.Show(); };

            Children.Add(showTutorialButton);
        }
    }
}
