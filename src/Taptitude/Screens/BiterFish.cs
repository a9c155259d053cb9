/*
 * Defines a carnivorous fish that eats GuppyFish, the children a MommyFish gives birth to, and
 * leaves any other prey to the base Fish rules. Whenever it stops moving it picks a new random
 * point in the tank. Its fixed speed, vision, wiggle, sale and drop values tune the shared base
 * behaviour. Its upgrade table offers Horsey and a downgrade back to Mommy.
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
	public class BiterFish : Fish
	{
		public static readonly Rectangle SourceRect = new Rectangle(77, 0, 53, 28);

		public BiterFish(FishFeederScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\Biter"),
				new Vector2(34, 15), SpriteEffects.None);
		}

		public override bool IsCarnivore
		{
			get { return true; }
		}

		/// <summary>
		/// Guppies are accepted outright, and any other fish falls through to the base rule.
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
			get { return new Vector2(17, 1); }
		}

		/// <summary>
		/// A new slow wander target is set only once the current move has finished, so a move
		/// already under way is left alone.
		/// </summary>
		protected override void UpdateCore(float elapsedTime, DateTime realTime)
		{
			// Enforce wandering patterns.
			if (!IsMoving)
				MoveTo(MathUtil.RandomPointInRect(Screen.TankArea), burst: false);
		}

		public override float Speed
		{
			get { return 20f; }
		}

		public override float BurstSpeed
		{
			get { return 120f; }
		}

		public override float BurstDuration
		{
			get { return .5f; }
		}

		public override float BurstRecover
		{
			get { return .45f; }
		}

		public override float VisionRadius
		{
			get { return 200f; }
		}

		public override float WiggleAmount
		{
			// One 128th of a full turn, about 0.049 radians.
			get { return (float)(Math.PI * 2f / 128f); }
		}

		public override float WiggleSpeed
		{
			get { return 4f; }
		}

		public override TimeSpan NoEatDuration
		{
			get { return TimeSpan.FromDays(2); }
		}

		public override float DropDelay
		{
			get { return 5f; }
		}

		public override double SellFactor
		{
			get { return 800; }
		}

		/// <summary>
		/// Returns DollarStackLoot when RandomBool(.8f) is true and DiamondLoot otherwise, spawned
		/// at the fish's current position.
		/// </summary>
		protected override Loot CreateDrop(Sprite parent)
		{
			if (MathUtil.RandomBool(.8f))
				return new DollarStackLoot(Screen, parent, Position);
			else
				return new DiamondLoot(Screen, parent, Position);
		}

		public override IEnumerable<FishUpgrade> GetFishUpgrades()
		{
			return s_upgrades;
		}

		/// <summary>
		/// Shared by every BiterFish. The Horsey entry sets experience, age and price, while the
		/// Mommy entry is a downgrade with only a price.
		/// </summary>
		static FishUpgrade[] s_upgrades = new FishUpgrade[]
		{
			new FishUpgrade
			{
				TexturePath = "Images\\FishFeeder\\Horsey",
				Name = "Horsey",
				Experience = 2800,
				Age = TimeSpan.FromDays(28),
				Price = 1000000,
				Description = FishDescriptions.HorseyFishDescription,
				Create = (s) =>
				{
					return new HorseyFish(s);
				},
			},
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
