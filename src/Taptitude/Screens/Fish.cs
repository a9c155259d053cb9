/*
 * Simulates one fish in a tank. Each frame, Update advances the drop and bubble timers, the surge,
 * movement, collection and upgrade checks, and on every fourth frame hunger; wiggle and the
 * subclass's UpdateCore run only while the fish has a parent. Hunger and starvation come from
 * EatTime and NoEatDuration scaled by a trait multiplier, so RunSimulation and CheckStarvation can
 * judge any span of wall-clock time without per-frame state. The fields _trackingFood and
 * _trackingFish are shared by hunting and collecting. Save and Load persist attributes and a
 * Traits element, and the static s_fishData table maps stored type names to constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using System.Xml.Linq;

namespace Taptitude.Screens
{
	/// <summary>
	/// Subclasses supply species tuning through the abstract properties and their behaviour through
	/// UpdateCore and CreateDrop. The setters for Name, TankIndex, EatTime and Experience mark
	/// FishStorage dirty.
	/// </summary>
	public abstract class Fish : FrameSprite
	{
		public FishFeederScreen Screen { get; private set; }
		/// <summary>
		/// Frames left before the next UpdateHunger. At 0 the check runs and the counter resets to
		/// 3, so it runs every fourth frame; UpdateMovement zeroes it on arrival to force a check
		/// on the next frame.
		/// </summary>
		private int _hungerCheckFrame;
		/// <summary>
		/// These two flags mirror whether "Anorexia" or "HighMetabolism" is in _unlockedTraits.
		/// UnlockTrait and Load set them, Upgrade copies them, and they feed
		/// GetMetabolismMultiplier, the meal-experience rule and the age requirement.
		/// </summary>
		private bool _anorexiaUnlocked;
		private bool _highMetabolismUnlocked;

		/// <summary>
		/// Holds the serialize names of unlocked traits, which Save writes as child elements of
		/// Traits. Upgrade hands this same list instance to the replacement fish.
		/// </summary>
		private List<string> _unlockedTraits = new List<string>();

		protected abstract void UpdateCore(float elapsedTime, DateTime realTime);
		protected abstract Loot CreateDrop(Sprite parent);
		public abstract float Speed { get; }
		public abstract float BurstSpeed { get; }
		public abstract float BurstDuration { get; }
		public abstract float BurstRecover { get; }
		public abstract Vector2 MouthOffset { get; }
		public abstract float VisionRadius { get; }
		public abstract float WiggleAmount { get; }
		public abstract float WiggleSpeed { get; }
		public abstract TimeSpan NoEatDuration { get; }
		public abstract float DropDelay { get; }
		public abstract double SellFactor { get; }

		public void SetDefaultName()
		{
			// The shared storage counter is post-incremented, so each default name gets the next
			// suffix.
			Name = "Fish" + Screen.FishStorage.NextFishIndex++;
		}

		private int _tankIndex;
		private string _name;
		/// <summary>
		/// Reference point for hunger: the fish is hungry NoEatDuration/(4·multiplier) after this
		/// time and starves NoEatDuration/multiplier after it.
		/// </summary>
		protected DateTime _eatTime;
		private int _experience;
		protected Loot _trackingFood;
		protected Fish _trackingFish;
		/// <summary>
		/// Seconds left before the next Hungry expression bubble while the fish is hungry.
		/// </summary>
		private float _hungerExpressionDelay;

		protected Fish(FishFeederScreen screen)
		{
			Screen = screen;
			// A random wiggle phase and random first delays keep fish created together from
			// wiggling and showing expressions in step.
			_wiggleOffset = MathUtil.RandomFloat(0, (float) (2*Math.PI));
			_hungerExpressionDelay = MathUtil.RandomFloat(0, 3);
			_upgradeExpressionDelay = MathUtil.RandomFloat(0, 2);
			BirthTime = DateTime.UtcNow;
			// Eat time is set back by a quarter of NoEatDuration, which is the hunger threshold at
			// multiplier 1. With NoEatDuration of 20 min, eat time is 5 min before birth, so
			// GetTimeUntilHungry is 0 at birth and a new fish starts on the edge of hunger.
			_eatTime = BirthTime - TimeSpan.FromSeconds(NoEatDuration.TotalSeconds/4.0);
			// _surgeRemaining is still zero here, so the first countdown uses the normal
			// DropDelay.
			ResetDropCountdown();
			_bubbleDropCountdowns = new List<BubbleDropCountdown>();
			// Both bubble kinds share a nominal 45 s period. A countdown exists for each kind even
			// when its trait is off; UpdateBubbleDrops decides whether anything spawns.
			_bubbleDropCountdowns.Add(
				new BubbleDropCountdown()
					{
						Type = BubbleDropType.Clock,
						DropDelay = 45,
						Fish = this
					});

			_bubbleDropCountdowns.Add(new BubbleDropCountdown()
			{
				Type = BubbleDropType.Surge,
				DropDelay = 45,
				Fish = this
			});

			foreach (var bubbleDrop in _bubbleDropCountdowns)
			{
				// Passing initial=true halves the first wait, so the first bubbles come after
				// roughly 22.5 s instead of 45 s.
				ResetBubbleDropCountdown(bubbleDrop, true);
			}
		}

		/// <summary>
		/// Per-bubble timer. Duration counts down in seconds and DropDelay is the nominal period it
		/// resets from; the instance is also stored on the spawned bubble's Tag.
		/// </summary>
		public class BubbleDropCountdown
		{
			public BubbleDropType Type;
			public float Duration;
			public Fish Fish;
			public float DropDelay;
		}

		public enum BubbleDropType
		{
			Clock,
			Surge
		}

		/// <summary>
		/// The countdown is reset after _surgeRemaining is set, so the short surge delay takes
		/// effect at once instead of after the current normal countdown runs out.
		/// </summary>
		public void StartSurge()
		{
			_surgeRemaining = _surgeDuration;
			ResetDropCountdown();

			ServiceCache<SoundManager>.Get(Screen.TaptitudeGame).PlayEffect(@"Sounds\Fish", SoundEffectPlayFlags.None);
		}

		/// <summary>
		/// A surge lasts 3 s, and during it drops come about every 0.5 s.
		/// </summary>
		private TimeSpan _surgeDuration = TimeSpan.FromSeconds(3);
		private float _surgeDelay = 0.5f;

		private TimeSpan _surgeRemaining=TimeSpan.Zero;

		/// <summary>
		/// The base delay is DropDelay, or _surgeDelay during a surge, with ±10% jitter. A
		/// DropDelay of 10 gives 9–11 s; during a surge the range is 0.45–0.55 s.
		/// </summary>
		private void ResetDropCountdown()
		{
			var dropDelay = DropDelay;
			if (_surgeRemaining > TimeSpan.Zero)
			{
				dropDelay = _surgeDelay;
			}
			var randomness = 0.1f*dropDelay;
			_dropCountdown = dropDelay + MathUtil.RandomFloat(-randomness, randomness);
		}

		/// <summary>
		/// Jitter here is ±25%. For a DropDelay of 45 the first wait is 22.5 ± 5.625 s and later
		/// waits are 45 ± 11.25 s.
		/// </summary>
		private void ResetBubbleDropCountdown(BubbleDropCountdown bubbleDrop, bool initial)
		{
			float length = bubbleDrop.DropDelay;
			if (initial)
			{
				length /= 2;
			}
			var randomness = 0.25f * length;
			bubbleDrop.Duration = length + MathUtil.RandomFloat(-randomness, randomness);
		}

		/// <summary>
		/// A negative starvationTime means starvation already happened, so now + starvationTime is
		/// the moment it occurred, and that moment is recorded as DeathTime rather than now.
		/// </summary>
		public bool CheckStarvation(DateTime now)
		{
			var starvationTime = GetTimeUntilStarvation(now);
			
			if (starvationTime <= TimeSpan.Zero)
			{
				Die(now + starvationTime);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Works out offline catch-up between start and end. Being an iterator, none of its body
		/// runs, including AddCoins, until a caller enumerates it, and each enumeration repeats the
		/// coin grant.
		/// </summary>
		public virtual IEnumerable<FishSimulationEvent> RunSimulation(DateTime start, DateTime end)
		{
			var starveTime = GetTimeUntilStarvation(end);

			var wouldHaveStarved =  starveTime <= TimeSpan.Zero;
			var starvedSince = GetTimeUntilStarvation(start);
			// An event is reported only if the fish starved by end but not yet by start. TimeAgo,
			// which is -starveTime, says how long before end that happened.
			var starvedInSimulation = wouldHaveStarved && starvedSince >= TimeSpan.Zero;

			if (starvedInSimulation)
			{
				yield return  new FishSimulationEvent()
				{
					FishFrame = Frame,
					FishName = Name,
					EventFrame = Frame,
					EventName = "starved to death",
					TimeAgo = -starveTime
				};
			}

			// The same window rule applies to hunger: hungry by end but not by start.
			var hungryInSimulation = (GetTimeUntilHungry(end) <= TimeSpan.Zero && GetTimeUntilHungry(start) >= TimeSpan.Zero);

			if (hungryInSimulation)
			{
				
				yield return new FishSimulationEvent()
				{
					FishFrame = Frame,
					FishName = Name,
					EventFrame = Frame,
					EventName = "became hungry",
					TimeAgo = -GetTimeUntilHungry(end)
				};
				
			}

			if (IsCollector)
			{
				// Offline collection is clamped to 0–168 hours. For example, 10 h at the default
				// 50 coins/h gives 500 coins, or 1000 with KeenEye.
				var maxHours = TimeSpan.FromDays(7).TotalHours;
				var hours = Math.Max(0, Math.Min(maxHours, (end - start).TotalHours));
				var coins = (long)(hours * CollectionPerHour);
				if (IsTraitEnabled("KeenEye"))
				{
					coins *= 2;
				}
				var upgradeService = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
				upgradeService.AddCoins(coins);

				if (coins > 0)
				{
					yield return new FishSimulationEvent()
					{
						FishFrame = this.Frame,
						FishName = this.Name,
						EventFrame = this.Frame,
						EventName = " collected "+Screen.FormatCount((int) coins) + " coins",
						 
					};
				}
			}
		}

		/// <summary>
		/// Counts the surge down and clamps it at zero, so ResetDropCountdown sees either a
		/// positive remainder or none.
		/// </summary>
		private void UpdateSurge(TimeSpan elapsedTime)
		{
			if (_surgeRemaining > TimeSpan.Zero)
			{
				_surgeRemaining -= elapsedTime;
				if (_surgeRemaining < TimeSpan.Zero)
				{
					_surgeRemaining = TimeSpan.Zero;
				}
			}
		}

		/// <summary>
		/// Movement and timers use game elapsed time, while hunger uses the realTime wall clock, so
		/// starvation follows real time even if frames stall.
		/// </summary>
		public void Update(GameEngineTime time, DateTime realTime)
		{
			var elapsedTime = (float) time.ElapsedGameTime.TotalSeconds;

			UpdateDrop(elapsedTime);
			UpdateBubbleDrops(elapsedTime);

			UpdateSurge(time.ElapsedGameTime);

			UpdateMovement(elapsedTime);
			UpdateCollection(elapsedTime);

			UpdateUpgrade(elapsedTime);

			if (_hungerCheckFrame <= 0)
			{
				UpdateHunger(realTime, elapsedTime);
				_hungerCheckFrame = 3;
			}
			else
			{
				_hungerCheckFrame--;
			}

			// A detached fish still runs its timers, movement and hunger, but does not wiggle or
			// run species behaviour.
			if (Parent != null)
			{
				UpdateWiggle(elapsedTime);

				UpdateCore(elapsedTime, realTime);
			}
		}

		private void UpdateHunger(DateTime realTime, float elapsed)
		{
			// Die removes the fish from the screen, so nothing more may be done with it this
			// frame.
			var died = CheckStarvation(realTime);
			if (died)
			{
				return;
			}

			IsHungry = GetTimeUntilHungry(realTime) < TimeSpan.Zero;
			if (IsHungry)
			{
				_hungerExpressionDelay -= elapsed;
				if (_hungerExpressionDelay <= 0)
				{
					// Below one minute to starvation the Hungry bubble repeats every 0.5–1 s;
					// otherwise it repeats every 2–3 s.
					if (GetTimeUntilStarvation(realTime) < TimeSpan.FromMinutes(1))
					{
						_hungerExpressionDelay = MathUtil.RandomFloat(0.5f, 1);
					}
					else
					{
						_hungerExpressionDelay = MathUtil.RandomFloat(2, 3);
					}
				
					AddExpression(FishExpression.Hungry);
				}
			}

			if (IsHungry)
			{
				// The fish picks a new target only when it is idle or its current target is gone.
				if (!IsMoving || !IsHunting)
				{

					// Carnivores take the first eatable fish in tank order whose distance from the
					// mouth is within VisionRadius, not the nearest one. Comparing squared lengths
					// avoids a square root.
					if (IsCarnivore)
					{
						_trackingFish = null;
						var tank = Screen.GetTank(TankIndex);
						var fish = tank.Fish;
						for (var i = 0; i < fish.Count; i++)
						{
							var c = fish[i];
							if (CanEat(c))
							{
								var offset = c.Position - MouthPosition;
								if (offset.LengthSquared() < VisionRadius*VisionRadius)
								{
									_trackingFish = c;
									break;
								}
							}
						}
					}
					else
					{
						_trackingFood = null;
						var tank = Screen.GetTank(TankIndex);
						var drops = tank.Drops;
						for (var i = 0; i < drops.Count; i++)
						{
							var c = drops[i];

							//Don't eat the edible special lots
							if (CanEat(c) && Screen.IsFood(c))
							{
								var offset = (c.Sprite.Position - MouthPosition);
								if (offset.LengthSquared() < VisionRadius*VisionRadius)
								{
									_trackingFood = c;
									break;
								}
							}
						}
					}

					// Each check moves at most 20 px toward the target in burst mode, so the path
					// bends as the target moves.
					if (IsHunting)
					{
						var offset = GetTrackingPosition() - MouthPosition;
						offset.Normalize();
						offset *= 20;
						MoveTo(MouthPosition + offset, true);
					}
				}
			}

			// Birth pills may be tracked but are never eaten here. The default IsBirthPill matches
			// only BlueBirthPillLoot, and subclasses can override it.
			if (IsHunting && !IsBirthPill(_trackingFood))
			{
				var offset = GetTrackingPosition() - MouthPosition;
				// The meal happens when the target is within 10 px of the mouth.
				if (offset.Length() < 10)
				{
					if (IsCarnivore && _trackingFish != null)
					{
						Screen.RemoveFish(_trackingFish);
						Screen.OnFishEaten();
						_trackingFish = null;
					}
					else if (_trackingFood != null)
					{
						_trackingFood.Collect();
						Screen.RemoveDrop(_trackingFood, TankIndex);
						_trackingFood = null;
					}
					// Setting EatTime to realTime restarts both the hunger and starvation clocks.
					// Zeroing the expression delay makes the Hungry bubble show at once the next
					// time hunger starts.
					EatTime = realTime;
					IsHungry = false;
					_hungerExpressionDelay = 0;

					if (!_anorexiaUnlocked)
					{
						// With Anorexia a meal gives no experience; otherwise it gives 25.
						Experience += 25;
					}
				}
			}
		}

		/// <summary>
		/// Returns the tracked fish or food position, or the fish's own Position when nothing is
		/// tracked, which gives a zero offset.
		/// </summary>
		private Vector2 GetTrackingPosition()
		{
			if (IsCarnivore && _trackingFish != null)
			{
				return _trackingFish.Position;
			}

			if (_trackingFood != null && _trackingFood.Sprite != null)
			{
				return _trackingFood.Sprite.Position;
			}

			return Position;
		}

		protected virtual bool IsBirthPill(Loot loot)
		{
			if (loot == null)
			{
				return false;
			}

			return loot is BlueBirthPillLoot;
		}

		public bool IsTraitUnlocked(string serializeName)
		{
			return _unlockedTraits.Contains(serializeName);
		}

		/// <summary>
		/// Requires the trait to be unlocked and looks up its definition in Screen.AllTraits by
		/// serialize name. A null IsEnabled predicate means the trait is always on once unlocked.
		/// </summary>
		public bool IsTraitEnabled(string serializeName)
		{
			if (IsTraitUnlocked(serializeName))
			{
				var trait = Screen.AllTraits.Where(t => t.SerializeName == serializeName).FirstOrDefault();

				if (trait.IsEnabled == null || trait.IsEnabled(this))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Storage is marked dirty only when the name is new, but the cached flags are set on every
		/// call.
		/// </summary>
		public void UnlockTrait(string serializeName)
		{
			if (!_unlockedTraits.Contains(serializeName))
			{
				_unlockedTraits.Add(serializeName);
				Screen.FishStorage.IsDirty = true;
			}
			if (serializeName == "Anorexia")
			{
				_anorexiaUnlocked = true;
			}
			else if (serializeName == "HighMetabolism")
			{
				_highMetabolismUnlocked = true;
			}
		}

		/// <summary>
		/// Records the time, shows the Dead bubble while still in the tank, and hands the fish to
		/// AddDeadFish before removing it. A tilted copy of the frame then falls 480 px over 2 s,
		/// accelerating, and removes itself when done.
		/// </summary>
		public void Die(DateTime deathTime)
		{
			DeathTime = deathTime;
			AddExpression(FishExpression.Dead);
			Screen.AddDeadFish(this);
			Screen.RemoveFish(this);
			var deathSprite = new FrameSprite(Frame)
				{
					Position = Position,
					FlipHorizontal = FlipHorizontal,
					Rotation = FlipHorizontal ? (float) (Math.PI/4) : (float) (-Math.PI/4)
				};
			Screen.GetTank(TankIndex).FishRoot.Children.Add(deathSprite);
			var fallAnimation = new Vector2FromToAnimation(Screen.GetTank(TankIndex).ClockManager)
				{
					From = Position,
					To = new Vector2(Position.X, Position.Y + 480),
					ProgressTransform = ProgressTransforms.Accelerate(2),
					Apply = v => deathSprite.Position = v,
					Duration = 2,
				};
			fallAnimation.Complete += (_, __) => Screen.GetTank(TankIndex).FishRoot.Children.Remove(deathSprite);
			fallAnimation.Start();
		}

		/// <summary>
		/// By default a fish eats neither loot nor other fish; species override these checks to
		/// choose what UpdateHunger may target.
		/// </summary>
		protected virtual bool CanEat(Loot food)
		{
			return false;
		}

		protected virtual bool CanEat(Fish food)
		{
			return false;
		}

		public virtual bool IsCarnivore { get { return false; } }


		/// <summary>
		/// A target counts only while its sprite still has a parent. Food collected or a fish
		/// removed elsewhere ends the hunt without the fields being cleared.
		/// </summary>
		protected bool IsHunting
		{
			get { 
				return (
					(_trackingFood != null
					&& _trackingFood.Sprite != null 
					&& _trackingFood.Sprite.Parent != null) 
					|| 
					(_trackingFish != null && _trackingFish.Parent != null));
			}
		}

		/// <summary>
		/// The countdown keeps falling while the fish is hungry, so a drop fires on the first frame
		/// after hunger ends. It resets whether or not CreateDrop returned a drop.
		/// </summary>
		private void UpdateDrop(float elapsed)
		{
			_dropCountdown -= elapsed;
			if (_dropCountdown < 0 && !IsHungry)
			{
				var drop = CreateDrop(Screen.GetTank(TankIndex).DropRoot);
				if (drop != null)
				{
					// The dropper is kept on the sprite's Tag. This is separate from Loot.Tag,
					// which UpdateCollection uses to claim a drop.
					drop.Sprite.Tag = this;
					Screen.AddDrop(drop, TankIndex);
				}
				ResetDropCountdown();
			}
		}

		/// <summary>
		/// A due countdown waits while the fish is hungry. Once the fish is fed it resets after
		/// firing even if its trait is off, so disabled traits build up no backlog.
		/// </summary>
		private void UpdateBubbleDrops(float elapsed)
		{
			for (var i = 0; i < _bubbleDropCountdowns.Count; i++)
			{
				var bubleDrop = _bubbleDropCountdowns[i];
				bubleDrop.Duration -= elapsed;
				if (bubleDrop.Duration < 0 && !IsHungry)
				{
					if ((bubleDrop.Type == BubbleDropType.Clock && IsTraitEnabled("ClockBubbles")) ||
						 (bubleDrop.Type == BubbleDropType.Surge && IsTraitEnabled("SurgeBubbles")))
					{
						// The bubble is a faint white circle of radius 18 placed at the fish.
						var drop = new TaptitudeCircleSprite(Screen.Content)
							{
								Radius = 18,
								StrokeColor = Color.Transparent,
								Color = Color.White*0.15f,
								Position = this.Position,
							};

					    if (bubleDrop.Type == BubbleDropType.Clock)
					    {
					        var loot = new TimerLoot(Screen, drop, Vector2.Zero);
					        // A clock bubble carries a dimmed, three-quarter-size TimerLoot,
					        // stored on the first child's Tag.
					        drop.Children[0].Tag = loot;
					        loot.Sprite.Color *= 0.5f;
					        loot.Sprite.Scale *= 0.75f;
					    }
					    else if (bubleDrop.Type == BubbleDropType.Surge)
					    {
					        // A surge bubble has an orange core that fades to transparent and back
					        // every half second and repeats indefinitely. Its animation is kept on
					        // the first child's Tag.
					        var energy = new TaptitudeCircleSprite(Screen.Content)
					            {
					                Radius = 8,
					                StrokeColor = Color.Transparent,
					                Color = Color.Orange*0.75f,
					            };
					        drop.Children.Add(energy);
					        var energyBubbleAnimation =
					            new ColorFromToAnimation(Screen.GetTank(TankIndex).ClockManager)
					                {
					                    From = energy.Color,
					                    To = Color.Transparent,
					                    Duration = 0.5,
					                    Apply = v => { energy.Color = v; },
					                    AutoReverse = true,
					                    RepeatCount = int.MaxValue,
					                };
					        energyBubbleAnimation.Start();
					        drop.Children[0].Tag = energyBubbleAnimation;
					    }            
					    
					 
						// This tag links the bubble to its countdown, and through its Fish field
						// to the fish that made it.
						drop.Tag = bubleDrop;

						Screen.AddBubbleDrop(drop, TankIndex);
					}

					ResetBubbleDropCountdown(bubleDrop, false);
				}
			}
		}

		private void UpdateWiggle(float elapsed)
		{
			// Rotation is amplitude · sin(phase). An idle fish uses half the amplitude and a
			// quarter of the phase speed, and bursting quadruples the speed.
			var wiggleAmount = IsMoving ? WiggleAmount : WiggleAmount/2;
			_wiggleOffset += elapsed*WiggleSpeed*(IsBursting ? 4 : 1)*(IsMoving ? 1 : 0.25f);
			Rotation = wiggleAmount*(float) Math.Sin(_wiggleOffset);
		}

		/// <summary>
		/// Every 10–20 s this recomputes IsUpgradable: it is true if any non-downgrade upgrade has
		/// all its requirements met, and an upgrade with no requirements counts as met.
		/// </summary>
		private void UpdateUpgrade(float elapsed)
		{
			_upgradeExpressionDelay -= elapsed;
			if (_upgradeExpressionDelay <= 0)
			{
				_upgradeExpressionDelay = MathUtil.RandomFloat(10, 20);
				var upgrades = GetFishUpgrades();
				IsUpgradable = false;
				foreach (var upgrade in upgrades)
				{
					if (!upgrade.IsDowngrade)
					{
						var met = true;
						foreach (var requirement in GetRequirements(upgrade))
						{
							met &= requirement.RequirementMet;
						}
						IsUpgradable |= met;
					}
				}

				if (IsUpgradable)
				{
					AddExpression(FishExpression.UpgradeAvailable);
				}
			}
		}

		//Burst and Recovery, this is a simple mechanism to make sure the fish don't look
		//too quick. 
		private float _upgradeExpressionDelay;
		private float _dropCountdown;
		/// <summary>
		/// Seconds of burst left, kept within 0 to BurstDuration.
		/// </summary>
		private float _burstAmountLeft;
		private bool _isBursting;
		private bool _isBurstSpent;
		private float _wiggleOffset;
		private List<BubbleDropCountdown> _bubbleDropCountdowns;
		
		/// <summary>
		/// The burst meter drains only while the fish is really bursting and refills at all other
		/// times. When it hits 0 the burst is spent until the meter refills to BurstRecover. With
		/// BurstDuration 1 and BurstRecover 0.5, a fish bursts for 1 s, swims at normal speed for
		/// 0.5 s, then may burst again.
		/// </summary>
		private void UpdateMovement(float elapsed)
		{
			_burstAmountLeft += IsMoving && _isBursting && !_isBurstSpent ? -elapsed : elapsed;
			_burstAmountLeft = Math.Max(0, Math.Min(_burstAmountLeft, BurstDuration));
			if (IsBursting && _burstAmountLeft <= 0)
			{
				_isBurstSpent = true;
			}

			if (_isBurstSpent && _burstAmountLeft >= BurstRecover)
			{
				_isBurstSpent = false;
			}

			if (IsMoving)
			{
				var speed = IsBursting ? BurstSpeed : Speed;

				if (IsTraitEnabled("SpeedDemon"))
				{
					speed *= 2;
				}

				var movement = speed * elapsed;
				// The fish faces its target by comparing its body x to the target x.
				FlipHorizontal = Position.X > MovePostion.X;
				var mouthPosition = MouthPosition;
				// MovePostion is a target for the mouth, so distance is measured from the mouth
				// while the body Position moves by the same delta.
				var moveDelta = MovePostion - mouthPosition;
				var moveDistance = moveDelta.Length();
				// Within one step the fish snaps exactly to the target instead of overshooting.
				// Arrival forces a hunger check on the next frame.
				if (moveDistance < movement)
				{
					Position += moveDelta;
					IsMoving = false;
					_hungerCheckFrame = 0;
				}
				else
				{
					moveDelta /= moveDistance;
					moveDelta *= movement;
					Position += moveDelta;
				}
			}
		}

		/// <summary>
		/// Only runs for fed collectors. The fish first resumes any drop it already claimed
		/// (Loot.Tag == this); otherwise it takes an unclaimed collectible in sight. KeenEye picks
		/// the closest one, and without it the first in tank order is taken.
		/// </summary>
		private void UpdateCollection(float elapsed)
		{
			if (IsHungry) return;
			if (!IsCollector) return;

			if (!IsHunting || !IsMoving)
			{
				_trackingFood = null;

				var tank = Screen.GetTank(TankIndex);
                var drops = tank.Drops;
				for (var i = 0; i < drops.Count; i++)
				{
					var c = drops[i];
					if (c.Tag == this)
					{
						_trackingFood = c;
						break;
					}
				}

				if (!IsHunting)
				{
					var tank2 = Screen.GetTank(TankIndex);
                    var drops2 = tank2.Drops;

					if (IsTraitEnabled("KeenEye"))
					{
						_trackingFood = drops2.Near(MouthPosition, VisionRadius).Where(f => CanCollect(f) && f.Tag == null).Closest(MouthPosition);
					}
					else
					{
						_trackingFood = drops2.Near(MouthPosition, VisionRadius).Where(f => CanCollect(f) && f.Tag == null).FirstOrDefault();
					}
				}
				if (IsHunting)
				{
					// Claims the drop so other collectors skip it, since their search filters on
					// Tag == null.
					_trackingFood.Tag = this;
					var offset = GetTrackingPosition() - MouthPosition;
					offset.Normalize();
					offset *= 30;
					MoveTo(MouthPosition + offset, true);
				}
			}

			if (IsHunting && _trackingFood != null)
			{
				if (CanCollect(_trackingFood))
				{
					var offset = GetTrackingPosition() - MouthPosition;
					// A drop is collected within 20 px of the mouth, and each pickup gives 1
					// experience.
					if (offset.Length() < 20)
					{
						_trackingFood.Collect();
						Screen.RemoveDrop(_trackingFood, TankIndex);
						_trackingFood = null;
						Experience += 1;
						AddExpression(FishExpression.Experience);
					}
				}
			}
		}

		/// <summary>
		/// Collectors ignore food and birth pills, so those stay for eaters and other handlers.
		/// </summary>
		protected virtual bool CanCollect(Loot loot)
		{
			return !(loot is FishSprinklesLoot)
				   && !(loot is FishPelletLoot)
				   && !(loot is BlueBirthPillLoot)
				   && !(loot is GoldenBirthPillLoot);
		}

		public virtual bool IsCollector { get { return false; } }

		/// <summary>
		/// The default offline collection rate, in coins per hour, used by RunSimulation.
		/// </summary>
		protected virtual float CollectionPerHour { get { return 50; } }

		/// <summary>
		/// The x part of MouthOffset is mirrored when the fish is flipped. An offset of (12, 3) at
		/// Position (100, 50) gives (112, 53), or (88, 53) when flipped.
		/// </summary>
		protected Vector2 MouthPosition
		{
			get
			{
				var xoffset = MouthOffset;
				if (FlipHorizontal)
				{
					xoffset.X *= -1;
				}
				return Position + xoffset;
			}
		}

		/// <summary>
		/// The target is clamped into TankArea. With KeenEye, a target more than 30 px away is
		/// pulled in to 30 px along the same direction.
		/// </summary>
		protected void MoveTo(Vector2 mouthLocation, bool burst)
		{
			mouthLocation.X = Math.Max(mouthLocation.X, Screen.TankArea.Min.X);
			mouthLocation.X = Math.Min(mouthLocation.X, Screen.TankArea.Max.X);
			mouthLocation.Y = Math.Max(mouthLocation.Y, Screen.TankArea.Min.Y);
			mouthLocation.Y = Math.Min(mouthLocation.Y, Screen.TankArea.Max.Y);

			if (IsTraitEnabled("KeenEye"))
			{
				var delta = mouthLocation - MouthPosition;
				var distance = delta.Length();
				if (distance > 30)
				{
					delta /= distance;
					delta *= 30;
					mouthLocation = MouthPosition + delta;
				}
			}
			
			IsMoving = true;
			MovePostion = mouthLocation;
			_isBursting = burst;
		}

		public virtual bool CanDropLoot()
		{
			return true;
		}
		
		/// <summary>
		/// True only while moving, asked to burst, and not spent; this picks BurstSpeed over Speed
		/// and speeds up the wiggle.
		/// </summary>
		public bool IsBursting {
			get { return IsMoving && _isBursting && !_isBurstSpent; }
		}
		public bool IsMoving { get; private set; }

		/// <summary>
		/// Target for the mouth, set by MoveTo and meaningful only while IsMoving.
		/// </summary>
		public Vector2 MovePostion { get; private set; }

		public int TankIndex
		{
			get { return _tankIndex; }
			set
			{
				_tankIndex = value;
				Screen.FishStorage.IsDirty = true;
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				Screen.FishStorage.IsDirty = true;
			}
		}

		public DateTime? HadChildTime { get; protected set; }
		public DateTime BirthTime { get; internal set; }
		public DateTime? DeathTime { get; set; }

		public DateTime EatTime
		{
			get { return _eatTime; }
			internal set
			{
				_eatTime = value;
				Screen.FishStorage.IsDirty = true;
			}
		}

		public int Experience
		{
			get { return _experience; }
			set
			{
				_experience = value;
				Screen.FishStorage.IsDirty = true;
			}
		}

		public bool IsHungry { get; protected set; }

		public bool IsUpgradable { get; protected set; }

		/// <summary>
		/// Age is measured against UtcNow, matching how BirthTime is set in the constructor and in
		/// Revive.
		/// </summary>
		public TimeSpan Age
		{
			get { return DateTime.UtcNow - BirthTime; }
		}

		/// <summary>
		/// With NoEatDuration of 20 min and multiplier 1, the fish is hungry 5 min after eating and
		/// starves at 20 min. HighMetabolism (×1.25) makes that 4 and 16 min, and Anorexia
		/// stretches them to 6.25 and 25 min.
		/// </summary>
		public TimeSpan GetTimeUntilHungry(DateTime now)
		{
			var metabolismMultiplier = GetMetabolismMultiplier();

		    return EatTime + TimeSpan.FromSeconds(NoEatDuration.TotalSeconds/(metabolismMultiplier*4.0)) - now;
		}

		public TimeSpan GetTimeUntilStarvation(DateTime now)
		{
			var metabolismMultiplier = GetMetabolismMultiplier();
			
			return EatTime + TimeSpan.FromSeconds(NoEatDuration.TotalSeconds/(metabolismMultiplier)) - now;
		}

		/// <summary>
		/// Each trait changes the multiplier by a factor of 1.25 in opposite directions, so having
		/// both gives 1.
		/// </summary>
		private double GetMetabolismMultiplier()
		{
			double metabolismMultiplier = 1;
			if (_highMetabolismUnlocked)
			{
				metabolismMultiplier *= 1.25;
			}
			if (_anorexiaUnlocked)
			{
				metabolismMultiplier /= 1.25;
			}
			return metabolismMultiplier;
		}

		/// <summary>
		/// Value grows 15% a day, compounded, times SellFactor, capped at 10,000,000. At 10 days,
		/// 1.15^10 ≈ 4.05, so a SellFactor of 100 gives 404.
		/// </summary>
		public long SellCoins
		{
			get
			{
				var result = Math.Pow(1.15, Age.TotalDays)*SellFactor;
				return (long) Math.Min(10000000, result);
			}
		}

		public void OnDropCollected(Loot drop)
		{
			Experience += 1;
			AddExpression(FishExpression.Experience);
		}

		/// <summary>
		/// A bubble pops up at the mouth, grows from 0 to full size over 0.5 s, and drifts 10 px
		/// forward and up over 1 s before it is removed. The tank index is captured so removal
		/// targets the tank where the bubble was added.
		/// </summary>
		protected void AddExpression(FishExpression expresssion)
		{
			Frame frame;
			switch (expresssion)
			{
				case FishExpression.Experience:
					frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Experience"),
					                  new Vector2(7, 8));
					break;
				case FishExpression.Hungry:
					frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Hungry"), new Vector2(7, 16));
					break;
				case FishExpression.UpgradeAvailable:
					frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\UpgradeReady"), new Vector2(5, 17));
					break;
				case FishExpression.Labor:
					frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Baby"), new Vector2(9, 12));
					break;
				case FishExpression.Dead:
					frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Death"), new Vector2(11, 11));
					break;
				default:
					throw new ArgumentOutOfRangeException("expresssion");
			}
			var sprite = new FrameSprite(frame)
				{
					Position = MouthPosition,
					Scale = Vector2.Zero,
				};
			var tankIndex = TankIndex;
			Screen.GetTank(tankIndex).ExpressionRoot.Children.Add(sprite);
			var offset = MouthPosition + new Vector2(FlipHorizontal ? -10 : 10, -10);
			var moveAnimation = new Vector2FromToAnimation(Screen.GetTank(tankIndex).ClockManager)
				{
					From = sprite.Position,
					To = offset,
					Duration = 1,
					ProgressTransform = ProgressTransforms.Decelerate(2),
					Apply = v => sprite.Position = v,
				};
			moveAnimation.Complete += (s, e) => Screen.GetTank(tankIndex).ExpressionRoot.Children.Remove(sprite);
			moveAnimation.Start();

			var scaleAnimation = new Vector2FromToAnimation(Screen.GetTank(tankIndex).ClockManager)
				{
					From = Vector2.Zero,
					To = Vector2.One,
					Duration = 0.5,
					ProgressTransform = ProgressTransforms.Decelerate(2),
					Apply = v => sprite.Scale = v
				};
			scaleAnimation.Start();
		}

		/// <summary>
		/// Each trait name becomes an element name, so it must be a valid XML name. Subclass data
		/// is appended last by SaveCore.
		/// </summary>
		public void Save(XElement fishElement)
		{
			fishElement.Add(new XAttribute("TankIndex", TankIndex));
			fishElement.Add(new XAttribute("Name", Name));
			fishElement.Add(new XAttribute("BirthTime", BirthTime));
			fishElement.Add(new XAttribute("EatTime", EatTime));
			fishElement.Add(new XAttribute("Experience", Experience));
			fishElement.Add(new XAttribute("X", Position.X));
			fishElement.Add(new XAttribute("Y", Position.Y));
			if (HadChildTime != null)
			{
				fishElement.Add(new XAttribute("HadChildTime", HadChildTime.Value));
			}
			if (DeathTime != null)
			{
				fishElement.Add(new XAttribute("DeathTime", DeathTime));
			}

			var fishTraits = new XElement("Traits");
			foreach (var trait in _unlockedTraits)
			{
				fishTraits.Add(new XElement(trait));
			}

			fishElement.Add(fishTraits);


			SaveCore(fishElement);
		}

		public virtual void SaveCore(XElement fishElement)
		{
		}

		/// <summary>
		/// TankIndex is optional and a missing Name becomes empty. BirthTime, EatTime, Experience,
		/// X and Y use non-nullable casts, which throw if the attribute is missing. The setters
		/// used here mark storage dirty.
		/// </summary>
		public void Load(XElement fishElement)
		{
			var tankIndex = fishElement.Attribute("TankIndex");
			if (tankIndex != null)
			{
				TankIndex = (int) tankIndex;
			}
			Name = (string) fishElement.Attribute("Name") ?? string.Empty;
			BirthTime = (DateTime) fishElement.Attribute("BirthTime");
			EatTime = (DateTime) fishElement.Attribute("EatTime");
			Experience = (int) fishElement.Attribute("Experience");
			var x = (float) (float) fishElement.Attribute("X");
			var y = (float) (float) fishElement.Attribute("Y");
			Position = new Vector2(x, y);
			var deathTime = fishElement.Attribute("DeathTime");
			if (deathTime != null)
			{
				DeathTime = (DateTime?) deathTime;
			}
			var hadChildTime = fishElement.Attribute("HadChildTime");
			if (hadChildTime != null)
			{
				HadChildTime = (DateTime?) hadChildTime;
			}

			var unlockedTraits = fishElement.Element("Traits");

			if (unlockedTraits != null)
			{
				// Traits are appended to the current list, and the cached metabolism flags are set
				// to match.
				foreach (var trait in unlockedTraits.Elements())
				{
					var serializeName = trait.Name.ToString();
					_unlockedTraits.Add(serializeName);
					if (serializeName == "Anorexia")
					{
						_anorexiaUnlocked = true;
					}
					else if (serializeName == "HighMetabolism")
					{
						_highMetabolismUnlocked = true;
					}
				}
			}

			LoadCore(fishElement);
		}

		public virtual void LoadCore(XElement fishElement)
		{
		}


		/// <summary>
		/// The default returns null; species that can upgrade return their upgrade list.
		/// </summary>
		public virtual IEnumerable<FishUpgrade> GetFishUpgrades()
		{
			return null;
		}

		/// <summary>
		/// Hungry status is shown once the hunger time has passed, using the current UTC time
		/// rather than the frame's realTime.
		/// </summary>
		public virtual IEnumerable<FishStatus> GetStatus()
		{
			if (GetTimeUntilHungry(DateTime.UtcNow) < TimeSpan.Zero)
			{
				yield return new FishStatus
					{
						Frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Hungry")),
						Name = "Hungry",
						Description = GetHungryDescription(),
					};
			}

			if (IsUpgradable)
			{
				yield return new FishStatus()
					{
						Frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\UpgradeReady")),
						Name = "Upgrade Available",
						Description = new[]
							{
								"One or more upgrades is available for this fish.",
								"Upgrading a fish increases it's value and gives it new abilities."
							},
					};
			}
		}

		protected virtual IEnumerable<string> GetHungryDescription()
		{
			return new[]
				{
					"This fish likes to eat sprinkles.  You can buy them in the upgrade inventory."
				};
		}

		/// <summary>
		/// Hungry is listed only while it is still ahead. Starve is always listed, and its Time
		/// becomes negative once starvation has passed.
		/// </summary>
		public virtual IEnumerable<FishEvent> GetEvents()
		{
			if (GetTimeUntilHungry(DateTime.UtcNow) > TimeSpan.Zero)
			{
				yield return new FishEvent
					{
						Frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Hungry")),
						Name = "Hungry",
						Time = GetTimeUntilHungry(DateTime.UtcNow),
					};
			}
			yield return new FishEvent
				{
					Frame = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Death")),
					Name = "Starve",
					Time = GetTimeUntilStarvation(DateTime.UtcNow),
				};
		}


		/// <summary>
		/// RequirementProgress is a plain ratio that can go above 1. With HighMetabolism the age
		/// requirement shrinks by 1.25, so 10 days becomes 8.
		/// </summary>
		public IEnumerable<UpgradeRequirement> GetRequirements(FishUpgrade upgrade)
		{
			if (upgrade.Experience != null)
			{
				yield return new UpgradeRequirement
					{
						Name = @"Experience:  " + upgrade.Experience,
						RequirementMet = Experience >= upgrade.Experience.Value,
						RequirementProgress = (float) Experience/upgrade.Experience.Value,
						Icon = new Frame(Screen.Content.Load<Texture2D>(@"Images\FishFeeder\Experience"),
										 new Vector2(7, 8)),
					};
			}
			if (upgrade.Age != null)
			{
				var requirementAge = upgrade.Age.Value;
				if (_highMetabolismUnlocked)
				{
					requirementAge = TimeSpan.FromSeconds(requirementAge.TotalSeconds/1.25);
				}
				yield return new UpgradeRequirement
					{
						Name = "Age:  " + FishFeederScreen.FormatTime(requirementAge),
						RequirementMet = Age >= requirementAge,
						RequirementProgress = (float) Age.TotalMilliseconds/(float) requirementAge.TotalMilliseconds,
                        Icon = new Frame(Screen.Content.Load<Texture2D>(@"Icons\Levels\reactiontime")),
					};
			}
		}

		/// <summary>
		/// The coin amount comes from the caller, not from SellCoins.
		/// </summary>
		public void Sell(int coins)
		{
			Screen.BonusCoins += coins;
			Screen.RemoveFish(this);
		}

		/// <summary>
		/// Requires DeathTime to be set. Age at death is kept by moving BirthTime: a fish that died
		/// at 3 days old is 3 days old again now. Experience is halved, and the fish is fed.
		/// </summary>
		public void Revive()
		{
			Experience = Experience/2;
			BirthTime = DateTime.UtcNow - (DeathTime.Value - BirthTime);
			EatTime = DateTime.UtcNow;
			DeathTime = null;
			Screen.ReviveFish(this);
		}

		/// <summary>
		/// Builds the new species and copies identity, age, experience, position and traits; the
		/// trait list is shared, not copied. Hunger carries over in proportion: 10 min since eating
		/// out of a 20 min NoEatDuration is 0.5, which with a new 40 min duration sets EatTime 20
		/// min ago.
		/// </summary>
		public void Upgrade(FishUpgrade upgrade, bool puchasedWithCredits = false)
		{
			var upgradeInventory = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
			var store = ServiceCache<Store.StoreService>.Get(Screen.TaptitudeGame);

			if (upgradeInventory.GetCoinCount() >= upgrade.Price || puchasedWithCredits)
			{
				var newFish = upgrade.Create(Screen);
				newFish.TankIndex = TankIndex;
				newFish.Name = Name;
				newFish.BirthTime = BirthTime;
				newFish.Experience = Experience;
				newFish.Position = Position;
				newFish._unlockedTraits = _unlockedTraits;
				newFish._anorexiaUnlocked = _anorexiaUnlocked;
				newFish._highMetabolismUnlocked = _highMetabolismUnlocked;
				if (HadChildTime != null)
				{
					newFish.HadChildTime = HadChildTime;
				}
				var now = DateTime.UtcNow;
				var hungryRatio = (now - EatTime).TotalSeconds / NoEatDuration.TotalSeconds;
				newFish.EatTime = now -  TimeSpan.FromSeconds((hungryRatio)*newFish.NoEatDuration.TotalSeconds);
				UpgradeCore(newFish);
				// A purchase made with credits skips the coin check above and the coin charge
				// here.
				if (!puchasedWithCredits)
				{
					upgradeInventory.RemoveCoins(upgrade.Price);
				}
				Screen.ReplaceFish(this, newFish);
			}
		}

		protected virtual void UpgradeCore(Fish fish)
		{
		}

		/// <summary>
		/// TypeName is the key used by Create to rebuild a fish from a stored type name. Each class
		/// appears once, so GetFishType maps a class back to a single name.
		/// </summary>
		private static FishData[] s_fishData = new[]
			{
				new FishData
					{
						TypeName = "GoldenGuppy", Type = typeof (GoldenGuppyFish), Creator = s => new GoldenGuppyFish(s)
					},
				new FishData
					{
						TypeName = "FireElementalFish", Type = typeof(FireElementalFish), Creator = s => new FireElementalFish(s)
					},
				new FishData
					{
						TypeName = "EarthElementalFish", Type = typeof(EarthElementalFish), Creator = s => new EarthElementalFish(s)
					},
				new FishData
					{
						TypeName = "WaterElementalFish", Type = typeof(WaterElementalFish), Creator = s => new WaterElementalFish(s)
					},
				new FishData
					{
						TypeName = "AirElementalFish", Type = typeof(AirElementalFish), Creator = s => new AirElementalFish(s)
					},
				new FishData
					{
						TypeName = "Guppy", Type = typeof (GuppyFish), Creator = s => new GuppyFish(s)
					},
				new FishData
					{
						TypeName = "Joker", Type = typeof (JokerFish), Creator = s => new JokerFish(s)
					},
				new FishData
					{
						TypeName = "Mommy", Type = typeof (MommyFish), Creator = s => new MommyFish(s)
					},
				new FishData
					{
						TypeName = "Beta", Type = typeof (BetaFish), Creator = s => new BetaFish(s)
					},
				new FishData
					{
						TypeName = "Sparkles", Type = typeof (SparklesFish), Creator = s => new SparklesFish(s)
					},
				new FishData
					{
						TypeName = "Biter", Type = typeof (BiterFish), Creator = s => new BiterFish(s)
					},
				new FishData
					{
						TypeName = "Ninja", Type = typeof (NinjaFish), Creator = s => new NinjaFish(s)
					},
				new FishData
					{
						TypeName = "Daddy", Type = typeof(DaddyFish), Creator = s => new DaddyFish(s)
					},
				new FishData
					{
						TypeName = "Horsey", Type = typeof(HorseyFish), Creator = s => new HorseyFish(s)
					},
			};

		/// <summary>
		/// Matches the exact runtime type and returns null for a class not in the table.
		/// </summary>
		public static string GetFishType(Fish fish)
		{
			return s_fishData.Where(d => d.Type == fish.GetType()).Select(d => d.TypeName).FirstOrDefault();
		}

		public static Fish Create(FishFeederScreen screen, string type)
		{
			// Names are compared case-insensitively through ToLower, and an unknown name gives
			// null.
			return s_fishData.Where(d => d.TypeName.ToLower() == type.ToLower()).Select(d => d.Creator(screen)).
				FirstOrDefault();
		}
	}
}
