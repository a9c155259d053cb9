/*
 * Moves a mob one tile. The constructor checks the destination, turns the mob to face it, and
 * transfers tile ownership at once, so the level sees the mob on the new tile while it is still
 * walking there. Update then slides the drawn position toward the tile's location at the mob's
 * speed and stops the walk on arrival. Draw does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;

namespace SelsaVik.Actions
{
    public class MoveAction : IGameAction
    {
        private int x1;
        private int y1;
        private int x2;
        private int y2;
        private Mobile mob;
        private Vector2 targetLocation;
        private bool complete;

        /// <summary>
        /// Moves mob to x,y
        /// </summary>
        /// <param name="mob"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public MoveAction(Mobile mob, int x, int y)
        {
            // Throws rather than let two objects share a tile. AllyInput tests IsBlocked before
            // constructing one.
            if (mob.Level.Tiles[x, y].Object != null)
            {
                throw new Exception("tile is occupied");
            }
            this.mob = mob;
            x1 = mob.TileX;
            y1 = mob.TileY;
            x2 = x;
            y2 = y;
            // X is tested before Y, so a destination that differs on both axes faces left or
            // right. Moving to the mob's own tile changes no facing.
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
            // Clears the old tile before claiming the new one. TileX, TileY and Tile all change
            // here, before any animation has run.
            mob.Tile.Object = null;
            mob.Level.Tiles[x, y].Object = mob;
            mob.TileX = x;
            mob.TileY = y;
            mob.Tile = mob.Level.Tiles[x, y];
            targetLocation = mob.Level.GetTileLocation(x, y);
            mob.StartMoving();
        }

        public bool IsComplete { get { return complete; } }

        public void Update(float elapsedTime)
        {
            // Each axis is clamped separately to speed times elapsed time. With a speed of 128 and
            // 0.02 of elapsed time, the mob moves at most 2.56 per axis per frame, and the last
            // step covers only the remaining gap. Completion needs the position to equal the
            // target exactly.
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
            complete = mob.Position == targetLocation;
            if (complete)
            {
                mob.StandStill();
            }
        }

        public void Draw(float elapsed, SpriteBatch spriteBatch)
        {
        }
    }
}
