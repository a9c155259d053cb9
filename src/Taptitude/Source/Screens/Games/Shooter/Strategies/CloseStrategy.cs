/*
 * Shooter-game strategy whose Tick spawns robots with flocking AI through CloseSpawner and adds
 * them to the screen's enemy list. It then drops loot in up to three bursts, yielding a wait after
 * each. Complete returns true.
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
	public class CloseStrategy : Strategy
	{
		private CloseSpawner enemySpawner;
	
		private RandomSpawner lootSpawner;
		
		private float factor = 1f;

		public CloseStrategy(ShooterScreen screen) : base(screen)
		{
			enemySpawner = new CloseSpawner(Screen, new RobotFactory(Screen), new FlockingAIFactory(), 500);
			lootSpawner = new RandomSpawner(Screen, new LootFactory(Screen));
		}

		public override System.Collections.Generic.IEnumerable<MiveNix.IOperation> Tick()
		{
			// Asks for 5 × difficulty × factor enemies, but no more than the room left under 50.
			// With 50 or more enemies present, the request is zero or negative.
			var enemies = enemySpawner.CreateMobiles((int) Math.Min(5 * Screen.Difficulty * factor, 50 - Screen.Enemies.Count));
			
			foreach (var enemy in enemies)
            {
                // An enemy that is already in the list throws instead of being added a second
                // time.
                if (Screen.Enemies.Contains(enemy))
                    throw new Exception("PROBALEM");
				Screen.Enemies.Add(enemy);
            }
			
			for (int i = 0; i < 3 && (Screen.Loot.Count < 50); i++)
			{
				// Difficulty 0 gives RandomInt(1, 2). The upper bound grows by one per difficulty
				// level and stops at 11.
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
