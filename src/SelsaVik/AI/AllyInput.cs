/*
 * Chooses the next action for an allied mob each time Update is called. Update builds a square
 * path grid once, refills it from the level's tiles, and runs a path finder from every visible
 * enemy to the ally, keeping the shortest path. The ally steps along that path, or attacks when
 * the next tile holds that enemy. With no reachable enemy it heads for the player instead. When
 * neither branch returns, it tries one random neighbouring tile. IsBlocked is the shared test for
 * whether a tile can be entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SelsaVik.Objects;
using SelsaVik.Actions;

namespace SelsaVik.AI
{
    public class AllyInput : Input
    {
        bool lookingForTarget = true;
        bool seen;
        int targetX;
        int targetY;
        /// <summary>
        /// Square path grid whose side is a power of two. It is allocated on the first Update,
        /// rewritten on each search, and indexed the same way as the level's Tiles array.
        /// </summary>
        byte[,] grid;

        bool initialized;

        Mobile target;

        public AllyInput(Mobile mob)
            : base(mob)
        {
        }

        /// <summary>
        /// True when the tile is outside the level, has a type the mob collides with, or holds any
        /// object at all, including the player. The bounds tests come first, so the Tiles lookups
        /// never see an out-of-range index.
        /// </summary>
        private bool IsBlocked(int tileX, int tileY)
        {
            return tileX < 0 || tileX >= Mob.Level.Width || tileY < 0 || tileY >= Mob.Level.Height || Mob.CollidesWith(Mob.Level.GetTileType(tileX, tileY)) || Mob.Level.Tiles[tileX, tileY].Object != null;
        }

        public override IGameAction Update(float elapsed)
        {
            Tile[,] tiles = Mob.Level.Tiles;
            if (!initialized)
            {
                initialized = true;
                // lets make a logical grid of power 2
                int width = 1;
                int height = 1;
                // Doubles each side until it reaches the level size, then uses the larger side for
                // both. For a 40 by 25 level, width becomes 64 and height 32, giving a 64 by 64
                // grid.
                while (width < Mob.Level.Width)
                {
                    width <<= 1;
                }
                while (height < Mob.Level.Height)
                {
                    height <<= 1;
                }
                if (height > width) width = height;
                grid = new byte[width, width];

                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        grid[i, j] = 0;
                    }
                }
            }

            if (lookingForTarget)
            {
                // fill the path grid
                bool isWalkable;
                // Refilled on every call so it reflects current occupancy. A cell gets 0 where the
                // mob collides with the tile type, or where any object other than this mob or the
                // player sits, and 1 otherwise. Leaving out the ally and the player lets paths
                // reach both of their tiles. Grid cells beyond the level keep the 0 they were
                // allocated with.
                for (int y = 0; y < Mob.Level.Width; y++)
                {
                    for (int x = 0; x < Mob.Level.Height; x++)
                    {
                        isWalkable = Mob.CollidesWith(tiles[y, x].Type);
                        if (tiles[y, x].Object != null && tiles[y, x].Object != Mob && tiles[y, x].Object != Mob.Level.Player)
                        {
                            isWalkable = true;
                        }
                        grid[y, x] = (byte)(isWalkable ? 0 : 1);
                    }
                }
                Algorithms.PathFinder p = new Algorithms.PathFinder(grid);

                // find a target
                List<Algorithms.PathFinderNode> path;
                int distance = -1;
                Algorithms.PathFinderNode testTarget = new Algorithms.PathFinderNode();

                // Only enemies on tiles with positive Visibility are considered. The shortest path
                // by node count wins, and because the comparison is strict, an equal-length path
                // found later does not replace the earlier one.
                foreach (Mobile m in Mob.Level.Enemies)
                {
                    if (m.Tile.Visibility <= 0)
                        continue;
                    path = p.FindPath(m.TileX, m.TileY, Mob.TileX, Mob.TileY);
                    if (path != null)
                    {
                        if (distance < 0 || distance > path.Count)
                        {
                            targetX = m.TileX;
                            targetY = m.TileY;
                            target = m;
                            distance = path.Count;
                            testTarget = path[1]; // first is current position
                        }
                    }
                }

                if (distance < 0)// just move the player
                {
                    path = p.FindPath(Mob.Level.Player.TileX, Mob.Level.Player.TileY, Mob.TileX, Mob.TileY);
                    // A missing path, or one with fewer than three nodes (at most one step beyond
                    // the current position), leaves the ally idle instead of moving.
                    if (path == null || path.Count < 3)
                    {
                        return new IdleAction();
                    }
                    if (distance < 0 || distance > path.Count)
                    {
                        targetX = Mob.Level.Player.TileX;
                        targetY = Mob.Level.Player.TileY;
                        target = Mob.Level.Player;
                        distance = path.Count;
                        testTarget = path[1]; // first is current position
                        // If another object now stands on the next tile, the ally idles rather
                        // than building a MoveAction, whose constructor throws on an occupied
                        // tile.
                        if (!IsBlocked(testTarget.X, testTarget.Y))
                        {
                            return new MoveAction(Mob, testTarget.X, testTarget.Y);
                        }
                        else
                        {
                            return new IdleAction();
                        }
                    }
                }
                else
                {
                    // Steps toward the chosen enemy when the next tile is free. When that tile is
                    // blocked by the target itself, the ally is adjacent and attacks. Any other
                    // blocker falls through to the random step below.
                    if (!IsBlocked(testTarget.X, testTarget.Y))
                    {
                        return new MoveAction(Mob, testTarget.X, testTarget.Y);
                    }
                    else
                    {
                        // at target, attack
                        if (Mob.Level.Tiles[testTarget.X, testTarget.Y].Object == target)
                        {
                            return new AttackAction(Mob, target);
                        }
                    }
                }
            }

            // Fallback wander that picks one of the four neighbours; for example, direction 2 adds
            // one to the Y coordinate. It moves there only if IsBlocked allows, and otherwise
            // returns null instead of an action.
            int newTileX = Mob.TileX;
            int newTileY = Mob.TileY;
            int direction = Rng.Random.Next(4);
            switch (direction)
            {
                case 0:
                    newTileX++;
                    break; // right
                case 1:
                    newTileX--;
                    break; // left
                case 2:
                    newTileY++;
                    break; // down
                case 3:
                    newTileY--;
                    break; // up
            }

            if (!IsBlocked(newTileX, newTileY))
            {
                return new MoveAction(Mob, newTileX, newTileY);
            }
            return null;
        }
    }
}
