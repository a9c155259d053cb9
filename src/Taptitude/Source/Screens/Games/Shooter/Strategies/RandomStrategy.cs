/*
 * Shooter-game strategy whose Tick spawns robots driven by RandomAIFactory through a RandomSpawner
 * and adds them to the enemy list. It then drops loot in up to three bursts, yielding a wait after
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
	public class RandomStrategy : Strategy
	{
		private RandomSpawner enemySpawner;
		
		private RandomSpawner lootSpawner;
		
		private float factor = 1f;

		public RandomStrategy(ShooterScreen screen) : base(screen)
		{
			enemySpawner = new RandomSpawner(Screen, new RobotFactory(Screen), new RandomAIFactory());
			lootSpawner = new RandomSpawner(Screen, new LootFactory(Screen));
		}

		public override System.Collections.Generic.IEnumerable<MiveNix.IOperation> Tick()
		{
			// The request is truncated to an int. For example, difficulty 1.5 with 10 enemies asks
			// for min(7.5, 40), giving 7.
			var enemies = enemySpawner.CreateMobiles((int) Math.Min(5 * Screen.Difficulty * factor, 50 - Screen.Enemies.Count));
			
			foreach (var enemy in enemies)
            {
                // An enemy that is already in the list throws rather than being added twice.
                if (Screen.Enemies.Contains(enemy))
                    throw new Exception("PROBALEM");
				Screen.Enemies.Add(enemy);
            }
			
			// Because Tick is an iterator, none of this runs until the caller enumerates it, and
			// each yield pauses the loop between loot bursts.
			for (int i = 0; i < 3 && (Screen.Loot.Count < 50); i++)
			{
				// For example, difficulty 12 gives min(13, 10) = 10, so the draw is RandomInt(1,
				// 11).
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
