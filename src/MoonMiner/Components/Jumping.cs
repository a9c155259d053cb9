using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Taptitude.Screens;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	/// <summary>
	/// A jumping component
	/// </summary>
	class Jumping : DependantComponent, IUpdateable, IContentLoader
	{
        private const float MaxJumpTime = 0.4f;

		private float jumpTime;

		private float timeSinceGround = 0;

		private const float JumpLaunchVelocity = -4500.0f;

		private const float JumpControlPower = 0.14f;

		public bool JumpButtonPressed = false;

		private bool jumping;

        private bool bounce = false;

		private bool wasJumping;

        private MoonMinerGameScreen screen;

		public bool IsJumping
		{
			get { return 0 < this.jumpTime && this.jumpTime <= MaxJumpTime; }
		}


		protected override Type[] Dependencies
		{
			get { return new[] { typeof(Mobile) }; }
		}

        public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
        {
            this.screen = screen;
        }

		/// <summary>
		/// Updates the mobile
		/// </summary>
		/// <param name="elapsedTime">The elapsed time since the last update</param>
		public void Update(float elapsedTime)
		{
			timeSinceGround += elapsedTime;

			//update jumping
			if (JumpButtonPressed)
			{
				// Only a fresh press starts a jump; holding the button does not retrigger after
				// landing.
				if (!wasJumping && JumpButtonPressed)
				{
					// Allows a jump up to 0.2 seconds after leaving the ground.
					if (!jumping && timeSinceGround < 0.2f)
					{
						jumping = true;

						screen.PlaySoundEffect("Sounds\\Fish");
					}
				}
				wasJumping = true;
			}
			else
			{
				wasJumping = false;
			}

			if (jumping)
			{
				if (jumping || bounce || jumpTime > 0.0f)
				{
					jumpTime += elapsedTime;
				}

				if (0.0f < jumpTime && jumpTime <= MaxJumpTime)
				{
					// Upward speed starts at 4500 and decays steeply, e.g. at half the jump time
					// it is about 4500 * (1 - 0.91), roughly 410.
					Entity.GetComponent<Mobile>().Velocity.Y = JumpLaunchVelocity * (1.0f - (float)Math.Pow((jumpTime / MaxJumpTime), JumpControlPower));
				}
				else
				{
					// Past MaxJumpTime the jump ends and velocity is left to gravity.
					jumpTime = 0.0f;
					jumping = false;
				}
			}
			else
			{
				jumpTime = 0;
			}
		}

		#region Messaging

		/// <summary>
		/// Registers the mobile for messages
		/// </summary>
		/// <param name="Entity">The entity the component is registering for</param>
		public override void Register(Entity entity)
		{
			base.Register(entity);


			entity.RegisterListener(MoonMiner.Components.MessageTypes.UpdateMessage, this);
			entity.RegisterListener(MoonMiner.Components.MessageTypes.Collision, this);
		}

		/// <summary>
		/// Unregisters the component from messages
		/// </summary>
		/// <param name="Entity">The entity the component is unregistering from</param>
		public override void Unregister(Entity entity)
		{
			entity.UnregisterListener(MoonMiner.Components.MessageTypes.UpdateMessage, this);

			entity.UnregisterListener(MoonMiner.Components.MessageTypes.Collision, this);

			base.Unregister(entity);
		}

		/// <summary>
		/// Receives incoming messages
		/// </summary>
		/// <param name="message">The type of message being sent</param>
		/// <param name="data">The data sent with the message</param>
		public override void Receive(string message, object data)
		{
			if (message.Equals(MoonMiner.Components.MessageTypes.UpdateMessage))
			{
				float? elapsed = data as float?;

				Update(elapsed.Value);
			}
			else if (message.Equals(MoonMiner.Components.MessageTypes.Collision))
			{
				Vector2? collisionInfo = data as Vector2?;

				if (collisionInfo != null)
				{
                    Vector2 collectValue = collisionInfo.Value;
					// Only vertical contacts matter here; a positive Y means the feet touched
					// ground.
					if (collectValue.X == 0)
					{
                        if (collectValue.Y > 0)
                        {
                            timeSinceGround = 0;
                        }
                        else if (collectValue.Y < 0)
                        {

                            // Hitting a ceiling sets the time to the end of the jump so the next
                            // update stops the upward push.
                            jumpTime = MaxJumpTime;
                        }
					}
				}
			}
		}
		#endregion
	}
}
