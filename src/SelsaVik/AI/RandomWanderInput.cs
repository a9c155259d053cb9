/*
 * Moves a mob one tile in a random direction each Update, or returns no action when that tile is
 * blocked.
 */
using SelsaVik.Objects;
using Microsoft.Xna.Framework;
using MiveNix;
using SelsaVik.Actions;

namespace SelsaVik.AI
{
    public class RandomWanderInput : Input
    {
        public RandomWanderInput(Mobile mob) : base(mob) {
        }
        
        /// <summary>
        /// Bounds are tested first so Tiles is never indexed outside the level; any object on the
        /// tile blocks it.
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
            int newX = Mob.TileX;
            int newY = Mob.TileY;
            // Each result from 0 to 3 shifts one coordinate by one, so only orthogonal neighbours
            // are tried, never diagonals.
            int i = Rng.Random.Next(4);
                switch(i)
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
