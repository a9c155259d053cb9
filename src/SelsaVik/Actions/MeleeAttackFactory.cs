/*
 * Builds a melee attack on an orthogonally adjacent mobile. HandleGesture picks the target from a
 * touched neighbouring tile, and GetAction turns it into a zero-cost AttackAction and clears it,
 * so each selection yields one attack. With no target chosen, GetAction tints adjacent mobiles red
 * and returns null, and Draw dims the 13 by 13 grid of cells around the player except the four
 * neighbours.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.UI;
using SelsaVik.Objects;
using SelsaVik.Objects.Mobs;
namespace SelsaVik.Actions
{
    public class MeleeAttackFactory : ActionFactory
    {
        /// <summary>
        /// Set by HandleGesture and cleared when GetAction hands it to an AttackAction; a gesture
        /// that selects nothing leaves it as it was.
        /// </summary>
        Mobile target = null;

        public override bool ActiveEffect
        {
            get
            {
                return false;
            }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }

        public override void SetUserInterface(UserInterface ui)
        {
            // Only stores the UI, with the same effect as the base.
            this.ui = ui;
        }

        public override bool HandleGesture(GestureSample gesture, Microsoft.Xna.Framework.Vector2 fixedPosition)
        {
            // Returns false unless the touched tile is one of the four neighbours and holds a
            // Mobile.
            var tile = ui.GetTileAt(fixedPosition);
            int x = ui.Mob.TileX;
            int y = ui.Mob.TileY;

            // Each neighbour is compared only when it lies inside the map.
            if ((x > 0 && tile == ui.Mob.Level.Tiles[x - 1, y]) ||
                (x < ui.Mob.Level.Width - 1 && tile == ui.Mob.Level.Tiles[x + 1, y]) ||
                (y > 0 && tile == ui.Mob.Level.Tiles[x, y - 1]) ||
                (y < ui.Mob.Level.Height - 1 && tile == ui.Mob.Level.Tiles[x, y + 1]))
            {
                if (tile != null && tile.Object != null)
                {
                    target = tile.Object as Mobile;
                    // A non-mobile object on the tile yields false.
                    return target != null;
                }
            }

            return false;
        }

        public override IGameAction GetAction()
        {
            // Without a target the call only highlights candidates; returning null keeps the
            // handler waiting for a gesture.
            if (target == null)
            {
                int x = ui.Mob.TileX;
                int y = ui.Mob.TileY;

                // Each side is bounds-checked before indexing, so a player on the map edge skips
                // that neighbour.
                if (x > 0)
                {
                    var obj1 = ui.Mob.Level.Tiles[x - 1, y].Object;

                    if (obj1 != null)
                    {
                        if (obj1 is Mobile)
                        {

                            // The red tint marks each adjacent mobile as attackable.
                            obj1.Color = Color.Red;
                        }
                    }
                }

                if (x < ui.Mob.Level.Width - 1)
                {
                    var obj1 = ui.Mob.Level.Tiles[x + 1, y].Object;

                    if (obj1 != null)
                    {
                        if (obj1 is Mobile)
                        {

                            obj1.Color = Color.Red;
                        }
                    }
                }

                if (y > 0)
                {
                    var obj1 = ui.Mob.Level.Tiles[x, y - 1].Object;

                    if (obj1 != null)
                    {
                        if (obj1 is Mobile)
                        {
                            obj1.Color = Color.Red;
                        }
                    }
                }

                if (y < ui.Mob.Level.Height - 1)
                {
                    var obj1 = ui.Mob.Level.Tiles[x, y + 1].Object;

                    if (obj1 != null)
                    {
                        if (obj1 is Mobile)
                        {
                            obj1.Color = Color.Red;
                        }
                    }
                }
                return null;
            }

            // A cost of 0 means the attack spends no skill points.
            var tmp = new AttackAction(ui.Mob, target, 0);
            // Clearing stops the same target from being attacked again without a new gesture.
            target = null;
            return tmp;
         
        }
        public override void Draw(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {
            // Offsets -6 to 6 give a 13 by 13 grid of 32-pixel cells centred on area.
            for (int x = -6; x < 7; ++x)
            {
                for (int y = -6; y < 7; ++y)
                {
                    // The four nested tests leave out exactly the up, down, left and right
                    // neighbours; the centre cell (0,0) passes them all and is dimmed.
                    if (x != 0 || y != -1)
                    {
                        if (x != 0 || y != 1)
                        {
                            if (x != -1 || y != 0)
                            {
                                if (x != 1 || y != 0)
                                {
                                    // For x = -6 the cell's left edge is area.Center.X - 16 - 192,
                                    // that is Center.X - 208.
                                    spriteBatch.Draw(ui.BitTexture, new Rectangle(area.Center.X - 16 + 32 * x, area.Center.Y - 16 + 32 * y, 32, 32), Color.Black * 0.5f);
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
