/*
 * Builds the Moon Miner main menu as a zoom UI page and pushes it onto the screen's zoom UI stack.
 * The page holds one group of two buttons: one starts a level, the other opens a confirmation
 * page. Confirming regenerates the stored level, closes the UI and ends the game; cancelling pops
 * back to this page.
 */
using System;
using Taptitude.Screens;

using MiveNix.Screens;

using MiveNix.Layout;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace MoonMiner.UserInterface
{
    class Menu
    {

        private MoonMinerGameScreen screen;
        /// <summary>
        /// The screen's overlay layer, shared by the page, group and buttons so they all render on
        /// the same layer.
        /// </summary>
        private ScreenLayer layer;

        private SpriteFont font;

        public Menu(MoonMinerGameScreen screen)
        {
            this.screen = screen;
            this.layer = screen.OverlayLayer;

            this.font = screen.TaptitudeGame.ZoomUIFont;
        }

        public void ShowMainMenu()
        {
            Page p = createMainPage();
            screen.ZoomUI.PushPage(p);
        }

        protected Page createMainPage()
        {
            Page p = new Page(layer, "Moon Miner");

            //OPENING
            {
                Group g = new Group(layer, font);
                SuperSubpageButton b = new SuperSubpageButton(layer, "Enter the Mine", font);
                b.HideArrow = true;
                b.IconColor = Color.White;
                b.TextColor = Color.White;
                b.Pressed += new EventHandler(delegate(object s, EventArgs e)
                {
                    screen.StartLevel();
                });

                g.AddItem(b);

                
                b = new SuperSubpageButton(layer, "Abandon This Mine", font);
                b.IconColor = Color.White;
                b.TextColor = Color.White;
                // Cancel pops only the confirmation page and returns to the main page, while
                // confirm closes the whole zoom UI.
                b.SubPage = screen.TaptitudeGame.ZoomUiBuilder.BuildConfirmationPage(layer, "Abandoning the mine will give you a fresh new level.", delegate
                {
                    // A null seed makes ResetLevel generate with an unseeded Random, so each
                    // abandon yields a different level.
                    screen.Storage.ResetLevel(null);
                    screen.ZoomUI.Close();
                    screen.EndGame();
                }, delegate
                {
                    screen.ZoomUI.PopPage();
                });
                
                g.AddItem(b);

                p.AddGroup(g);
            }



            

            return p;
        }
    }
}
