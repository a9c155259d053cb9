/*
 * Defines a carnivorous collector fish that eats GuppyFish, the children of MommyFish, and whose
 * drops are sprinkles or the pellets that MommyFish and SparklesFish eat. Like the other fish, it
 * wanders to a random point in the tank whenever it stops. It cruises slowly but bursts fast and
 * recovers quickly. Its only upgrade entry is a downgrade back to Mommy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using MiveNix.Graphics;
using MiveNix.Util;
using System.Collections.Generic;
using System;

namespace Taptitude.Screens
{
	public class NinjaFish : Fish
	{
		public static readonly Rectangle SourceRect = new Rectangle(31, 44, 60, 29);

		public NinjaFish(FishFeederScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\Ninja"),
				new Vector2(35, 11), SpriteEffects.None);
		}

		public override bool IsCollector
		{
			get { return true; }
		}

		/// <summary>
		/// This rate applies together with IsCollector returning true.
		/// </summary>
		protected override float CollectionPerHour
		{
			get { return 100f; }
		}

		public override bool IsCarnivore
		{
			get { return true; }
		}

		/// <summary>
		/// Guppies are accepted first, and any other fish is left to the base rule.
		/// </summary>
		protected override bool CanEat(Fish food)
		{
			if (food is GuppyFish)
				return true;
			else
				return base.CanEat(food);
		}

		protected override IEnumerable<string> GetHungryDescription()
		{
			yield return "This fish likes to eat Guppies.  A Mommy fish will produce one Guppy per day.";
		}

		public override Vector2 MouthOffset
		{
			get { return new Vector2(24, 10); }
		}

		protected override void UpdateCore(float elapsedTime, DateTime realTime)
		{
			// Enforce wandering patterns.
			if (!IsMoving)
				MoveTo(MathUtil.RandomPointInRect(Screen.TankArea), burst: false);
		}

		public override float Speed
		{
			get { return 10f; }
		}

		public override float BurstSpeed
		{
			get { return 100f; }
		}

		public override float BurstDuration
		{
			get { return 1f; }
		}

		public override float BurstRecover
		{
			get { return .15f; }
		}

		public override float VisionRadius
		{
			get { return 200f; }
		}

		public override float WiggleAmount
		{
			// One 512th of a full turn, the smallest wiggle of these four fish.
			get { return (float)(Math.PI * 2f / 512f); }
		}

		public override float WiggleSpeed
		{
			get { return 16f; }
		}

		/// <summary>
		/// Six days, against two for Biter and one for Mommy and Sparkles.
		/// </summary>
		public override TimeSpan NoEatDuration
		{
			get { return TimeSpan.FromDays(6); }
		}

		public override float DropDelay
		{
			get { return 5f; }
		}

		public override double SellFactor
		{
			get { return 1600; }
		}

		/// <summary>
		/// Returns FishSprinklesLoot when RandomBool(.5f) is true and FishPelletLoot otherwise,
		/// spawned at the fish's position.
		/// </summary>
		protected override Loot CreateDrop(Sprite parent)
		{
			var upgradeService = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);

			if (MathUtil.RandomBool(.5f))
				return new FishSprinklesLoot(Screen, parent, Position);
			else
				return new FishPelletLoot(Screen, parent, Position);
		}

		public override IEnumerable<FishUpgrade> GetFishUpgrades()
		{
			return s_upgrades;
		}

		/// <summary>
		/// Shared by every NinjaFish; the single entry is a Mommy downgrade priced at 250.
		/// </summary>
		static FishUpgrade[] s_upgrades = new FishUpgrade[]
		{
			new FishUpgrade
			{
				TexturePath = "Images\\FishFeeder\\Mommy",
				Name = "Mommy",
				Price = 250,
				IsDowngrade = true,
				Description = FishDescriptions.MommyFishDescription,
				Create = (s) =>
				{
					return new MommyFish(s);
				},
			},
		};
	}
}
