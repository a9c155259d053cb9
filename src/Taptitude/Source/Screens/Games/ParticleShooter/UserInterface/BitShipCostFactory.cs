/*
 * Builds a priced requirement for each purchasable action in the game: continues, warps,
 * evolutions, slot and feature unlocks, and system upgrades. Each method creates a new
 * requirement, attaches the shared experience interface, and fills in coins, experience and
 * consumable items. Most methods then set the credit price through GetCreditCost, which values
 * consumables at their sell value and converts the coin total through the store service. That call
 * must come after coins and consumables are set, because it reads them. Continue and mini-ship
 * costs set credits directly or not at all.
 */
using System;
using System.Linq;
using Taptitude.Upgrades;
using MiveNix.Util;
using Taptitude.Store;
using Taptitude.Screens.Games.ParticleShooter;
using XNAEngine.PixelArt;

namespace Taptitude.Source.Screens.Games.ParticleShooter.UserInterface
{
	/// <summary>
	/// This class knows HOW to calculate the resource cost of things in BIT SHIP.  It is
	/// handed its experience interface.
	/// </summary>
	public class BitShipCostFactory
	{
		private const bool debugMode = false;

		private TaptitudeGame game;

		BitShipResourceRequirement.ExperienceInterface expInterface;

		/// <summary>
		/// The experience interface is stored once and copied onto each top-level requirement this
		/// factory returns, so every cost checks experience through the same source.
		/// </summary>
		public BitShipCostFactory(TaptitudeGame game, BitShipResourceRequirement.ExperienceInterface expInterface)
		{
			this.game = game;
			this.expInterface = expInterface;
		}

		private BitShipResourceRequirement nearlyFree
		{
			get
			{
				return new BitShipResourceRequirement(game)
				{
					ExpInterface = expInterface,
					Coins = 10,
					Credits = 1
				};
			}
		}

		/// <summary>
		/// Converts a cost to a premium-credit price: coins plus the sell value of each consumable
		/// times its count, exchanged through the store. Returns 0 when the total is not positive
		/// or the store is disabled.
		/// </summary>
		public long GetCreditCost(BitShipResourceRequirement cost)
		{
            long coinValue = cost.Coins;
            
            // The null check lets a requirement without a consumable list be priced on its coins
            // alone.
            if (cost.ConsumableResources != null)
            {
                var inventory = ServiceCache<UpgradeInventoryService>.Get(game); 
                foreach (ConsumableResource res in cost.ConsumableResources)
                {
                    Upgrade consumable = inventory.GetUpgrade(res.UpgradeID);
                    // A consumable is valued at its sell value times its count. For example, three
                    // items each selling for 500 add 1500 to the coin value.
                    coinValue += consumable.SellValue * res.Count; 
                }
            }

            var storeService = ServiceCache<StoreService>.Get(game);

            // A zero total gives a price of 0 credits. For example, a damage upgrade at level 0
            // has 0 coins and a consumable count of 0, so it prices at 0.
            if (coinValue > 0 && storeService.Enabled)
            {
                return storeService.ExchangeCoinsForCredits(coinValue); 
            }
            else
            {
                return 0; 
            }
		}

		public BitShipResourceRequirement GetContinueCost(int numContinues)
		{
			BitShipResourceRequirement cont = new BitShipResourceRequirement(game);
			cont.ExpInterface = expInterface;

			// Continue credits are fixed by this table instead of being exchanged from coins, so
			// GetCreditCost is not used here.
			int credits = 0;
			// Continue credits: 2 for the first, then 5 per continue capped at 25, e.g. 3
			// continues cost 15 and 6 or more cost 25.
			switch (numContinues)
			{
				case 0:
					credits = 2;
					break;
				default:
					credits = Math.Min(25, numContinues * 5);
					break;
			}

			// Only the first continue also asks for coins and experience; later ones are credits
			// only.
			if (numContinues == 0)
			{
				cont.Coins = 20000;
				cont.Experience = 20000;
			}

			cont.Credits = credits;
			return cont;
		}

		public BitShipResourceRequirement GetWarpCost(int nSector)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);

			// Warp cost grows linearly, e.g. sector 4 costs 5000 coins and 5000 experience.
			cost.Coins = 1000 * (nSector + 1);
			cost.Experience = 1000 * (nSector + 1);

			cost.ExpInterface = expInterface;

			// Credits are derived after coins and consumables are set, since GetCreditCost reads
			// them.
			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		public BitShipResourceRequirement GetEvolutionCost(int steps)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);

			// Evolution scales by 100 per step, so 7 steps cost 700 coins and 700 experience.
			cost.Coins = 100 * steps;
			cost.Experience = 100 * steps;
			cost.ExpInterface = expInterface;
			
			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		public BitShipResourceRequirement GetUnlockAssimilationCost()
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			cost.Coins = 50000;
			cost.Experience = 50000;
			// Unlocking assimilation needs one each of three consumables on top of coins and
			// experience, and the credit price includes their sell values.
			cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "metal" });
			cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "bacteria" });
			cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "virus" });

			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		public BitShipResourceRequirement GetPaintCost()
		{
			// Painting has no coins, experience or credits set, so only the requirement's defaults
			// apply.
			return new BitShipResourceRequirement(game)
			{
				ExpInterface = expInterface,
			};
		}

		public BitShipResourceRequirement GetUnlockPaintCost()
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			cost.Coins = 1000;
			cost.Experience = 2000;
			cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "yellow" });
			cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "cyan" });
			cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "magenta" });

			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		protected int calculateOffense(PixelSpaceship ship)
		{
			// Each weapon adds a quarter of its width, but never less than 1. For example, weapons
			// 10 and 3 wide give 2 + 1 = 3.
			int offense = 0;
			for (int i = 0; i < ship.Weapons.Count; i++)
			{
				offense += Math.Max(1, ship.Weapons[i].Location.Width / 4);
			}
			return offense;
		}

		public BitShipResourceRequirement GetCostForShip(ParticleShooterStorage.DesignData data)
		{
			// These design- and blueprint-based overloads return a requirement with only the
			// experience interface set, whatever design is passed.
			return new BitShipResourceRequirement(game)
			{
				ExpInterface = expInterface,
			};
		}

		public BitShipResourceRequirement GetCostForMiniShip(ParticleShooterStorage.DesignData data)
		{
			return new BitShipResourceRequirement(game)
			{
				ExpInterface = expInterface,
			};
		}

		public BitShipResourceRequirement GetCostForBlueprint(PixelSpaceship ship, int offense)
		{
			return new BitShipResourceRequirement(game)
			{
				ExpInterface = expInterface,
			};
		}

		public BitShipResourceRequirement GetCostForMiniShip(int offense)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			// An offense of 0 or 1 costs nothing. Any higher offense costs a flat 50000 coins and
			// 25000 experience. Credits are not derived here.
			if (offense > 1)
			{
				cost.Coins = 50000;
				cost.Experience = 25000;
			}

			return cost;
		}

		public BitShipResourceRequirement GetUnlockReserveSlotCost(int slot)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			// Slots outside 1..4 fall through with zero coins and experience, so only their credit
			// price, if any, applies.
			switch (slot)
			{
				case 1:
					cost.Experience = 100000;
					cost.Coins = 50000;
					break;
				case 2:
					cost.Experience = 250000;
					cost.Coins = 100000;
					// From slot 2 onward each reserve slot also needs one consumable item. For
					// example, slot 3 costs 500000 experience, 200000 coins and one "hut".
					cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "teepee" });
					break;
				case 3:
					cost.Experience = 500000;
					cost.Coins = 200000;
					cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "hut" });
					break;
				case 4:
					cost.Experience = 1000000;
					cost.Coins = 500000;
					cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "house" });
					break;
			}

			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		public BitShipResourceRequirement GetUnlockSquadCost(int slot)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			// Squad slots are numbered from 0, unlike reserve slots which start at 1.
			switch (slot)
			{
				case 0:
					cost.Experience = 100000;
					cost.Coins = 50000;
					break;
				case 1:
					cost.Experience = 250000;
					cost.Coins = 100000;
					// Squad slots follow the same coin and experience ladder as reserve slots,
					// shifted down by one, with their own consumable items.
					cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "warrior" });
					break;
				case 2:
					cost.Experience = 500000;
					cost.Coins = 200000;
					cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "knight" });
					break;
				case 3:
					cost.Experience = 1000000;
					cost.Coins = 500000;
					cost.ConsumableResources.Add(new ConsumableResource { Count = 1, UpgradeID = "general" });
					break;
			}

			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		/// <summary>
		/// Cubic growth: level 0 gives 1250, level 1 gives 10000, level 3 gives 80000.
		/// </summary>
		protected int systemCost(int level)
		{
			// The int cast truncates any fraction. For example, level 2 gives 5*27/4 = 33.75,
			// which becomes 33750.
			return (int)((((5.0 * Math.Pow((level + 1), 3.0)) / 4.0)) * 1000);
		}

		public BitShipResourceRequirement GetSystemUpgradeCost(int level, int improvement)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			// Each improvement step is priced at its own level and credits are summed per step,
			// e.g. level 1 with 2 improvements costs 10000 + 33750 = 43750 coins.
			for (int i = 0; i < improvement; i++)
			{
				// Each per-step requirement exists only to hold numbers for summing and never gets
				// the experience interface.
				BitShipResourceRequirement sub = new BitShipResourceRequirement(game);
				sub.Coins = systemCost(level + i);
				sub.Experience = systemCost(level + i);
				sub.Credits = GetCreditCost(sub);

				cost.Coins += sub.Coins;
				cost.Experience += sub.Experience;
				// Summing credits per step means the total is the sum of each step's own exchange,
				// not one exchange of the combined coins.
				cost.Credits += sub.Credits;
			}

			return cost;
		}

		/// <summary>
		/// Mini-ship system upgrades are priced with the same cubic per-step formula as full ships.
		/// </summary>
		public BitShipResourceRequirement GetMiniSystemUpgradeCost(int level, int improvement)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			for (int i = 0; i < improvement; i++)
			{
				BitShipResourceRequirement sub = new BitShipResourceRequirement(game);
				sub.Coins = systemCost(level + i);
				sub.Experience = systemCost(level + i);
				sub.Credits = GetCreditCost(sub);

				cost.Coins += sub.Coins;
				cost.Experience += sub.Experience;
				cost.Credits += sub.Credits;
			}

			return cost;
		}

		public BitShipResourceRequirement GetDamageUpgradeCost(int level)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			// Damage, energy regen, shield and shield regen upgrades all cost 20000 coins and
			// 20000 experience per level. For example, level 3 costs 60000 of each.
			cost.Coins = 20000 * level;
			cost.Experience = 20000 * level;
			// Consumable count scales with level like the coin cost, so level 3 also needs 3
			// weapon items.
			cost.ConsumableResources.Add(new ConsumableResource { Count = level, UpgradeID = "weapon" });
			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		public BitShipResourceRequirement GetEnergyRegenUpgradeCost(int level)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			cost.Coins = 20000 * level;
			cost.Experience = 20000 * level;
			cost.ConsumableResources.Add(new ConsumableResource { Count = level, UpgradeID = "energy" });
			cost.Credits = GetCreditCost(cost);

			return cost;
		}

		public BitShipResourceRequirement GetShieldUpgradeCost(int level)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			cost.Coins = 20000 * level;
			cost.Experience = 20000 * level;
			// Shield upgrades need both energy and metal items, each at a count equal to the
			// level, so both raise the credit price.
			cost.ConsumableResources.Add(new ConsumableResource { Count = level, UpgradeID = "energy" });
			cost.ConsumableResources.Add(new ConsumableResource { Count = level, UpgradeID = "metal" });
			cost.Credits = GetCreditCost(cost);

			return cost;
		}
		public BitShipResourceRequirement GetShieldRegenUpgradeCost(int level)
		{
			BitShipResourceRequirement cost = new BitShipResourceRequirement(game);
			cost.ExpInterface = expInterface;

			cost.Coins = 20000 * level;
			cost.Experience = 20000 * level;
			// This is priced the same as GetEnergyRegenUpgradeCost, including the energy
			// consumable at a count equal to the level.
			cost.ConsumableResources.Add(new ConsumableResource { Count = level, UpgradeID = "energy" });
			cost.Credits = GetCreditCost(cost);

			return cost;
		}
	}
}
