/*
 * Shooter-game strategy whose Tick spawns a wave of robots with flocking AI through BossSpawner,
 * then drops loot in up to three bursts, yielding a wait after each. Complete returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Taptitude.Screens;
using Taptitude.Source.Screens.Games.Shooter.Factories;
using Taptitude.Source.Screens.Games.Shooter.Spawners;
using RandomSpawner = Taptitude.Source.Screens.Games.Shooter.Spawners.RandomSpawner;
using MiveNix;

namespace Taptitude.Source.Screens.Games.Shooter.Strategies
{
	public class BossStrategy : Strategy
	{
		private BossSpawner enemySpawner;

		private RandomSpawner lootSpawner;

		private float factor = 1f;

		public BossStrategy(ShooterScreen screen) : base(screen)
		{
			enemySpawner = new BossSpawner(Screen, new RobotFactory(Screen), new FlockingAIFactory(), 500);
			lootSpawner = new RandomSpawner(Screen, new LootFactory(Screen));
		}

		public override System.Collections.Generic.IEnumerable<MiveNix.IOperation> Tick()
		{
			// The enemy count is 5 × difficulty × factor, capped by the room left under 50. For
			// example, difficulty 2 with 45 enemies asks for min(10, 5) = 5.
			var enemies = enemySpawner.CreateMobiles((int) Math.Min(5 * Screen.Difficulty * factor, 50 - Screen.Enemies.Count));
			
			foreach (var enemy in enemies)
				Screen.Enemies.Add(enemy);
			
			// The 50-item loot limit is checked only before each burst, so one burst can take the
			// count past it.
			for (int i = 0; i < 3 && (Screen.Loot.Count < 50); i++)
			{
				// The random upper bound is 1 + clamp(difficulty + 1, 1, 10). For example,
				// difficulty 2 gives RandomInt(1, 4), and the result is scaled by factor (1 here).
				int count = (int) (factor * MathUtil.RandomInt(1, 1 + Math.Max(1,Math.Min((int) Screen.Difficulty+1,10))));
				
				for (int j = 0; j < count; j++)
				{
					var loot = lootSpawner.CreateMobiles(1);
					
					foreach (var item in loot)
						Screen.Loot.Add(item);
				}
				
				yield return BasicOps.Wait(1);
			}
		}

		public override bool Complete
		{
			get
			{
				return true;
			}
		}

	}
}
