/*
 * Extends the base resource cost with an experience amount and a credit amount. Experience is read
 * and spent through caller-supplied delegates, and credits are checked against the store service's
 * balance. Affordability combines these checks with the base checks.
 */
using System;
using System.Collections.Generic;
using Taptitude.Upgrades;
using Taptitude.Store;
using MiveNix.Util;
using MiveNix.Core;

namespace Taptitude.Source.Screens.Games.ParticleShooter.UserInterface
{
    public class BitShipResourceRequirement : ResourceRequirement
    {
        public class ExperienceInterface
        {
            public Func<long> GetExperience;
            public Action<long> ConsumeExperience;
        }

        private TaptitudeGame game;

        public ExperienceInterface ExpInterface { get; set; }

        public long Experience { get; set; }
        public long Credits { get; set; }

        public bool HasCost 
        {
            get
            {
                return Credits != 0 || Coins != 0 || Experience != 0 || 
                    (ConsumableResources != null && ConsumableResources.Count > 0);
            }
        }
		
		public BitShipResourceRequirement(TaptitudeGame game) : base (game)
		{
            this.game = game;
            this.ConsumableResources = new List<ConsumableResource>();
		}

        public override bool CanAfford()
        {
            // && binds tighter than ||, so enough credits alone are sufficient; otherwise both the
            // experience check and the base check must pass.
            return this.CanAffordWithCredits() || this.CanAffordExperience() && base.CanAfford();
        }
        public bool CanAffordWithoutCredits()
        {
            return this.CanAffordExperience() && base.CanAfford();
        }
        public bool CanAffordWithCredits()
        {
            // A zero or negative credit cost never counts as payable by credits. With Credits 50
            // and a store balance of 40, the result is false.
            if (this.Credits <= 0)
            {
                return false;
            }

            StoreService storeService = ServiceCache<StoreService>.Get(this.game);
            if (storeService.Enabled)
            {
                return ServiceCache<StoreService>.Get(game).Credits >= this.Credits;
            }
            return false;
        }
        public bool CanAffordExperience()
        {
            // A non-positive cost always passes. A positive cost needs both the interface and its
            // getter set, or it fails.
            return this.Experience <= 0 || (this.Experience > 0 && ExpInterface != null && ExpInterface.GetExperience != null && ExpInterface.GetExperience() >= this.Experience);
        }
        public override void ConsumeResources()
        {
            // Experience is consumed before the base resources.
            if (ExpInterface != null)
            {
                ExpInterface.ConsumeExperience(this.Experience);
            }

            base.ConsumeResources();
        }
    }
}
