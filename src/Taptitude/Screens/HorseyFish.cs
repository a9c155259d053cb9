/*
 * A MommyFish variant whose births depend on the pill it takes. A golden birth pill yields a
 * GoldenGuppyFish, and any other loot that reaches CreateChildFish yields a JokerFish. Blue and
 * golden birth pills both count as birth pills. It also eats sprinkles on top of the base rules,
 * drops only diamonds, and can be downgraded to Biter or Daddy for 250 each.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class HorseyFish : MommyFish
    {
        /// <summary>
        /// A 29 by 62 region beginning at y 43, just below DaddyFish's 43-pixel-tall region.
        /// </summary>
        public static readonly Rectangle SourceRect = new Rectangle(0, 43, 29, 62);

        #region Static upgrades
        /// <summary>
        /// Both entries are downgrades, and one array is shared across every HorseyFish.
        /// </summary>
        private static FishUpgrade[] s_upgrades = new FishUpgrade[]
        {
            new FishUpgrade
            {
                TexturePath = @"Images\FishFeeder\Biter",
                Name = "Biter",
                Price = 250,
                IsDowngrade = true,
                Description = FishDescriptions.BiterFishDescription,
                Create = s => new BiterFish(s)
            },
            new FishUpgrade
            {
                TexturePath = @"Images\FishFeeder\Daddy",
                Name = "Daddy",
                Price = 250,
                IsDowngrade = true,
                Description = FishDescriptions.DaddyFishDescription,
                Create = s => new DaddyFish(s)
            },
        };
        #endregion

        #region Constructors
        public HorseyFish(FishFeederScreen screen)
            : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\FishFeeder\Horsey"),
                new Vector2(13, 23));
        }
        #endregion

        /// <summary>
        /// Only GoldenBirthPillLoot is checked, so a blue pill or any other loot falls through to a
        /// JokerFish.
        /// </summary>
        protected override Fish CreateChildFish(Loot loot)
        {
            if (loot is GoldenBirthPillLoot)
                return new GoldenGuppyFish(Screen);
            return new JokerFish(Screen);
        }

        /// <summary>
        /// Both pill kinds qualify, so either one leads into CreateChildFish.
        /// </summary>
        protected override bool IsBirthPill(Loot loot)
        {
            return loot is BlueBirthPillLoot || loot is GoldenBirthPillLoot;
        }

        #region Story
        /// <summary>
        /// Sprinkles are allowed before the base check, and everything else falls back to the
        /// MommyFish rules.
        /// </summary>
        protected override bool CanEat(Loot food)
        {
            if (food is FishSprinklesLoot)
                return true;
            return base.CanEat(food);
        }

        protected override IEnumerable<string> GetHungryDescription()
        {
            return new string[]
            {
                "This fish likes to eat sprinkles.  You can buy them in the upgrade inventory."
            };
        }

        /// <summary>
        /// Replaces the base child timing with half a day, which is 12 hours.
        /// </summary>
        protected override TimeSpan ChildDuration
        {
            get { return TimeSpan.FromDays(0.5); }
        }

        public override Vector2 MouthOffset
        {
            get { return new Vector2(14, -11); }
        }
        #endregion

        #region Stats
        public override float Speed
        {
            get { return 10; }
        }

        public override float BurstSpeed
        {
            get { return 20; }
        }

        public override float BurstDuration
        {
            get { return 1; }
        }

        public override float BurstRecover
        {
            get { return .25f; }
        }

        public override float VisionRadius
        {
            get { return 100; }
        }

        public override float WiggleAmount
        {
            get { return .0981747705f; }
        }

        public override float WiggleSpeed
        {
            get { return 3.0f; }
        }

        public override TimeSpan NoEatDuration
        {
            get { return TimeSpan.FromDays(7); }
        }

        public override float DropDelay
        {
            get { return 2.5f; }
        }

        public override double SellFactor
        {
            get { return 7200.0; }
        }

        #endregion

        /// <summary>
        /// Every drop is a DiamondLoot placed at the fish's current position.
        /// </summary>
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
