/*
 * Declares four elemental fish, each a thin subclass of UpgradeDropFish. Each inherits movement,
 * diet and timing, and adds only a texture, a sell factor, an upgrade table and a CreateDrop.
 * Every CreateDrop follows the same path: fetch UpgradeInventoryService from ServiceCache for
 * Screen.TaptitudeGame, look up one upgrade by a lowercase key, and wrap it in an UpgradeLoot at
 * the fish's current Position. The tables link the classes: Water can become Air, Air downgrades
 * back to Water, Earth downgrades to Beta, and Fire downgrades to Joker.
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
	#region Various Elementals
	public class FireElementalFish : UpgradeDropFish
    {
        public static readonly Rectangle SourceRect = new Rectangle(140, 57, 48, 34);
        
        /// <summary>
        /// The single entry is a 100-price downgrade to Joker, cheaper than the 250 a BetaFish
        /// charges for the same downgrade.
        /// </summary>
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Joker",
                Name = "Joker",
                Experience = null,
                Age = null,
                Price = 100,
                IsDowngrade = true,
                Description = FishDescriptions.JokerFishDescription,
                Create = s => new JokerFish(s),
            },
        };

        public FireElementalFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\FireElemental"), new Vector2(28, 17));
        }

        protected override Loot CreateDrop(Sprite parent)
        {
            // The service is looked up again on every drop rather than kept in a field.
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
            // The key must match an upgrade name the inventory knows. Earth, Water and Air repeat
            // this pattern with their own keys.
            Upgrade fire = inventory.GetUpgrade("fire");
            // The loot is tied to the parent sprite passed in and to this fish's Position at the
            // moment of the drop.
            return new UpgradeLoot(Screen, fire, parent, Position);
        }

        /// <summary>
        /// Sell factors differ per element: Fire 100, Earth 300, Water 250 and Air 350.
        /// </summary>
        public override double SellFactor
        {
            get { return 100; }
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
   }

    public class EarthElementalFish : UpgradeDropFish
    {
        public static readonly Rectangle SourceRect = new Rectangle(140, 127, 48, 34);

        /// <summary>
        /// The only entry is a 250-price downgrade to BetaFish. BetaFish in turn lists Earth
        /// Elemental as an upgrade at 600 experience, 8 days and 4000, so the two can be swapped
        /// back and forth.
        /// </summary>
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Beta",
                Name = "Beta",
                Experience = null,
                Age = null,
                Price = 250,
                IsDowngrade = true,
                Description = FishDescriptions.BetaFishDescription,
                Create = s => new BetaFish(s),
            },
        };

        public EarthElementalFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\EarthElemental"), new Vector2(28, 17));
        }

        protected override Loot CreateDrop(Sprite parent)
        {
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
            Upgrade earth = inventory.GetUpgrade("earth");
            return new UpgradeLoot(Screen, earth, parent, Position);
        }

        public override double SellFactor
        {
            get { return 300; }
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
    }

    public class WaterElementalFish : UpgradeDropFish
    {
        public static readonly Rectangle SourceRect = new Rectangle(140, 92, 48, 34);

        /// <summary>
        /// The upgrade to Air Elemental needs 600 experience and 7 days at a price of 4000. The
        /// Mommy entry is a 250 downgrade with null experience and age.
        /// </summary>
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\AirElemental",
                Name = "Air Elemental",
                Experience = 600,
                Age = TimeSpan.FromDays(7),
                Price = 4000,
                Description = FishDescriptions.AirElementalFishDescription,
                Create = s => new AirElementalFish(s),
            },
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\Mommy",
                Name = "Mommy",
                Experience = null,
                Age = null,
                Price = 250,
                IsDowngrade = true,
                Description = FishDescriptions.MommyFishDescription,
                Create = s => new MommyFish(s),
            },
        };

        public WaterElementalFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\WaterElemental"), new Vector2(28, 17));
        }

        protected override Loot CreateDrop(Sprite parent)
        {
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
            Upgrade water = inventory.GetUpgrade("water");
            return new UpgradeLoot(Screen, water, parent, Position);
        }

        public override double SellFactor
        {
            get { return 250; }
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
    }
    public class AirElementalFish : UpgradeDropFish
    {
        public static readonly Rectangle SourceRect = new Rectangle(192, 92, 48, 34);

        /// <summary>
        /// Unlike the other downgrade entries, Experience and Age are not set here at all, so they
        /// keep whatever defaults FishUpgrade gives them.
        /// </summary>
        private static FishUpgrade[] s_upgrades =
        {
            new FishUpgrade
            {
                TexturePath = "Images\\FishFeeder\\WaterElemental",
                Name = "Water Elemental",
                Price = 250,
                IsDowngrade = true,
                Description = FishDescriptions.WaterElementalFishDescription,
                Create = s => new WaterElementalFish(s),
            },
        };

        public AirElementalFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\AirElemental"), new Vector2(28, 17));
        }
        /// <summary>
        /// Scales the inherited UpgradeDropFish delay of 10.0 by 0.8, giving 8.0. Air therefore
        /// runs a shorter drop delay than the other three elementals, which keep 10.0.
        /// </summary>
        public override float DropDelay
        {
            get
            {
                return base.DropDelay * 0.8f;
            }
        }
        protected override Loot CreateDrop(Sprite parent)
        {
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
            Upgrade air = inventory.GetUpgrade("air");
            return new UpgradeLoot(Screen, air, parent, Position);
        }

        public override double SellFactor
        {
            get { return 350; }
        }

        public override IEnumerable<FishUpgrade> GetFishUpgrades()
        {
            return s_upgrades;
        }
    }
    #endregion
}
