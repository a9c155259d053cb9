/*
 * Spawns a batch of mobiles as a cluster around a random point away from the player, putting
 * enemies on one randomly chosen enemy team for the whole batch.
 */
using System;
using System.Collections.Generic;
using Taptitude.Source.Screens.Games.Shooter.Factories;
using Taptitude.Screens;
using Microsoft.Xna.Framework;

namespace Taptitude.Source.Screens.Games.Shooter.Spawners
{
	public class RandomSpawner : MobileSpawner
	{
		public RandomSpawner(ShooterScreen screen, IMobileFactory mobFactory, IAIFactory aiFactory = null) : base(screen, mobFactory, aiFactory) {}

		public override List<Mobile> CreateMobiles(int number)
		{
			Vector2 center = Screen.Player.Position;
			// avoid the player
			while ((center - Screen.Player.Position).LengthSquared() <= 464f * 464f)
			{
				center = new Vector2(Screen.Random.Next(-512, 512), Screen.Random.Next(-512, 512));
			}

			List<Mobile> mobs = new List<Mobile>();
			Mobile.MobileTeam team = Screen.Random.Next(2) == 0 ? Mobile.MobileTeam.Enemy : Mobile.MobileTeam.OtherEnemy;
			for (int i = 0; i < number; ++i)
			{
				Mobile mob = GenerateMob();
				// Only mobiles created on the Enemy team are switched; mobiles on any other team
				// keep it.
				if(mob.Team == Mobile.MobileTeam.Enemy && team == Mobile.MobileTeam.OtherEnemy)
				{
					mob.Team = team;
				}
				// NaN fails IsInBounds, which forces at least one random offset of up to 64 each
				// way from center; offsets are redrawn until the position is in bounds.
				mob.Position = new Vector2(float.NaN, float.NaN);
				while(!Screen.SpatialIndex.IsInBounds(mob.Position))
				{
					mob.Position = center + new Vector2(Screen.Random.Next(-64, 64), Screen.Random.Next(-64, 64));
				}
				
				mob.Rotation = (float) Screen.Random.NextDouble() * MathHelper.TwoPi;
				mobs.Add(mob);
			}
			return mobs;
		}
	}
}
