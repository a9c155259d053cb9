/*
 * A slime that drops into place, then hops around the board swallowing any loot it touches. On its
 * stack it alternates Down and Up phases, in the air it is in Jump and then Fall, and whenever its
 * action queue empties it queues either a move down or a jump off. Touching a Slime destroys it
 * only while it holds nothing. Touching a Human passes every swallowed item to that item's own
 * OnCollected, plays a hurt sound, kills it and marks it as killed by the player.
 */
using System;
using System.Collections.Generic;
using Isometric.Blocks;
using MiveNix.Animation;
using Isometric.Actions;

namespace Isometric.Objects
{
    public class LootSlime : Mobile
    {
        public Action<LootSlime, LootObject> OnCollected;

        public enum SlimeState { Initializing, Down, Up, Jump, Fall }

        public SlimeState State;

        public override float PauseSpeed { get { return base.PauseSpeed * 5; } }

        float waitTimer = 0;
        float waitSpeed = 0.005f;

        float bounceSpeed = 0.2f;
        float bounceTimer = 0f;

        float moveSpeed = 1f;

        public bool KilledByPlayer;

        public List<LootObject> Contents = new List<LootObject>();

        public LootSlime(BlockWorld world, ClockManager clockManager)
            : base (world, clockManager)
        {
        }

        public override void Update(MiveNix.Core.GameEngineTime time)
        {
            base.Update(time);

            if (State == SlimeState.Initializing)
            {
                if (!OnGround)
                {
                    // This is the same fall as loot but twice as fast: each 0.005 s of accumulated
                    // time lowers z by one until it lands.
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
                    State = SlimeState.Down;
                    waitSpeed = 0.5f;
                    waitTimer = 0;
                    world.SoundInterface.PlaySoundEffect("Sounds\\pop2");
                }
            }
            else
            {
                if (!OnGround)
                {
                    // Leaving the stack from a ground phase starts Jump with a fresh timer; after
                    // more than moveSpeed (1 s) in the air it counts as Fall.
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
                    // Any landing resets to a short Down phase of 0.2 s and plays the pop.
                    if (State == SlimeState.Jump || State == SlimeState.Fall)
                    {
                        bounceTimer = 0;
                        State = SlimeState.Down;
                        bounceSpeed = 0.2f;

                        world.SoundInterface.PlaySoundEffect("Sounds\\pop2");
                    }
                    else
                    {
                        bounceTimer += (float)time.ElapsedGameTime.TotalSeconds;

                        // On the ground Down lasts 0.2 s and Up 0.8 s. Subtracting the phase
                        // length keeps the overshoot, so 0.25 s spent in Down leaves 0.05 s
                        // counted toward Up.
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

                // A dead slime stops advancing its actions, but the block below can still queue a
                // new one.
                if (Alive)
                    ActionManager.Update();

                if (!ActionManager.HasActions)
                {
                    // Above grid level 4 (z of 40 or more) it moves down; otherwise it jumps off
                    // facing East (1) or South (2) with even odds.
                    if (GridZ > 4)
                        ActionManager.AddAction(new MoveDownAction(this));
                    else
                        ActionManager.AddAction(new JumpOffAction(this, (FacingDirection)(RNG.Random.Next(2) == 0 ? 1 : 2)));
                }
            }
        }

        public override void OnDestroyed()
        {
            world.SoundInterface.PlaySoundEffect("Sounds\\pop1");
        }

        public override void OnCollision(PhysicalObject other)
        {
            base.OnCollision(other);

            if (other is LootObject)
            {
                // The loot is killed and kept, so it can be paid out later if a Human pops this
                // slime; OnCollected must be assigned.
                LootObject lo = other as LootObject;
                lo.Alive = false;
                Contents.Add(lo);
                OnCollected(this, lo);
            }
            else if (other is Slime)
            {
                // A Slime destroys only an empty slime.
                if (Contents.Count == 0)
                    Alive = false;
            }
            else if (other is Human)
            {
                // Each item's own OnCollected fires here, so every stored item needs that callback
                // set.
                foreach (LootObject lo in Contents)
                {
                    lo.OnCollected(lo);
                }

                world.SoundInterface.PlaySoundEffect("Sounds\\Hurt");

                Alive = false;

                KilledByPlayer = true;
            }
        }
    }
}
