/*
 * Defines the basic fish: it eats sprinkles, wanders the top of the tank, and returns a CoinLoot
 * each time CreateDrop is called. Its single upgrade entry turns it into a JokerFish with
 * Experience 50, no Age and Price 0. JokerFish lists Guppy back as a 100-price downgrade.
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
	public class GuppyFish : Fish
	{
        public static readonly Rectangle SourceRect = new Rectangle(105, 82, 17, 8);
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Joker",
                Name = "Joker",
                Experience = 50,
                Age = null,
                Price = 0,
                Description = FishDescriptions.JokerFishDescription,
                Create = s => new JokerFish(s),
            },
        };

        public GuppyFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\Guppy"), new Vector2(8,5));
            // Adds a random 8 to 12 seconds to the inherited _eatTime for each instance, the same
            // staggering GoldenGuppyFish uses.
            _eatTime += TimeSpan.FromSeconds(MathUtil.RandomFloat(8.0f, 12.0f));
        }

        /// <summary>
        /// Only sprinkles are added here. Pellets are not named, so they are eaten only if the base
        /// rule allows them.
        /// </summary>
        protected override bool CanEat(Loot food)
        {
            if (food is FishSprinklesLoot)
                return true;
            return base.CanEat(food);
        }
        protected override void UpdateCore (float elapsedTime, DateTime realTime)
        {
			// When the last move has ended, the next target is a random point in
			// Screen.TopTankArea, the same area GoldenGuppyFish uses.
			if (IsMoving == false) {
				MoveTo (MathUtil.RandomPointInRect (Screen.TopTankArea), false);
			}
		}

        public override float Speed
        {
            get { return 30.0f; }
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
            get { return 10.0f; }
        }
        /// <summary>
        /// Three days, compared with 0.75 for the golden variant, 2 for Joker and 4 for Beta.
        /// </summary>
        public override TimeSpan NoEatDuration
        {
            get { return TimeSpan.FromDays(3); }
        }
        public override float DropDelay
        {
            get { return 3.0f;}
        }
        public override double SellFactor
        {
            get { return 10; }
        }
        protected override Loot CreateDrop(Sprite parent)
        {
            return new CoinLoot(Screen, parent, Position);
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
     }
}
