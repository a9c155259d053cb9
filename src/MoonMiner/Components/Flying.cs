/*
 * Gives an entity that also has a Mobile a limited supply of upward thrust. While Enabled, each
 * update message passes its elapsed seconds through Receive to Update. While FlyButtonPressed is
 * set and Current is above zero, Update pushes Mobile.Velocity.Y upward with a force that fades
 * out over MaxJumpTime. It drains Current by the elapsed time whenever the entity is rising and
 * plays a burn sound paced by a timer of about 0.1 seconds. Mobile.OnGround resets jumpTime, so
 * full thrust returns after landing. The sound uses the screen kept by LoadContent.
 */
using System;
using Microsoft.Xna.Framework;
using Taptitude.Screens;
using XnaEngine.Components;
using Microsoft.Xna.Framework.Content;

namespace MoonMiner.Components
{
	internal class Flying : DependantComponent, IUpdateable, IContentLoader
	{
		private const float JumpLaunchVelocity = -6000.0f;

		private const float JumpControlPower = 0.1f;

		public float MaxJumpTime = 3.0f;

		// This is the maximum speed that the character can fall.
		private const float MaxFallSpeed = 225.0f;

		private const float GravityAcceleration = 3400.0f;

		public bool FlyButtonPressed = false;

		private float jumpTime;

		public bool Enabled = true;

		protected override Type[] Dependencies
		{
			get { return new[] { typeof(Mobile) }; }
		}

		float current;
		public float Current
		{
			get
			{
				return current;
			}

			set
			{
				current = value;

				if (current > Maximum)
					current = Maximum;
			}
		}

		float max;
		public float Maximum
		{
			get
			{
				return max;
			}

			set
			{
				float ratio = Percent;
				max = value;
				Current = ratio * max;
			}
		}

		public bool IsDead
		{
			get { return Current <= 0.0f; }
		}

		public float Percent
		{
			get { return Current / Maximum; }
		}

		public Flying()
		{
			Maximum = 10.0f;
			Current = 10.0f;
		}

		float timeSinceSound = 0;

		private MoonMinerGameScreen screen;

		public float Power
		{
			get
			{
				return 1 - jumpTime / MaxJumpTime;
			}
		}

		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			this.screen = screen;
		}

		public void Update(float elapsedTime)
		{
			Mobile mobile = Entity.GetComponent<Mobile>();
			if (FlyButtonPressed && !IsDead)
			{
				jumpTime += elapsedTime;

				// Thrust progress is clamped to 1 and then raised to the 0.1 power, so it climbs
				// fast. For example, jumpTime 0.3 with MaxJumpTime 3 gives 0.1^0.1 ≈ 0.79, and
				// gravityLaunch = Lerp(10, 0, 0.79) ≈ 2.1.
				double jumptime = Math.Min(jumpTime / MaxJumpTime, 1.0f);
				float percent = (float)Math.Pow(jumptime, JumpControlPower);
				float gravityLaunch = MathHelper.Lerp(10f, 0f, percent);
				
				// Subtracting drives the velocity negative, which is upward because Gravity pulls
				// along +Y. Once jumpTime reaches MaxJumpTime, gravityLaunch is 0 and no thrust is
				// added.
				mobile.Velocity.Y -= GravityAcceleration * elapsedTime * gravityLaunch;

				// Fuel and sound are spent only while the entity is actually rising, not while
				// thrust merely slows a fall.
				if (mobile.Velocity.Y < 0)
				{
					Current -= elapsedTime;
					if (Current < 0)
					{
						Current = 0;
					}

					// The counter only grows on frames that play nothing, so the first burn sound
					// comes after more than 0.1 seconds of rising.
					if (timeSinceSound > 0.1f)
					{
						timeSinceSound = 0;
						screen.PlaySoundEffect("Sounds\\Retro\\burn", 0.5f);
					}
					else
					{
						timeSinceSound += elapsedTime;
					}
				}
			}

			if (mobile.OnGround)
			{
				jumpTime = 0.0f;
			}
		}

		public override void Register(Entity entity)
		{
			base.Register(entity);

			entity.RegisterListener(MoonMiner.Components.MessageTypes.UpdateMessage, this);
		}

		public override void Unregister(Entity entity)
		{
			entity.UnregisterListener(MoonMiner.Components.MessageTypes.UpdateMessage, this);

			base.Unregister(entity);
		}

		public override void Receive(string message, object data)
		{
			if (Enabled && message.Equals(MoonMiner.Components.MessageTypes.UpdateMessage))
			{
				float? elapsed = data as float?;
				Update(elapsed.Value);
			}
		}
	}
}
