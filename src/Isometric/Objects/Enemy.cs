/*
 * Lowers every enemy's move and pause values by 0.02 per world level above the first, and the drop
 * never grows past 0.5.
 */
using Isometric.Blocks;
using MiveNix.Animation;

namespace Isometric.Objects
{
    public class Enemy : Mobile
    {
        public Enemy(BlockWorld world, ClockManager clockManager) : base (world, clockManager)
        {
        }

        public override float MoveSpeed
        {
            get
            {
                // Level 11 gives a drop of 0.2, so a base of 1 becomes 0.8; from level 26 on the
                // drop stays at 0.5.
                float speed = (world.Level - 1) * 0.02f;
                if (speed > 0.5)
                    speed = 0.5f;

                return base.MoveSpeed - speed;
            }
        }

        public override float PauseSpeed
        {
            get
            {
                float speed = (world.Level - 1) * 0.02f;
                if (speed > 0.5)
                    speed = 0.5f;

                return base.PauseSpeed - speed;
            }
        }
    }
}
