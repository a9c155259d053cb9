/*
 * Chooses one action per Update for a mob. It does nothing until its tile is first visible. After
 * that it paths toward the player's last recorded tile, using PathFinder over a byte grid rebuilt
 * from the level, and falls back to a random one-tile step when no route step is usable.
 */
using System;
using Algorithms;
using SelsaVik.Objects;
using Microsoft.Xna.Framework;
using MiveNix;
using SelsaVik.Actions;

namespace SelsaVik.AI
{
    public class AStarInput : Input
    {
        public AStarInput(Mobile mob) : base(mob) {
        }
        
        private bool seen;
        /// <summary>
        /// True while chasing. Cleared only when the mob stands on the recorded player tile while
        /// its own tile is not visible.
        /// </summary>
        private bool lookingForPlayer;
        
        private int playerX, playerY;
        /// <summary>
        /// Square, with a side that is a power of two covering the level's width and height; cells
        /// beyond the level stay 0.
        /// </summary>
        private byte[,] grid;
        private bool initialized;
        
        /// <summary>
        /// Bounds are tested first so Tiles is never indexed off the level; any object on the tile,
        /// the player included, blocks it.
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
                
                // Example: width 40 and height 70 give 64 after the first loop, then 128.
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
                lookingForPlayer = true;
                playerX = level.Player.TileX;
                playerY = level.Player.TileY;
            } else if(lookingForPlayer) {
                if(Mob.TileX == playerX && Mob.TileY == playerY)
                    lookingForPlayer = false;
            }
            
            if(!seen)
                return null;
            
            if(lookingForPlayer) {
                for(int i = 0; i < level.Width; ++i)
                    for(int j = 0; j < level.Height; ++j) {
                        var type = tiles[i, j].Type;
                        // A cell gets 0 when the mob collides with its tile type or an object
                        // other than the mob or player stands on it, and 1 otherwise.
                        bool open = Mob.CollidesWith(type);
                        if(tiles[i, j].Object != null
                            && tiles[i, j].Object != Mob
                            && tiles[i, j].Object != level.Player)
                            open = true;
                        grid[i, j] = (byte)(open ? 0 : 1);
                    }
                var pathFinder = new PathFinder(grid);
                var path = pathFinder.FindPath(playerX, playerY, endX, endY);
                // A path of zero or one node gives no step, so the turn is skipped instead of
                // wandering.
                if(path == null || path.Count <= 1)
                    return null;
                var node = path[1];
                // The second node is the next step: a free tile is moved onto, a tile holding the
                // player is attacked, and anything else falls through to wandering.
                if(!IsBlocked(node.X, node.Y))
                    return new MoveAction(Mob, node.X, node.Y);
                else if(level.Tiles[node.X, node.Y].Object == level.Player)
                    return new AttackAction(Mob, level.Player, 0);
            }
            
            int newX = Mob.TileX;
            int newY = Mob.TileY;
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
