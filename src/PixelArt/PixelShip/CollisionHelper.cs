/*
 * Decides whether a bullet hits a ship by turning the bullet's offset from the ship's position
 * into a cell of the ship's 16x16 colour grid, at 4 units per cell, and testing that cell's alpha.
 * With verticalFlip set, the vertical offset is negated first.
 */
using System;
using System.Linq;
using XNAEngine.PixelArt;
using Microsoft.Xna.Framework;

namespace PixelArt.PixelShip
{
    public class CollisionHelper
    {
        public static bool IsShipHitByBullet(PixelSpaceship ship, Vector2 shipPosition, Vector2 bulletPosition, bool verticalFlip)
        {
            bool collided = false;

            // Figure out vector from ship to bullet.
            Vector2 collisionVector = bulletPosition - shipPosition;
            if (verticalFlip)
            {
                collisionVector.Y = collisionVector.Y * -1f;
            }

            // Only offsets shorter than 32 units (8 cells of 4 units) go on to the grid lookup.
            if (collisionVector.LengthSquared() < (8 * 4) * (8 * 4))
            {
                // Convert collision vector to integer pixels.
                collisionVector /= 4;
                // Ceiling for negatives and Floor for positives truncate toward zero, then 6 and 8
                // shift the result into grid indices; e.g. offset (-10, 5) becomes (-2.5, 1.25),
                // then (-2, 1), so cell (4, 9).
                int x = (int)(collisionVector.X < 0 ? Math.Ceiling(collisionVector.X) : Math.Floor(collisionVector.X)) + 6;
                int y = (int)(collisionVector.Y < 0 ? Math.Ceiling(collisionVector.Y) : Math.Floor(collisionVector.Y)) + (16 / 2);

                // If ship's colors at bullet position are non-transparent, collision occurs.
                if (x < 0 || x >= 16 || y < 0 || y >= 16)
                {
                    return false;
                }
                if (ship.Colors[x, y].A != 0)
                {
                    collided = true;
                }
            }
            return collided;
        }
    }
}
