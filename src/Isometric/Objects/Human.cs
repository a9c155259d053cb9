/*
 * A mobile object whose move and pause values are half its base values, that advances its queued
 * actions every frame, and that dies on touching an enemy.
 */
using System;
using MiveNix.Core;
using Isometric.Blocks;
using MiveNix.Animation;

namespace Isometric.Objects
{
    public class Human : Mobile
    {
        public enum HumanType { Human, RichMan, Skeleton, Zombie, Slime }
        public HumanType Type;

        public override float MoveSpeed { get { return base.MoveSpeed * 0.5f; } }
        public override float PauseSpeed { get { return base.PauseSpeed * 0.5f; } }

        public Human(BlockWorld world, ClockManager clockManager)
            : base (world, clockManager)
        {
        }

        public override void Update(GameEngineTime time)
        {
            base.Update(time);

            // Runs after base.Update, so the actions see the ground state that was just refreshed.
            ActionManager.Update();
        }

        public override void OnCollision(PhysicalObject other)
        {
            base.OnCollision(other);
            // Skeleton and Slime both derive from Enemy, so either one kills it; a LootSlime is
            // not an Enemy and does not.
            if (other is Enemy)
            {
                this.Alive = false;
            }
        }
    }
}
