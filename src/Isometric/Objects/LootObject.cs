/*
 * Loot that sinks one unit at a time until it rests on its block stack, then waits to be picked
 * up. A Human touching it kills it and fires OnCollected, and its destruction plays a sound.
 */
using System;
using Isometric.Blocks;
using MiveNix.Animation;

namespace Isometric.Objects
{
    public class LootObject : Mobile
    {
        public Action<LootObject> OnCollected;

        public enum LootState { Initializing, Waiting }

        public LootState State;

        public override float PauseSpeed { get { return base.PauseSpeed * 5; } }

        float waitTimer = 0;
        float waitSpeed = 0.01f;

        float bounceSpeed = 0.2f;
        float bounceTimer = 0f;

        float moveSpeed = 1f;

        public LootObject(BlockWorld world, ClockManager clockManager)
            : base (world, clockManager)
        {
        }

        public override void Update(MiveNix.Core.GameEngineTime time)
        {
            base.Update(time);

            if (State == LootState.Initializing)
            {
                if (!OnGround)
                {
                    // Elapsed time accumulates so that each 0.01 s lowers z by one: 0.035 s gives
                    // three steps and carries about 0.005 s to the next frame, and the loop stops
                    // early on landing.
                    waitTimer += (float)time.ElapsedGameTime.TotalSeconds;

                    while (waitTimer > waitSpeed && !OnGround)
                    {
                        waitTimer -= waitSpeed;

                        z--;

                        UpdateOnGround();
                    }
                }
                else
                    State = LootState.Waiting;
            }
        }

        public override void OnDestroyed()
        {
            world.SoundInterface.PlaySoundEffect("Sounds/powerup");
        }

        public override void OnCollision(PhysicalObject other)
        {
            base.OnCollision(other);
            if (other is Human)
            {
                Alive = false;
                // This is invoked directly, so OnCollected must be assigned before a Human can
                // reach this object.
                OnCollected(this);
            }
        }
    }
}
