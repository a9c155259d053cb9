using System;
using Microsoft.Xna.Framework;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	/// <summary>
	/// Makes the entity walk horizontally
	/// </summary>
	class HorizontalWalking : DependantComponent, IUpdateable
	{
		public bool WillingToDrop = false;

		public float MoveAcceleration = 15000.0f;

		public float MaxMoveSpeed = 1750.0f;

		public float DragFactor = 0.58f;

		// The direction that the mobile will move in
		public float Movement
		{
			get;
			set;
		}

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

			// Movement is a direction factor, typically -1, 0 or 1.
			mobile.Velocity.X += Movement * MoveAcceleration * elapsedTime;

			// Prevent the player from running faster than his top speed.            
			mobile.Velocity.X *= DragFactor;
			// E.g. at 60 fps one step adds 250 and drag then keeps 0.58 of it, settling near 345,
			// well under the clamp.
			mobile.Velocity.X = MathHelper.Clamp(mobile.Velocity.X,
				-MaxMoveSpeed, MaxMoveSpeed);

			// The Mobile reads this flag for its own drop timer, so walking must update before it
			// to take effect that frame.
			mobile.WillingToDrop = WillingToDrop;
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
