/*
 * A 64×64 tappable control drawn as a circle image with a small "<" label. Every tap and touch
 * event is reported to the owning UpgradeHud through OnEatInput and returns true, and lifting a
 * touch also tells the hud that the inventory was chosen.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using System;

namespace Taptitude.Screens
{
    public class InventoryButton : Control
    {
        private UpgradeHud _upgradeHud;

        public InventoryButton(UpgradeHud upgradeHud)
            : base(upgradeHud.Sprite.GetSpriteManager().ScreenLayer)
        {
            _upgradeHud = upgradeHud;
            // The game is reached through the hud sprite's screen layer so that its content loader
            // and UI font can be used.
            TaptitudeGame game = upgradeHud.Sprite.GetSpriteManager().ScreenLayer.Screen.ScreenManager.Game as TaptitudeGame;

            Width = 64;
            Height = 64;
            Margin = new Thickness(5, 5, 5, 5);

            Children.Add(new Image(new Frame(game.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images\\upgradeHudCircle"))));
            Children.Add(new TextBlock(game.ZoomUIFont) { Text = "<", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Scale = new Vector2(0.75f) });
        }

        public override bool OnTap(Vector2 position, TimeSpan timeStamp)
        {
            _upgradeHud.OnEatInput();
            return true;
        }

        public override bool OnTouchBegin(int id, Vector2 position)
        {
            _upgradeHud.OnEatInput();
            return true;
        }

        public override bool OnTouchMove(int id, Vector2 position)
        {
            _upgradeHud.OnEatInput();
            return true;
        }

        /// <summary>
        /// The inventory opens on release, not on touch start or move.
        /// </summary>
        public override bool OnTouchEnd(int id, Vector2 position)
        {
            _upgradeHud.OnEatInput();
            _upgradeHud.OnInventorySelected();
            return true;
        }
    }
}
