/*
 * Swaps two mobs' tiles and animates both walking to their new spots. The constructor faces each
 * mob toward the other's tile, writes the swap into the level's tiles and both mobs' coordinates
 * at once, and calls Spend on the target's Energy before both start moving. Update steps each mob
 * toward its new location at its own speed. The action completes only when both have arrived, and
 * then both stand still.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;

namespace SelsaVik.Actions
{
    public class SwitchPlacesAction : IGameAction
    {
        private int x1;
        private int y1;
        private int x2;
        private int y2;
        private Mobile mob;
        private Mobile target;
        private Vector2 targetLocation;
        private Vector2 otherTargetLocation;
        private bool complete;

        /// <summary>
        /// Moves mob to target, and target to mob
        /// </summary>
        /// <param name="mob"></param>
        /// <param name="target"></param>
        public SwitchPlacesAction(Mobile mob, Mobile target)
        {
            this.mob = mob;
            this.target = target;
            x1 = mob.TileX;
            y1 = mob.TileY;
            x2 = target.TileX;
            y2 = target.TileY;
            // Each mob faces the other: mob is compared with the target's old tile, and target
            // with the mob's old tile. As in MoveAction, X is tested before Y.
            if (x2 > mob.TileX)
            {
                mob.SetDirection(Mobile.FaceDirection.Right);
            }
            else if (x2 < mob.TileX)
            {
                mob.SetDirection(Mobile.FaceDirection.Left);
            }
            else if (y2 > mob.TileY)
            {
                mob.SetDirection(Mobile.FaceDirection.Down);
            }
            else if (y2 < mob.TileY)
            {
                mob.SetDirection(Mobile.FaceDirection.Up);
            }
            if (x1 > target.TileX)
            {
                target.SetDirection(Mobile.FaceDirection.Right);
            }
            else if (x1 < target.TileX)
            {
                target.SetDirection(Mobile.FaceDirection.Left);
            }
            else if (y1 > target.TileY)
            {
                target.SetDirection(Mobile.FaceDirection.Down);
            }
            else if (y1 < target.TileY)
            {
                target.SetDirection(Mobile.FaceDirection.Up);
            }

            // Each tile is overwritten directly rather than cleared first, so both stay occupied
            // throughout. No occupancy check is needed, because each destination holds the other
            // mob.
            mob.Level.Tiles[x1, y1].Object = target;
            mob.Level.Tiles[x2, y2].Object = mob;
            mob.TileX = x2;
            mob.TileY = y2;
            mob.Tile = mob.Level.Tiles[x2, y2];
            target.TileX = x1;
            target.TileY = y1;
            target.Tile = mob.Level.Tiles[x1, y1];

            target.Energy.Spend();

            targetLocation = mob.Level.GetTileLocation(x2, y2);
            otherTargetLocation = mob.Level.GetTileLocation(x1, y1);
            mob.StartMoving();
            target.StartMoving();
        }

        public bool IsComplete { get { return complete; } }

        public void Update(float elapsedTime)
        {
            // Both mobs use the same per-axis clamp as MoveAction, each with its own
            // MovementSpeed. A faster mob reaches its tile first and then stays put, since its
            // remaining gap is zero.
            float maxDistance = mob.MovementSpeed * elapsedTime;

            float xDiff = targetLocation.X - mob.Position.X;
            float yDiff = targetLocation.Y - mob.Position.Y;
            if (xDiff > maxDistance)
            {
                xDiff = maxDistance;
            }
            else if (xDiff < -maxDistance)
            {
                xDiff = -maxDistance;
            }
            if (yDiff > maxDistance)
            {
                yDiff = maxDistance;
            }
            else if (yDiff < -maxDistance)
            {
                yDiff = -maxDistance;
            }

            mob.Position = new Vector2(mob.Position.X + xDiff, mob.Position.Y + yDiff);

            maxDistance = target.MovementSpeed * elapsedTime;
            xDiff = otherTargetLocation.X - target.Position.X;
            yDiff = otherTargetLocation.Y - target.Position.Y;
            if (xDiff > maxDistance)
            {
                xDiff = maxDistance;
            }
            else if (xDiff < -maxDistance)
            {
                xDiff = -maxDistance;
            }
            if (yDiff > maxDistance)
            {
                yDiff = maxDistance;
            }
            else if (yDiff < -maxDistance)
            {
                yDiff = -maxDistance;
            }

            target.Position = new Vector2(target.Position.X + xDiff, target.Position.Y + yDiff);

            // Completion needs both equalities at once, so the slower mob decides when the swap
            // ends. Only then do both stand still.
            complete = mob.Position == targetLocation && target.Position == otherTargetLocation;
            if (complete)
            {
                mob.StandStill();
                target.StandStill();
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
        }
    }
}
