/*
 * Supplies the behaviour shared by the elemental fish: a pellet diet, wandering anywhere in the
 * tank, slow cruising with long bursts, a wide vision radius, and a 10-second drop delay.
 * Subclasses add their own texture, CreateDrop, sell factor and upgrade table. AirElementalFish
 * also scales DropDelay from the value set here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using MiveNix.Core;

namespace Taptitude.Screens
{
	public abstract class UpgradeDropFish : Fish
	{
        public UpgradeDropFish(FishFeederScreen screen) : base(screen) { }

        /// <summary>
        /// Pellets are added on top of the base rule, and every elemental subclass inherits this
        /// diet unchanged.
        /// </summary>
        protected override bool CanEat(Loot food)
        {
            if (food is FishPelletLoot)
                return true;
            return base.CanEat(food);
        }
        protected override IEnumerable<string> GetHungryDescription()
        {
            return new string[] { "This fish likes to eat pellets.  You can buy them in the upgrade inventory." };

        }

        protected override void UpdateCore (float elapsedTime, DateTime realTime)
        {
			if (IsMoving == false) {
				MoveTo (MathUtil.RandomPointInRect (Screen.TankArea), false);
			}
		}

        public override float Speed
        {
            get { return 20.0f; }
        }
        public override float BurstSpeed
        {
            get { return 60.0f; }
        }
        public override float BurstDuration
        {
            get { return 2.5f; }
        }
        public override float BurstRecover
        {
            get { return 0.3f; }
        }
        public override Vector2 MouthOffset
        {
            get { return new Vector2(25, 6); }
        }
        public override float VisionRadius
        {
            // Twice the 100 used by Guppy, Golden Guppy, Joker and Beta.
            get { return 200.0f; }
        }
        public override float WiggleAmount
        {
            get { return 0.049087387f; }
        }
        public override float WiggleSpeed
        {
            get { return 4.0f; }
        }
        public override TimeSpan NoEatDuration
        {
            get { return TimeSpan.FromDays(1); }
        }
        /// <summary>
        /// A subclass that multiplies base.DropDelay starts from this 10.0; AirElementalFish's
        /// factor of 0.8 yields 8.0.
        /// </summary>
        public override float DropDelay
        {
            get { return 10.0f;}
        }
    }
}
