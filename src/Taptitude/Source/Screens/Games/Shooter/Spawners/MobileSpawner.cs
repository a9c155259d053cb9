/*
 * Base class for spawners. It holds the screen and the two factories. GenerateMob builds one
 * mobile from the mobile factory and attaches an AI only when an AI factory was supplied; the loot
 * spawner passes null. Subclasses decide how many mobiles to create and where in CreateMobiles.
 */
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using Taptitude.Screens;
using Taptitude.Source.Screens.Games.Shooter;
using System.Collections.Generic;
using Taptitude.Source.Screens.Games.Shooter.Factories;

namespace Taptitude.Source.Screens.Games.Shooter.Spawners
{
	public abstract class MobileSpawner : IMobileSpawner
	{
		private ShooterScreen screen;
		public ShooterScreen Screen { get { return screen; } }

		private IMobileFactory mobFactory;
		public IMobileFactory MobFactory { get { return mobFactory; } }
		
		private IAIFactory aiFactory;
		public IAIFactory AIFactory { get { return aiFactory; } }

		public MobileSpawner(ShooterScreen screen, IMobileFactory mobFactory, IAIFactory aiFactory)
		{
			this.screen = screen;
			this.mobFactory = mobFactory;
			this.aiFactory = aiFactory;
		}

		protected Mobile GenerateMob()
		{
			Mobile mob = mobFactory.CreateMobile();
			if(aiFactory != null)
			{
				mob.AI = aiFactory.CreateAI(mob);
			}
			return mob;
		}

		public abstract List<Mobile> CreateMobiles(int number);

	}
}
