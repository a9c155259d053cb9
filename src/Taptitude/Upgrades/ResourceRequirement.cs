/*
 * Describes an upgrade's price as a coin amount plus an optional list of consumable items. It
 * checks affordability against the upgrade inventory service and then deducts the cost. CanAfford
 * checks coins first and then each consumable. ConsumeResources subtracts everything without
 * checking, so affordability has to be confirmed before calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Upgrades
{
	public class ResourceRequirement
	{
        TaptitudeGame _game;

        public ResourceRequirement(TaptitudeGame game)
        {
            _game = game;
        }

	    public virtual bool CanAfford()
	    {
			bool canAfford = CanAffordCoins();
	        
			// A null list means the price is coins only.
			if (canAfford && ConsumableResources != null)
	        {
	            for (int i = 0; i < ConsumableResources.Count; i++)
	            {
	                var r = ConsumableResources[i];

					if (!CanAffordConsumableResource(r))
					{
						canAfford = false;
						break;
					}
	            }           
	        }

	        return canAfford;
	    }

		public bool CanAffordCoins()
		{
			UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(_game);

			bool canAfford = inventory.GetCoinCount() >= Coins;

			return canAfford;
		}

		public bool CanAffordConsumableResource(ConsumableResource resource)
		{
	        UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(_game);

        
            Upgrade upgrade = inventory.GetUpgrade(resource.UpgradeID);

            // A consumable's quantity is read from the "craftitude" state of the upgrade that the
            // resource's ID names.
            var state = upgrade.GetUpgradeState("craftitude");

            // With a quantity of 3 and a Count of 5, this returns false.
            bool canAfford = state.Quantity >= resource.Count;

			return canAfford;
		}

		public virtual void ConsumeResources()
		{
			UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(_game); 
			
			// Coins are deducted by adding the negated price.
			inventory.AddCoins(-Coins);
			
			if (ConsumableResources != null)
			{
				for (int i = 0; i < ConsumableResources.Count; i++)
				{
					var r = ConsumableResources[i];

					Upgrade upgrade = inventory.GetUpgrade(r.UpgradeID);

					// Count is cast to int before it is consumed.
					upgrade.TryConsume("craftitude", (int)r.Count);
				}
			}
		}


        public long Coins
        {
            get;
            set;
        }

        public List<ConsumableResource> ConsumableResources
        {
            get;
            set;
        }
    }
}
