/*
 * Defines a mid-tier fish that eats pellets, roams the whole tank area, and drops either a dollar
 * bill or a coin. Its upgrade table is the widest branch seen here: Beta, Mommy and Fire Elemental
 * are upgrades with different requirements, and Guppy is a downgrade. Movement follows the same
 * pattern as the other fish, picking a new random target in Screen.TankArea each time the previous
 * move has ended.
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
using MiveNix.Core;

namespace Taptitude.Screens
{
    public class JokerFish : Fish
    {
        public static readonly Rectangle SourceRect = new Rectangle(105, 66, 33, 16);

        /// <summary>
        /// Requirements as stored are: Beta at 100 experience, 1 day and 250; Fire Elemental at
        /// 200, 2 days and 1000; Mommy at 300, 3 days and 2000. Guppy is a 100-price downgrade with
        /// null experience and age.
        /// </summary>
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Beta",
                Name = "Beta",
                Experience = 100,
                Age = TimeSpan.FromDays(1),
                Price = 250,
                Description = FishDescriptions.BetaFishDescription,
                Create = s => new BetaFish(s),
            },
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Mommy",
                Name = "Mommy",
                Experience = 300,
                Age = TimeSpan.FromDays(3),
                Price = 2000,
                Description = FishDescriptions.MommyFishDescription,
                Create = s => new MommyFish(s),
            },
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\FireElemental",
                Name = "Fire Elemental",
                Experience = 200,
                Age = TimeSpan.FromDays(2),
                Price = 1000,
                Description = FishDescriptions.FireElementalFishDescription,
                Create = s => new FireElementalFish(s),
            },
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Guppy",
                Name = "Guppy",
                Experience = null,
                Age = null,
                Price = 100,
                IsDowngrade = true,
                Description = FishDescriptions.GuppyFishDescription,
                Create = s => new GuppyFish(s),
            },
        };

        public JokerFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\Joker"), new Vector2(20, 9));
        }

        /// <summary>
        /// Only pellets are added on top of the base rule; sprinkles are left to whatever Fish
        /// decides.
        /// </summary>
        protected override bool CanEat(Loot food)
        {
            if (food is FishPelletLoot)
                return true;
            return base.CanEat(food);
        }

        /// <summary>
        /// Returns the same text UpgradeDropFish returns, built as a new array on each call.
        /// </summary>
        protected override IEnumerable<string> GetHungryDescription()
        {
            return new string[] { 
                "This fish likes to eat pellets.  You can buy them in the upgrade inventory."
            };
        }
        public override Vector2 MouthOffset
        {
            get { return new Vector2(10, 0); }
        }
        protected override void UpdateCore (float elapsedTime, DateTime realTime)
        {
			if (IsMoving == false) {
				// Uses the full TankArea, unlike Guppy, which uses the top area, and Beta, which
				// uses the bottom area.
				MoveTo (MathUtil.RandomPointInRect (Screen.TankArea), false);
			}
		}

        public override float Speed
        {
            get { return 40.0f; }
        }
        public override float BurstSpeed
        {
            get { return 80.0f; }
        }
        public override float BurstDuration
        {
            get { return 0.75f; }
        }
        public override float BurstRecover
        {
            get { return 0.5f; }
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
            // Two days, between Guppy's three and UpgradeDropFish's one.
            get { return TimeSpan.FromDays(2); }
        }
        public override float DropDelay
        {
            get { return 3.0f; }
        }
        public override double SellFactor
        {
            get { return 50; }
        }
        protected override Loot CreateDrop(Sprite parent)
        {
            // Dollar bills come from the false outcome of RandomBool(0.8f) and coins from the true
            // one. If RandomBool(p) is true with probability p, that gives a dollar on about one
            // drop in five.
            if (!MathUtil.RandomBool(0.8f))
            {
                return new DollarLoot(Screen, parent, Position);
            }
            return new CoinLoot(Screen, parent, Position);
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
     }
}
