/*
 * Shooter-game strategy that spawns no enemies. Its Tick only drops random loot in up to three
 * bursts while fewer than 50 loot items exist, yielding a wait after each. Complete returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Taptitude.Screens;
using Taptitude.Source.Screens.Games.Shooter.Spawners;
using RandomSpawner = Taptitude.Source.Screens.Games.Shooter.Spawners.RandomSpawner;
using MiveNix;

namespace Taptitude.Source.Screens.Games.Shooter.Strategies
{
	public class IdleStrategy : Strategy
	{
		private RandomSpawner lootSpawner;

		private float factor = 1f;

		public IdleStrategy(ShooterScreen screen) : base(screen)
		{
			lootSpawner = new RandomSpawner(Screen, new Factories.LootFactory(Screen));
		}

		public override System.Collections.Generic.IEnumerable<MiveNix.IOperation> Tick()
		{
			for (int i = 0; i < 3 && (Screen.Loot.Count < 50); i++)
			{
				// Burst size is a random draw scaled by factor. The draw's upper bound is 1 +
				// clamp(difficulty + 1, 1, 10), so difficulty 0 gives RandomInt(1, 2) and the
				// bound is capped at 11.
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
