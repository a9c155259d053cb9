/*
 * Models a breeding fish that eats pellets and goes into labor once ChildDuration has passed since
 * its last child. While in labor it swims toward a birth pill in its tank and, on reaching it,
 * spawns a child at its own position. Labor is recomputed every update from HadChildTime, the
 * current real time and whether the tank is still below FishFeederScreen.MaxFish. GetStatus and
 * GetEvents use the same countdown to show either an "In Labor" status or a time-until-labor
 * event. Subclasses can change the wait through ChildDuration and the offspring through
 * CreateChildFish, which defaults to a GuppyFish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
	public class MommyFish : Fish
	{
		public static readonly Rectangle SourceRect = new Rectangle(58, 74, 45, 22);

		/// <summary>
		/// Seconds left until the next labor expression is shown; it counts down only while the
		/// fish is in labor.
		/// </summary>
		private float _laborExpressionDelay;

		public MommyFish(FishFeederScreen screen)
			: base(screen)
		{
			Frame = new Frame(screen.Content.Load<Texture2D>("Images\\FishFeeder\\Mommy"), 
				new Vector2(30, 12), SpriteEffects.None);

			// Backdating the last child by a full ChildDuration makes a new Mommy due at once:
			// GetTimeUntilLabor gives BirthTime - ChildDuration + ChildDuration - now, which is
			// BirthTime - now and drops below zero as soon as real time passes BirthTime.
			HadChildTime = BirthTime - ChildDuration;

			// Each Mommy adds its own random 8 to 12 seconds to the inherited _eatTime and gets a
			// random first labor expression delay of 0 to 3 seconds, so fish created at the same
			// moment get different values.
			_eatTime += TimeSpan.FromSeconds(MathUtil.RandomFloat(8f, 12f));
			_laborExpressionDelay = MathUtil.RandomFloat(0f, 3f);
		}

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

		public override IEnumerable<FishStatus> GetStatus()
		{
			foreach (var status in base.GetStatus())
				yield return status;

			if (GetTimeUntilLabor(DateTime.UtcNow) <= TimeSpan.Zero && CanBeInLabor)
			{
				yield return new FishStatus
				{
					Frame = new Frame(Screen.Content.Load<Texture2D>("Images\\FishFeeder\\Baby")),
					Name = "In Labor",
					Description = new string[]
					{
						"This fish is in labor.  It's ready to have a baby, but it needs your help.",
						"Feed the fish a blue pill to help it give birth to a baby fish.",
					},
				};
			}
		}

		public override IEnumerable<FishEvent> GetEvents()
		{
			foreach (var e in base.GetEvents())
				yield return e;

			// The event is listed only while the countdown is still positive; once it runs out,
			// the "In Labor" status is shown instead.
			if (GetTimeUntilLabor(DateTime.UtcNow) > TimeSpan.Zero && CanBeInLabor)
			{
				yield return new FishEvent
				{
					Frame = new Frame(Screen.Content.Load<Texture2D>("Images\\FishFeeder\\Baby")),
					Name = "Labor",
					Time = GetTimeUntilLabor(DateTime.UtcNow),
				};
			}
		}

		private bool CanBeInLabor
		{
			// A full tank keeps the fish out of labor and hides both its status and its event, so
			// no birth can happen.
			get { return Screen.GetTank(TankIndex).Fish.Count < FishFeederScreen.MaxFish; }
		}

		protected virtual TimeSpan ChildDuration
		{
			get { return TimeSpan.FromDays(1); }
		}

		public override Vector2 MouthOffset
		{
			get { return new Vector2(15f, 1f); }
		}

		protected override void UpdateCore(float elapsedTime, DateTime realTime)
		{
			UpdateLabor(elapsedTime, realTime);

			// Enforce wandering patterns.
			if (!IsMoving)
				MoveTo(MathUtil.RandomPointInRect(Screen.TankArea), burst: false);
		}

		private void UpdateLabor(float elapsed, DateTime realTime)
		{
			// This is recomputed every frame rather than kept, so a tank that fills up during
			// labor ends the labor at once.
			IsInLabor = GetTimeUntilLabor(realTime) < TimeSpan.Zero && CanBeInLabor;

			if (IsInLabor)
			{
				_laborExpressionDelay -= elapsed;
				if (_laborExpressionDelay <= 0f)
				{
					// After each labor expression, the next one follows in 3 to 6 seconds.
					_laborExpressionDelay = MathUtil.RandomFloat(3f, 6f);
					AddExpression(FishExpression.Labor);
				}
			}

			// If in labor, look for birth pills.
			if (IsInLabor)
			{
				// Hunt for birth pills.
				if (!IsMoving || !IsHunting)
				{
					// The search starts over whenever the fish is idle or not hunting. It settles
					// on the first birth pill in this tank that lies closer to the mouth than
					// VisionRadius. Comparing the squared length with 100 × 100 = 10000 avoids a
					// square root.
					_trackingFood = null;
					foreach (var food in Screen.GetTank(TankIndex).Drops)
					{
						if (IsBirthPill(food) && Screen.IsFood(food))
						{
							var offset = food.Sprite.Position - MouthPosition;
							if (offset.LengthSquared() < VisionRadius * VisionRadius)
							{
								_trackingFood = food;
								break;
							}
						}
					}

					if (IsHunting)
					{
						// Steps 20 units toward the pill at burst speed; a pill 50 units to the
						// right of the mouth gives the target mouth + (20, 0). A further step is
						// chosen after this move ends.
						var direction = _trackingFood.Sprite.Position - MouthPosition;
						direction.Normalize();
						direction *= 20f;
						MoveTo(MouthPosition + direction, burst: true);
					}
				}
			}

			// Check for giving birth.
			if (IsInLabor && IsHunting && IsBirthPill(_trackingFood))
			{
				// Birth happens once the pill is within 10 units of the mouth.
				var dist = (_trackingFood.Sprite.Position - MouthPosition).Length();
				if (dist < 10f)
				{
					// The pill is collected and removed from the tank right after the birth, and
					// tracking is cleared so the next hunt starts fresh.
					GiveBirth(_trackingFood);
					_trackingFood.Collect();
					Screen.RemoveDrop(_trackingFood, TankIndex);
					_trackingFood = null;

					// Restarting the clock from realTime puts the next labor one ChildDuration
					// later, a day by default. Zeroing the expression delay shows the labor
					// expression on the first frame of that next labor.
					HadChildTime = realTime;
					IsInLabor = false;
					_laborExpressionDelay = 0f;
				}
			}
		}

		protected virtual void GiveBirth(Loot loot)
		{
			// Sound effect.
			ServiceCache<SoundManager>.Get(Screen.TaptitudeGame).PlayEffect("Sounds\\Fish", SoundEffectPlayFlags.None);

			// Create the child.
			var child = CreateChildFish(loot);
			// The child is placed in the mother's tank at her position before it is added to the
			// screen.
			child.TankIndex = TankIndex;
			child.Position = Position;
			child.SetDefaultName();

			Screen.AddFish(child);
			Screen.OnBirth();
		}

		protected virtual Fish CreateChildFish(Loot loot)
		{
			return new GuppyFish(Screen);
		}

		protected bool IsInLabor { get; private set; }

		public TimeSpan GetTimeUntilLabor(DateTime now)
		{
			// The result is negative when labor is overdue; HadChildTime is set in the
			// constructor.
			return HadChildTime.Value + ChildDuration - now;
		}

		public override float Speed
		{
			get { return 40f; }
		}

		public override float BurstSpeed
		{
			get { return 80f; }
		}

		public override float BurstDuration
		{
			get { return 0.75f; }
		}

		public override float BurstRecover
		{
			get { return 0.7f; }
		}

		public override float VisionRadius
		{
			get { return 100f; }
		}

		public override float WiggleAmount
		{
			get { return (float)(Math.PI * 2f / 128f); }
		}

		public override float WiggleSpeed
		{
			get { return 7f; }
		}

		public override TimeSpan NoEatDuration
		{
			get { return TimeSpan.FromDays(1); }
		}

		public override float DropDelay
		{
			get { return 5f; }
		}

		public override double SellFactor
		{
			get { return 200; }
		}

		protected override Loot CreateDrop(Sprite parent)
		{
			// Returns DollarLoot when RandomBool(0.8f) is true and DollarStackLoot otherwise.
			if (MathUtil.RandomBool(0.8f))
				return new DollarLoot(Screen, parent, Position);
			else
				return new DollarStackLoot(Screen, parent, Position);
		}

		public override IEnumerable<FishUpgrade> GetFishUpgrades()
		{
			return s_upgrades;
		}

		/// <summary>
		/// Biter, Ninja and Water Elemental each set experience, age and price, while Joker is a
		/// downgrade with only a price.
		/// </summary>
		static FishUpgrade[] s_upgrades = new FishUpgrade[]
		{
			new FishUpgrade
			{
				TexturePath = "Images\\FishFeeder\\Biter",
				Name = "Biter",
				Experience = 600,
				Age = TimeSpan.FromDays(6),
				Price = 5000,
				Description = FishDescriptions.BiterFishDescription,
				Create = (s) =>
				{
					return new BiterFish(s);
				},
			},
			new FishUpgrade
			{
				TexturePath = "Images\\FishFeeder\\Ninja",
				Name = "Ninja",
				Experience = 1500,
				Age = TimeSpan.FromDays(15),
				Price = 45000,
				Description = FishDescriptions.NinjaFishDescription,
				Create = (s) =>
				{
					return new NinjaFish(s);
				},
			},
			new FishUpgrade
			{
				TexturePath = "Images\\FishFeeder\\WaterElemental",
				Name = "Water Elemental",
				Experience = 400,
				Age = TimeSpan.FromDays(5),
				Price = 2000,
				Description = FishDescriptions.WaterElementalFishDescription,
				Create = (s) =>
				{
					return new WaterElementalFish(s);
				},
			},
			new FishUpgrade
			{
				TexturePath = "Images\\FishFeeder\\Joker",
				Name = "Joker",
				Price = 250,
				IsDowngrade = true,
				Description = FishDescriptions.JokerFishDescription,
				Create = (s) =>
				{
					return new JokerFish(s);
				},
			},
		};
	}
}
