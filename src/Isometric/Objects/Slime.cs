/*
 * An enemy slime that first sinks into place, then keeps hopping. On its stack it cycles a 0.2 s
 * Down phase and a 0.8 s Up phase; in the air it is in Jump and, after a second aloft, in Fall.
 * Whenever its action queue is empty it queues a move down above grid level 4 and a random jump
 * off otherwise.
 */
using System;
using MiveNix.Core;
using Isometric.Blocks;
using MiveNix.Animation;
using Isometric.Actions;

namespace Isometric.Objects
{
    public class Slime : Enemy
    {
        public enum SlimeState { Initializing, Down, Up, Jump, Fall }

        public SlimeState State;

        float waitTimer = 0;
        float waitSpeed = 0.005f;

        float bounceSpeed = 0.2f;
        float bounceTimer = 0f;

        float moveSpeed = 1f;

        /// <summary>
        /// This doubles the Enemy value, so at level 11 it is 0.8 × 2 = 1.6.
        /// </summary>
        public override float MoveSpeed { get { return base.MoveSpeed * 2; } }

        public Slime(BlockWorld world, ClockManager clockManager) : base(world, clockManager)
        {
        }

        public override void Update(MiveNix.Core.GameEngineTime time)
        {
            base.Update(time);

            if (State == SlimeState.Initializing)
            {
                if (!OnGround)
                {
                    // Time accumulates across frames and each 0.005 s of it lowers z by one, so
                    // 0.02 s drops about four units unless it lands first.
                    waitTimer += (float)time.ElapsedGameTime.TotalSeconds;

                    while (waitTimer > waitSpeed && !OnGround)
                    {
                        waitTimer -= waitSpeed;

                        z--;

                        UpdateOnGround();
                    }
                }
                else
                {
                    // Landing ends the fall, and bouncing starts in Down with a pop.
                    State = SlimeState.Down;
                    waitSpeed = 0.5f;
                    waitTimer = 0;
                    world.SoundInterface.PlaySoundEffect("Sounds/pop2");
                }
            }
            else
            {
                if (!OnGround)
                {
                    // Only a ground phase turns into Jump; an existing Jump or Fall keeps its
                    // timer running.
                    if (State == SlimeState.Down || State == SlimeState.Up)
                    {
                        bounceTimer = 0;
                        State = SlimeState.Jump;
                    }
                    else
                    {
                        bounceTimer += (float)time.ElapsedGameTime.TotalSeconds;

                        if (bounceTimer > moveSpeed)
                        {
                            State = SlimeState.Fall;

                        }
                    }
                }
                else
                {
                    if (State == SlimeState.Jump || State == SlimeState.Fall)
                    {
                        bounceTimer = 0;
                        State = SlimeState.Down;
                        bounceSpeed = 0.2f;

                        world.SoundInterface.PlaySoundEffect("Sounds/pop2");
                    }
                    else
                    {
                        // Subtracting the phase length carries the overshoot, so 0.85 s spent in
                        // Up leaves 0.05 s toward the next Down.
                        bounceTimer += (float)time.ElapsedGameTime.TotalSeconds;

                        if (bounceTimer > bounceSpeed)
                        {
                            if (State == SlimeState.Down)
                            {
                                State = SlimeState.Up;
                                bounceTimer -= bounceSpeed;
                                bounceSpeed = 0.8f;
                            }
                            else
                            {
                                State = SlimeState.Down;
                                bounceTimer -= bounceSpeed;
                                bounceSpeed = 0.2f;
                            }
                        }
                    }
                }

                // A dead slime stops advancing its actions, yet the block below can still queue
                // one.
                if (Alive)
                    ActionManager.Update();

                // GridZ above 4 means z of 40 or more. The jump direction is East (1) or South (2)
                // with even odds.
                if (!ActionManager.HasActions)
                {
                    if (GridZ > 4)
                        ActionManager.AddAction(new MoveDownAction(this));
                    else
                        ActionManager.AddAction(new JumpOffAction(this, (FacingDirection)(RNG.Random.Next(2) == 0 ? 1 : 2)));
                }
            }
        }

        public override void OnDestroyed()
        {
            world.SoundInterface.PlaySoundEffect("Sounds/pop1");
        }
    }
}
