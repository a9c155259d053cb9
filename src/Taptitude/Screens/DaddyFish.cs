/*
 * A carnivorous fish that swims between random points in the tank and eats JokerFish as well as
 * whatever the base Fish rules allow. Each drop it makes is a random upgrade drawn from the
 * inventory service, redrawn until it is none of four excluded upgrades. Its upgrade menu offers a
 * Horsey upgrade at 1000000, with Experience 2800 and an Age of 28 days set, and a Beta downgrade
 * at 250. Every stat is a fixed override, for example a base Speed of 30 rising to 80 in bursts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class DaddyFish : Fish
    {
        /// <summary>
        /// A 76 by 43 region at the origin; HorseyFish's region starts at y 43, directly below this
        /// one.
        /// </summary>
        public static readonly Rectangle SourceRect = new Rectangle(0, 0, 76, 43);

        #region Static upgrades
        /// <summary>
        /// One array shared by every DaddyFish, and GetFishUpgrades returns this same instance each
        /// time.
        /// </summary>
        private static FishUpgrade[] s_upgrades = new FishUpgrade[]
        {
            new FishUpgrade
            {
                TexturePath = @"Images\FishFeeder\Horsey",
                Name = "Horsey",
                Experience = 2800,
                Age = TimeSpan.FromDays(28),
                Price = 1000000,
                Description = FishDescriptions.HorseyFishDescription,
                Create = s => new HorseyFish(s)
            },
            new FishUpgrade
            {
                TexturePath = @"Images\FishFeeder\Beta",
                Name = "Beta",
                Price = 250,
                IsDowngrade = true,
                Description = FishDescriptions.BetaFishDescription,
                Create = s => new BetaFish(s)
            },
        };
        #endregion

        #region Constructors
        public DaddyFish(FishFeederScreen screen)
            : base(screen)
        {
            // The texture is loaded through the screen's content manager, which XNA caches, so
            // repeated constructions reuse one texture.
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\FishFeeder\Daddy"),
                new Vector2(46, 21));
        }
        #endregion

        public override bool IsCarnivore
        {
            get { return true; }
        }

        #region Story
        protected override bool CanEat(Fish food)
        {
            // JokerFish is accepted before the base check, so it is edible even where the base
            // rules would reject it.
            if (food is JokerFish)
                return true;
            return base.CanEat(food);
        }

        protected override IEnumerable<string> GetHungryDescription()
        {
            return new string[]
            {
                "This fish likes to eat Jokers's.  A Mommy fish will produce one Guppy per day, then you can upgrade it to a Joker." 
            };
        }

        public override Vector2 MouthOffset
        {
            get { return new Vector2(27, 6); }
        }
        #endregion

        #region Update / Draw
        /// <summary>
        /// Whenever the previous move has finished, a new random target inside the tank area is
        /// chosen, so the fish keeps drifting without stopping.
        /// </summary>
        protected override void UpdateCore(float elapsedTime, DateTime realTime)
        {
            if (!IsMoving)
            {
                MoveTo(MathUtil.RandomPointInRect(Screen.TankArea), false);
            }
        }
        #endregion

        #region Stats
        public override float Speed
        {
            get { return 30; }
        }

        public override float BurstSpeed
        {
            get { return 80; }
        }

        public override float BurstDuration
        {
            get { return 2.5f; }
        }

        public override float BurstRecover
        {
            get { return .5f; }
        }

        public override float VisionRadius
        {
            get { return 200; }
        }

        public override float WiggleAmount
        {
            get { return .0245436926f; }
        }

        public override float WiggleSpeed
        {
            get { return 3.0f; }
        }

        public override TimeSpan NoEatDuration
        {
            get { return TimeSpan.FromDays(2); }
        }

        public override float DropDelay
        {
            get { return 10; }
        }

        public override double SellFactor
        {
            get { return 3600.0; }
        }

        #endregion

        /// <summary>
        /// Draws upgrades from the shared inventory service in a loop, rejecting FishSprinkles,
        /// FishPellets, BlueBirthPill and GoldenBirthPill by their serialize name. The loop ends
        /// only on a draw outside that list, and the loot is placed at this fish's current
        /// position.
        /// </summary>
        protected override Loot CreateDrop(Sprite parent)
        {
            var manager = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
            Upgrade upgrade = null;
            while (upgrade == null)
            {
                upgrade = manager.GetRandomLootUpgrade();
                if (upgrade.SerializeName == "FishSprinkles" ||
                    upgrade.SerializeName == "FishPellets" ||
                    upgrade.SerializeName == "BlueBirthPill" ||
                    upgrade.SerializeName == "GoldenBirthPill")
                {
                    upgrade = null;
                }
            }

            return new UpgradeLoot(Screen, upgrade, parent, Position);
        }

        /// <summary>
        /// Every DaddyFish returns the same static array.
        /// </summary>
        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
    }
}
