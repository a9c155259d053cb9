/*
 * Spawns bosses spaced evenly on a circle of the given radius around the player, one for every
 * five requested. A request of 12 gives 2 bosses half a turn apart, and fewer than 5 gives none.
 * The ring starts at a random angle, and any spot outside the spatial index bounds is dropped, so
 * fewer bosses may be returned.
 */
using System;
using System.Collections.Generic;
using Taptitude.Source.Screens.Games.Shooter.Factories;
using Taptitude.Screens;
using Microsoft.Xna.Framework;

namespace Taptitude.Source.Screens.Games.Shooter.Spawners
{
	public class BossSpawner : MobileSpawner
	{
		public BossSpawner(ShooterScreen screen, IMobileFactory mobFactory, IAIFactory aiFactory, float radius) : base(screen, mobFactory, aiFactory)
		{
			this.radius = radius;
		}

		private float radius;

		public override List<Mobile> CreateMobiles(int number)
		{
			Vector2 player_position = Screen.Player.Position;
			List<Mobile> mobs = new List<Mobile>();

			number /= 5;
			
			if(number == 0)
			{
				return mobs;
			}

			float dTheta = MathHelper.TwoPi / number;
			float theta = (float) Screen.Random.NextDouble() * MathHelper.TwoPi;

			for (int i = 0; i < number; ++i)
			{
				Mobile mob = GenerateMob();
				(mob as Body).SetBoss(true);
				mob.Position = player_position + Vector2.Transform(new Vector2(0, -radius), Matrix.CreateRotationZ(theta));
				theta += dTheta;

				if(!Screen.SpatialIndex.IsInBounds(mob.Position))
				{
					continue;
				}

				mob.Rotation = (i * dTheta) + MathHelper.Pi;
				mob.Move(mob.Rotation);

				mobs.Add(mob);
			}

			return mobs;
		}
	}
}
