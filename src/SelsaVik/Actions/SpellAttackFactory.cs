/*
 * Lets the player touch a visible monster for a spell and builds a SpellAttackAction of the
 * configured damage type. HandleGesture searches the touched tile and its eight neighbours,
 * hit-testing each visible monster's sprite against the touch point and preferring the lowest one
 * on screen. GetAction consumes the stored target. Draw tints visible mobiles and tiles holding
 * visible monsters red, and greys the player's tile and unseen tiles within six tiles of the
 * player.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.Objects;
using SelsaVik.Objects.Mobs;
using SelsaVik.UI;

namespace SelsaVik.Actions
{
    public class SpellAttackFactory : ActionFactory
    {
        /// <summary>
        /// Chosen by HandleGesture and cleared by GetAction, so a target is used once.
        /// </summary>
        Mobile target = null;

        public SpellAttackFactory(Damage.DamageType damageType)
        {
            this.damageType = damageType;
        }

        Damage.DamageType damageType;

        /// <summary>
        /// offset is the object's position minus the touched world point. A hit needs offset.X
        /// between Origin.X - Area.Width and Origin.X, and offset.Y between -8 and Origin.Y.
        /// Example: Origin (16, 32) with width 32 accepts X from -16 to 16 and Y from -8 to 32, so
        /// the touch Y may be up to 32 less than the position or up to 8 more.
        /// </summary>
        bool hitTest(Vector2 offset, PhysicalObject target)
        {
            if (offset.X >= target.SpritePlayer.Origin.X - target.SpritePlayer.Area.Width)
                if (offset.X <= target.SpritePlayer.Origin.X)
                    if (offset.Y >= -8)
                        if (offset.Y <= target.SpritePlayer.Origin.Y)
                            return true;
            return false;
        } 

        public override bool HandleGesture(GestureSample gesture, Microsoft.Xna.Framework.Vector2 fixedPosition)
        {
            var fixedTile = ui.GetTileAt(fixedPosition);

            // A touch off the map rejects the gesture and keeps any earlier target.
            if (fixedTile == null)
                return false;

            int x = fixedTile.TileX; 
            int y = fixedTile.TileY;

            // Reset so a miss cannot reuse the previous target.
            target = null;

            // Hit tests work in world space, so the touch point is converted first.
            var vPos = ui.GetWorldPosition(fixedPosition);

            // The 3 by 3 search lets a touch on a neighbouring tile still hit a sprite that
            // overlaps it.
            for (int tx = -1; tx <= 1; ++tx)
            {
                for (int ty = -1; ty <= 1; ++ty)
                {
                    int testx = x + tx;
                    int testy = y + ty;

                    if ((testx >= 0) && (testx < ui.Mob.Level.Width) &&
                        (testy >= 0) && (testy < ui.Mob.Level.Height))
                    {
                        var tile = ui.Mob.Level.Tiles[testx, testy];

                        // Only visible tiles holding a Monster count; other objects are ignored.
                        if (tile != null && 
                            tile.PlayerVisibility > 0 && tile.Object != null &&
                            tile.Object is Monster)
                        {
                            var offset = tile.Object.Position - vPos;
                            var hit = hitTest(offset, tile.Object);
                        
                            // Among several hits the one with the larger TileY wins; on equal
                            // TileY the first found stays, scanning column by column from the
                            // upper left.
                            if (hit)
                                if(target == null || target.TileY < tile.Object.TileY)
                                    target = tile.Object as Mobile;

                        }
                    }
                }
            }

            return target != null;
        }

        public override IGameAction GetAction()
        {
            // With no target nothing is produced and the handler keeps waiting.
            if (target == null)
                return null;

            var tmp = new SpellAttackAction(ui.Mob, target, damageType);
            target = null;
            return tmp;
        }
        public override void Draw(float elapsed, SpriteBatch spriteBatch, Rectangle area)
        {

            // First pass: every visible mobile within six tiles, except whatever stands on the
            // player's tile, gets a red tint.
            for (int x = ui.Mob.TileX - 6; x < ui.Mob.TileX + 7; ++x)
            {
                for (int y = ui.Mob.TileY - 6; y < ui.Mob.TileY + 7; ++y)
                {
                    if (x != ui.Mob.TileX || y != ui.Mob.TileY)
                    {
                        if (x >= 0)
                            if (x < ui.Mob.Level.Width)
                                if (y >= 0)
                                    if (y < ui.Mob.Level.Height)
                                        if (ui.Mob.Level.Tiles[x, y].PlayerVisibility > 0)
                                        {
                                            var currentTileObject = ui.Mob.Level.Tiles[x, y].Object as Mobile;

                                            if (currentTileObject != null)
                                            {
                                                currentTileObject.Color = Color.Red;
                                            }
                                        }
                    }
                }
            }


            // Second pass colours tiles: the player's tile and unseen tiles grey, visible tiles
            // holding a Monster red; other tiles keep their current colour.
            for (int x = -6; x < 7; ++x)
            {
                for (int y = -6; y < 7; ++y)
                {
                    if (ui.Mob.TileX + x >= 0)
                        if (ui.Mob.TileX + x < ui.Mob.Level.Width)
                            if (ui.Mob.TileY + y >= 0)
                                if (ui.Mob.TileY + y < ui.Mob.Level.Height)
                                {
                                    
                                    PhysicalObject currentTileObject;
                                    
                                    if ((x == 0 && y == 0) || ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].PlayerVisibility <= 0)
                                    {
                                        ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Color = Color.Gray;
                                    }
                                    else if (ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].PlayerVisibility > 0 && ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Object != null)
                                    {
                                        currentTileObject = ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Object;
                                      
                                        if (currentTileObject is Monster)
                                        {
                                            ui.Mob.Level.Tiles[ui.Mob.TileX + x, ui.Mob.TileY + y].Color = Color.Red;
                                        }
                                    }
                                }
                }
            }
        }
    }
}
