/*
 * A physics ball for the brick-breaker screen that holds a constant speed and carries per-ball
 * score counters. Every time a contact ends, it steepens near-flat motion and then calls
 * EnsureVelocity to rescale the velocity to Speed. StartMovement launches the ball at an angle and
 * StopBall freezes it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using SelsaVik;
using Taptitude.Entities;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Entities;
using Microsoft.Xna.Framework.Input;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Content;
using MiveNix.Util;

namespace Taptitude.Screens
{
	public class BrickBreakerBallEntity : TaptitudeCirclePhysicsEntity
	{
		public BrickBreakerBallEntity (EntityManager manager, BodyType type, float density, float restitution,
			float friction, ContentManager contentManager
		) : base (manager, type, density, restitution, friction, contentManager)
		{
			Speed = 10;
		}
		
		public override void EndContact (Contact contact)
		{
			base.EndContact (contact);

			Vector2 linVel = Body.GetLinearVelocity ();
			Vector2 extraVel = Vector2.Zero;
			
			// A ball whose vertical speed is under a quarter of its horizontal speed gets that
			// quarter added to Y, keeping Y's sign, so it cannot travel almost flat. For (8, 1),
			// |1| < 2, so Y becomes 3 before rescaling. A Y of exactly zero takes the negative
			// branch.
			if (Math.Abs (linVel.Y) < Math.Abs (linVel.X / 4))
			{
				if (linVel.Y > 0)
					extraVel += new Vector2 (0, Math.Abs (linVel.X / 4));
				else
					extraVel -= new Vector2 (0, Math.Abs (linVel.X / 4));
			}
			
			Body.SetLinearVelocity (linVel + extraVel);
			
			EnsureVelocity ();
		}
		
		public void StartMovement (float direction)
		{
			Body.SetLinearVelocity (MathUtil.RotationToUnitVector (direction) * Speed);
			Body.SetAngularVelocity (Speed);
		}
		
		public void StopBall ()
		{
			Body.SetLinearVelocity (Vector2.Zero);
			Body.SetAngularVelocity (0);
		}
		
		public override void EndInit ()
		{
			base.EndInit ();

			IsBullet = true;
		}
		
		public void EnsureVelocity ()
		{
			Vector2 linVel = Body.GetLinearVelocity ();
			// The speed is rounded to two decimals, so tiny float drift still counts as already at
			// Speed. A stopped ball has no direction to normalize, so it is given a random angle
			// instead.
			double spd = Math.Round (linVel.Length (), 2);
			linVel.Normalize ();

			if (spd != Speed)
			{
				if (spd == 0)
					linVel = MathUtil.RotationToUnitVector (MathUtil.RandomFloat (0, MathHelper.TwoPi));
				Body.SetLinearVelocity (linVel * Speed);
			}
			Body.SetAngularVelocity (Speed);
		}

		protected override MiveNix.Graphics.Sprite CreateSprite ()
		{
			var sprite = base.CreateSprite () as TaptitudeCircleSprite;
			sprite.StrokeThickness *= 2;
			return sprite;
		}
		
		public int BricksBroken { get; set; }
		
		public int TotalPoints { get; set; }
		public float Speed { get; set; }
	}
}
