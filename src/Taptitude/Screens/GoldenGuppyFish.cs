/*
 * Defines a small fish that eats sprinkles, stays in the top of the tank and returns a DiamondLoot
 * from CreateDrop. It matches GuppyFish in mouth offset, diet, movement area, vision radius,
 * wiggle amount and drop delay. It differs in faster speeds, faster wiggling, a sell factor of
 * 8500 against 10, and a NoEatDuration of 0.75 days, which is 18 hours. Its only table entry is a
 * free downgrade to a plain Guppy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude.Sprites;
using MiveNix.Core;

namespace Taptitude.Screens
{
	public class GoldenGuppyFish : Fish
	{
        public static readonly Rectangle SourceRect = new Rectangle(123, 82, 17, 8);
        /// <summary>
        /// The Guppy downgrade costs 0 and still lists 50 experience, with Age null.
        /// </summary>
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Guppy",
                IsDowngrade = true,
                Name = "Guppy",
                Experience = 50,
                Age = null,
                Price = 0,
                Description = FishDescriptions.GuppyFishDescription,
                Create = s => new GuppyFish(s),
            },
        };

        public GoldenGuppyFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\GoldenGuppy"), new Vector2(8, 5));
            // Adds a random 8 to 12 seconds to the inherited _eatTime, so fish created together do
            // not share the same value.
            _eatTime += TimeSpan.FromSeconds(MathUtil.RandomFloat(8.0f, 12.0f));
        }

        protected override bool CanEat(Loot food)
        {
            if (food is FishSprinklesLoot)
                return true;
            return base.CanEat(food);
        }
        /// <summary>
        /// Whenever no move is in progress, starts a new move to a random point in
        /// Screen.TopTankArea, which keeps this fish in the upper tank area.
        /// </summary>
        protected override void UpdateCore (float elapsedTime, DateTime realTime)
        {
			if (IsMoving == false) {
				MoveTo (MathUtil.RandomPointInRect (Screen.TopTankArea), false);
			}
		}

        public override float Speed
        {
            get { return 60.0f; }
        }
        public override float BurstSpeed
        {
            get { return 90.0f; }
        }
        public override float BurstDuration
        {
            get { return 1.5f; }
        }
        public override float BurstRecover
        {
            get { return 0.8f; }
        }
        public override Vector2 MouthOffset
        {
            get { return new Vector2(2, 3); }
        }
        public override float VisionRadius
        {
            get { return 100.0f; }
        }
        public override float WiggleAmount
        {
            get { return 0.09817477f; }
        }
        public override float WiggleSpeed
        {
            get { return 15.0f; }
        }
        public override TimeSpan NoEatDuration
        {
            get { return TimeSpan.FromDays(0.75); }
        }
        public override float DropDelay
        {
            get { return 3.0f;}
        }
        public override double SellFactor
        {
            get 
            { 
                return 8500;
            }
        }
        protected override Loot CreateDrop(Sprite parent)
        {
            return new DiamondLoot(Screen, parent, Position);
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
     }
}
