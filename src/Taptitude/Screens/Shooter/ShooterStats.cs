/*
 * Feeds shooter game events into the shared StatsService and registers the two stats those events
 * update. The On* methods look the service up through ServiceCache for the given game and add a
 * delta under one of the key constants, so InitStats must have run on that service first for the
 * keys to resolve to registered stats. Loot and power-ups both add to the same drops stat.
 */
using System.Collections.Generic;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Stats;

namespace Taptitude.Screens.Shooter
{
	public class ShooterStats
	{
		public const string DropsCollected = "ShooterDropsCollected";
		public const string EnemiesDestroyed = "ShooterVirusesKilled";

		/// <summary>
		/// Adds the loot amount passed in to the running drops total; it is not a count of pickups.
		/// </summary>
		public static void OnLootCollected(TaptitudeGame game, int loot)
		{
			ServiceCache<StatsService>.Get(game).AddStatValue(DropsCollected, loot);
		}

		public static void OnPowerUpCollected(TaptitudeGame game, int loot)
		{
			ServiceCache<StatsService>.Get(game).AddStatValue(DropsCollected, loot);
		}

		public static void OnEnemiesDestroyed(TaptitudeGame game, int enemies)
		{
			ServiceCache<StatsService>.Get(game).AddStatValue(EnemiesDestroyed, enemies);
		}

		public static void InitStats(StatsService service)
		{
			// Bronze, silver and gold are ascending thresholds, here 200, 1000 and 5000; both
			// stats are shown only on the "shooter" level.
			service.AddStat(new Stat(service, "Drops Collected", DropsCollected)
			                	{
			                		Cost = 5000,
			                		ValueToTextConverter = Stat.CountConverter,
			                		BronzeValue = 200,
			                		SilverValue = 1000,
			                		GoldValue = 5000,
			                		Description = new string[] {"The number of loot and power-ups collected in Robot Rumble."},
			                		VisibleLevels = new List<string> {"shooter"}
			                	});
			service.AddStat(new Stat(service, "Robots Destroyed", EnemiesDestroyed)
			                	{
			                		Cost = 0,
			                		ValueToTextConverter = Stat.CountConverter,
			                		DeltaValueToTextConverter = Stat.CountConverter,
			                		BronzeValue = 100,
			                		SilverValue = 1000,
			                		GoldValue = 10000,
									Description = new string[] {"The number of robots you have destroyed in Robot Rumble."},
			                		VisibleLevels = new List<string> {"shooter"}
			                	});
		}

	}
}
