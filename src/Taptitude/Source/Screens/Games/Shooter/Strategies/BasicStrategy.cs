/*
 * Drives one wave as an iterator. Each round spawns enemies and loot through two RandomSpawners
 * and then yields BasicOps.Wait(1f). At most three rounds run, and the loop stops early once 50
 * loot items exist.
 */
using System;
using System.Collections.Generic;
using MiveNix;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude.Screens;
using Taptitude.Upgrades;
using Taptitude.Source.Screens.Games.Shooter.Factories;
using Taptitude.Source.Screens.Games.Shooter.Spawners;
using RandomSpawner = Taptitude.Source.Screens.Games.Shooter.Spawners.RandomSpawner;

namespace Taptitude.Source.Screens.Games.Shooter.Strategies
{
	public class BasicStrategy : Strategy
	{
		public BasicStrategy(ShooterScreen screen) : base(screen)
		{
			enemySpawner = new RandomSpawner(Screen, new RobotFactory(Screen), new FlockingAIFactory());
			lootSpawner = new RandomSpawner(Screen, new LootFactory(Screen), null);
		}

		private RandomSpawner enemySpawner;
		private RandomSpawner lootSpawner;
		private float factor = 1f;

		/// <summary>
		/// Reports the strategy as complete at all times.
		/// </summary>
		public override bool Complete { get { return true; } }

		public override IEnumerable<IOperation> Tick()
		{
			List<Mobile> mobiles;
			for (int i = 0; i < 3 && Screen.Loot.Count < 50; ++i)
			{

				// Spawn some enemies.
				// Start small and ramp up a little bit.
				mobiles = enemySpawner.CreateMobiles((int)Math.Min((int)(5 * Screen.Difficulty * factor), 50 - Screen.Enemies.Count));
				foreach(Mobile mob in mobiles)
				{
					if(Screen.Enemies.Contains(mob))
					{
						// Spawners must return fresh mobiles; any mobile already in Enemies ends
						// the wave with an exception.
						throw new Exception("PROBALEM");;
					}
					Screen.Enemies.Add(mob);
				}
				
				// Decide amount of loot
				int n = (int)(factor * MathUtil.RandomInt(1, 1 + Math.Max(1, Math.Min((int)Screen.Difficulty + 1, 10))));

				// Continue Spawning.  Too many enemies can overwhelm.
				for (int j = 0; j < n; ++j)
				{
					// Makes one spawn call per item, so each loot drop gets its own cluster centre
					// away from the player.
					mobiles = lootSpawner.CreateMobiles(1);
					foreach(Mobile mob in mobiles)
					{
						Screen.Loot.Add(mob);
					}
				}

				yield return BasicOps.Wait(1f);
			}
		}
	}
}
