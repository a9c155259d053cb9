/*
 * Defines a tank fish that eats sprinkles or pellets, wanders the bottom of the tank, and produces
 * no loot of its own. Its movement speeds, timings and diet are set through overridden members.
 * Its FishUpgrade table lists three fish it can be turned into and a Joker downgrade. Each entry's
 * Create delegate builds the replacement fish on the same FishFeederScreen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Input;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	public class BetaFish : Fish
	{
        public static readonly Rectangle SourceRect = new Rectangle(30, 73, 27, 26);

        /// <summary>
        /// Shared by every BetaFish, and GetFishUpgrades hands out this array itself rather than a
        /// copy. Three entries carry Experience, Age and Price requirements; for example, Sparkles
        /// needs 1000 experience, 10 days and a price of 15000. The Joker entry leaves both
        /// Experience and Age null and is flagged IsDowngrade.
        /// </summary>
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Sparkles",
                Name = "Sparkles",
                Experience = 1000,
                Age = TimeSpan.FromDays(10),
                Price = 15000,
                Description = FishDescriptions.SparklesFishDescription,
                Create = s => new SparklesFish(s),
            },
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Daddy",
                Name = "Daddy",
                Experience = 2100,
                Age = TimeSpan.FromDays(21),
                Price = 150000,
                Description = FishDescriptions.DaddyFishDescription,
                Create = s => new DaddyFish(s),
            },
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\EarthElemental",
                Name = "Earth Elemental",
                Experience = 600,
                Age = TimeSpan.FromDays(8),
                Price = 4000,
                Description = FishDescriptions.EarthElementalFishDescription,
                Create = s => new EarthElementalFish(s),
            },
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Joker",
                Name = "Joker",
                Experience = null,
                Age = null,
                Price = 250,
                IsDowngrade = true,
                Description = FishDescriptions.JokerFishDescription,
                Create = s => new JokerFish(s),
            },
        };

        
        public BetaFish(FishFeederScreen screen)
            : base(screen)
        {
            // The texture is loaded through the screen's content manager each time a BetaFish is
            // built, and the fixed vector is passed to Frame along with it.
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\Beta"), new Vector2(18, 16));
        }

        public override bool IsCollector
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Sprinkles and pellets are accepted outright. Any other food falls through to the base
        /// rule, so anything Fish allows is still allowed.
        /// </summary>
        protected override bool CanEat(Loot food)
        {
            if (food is FishSprinklesLoot || food is FishPelletLoot)
                return true;
            return base.CanEat(food);
        }

        /// <summary>
        /// Returns a new one-line array on each call, naming both foods that CanEat accepts.
        /// </summary>
        protected override IEnumerable<string> GetHungryDescription()
        {
            return new string[] { 
                "This fish likes to eat sprinkles and pellets.  You can buy them in the upgrade inventory."
            };
        }

        public override Vector2 MouthOffset
        {
            get { return new Vector2(9, 0); }
        }
        /// <summary>
        /// On each update with no move in progress, picks a random point in Screen.BottomTankArea
        /// and starts a move there. This keeps the fish wandering the bottom area, choosing a new
        /// target as soon as it stops.
        /// </summary>
        protected override void UpdateCore (float elapsedTime, DateTime realTime)
        {
			if (IsMoving == false) {
				MoveTo (MathUtil.RandomPointInRect (Screen.BottomTankArea), false);
			}
		}

        public override float Speed
        {
            get { return 40.0f; }
        }
        public override float BurstSpeed
        {
            get { return 60.0f; }
        }
        public override float BurstDuration
        {
            get { return 1.0f; }
        }
        public override float BurstRecover
        {
            get { return 0.2f; }
        }
        public override float VisionRadius
        {
            get { return 100.0f; }
        }
        public override float WiggleAmount
        {
            get { return 0.049087387f; }
        }
        public override float WiggleSpeed
        {
            get { return 7.0f; }
        }
        public override TimeSpan NoEatDuration
        {
            get { return TimeSpan.FromDays(4); }
        }
        public override float DropDelay
        {
            get { return 5.0f; }
        }
        public override double SellFactor
        {
            get { return 100; }
        }
        /// <summary>
        /// Reports false, which matches CreateDrop below returning null instead of a Loot.
        /// </summary>
        public override bool CanDropLoot()
        {
            return false;
        }
        protected override Loot CreateDrop(Sprite parent)
        {
            return null; // beta fish will never drop loot
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
    }
}
