/*
 * Steering controllers for shooter mobiles: each holds the Mobile it drives, picks a heading once
 * per update and passes it to Mobile.Move. Both concrete controllers keep a timer of 1 to 10
 * seconds. When the timer runs out or the mob stood still, they choose a random heading; when the
 * mob hit a boundary, they head along the vector from the mob back to the world origin. Otherwise
 * RandomAI keeps its rotation, while FlockingAI blends its own heading with pulls and pushes from
 * neighbours, or follows the damage direction after a hit.
 */
using System;

using Microsoft.Xna.Framework;
using MiveNix.Core;
using XNAEngine;

namespace Taptitude.Source.Screens.Games.Shooter.AI
{
	/// <summary>
	/// The driven mob is fixed at construction; subclasses reach it through Mob.
	/// </summary>
	public abstract class MobAI : IMobAI
	{
        public abstract void Update(GameEngineTime time);

        private Mobile mob;
        public Mobile Mob
        {
            get { return mob; }
        }

        public MobAI(Mobile mob)
        {
            this.mob = mob;
        }
	}

    public class FlockingAI : MobAI
    {
        /// <summary>
        /// Seconds until the next forced random heading, drawn as 1 + NextDouble() * 9, which lies
        /// in [1, 10).
        /// </summary>
        float timer = 0;

        public FlockingAI(Mobile mob) : base(mob) 
        { 
            timer = 1 + (float)mob.Screen.Random.NextDouble() * 9;
        }

        public override void Update(GameEngineTime time)
        {
            timer -= (float)time.ElapsedGameTime.TotalSeconds;
            float direction;
            // Velocity is zero when the mob did not move last update or was stopped by another
            // mob, so a stuck mob picks a fresh random heading at once.
            if (timer < 0 || Mob.Velocity == Vector2.Zero)
            {
                timer = 1 + (float)Mob.Screen.Random.NextDouble() * 9;
                direction = (float)Mob.Screen.Random.NextDouble() * MathHelper.TwoPi;
            }
            else if (Mob.BumpedWall)
            {
                // BumpedWall is still the previous update's flag, because Mobile.Update runs the
                // AI before clearing it.
                Vector2 vDirection = -Mob.Position;
                direction = MathUtils.GetAngle(vDirection);
                timer = 1 + (float)Mob.Screen.Random.NextDouble() * 9;
            }
            else
            {
                // Starts from the current heading as a unit vector weighted by 2, so neighbours
                // must outweigh it to change course.
                Vector2 v = Mob.Velocity;
                if (v != Vector2.Zero)
                {
                    v.Normalize();
                }

                float weight = 2.0f;
                v = v * weight;

                Vector2 pushDir = Vector2.Zero;

                // After a bullet hit, DamageVector points back along the bullet's path toward the
                // shooter. It replaces the flocking blend until Mobile clears it when the hurt
                // flash has faded.
                if (Mob.DamageVector != Vector2.Zero)
                {
                    v = Mob.DamageVector * weight;
                }
                else
                {
                    // The lambda captures v and weight, so its changes reach the outer locals.
                    // Each neighbour the spatial index yields adds a vector and a weight.
                    Mob.Screen.SpatialIndex.Interact(Mob, 14 * 14, (m) =>
                        {
                            if (pushDir != Vector2.Zero)
                            {
                                return;
                            }

                            Vector2 vDist = m.Position - Mob.Position;
                            Vector2 vVel = m.Velocity;
                            float fDist = vDist.LengthSquared();
                            if (vDist != Vector2.Zero)
                            {
                                vDist.Normalize();
                            }
                            if (vVel != Vector2.Zero)
                            {
                                vVel.Normalize();
                            }

                            // Mobs of another team attract the mob with four times their unit
                            // direction.
                            if (m.Team != Mob.Team)
                            {
                                if (fDist > 64.0f * 32.0f)
                                {
                                    v += vDist * 4;
                                }
                                else
                                {
                                    v += vDist * 4;
                                }
                                weight += 4;
                            }
                            else
                            {
                                // A teammate beyond 64 units (squared distance 4096) that runs the
                                // same AI type adds cohesion and alignment. A closer teammate, or
                                // one with another AI, repels with weight 40, which dominates the
                                // sum.
                                if (fDist > 64.0f * 64.0f && m.AI.GetType().Equals(GetType()))
                                {
                                    v += vDist + vVel;
                                    weight += 2;
                                }
                                else
                                {
                                    v -= vDist * 40;
                                    weight += 40;
                                }
                            }
                        }
                    );
                }

                // Turns the sum into a weighted average; weight starts at 2 and only grows, so it
                // is positive here.
                if (weight > 0)
                {
                    v /= weight;
                }

                if (pushDir != Vector2.Zero)
                {
                    v = pushDir;
                }

                direction = MathUtils.GetAngle(v);
            }

            Mob.Move(direction);
        }
    }

    public class RandomAI : MobAI
    {
        float timer = 0;

        public RandomAI(Mobile mob) : base(mob)
        {
            timer = 1 + (float)mob.Screen.Random.NextDouble() * 9;
        }

        public override void Update(GameEngineTime time)
        {
            timer -= (float)time.ElapsedGameTime.TotalSeconds;
            float direction;
            if (timer < 0 || Mob.Velocity == Vector2.Zero)
            {
                timer = 1 + (float)Mob.Screen.Random.NextDouble() * 9;
                direction = (float)Mob.Screen.Random.NextDouble() * MathHelper.TwoPi;
            }
            else if (Mob.BumpedWall)
            {
                Vector2 vDirection = -Mob.Position;
                direction = MathUtils.GetAngle(vDirection);
                timer = 1 + (float)Mob.Screen.Random.NextDouble() * 9;
            }
            else
            {
                // Between timer expiries, RandomAI keeps its current facing.
                direction = Mob.Rotation;
            }
            Mob.Move(direction);
        }
    }
}
