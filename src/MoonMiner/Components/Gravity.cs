using System;
using Microsoft.Xna.Framework;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	/// <summary>
	/// A simple gravity component
	/// </summary>
	class Gravity : DependantComponent, IUpdateable
	{
		public float GravityAcceleration = 3400.0f;

		// This is the maximum speed that the character can fall.
		public float MaxFallSpeed = 225.0f;

		public Vector2 GravityDirection = new Vector2(0, 1f);

		public bool IsOnGround;

		protected override Type[] Dependencies
		{
			get { return new[] { typeof(Mobile) }; }
		}

		/// <summary>
		/// Updates the mobile
		/// </summary>
		/// <param name="elapsedTime">The elapsed time since the last update</param>
		public void Update(float elapsedTime)
		{
			Mobile mobile = Entity.GetComponent<Mobile>();

			// Embedded entities keep their velocity untouched.
			if (!mobile.Embedded)
			{
				// Both axes are clamped, so this also caps horizontal speed at MaxFallSpeed, e.g.
				// 1750 walking speed is cut to 225.
				Entity.GetComponent<Mobile>().Velocity = new Vector2(MathHelper.Clamp(mobile.Velocity.X + GravityDirection.X * GravityAcceleration * elapsedTime,
					-MaxFallSpeed, MaxFallSpeed),
					MathHelper.Clamp(mobile.Velocity.Y + GravityDirection.Y * GravityAcceleration * elapsedTime,
					-MaxFallSpeed, MaxFallSpeed));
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
		}

		/// <summary>
		/// Unregisters the component from messages
		/// </summary>
		/// <param name="Entity">The entity the component is unregistering from</param>
		public override void Unregister(Entity entity)
		{
			entity.UnregisterListener(MoonMiner.Components.MessageTypes.UpdateMessage, this);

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
		}

		#endregion
	}
}
