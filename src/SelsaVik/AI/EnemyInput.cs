/*
 * Chases the nearest of the player and the allies once the mob's tile has been visible. Each
 * Update runs PathFinder from each candidate's tile to the mob and steps along the shortest route
 * found, attacking when that step lands on the chosen target.
 */
using System;
using Algorithms;
using SelsaVik.Objects;
using Microsoft.Xna.Framework;
using MiveNix;
using System.Collections.Generic;
using SelsaVik.Actions;

namespace SelsaVik.AI
{
    public class EnemyInput : Input
    {
        public EnemyInput(Mobile mob) : base(mob) {
        }
        
        private bool seen;
        /// <summary>
        /// Cleared when the mob, on an unseen tile, stands on the targetX/targetY recorded during
        /// the last search.
        /// </summary>
        private bool lookingForTarget;
        private int targetX, targetY;
        private byte[,] grid;
        private bool initialized;
        private Mobile target;
        
        /// <summary>
        /// Out-of-range coordinates are rejected before Tiles is indexed; an occupied tile is
        /// blocked whoever occupies it.
        /// </summary>
        private bool IsBlocked(int tileX, int tileY)
        {
            return tileX < 0 || tileX >= Mob.Level.Width
                || tileY < 0 || tileY >= Mob.Level.Height
                || Mob.CollidesWith(Mob.Level.GetTileType(tileX, tileY))
                || Mob.Level.Tiles[tileX, tileY].Object != null;
        }
        
        public override IGameAction Update(float elapsed)
        {
            var level = Mob.Level;
            var tiles = level.Tiles;
            if(!initialized) {
                initialized = true;
                
                // The grid side is the smallest power of two covering both dimensions; for
                // example, a 30 by 20 level gives 32.
                int size = 1;
                while(size < level.Width) size *= 2;
                while(size < level.Height) size *= 2;
                grid = new byte[size, size];
                for(int i = 0; i < size; ++i)
                    for(int j = 0; j < size; ++j) {
                        grid[i, j] = 0;
                    }
                    
            }
            
            
            int endX = Mob.TileX;
            int endY = Mob.TileY;
            if(Mob.Tile.Visibility > 0) {
                seen = true;
                lookingForTarget = true;
            } else if(lookingForTarget) {
                if(Mob.TileX == targetX && Mob.TileY == targetY)
                    lookingForTarget = false;
            }
            
            if(!seen)
                return null;
            
            if(lookingForTarget) {
                for(int i = 0; i < level.Width; ++i)
                    for(int j = 0; j < level.Height; ++j) {
                        var type = tiles[i, j].Type;
                        // A cell is 0 when the mob collides with the tile type or an object other
                        // than the mob or player sits there, allies included, and 1 otherwise.
                        bool open = Mob.CollidesWith(type);
                        if(tiles[i, j].Object != null
                            && tiles[i, j].Object != Mob
                            && tiles[i, j].Object != level.Player)
                            open = true;
                        grid[i, j] = (byte)(open ? 0 : 1);
                    }
                var pathFinder = new PathFinder(grid);
                List<PathFinderNode> path;
                // -1 means nothing has been found yet, so the first non-null path is accepted.
                int minSteps = -1;
                PathFinderNode bestNode = new PathFinderNode();
                path = pathFinder.FindPath(level.Player.TileX, level.Player.TileY, endX, endY);
                if(path != null) {
                    // The strict comparison keeps the earlier candidate on a tie. With the player
                    // at 6 nodes and an ally at 6, the player stays the target; an ally at 4
                    // replaces it.
                    if(minSteps < 0 || minSteps > path.Count) {
                        targetX = level.Player.TileX;
                        targetY = level.Player.TileY;
                        target = level.Player;
                        minSteps = path.Count;
                        bestNode = path[1];
                    }
                }
                // Every ally is searched on each update against the same grid, so all candidates
                // see identical obstacles.
                foreach(var ally in level.Allies) {
                    path = pathFinder.FindPath(ally.TileX, ally.TileY, endX, endY);
                    if(path != null) {
                        if(minSteps < 0 || minSteps > path.Count) {
                            targetX = ally.TileX;
                            targetY = ally.TileY;
                            target = ally;
                            minSteps = path.Count;
                            bestNode = path[1];
                        }
                    }
                }
                // With no reachable candidate the mob idles rather than wandering. A blocked step
                // that is not the chosen target falls through to the random step below.
                if(minSteps < 0)
                    return new IdleAction();
                else if(!IsBlocked(bestNode.X, bestNode.Y))
                    return new MoveAction(Mob, bestNode.X, bestNode.Y);
                else if(level.Tiles[bestNode.X, bestNode.Y].Object == target)
                    return new AttackAction(Mob, target, 0);
            }
            
            int newX = Mob.TileX;
            int newY = Mob.TileY;
            // Random fallback: one orthogonal neighbour, moved to only when not blocked; otherwise
            // no action.
            int i2 = Rng.Random.Next(4);
                switch(i2)
                {
                case 0:
                    ++newX;
                    break;
                case 1:
                    --newX;
                    break;
                case 2:
                    ++newY;
                    break;
                case 3:
                    --newY;
                    break;
                }
            if(!IsBlocked(newX, newY))
                return new MoveAction(Mob, newX, newY);
            return null;
        }
    }
}
