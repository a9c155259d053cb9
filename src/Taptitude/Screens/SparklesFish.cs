/*
 * Defines a pellet-eating fish whose every drop is a DiamondLoot spawned at its position. It
 * wanders to a random point in the tank each time it stops moving. Its values give it a slow, long
 * burst, a wide wiggle and a drop delay of 7.5, against 5 for Biter, Mommy and Ninja. Its upgrade
 * table holds one downgrade, to Beta.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using MiveNix.Graphics;
using MiveNix.Core;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Audio;
using Newtonsoft.Json.Linq;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	public class SparklesFish : Fish
	{
		public static readonly Rectangle SourceRect = new Rectangle(93, 31, 42, 32);

		public SparklesFish(FishFeederScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\Sparkles"), new Vector2(26, 19), SpriteEffects.None);
		}

		/// <summary>
		/// Pellet loot, such as the pellets NinjaFish drops, is accepted here; other loot is left
		/// to the base rule.
		/// </summary>
		protected override bool CanEat(Loot food)
		{
			if (food is FishPelletLoot)
				return true;
			else
				return base.CanEat(food);
		}

		protected override IEnumerable<string> GetHungryDescription()
		{
			yield return "This fish likes to eat pellets.  You can buy them in the upgrade inventory.";
		}

		public override Vector2 MouthOffset
		{
			get { return new Vector2(11, 5); }
		}

		protected override void UpdateCore(float elapsedTime, DateTime realTime)
		{
			// Enforce wandering patterns.
			if (!IsMoving)
				MoveTo(MathUtil.RandomPointInRect(Screen.TankArea), burst: false);
		}

		public override float Speed
		{
			get { return 30f; }
		}

		public override float BurstSpeed
		{
			get { return 50f; }
		}

		/// <summary>
		/// Bursts last 2 with a recovery of 1.5, the longest of these four fish.
		/// </summary>
		public override float BurstDuration
		{
			get { return 2f; }
		}

		public override float BurstRecover
		{
			get { return 1.5f; }
		}

		public override float VisionRadius
		{
			get { return 100f; }
		}

		public override float WiggleAmount
		{
			// One 32nd of a full turn, about 0.196 radians, the widest wiggle of these four fish.
			get { return (float)(Math.PI * 2f / 32f); }
		}

		public override float WiggleSpeed
		{
			get { return 3f; }
		}

		public override TimeSpan NoEatDuration
		{
			get { return TimeSpan.FromDays(1); }
		}

		public override float DropDelay
		{
			get { return 7.5f; }
		}

		public override double SellFactor
		{
			get { return 400; }
		}

		protected override Loot CreateDrop(Sprite parent)
		{
			return new DiamondLoot(Screen, parent, Position);
		}

		public override IEnumerable<FishUpgrade> GetFishUpgrades()
		{
			return s_upgrades;
		}

		/// <summary>
		/// Shared by all instances; the Beta downgrade sets only a price of 250.
		/// </summary>
		static FishUpgrade[] s_upgrades = new FishUpgrade[]
		{
			new FishUpgrade
			{
				TexturePath = "Images\\FishFeeder\\Beta",
				Name = "Beta",
				Price = 250,
				IsDowngrade = true,
				Description = FishDescriptions.BetaFishDescription,
				Create = (s) =>
				{
					return new BetaFish(s);
				},
			},
		};
	}
}
