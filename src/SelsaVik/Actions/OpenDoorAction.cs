/*
 * Animates a mob bumping a door tile and handles the outcome. The mob moves a quarter of the way
 * toward the door. While opening is still set, it opens a closed door, or a locked one when the
 * level has the key, or shows a Locked text above a locked door. Either way it then heads back to
 * its own tile. On returning, the action completes, and for a locked door without the key a pop-up
 * says the floor's key is needed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.Particles;
using SelsaVik.UI;

namespace SelsaVik.Actions
{
    public class OpenDoorAction : IGameAction
    {
        Mobile mob;
        Tile door;
        Vector2 targetLocation;
        float speed = 4.0f;
        bool complete;
        /// <summary>
        /// True until the bump point is reached. False marks the return leg, which is the only leg
        /// that can complete the action.
        /// </summary>
        bool opening;

        public OpenDoorAction(Mobile mob, Tile door)
        {
            this.mob = mob;
            this.door = door;

            int x = door.TileX;
            int y = door.TileY;
            if (x > mob.TileX)
            {
                mob.SetDirection(Mobile.FaceDirection.Right);
            }
            else if (x < mob.TileX)
            {
                mob.SetDirection(Mobile.FaceDirection.Left);
            }
            else if (y > mob.TileY)
            {
                mob.SetDirection(Mobile.FaceDirection.Down);
            }
            else if (y < mob.TileY)
            {
                mob.SetDirection(Mobile.FaceDirection.Up);
            }

            mob.StartMoving();
            // Same quarter-way bump as for a chest: for a door directly below, only Y changes, by
            // a quarter of the tile spacing.
            targetLocation = mob.Level.GetTileLocation(mob.TileX, mob.TileY) * 0.75f + mob.Level.GetTileLocation(x, y) * 0.25f;
            opening = true;
        }

        public bool IsComplete { get { return complete; } }

        public void Update(float elapsedTime)
        {
            float xDiff = targetLocation.X - mob.Position.X;
            float yDiff = targetLocation.Y - mob.Position.Y;
            if (xDiff > speed)
            {
                xDiff = speed;
            }
            else if (xDiff < -speed)
            {
                xDiff = -speed;
            }
            if (yDiff > speed)
            {
                yDiff = speed;
            }
            else if (yDiff < -speed)
            {
                yDiff = -speed;
            }

            mob.Position = new Vector2(mob.Position.X + xDiff, mob.Position.Y + yDiff);
            if (mob.Position == targetLocation)
            {
                // The branches are tested in order: open when allowed, refuse when locked and
                // keyless, and otherwise finish once back home on the return leg.
                if (opening && (door.Type == TileType.ClosedDoor || (door.Type == TileType.LockedDoor && mob.Level.HasKey)))
                {
                    door.Level.UpdateTile(door.TileX, door.TileY, TileType.OpenDoor);
                    mob.Level.Game.SoundFXPlayer.Play(SoundFXPlayer.Audio.DoorOpening);
                    targetLocation = mob.Level.GetTileLocation(mob.TileX, mob.TileY);
                    opening = false;
                }
                else if (opening && door.Type == TileType.LockedDoor && !mob.Level.HasKey)
                {
                    ParticleManager.CreateText(door.Position, "Locked", Color.White);
                    targetLocation = mob.Level.GetTileLocation(mob.TileX, mob.TileY);
                    opening = false;
                }
                else if (!opening)
                {
                    complete = true;
                    mob.StandStill();
                    // Only the keyless locked-door case reaches the pop-up, and never while the
                    // user interface is in a menu.
                    if (door.Type == TileType.LockedDoor && !mob.Level.HasKey && !mob.Level.Game.UserInterface.InMenu)
                    {
                        mob.Level.Game.UserInterface.DisplayMessage(new PopUpMenu.Message("You need to find the\nkey on this floor to\nopen this locked door."));
                    }
                }
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
        }
    }
}
