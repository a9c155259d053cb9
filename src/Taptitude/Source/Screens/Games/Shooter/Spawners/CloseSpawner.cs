/*
 * Places the requested number of mobiles evenly around a circle of the given radius centred on the
 * player, starting at a random angle and dropping any that fall outside the spatial index bounds.
 * Each kept mobile gets rotation i*dTheta plus pi and is passed to Move with that rotation.
 */
using System;
using System.Collections.Generic;
using Taptitude.Source.Screens.Games.Shooter.Factories;
using Taptitude.Screens;
using Microsoft.Xna.Framework;

namespace Taptitude.Source.Screens.Games.Shooter.Spawners
{
	public class CloseSpawner : MobileSpawner
	{
		public CloseSpawner(ShooterScreen screen, IMobileFactory mobFactory, IAIFactory aiFactory, float radius) : base(screen, mobFactory, aiFactory)
		{
			this.radius = radius;
		}

		private float radius;

		public override List<Mobile> CreateMobiles(int number)
		{
			Vector2 player_position = Screen.Player.Position;
			List<Mobile> mobs = new List<Mobile>();
			
			if(number == 0)
			{
				return mobs;
			}

			float dTheta = MathHelper.TwoPi / number;
			float theta = (float) Screen.Random.NextDouble() * MathHelper.TwoPi;

			for (int i = 0; i < number; ++i)
			{
				Mobile mob = GenerateMob();
				mob.Position = player_position + Vector2.Transform(new Vector2(0, -radius), Matrix.CreateRotationZ(theta));
				// The angle advances before the bounds check, so a dropped slot leaves a gap in
				// the ring instead of shifting the later mobiles.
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
