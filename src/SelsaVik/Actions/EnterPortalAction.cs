/*
 * Moves a mobile one step onto a portal tile and then offers to advance to the next dungeon. The
 * constructor claims the destination at once, updating tile occupancy and the mobile's tile
 * coordinates, while Update animates the sprite toward that tile's location. When the sprite
 * arrives and no menu is open, a confirmation message is shown whose OK handler upgrades the
 * dungeon and plays the spell sound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.Objects;

namespace SelsaVik.Actions
{
    public class EnterPortalAction : IGameAction
    {
        public EnterPortalAction(Mobile mob, int x, int y)
        {
            // The destination must be empty; an occupied tile throws before any state changes.
            if (mob.Level.Tiles[x, y].Object != null)
                throw new Exception("tile is occupied");

            this.mob = mob;
            x1 = mob.TileX;
            y1 = mob.TileY;
            x2 = x;
            y2 = y;

		    if(x > mob.TileX)
		    {
			    mob.SetDirection(Mobile.FaceDirection.Right);
		    }
		    else if(x < mob.TileX)
		    {
			    mob.SetDirection(Mobile.FaceDirection.Left);
		    }
		    else if(y > mob.TileY)
		    {
			    mob.SetDirection(Mobile.FaceDirection.Down);
		    }
		    else if(y < mob.TileY)
		    {
			    mob.SetDirection(Mobile.FaceDirection.Up);
		    }

            // Occupancy moves before the animation, so other code sees the mobile on the new tile
            // while it is still walking there.
            mob.Tile.Object = null;
            mob.Level.Tiles[x, y].Object = mob;

            mob.TileX = x;
            mob.TileY = y;
            mob.Tile = mob.Level.Tiles[x, y];
            targetLocation = mob.Level.GetTileLocation(x, y);
            mob.StartMoving();
        }

        int x1;
        int y1;
        int x2;
        int y2;

        Mobile mob;
        Vector2 targetLocation;

        public bool IsComplete
        {
            get { return complete; }
        }

        bool complete;

        public void Update(float elapsedTime)
        {
            // The step scales with elapsed time, so the walk speed does not depend on the frame
            // rate.
            float speed = mob.MovementSpeed * elapsedTime;

            float dx = targetLocation.X - mob.Position.X;
            float dy = targetLocation.Y - mob.Position.Y;

            if (dx > speed)
                dx = speed;
            else if (dx < -speed)
                dx = -speed;
            if (dy > speed)
                dy = speed;
            else if (dy < -speed)
                dy = -speed;

            mob.Position = new Vector2(mob.Position.X + dx, mob.Position.Y + dy);
            // Clamping lands exactly on the target once it is within one step, so this equality
            // ends the walk.
            complete = mob.Position == targetLocation;
            
            if (complete)
            {
                mob.StandStill();

                // Skipped while a menu is open, so the prompt is not stacked on another one.
                if (!mob.Level.Game.UserInterface.InMenu)
                {
                    var message = new UI.PopUpMenu.Message("Advance to next dungeon?", true)
                    {
                        OnOkay = () =>
                        {
                            mob.Level.Game.UpgradeDungeon();
                            mob.Level.Game.SoundFXPlayer.Play(UI.SoundFXPlayer.Audio.SpellEffect);
                        }, 
                    };

                    mob.Level.Game.UserInterface.DisplayMessage(message);
                }
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
        }
    }
}
