using System;
using Microsoft.Xna.Framework;
using Taptitude.Screens;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	/// <summary>
	/// Keeps the entity inside the bounds of its room.  Registers for update messages
	/// </summary>
	class RoomBounded : DependantComponent, IUpdateable
	{
		protected override Type[] Dependencies
		{
			get
			{
				return new Type[] 
	            { 
	                typeof(BoundingBox),
					typeof(Physical),
					typeof(InRoom)
	            };
			}
		}

		/// <summary>
		/// Updates the mobile
		/// </summary>
		/// <param name="elapsedTime">The elapsed time since the last update</param>
		public void Update(float elapsedTime)
		{
			BoundingBox bounds = Entity.GetComponent<BoundingBox>();
			InRoom inRoom = Entity.GetComponent<InRoom>();
			Physical physical = Entity.GetComponent<Physical>();
			BoundingBox roomBounds = inRoom.Room.GetComponent<BoundingBox>();
			Camera camera = inRoom.Room.GetComponent<Camera>();
			
			// The four edges are checked in order, so an entity larger than the room ends aligned
			// to its right and bottom edges.
			if (bounds.Bounds.Left < roomBounds.Bounds.Left)
			{
				physical.Position.X += inRoom.Room.GetComponent<BoundingBox>().Bounds.Left - bounds.Bounds.Left;
				// Collision vectors carry the local edge offset on one axis and zero on the other,
				// so listeners read the sign to find the side.
				Entity.Notify(MoonMiner.Components.MessageTypes.Collision, new Vector2(bounds.LocalBounds.Left, 0));
			}
			if (bounds.Bounds.Top < roomBounds.Bounds.Top)
			{
				physical.Position.Y += roomBounds.Bounds.Top - bounds.Bounds.Top;
				Entity.Notify(MoonMiner.Components.MessageTypes.Collision, new Vector2(0, bounds.LocalBounds.Top));
			}
			if (bounds.Bounds.Right > roomBounds.Bounds.Right)
			{
				physical.Position.X += inRoom.Room.GetComponent<BoundingBox>().Bounds.Right - bounds.Bounds.Right;
				Entity.Notify(MoonMiner.Components.MessageTypes.Collision, new Vector2(bounds.LocalBounds.Right, 0));
			}
			if (bounds.Bounds.Bottom > roomBounds.Bounds.Bottom)
			{
				physical.Position.Y += roomBounds.Bounds.Bottom - bounds.Bounds.Bottom;
				// A bottom hit sends a positive Y, which Mobile and Jumping treat as landing on
				// ground.
				Entity.Notify(MoonMiner.Components.MessageTypes.Collision, new Vector2(0, bounds.LocalBounds.Bottom));
			}
		}

		#region Messaging

		/// <summary>
		/// Registers the component for messages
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
