using System;
using Microsoft.Xna.Framework;
using Taptitude.Screens;
using XnaEngine.Components;
using Microsoft.Xna.Framework.Content;

namespace MoonMiner.Components
{
	/// <summary>
	/// Our mobile component
	/// </summary>
	class Mobile : DependantComponent, IUpdateable, IContentLoader
	{
		public bool Embedded = false;

		public bool WillingToDrop = false;

		private float dropTimer = 0;

		public Vector2 Velocity;

		private bool onGround = false;

		Vector2 prevPosition;

		private MoonMinerGameScreen screen;

		protected override Type[] Dependencies
		{
			get { return new[] { typeof(Physical) }; }
		}

		public bool ShouldDrop
		{
			// Dropping needs over 0.2 seconds of standing on ground while willing to drop.
			get { return dropTimer > 0.2f; }
		}

		public bool OnGround
		{
			get
			{
				return onGround;
			}
		}

		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			this.screen = screen;
		}

		/// <summary>
		/// Updates the component
		/// </summary>
		/// <param name="elapsedTime">The elapsed time since the last update</param>
		public void Update(float elapsedTime)
		{
			Physical physical = Entity.GetComponent<Physical>();

			if (onGround && WillingToDrop)
			{
				dropTimer += elapsedTime;
			}
			else
			{
				dropTimer = 0;
			}

			// Ground contact is cleared before moving; collision messages from the checks below
			// set it again.
			onGround = false;

			prevPosition = physical.Position;

			physical.Position += Velocity * elapsedTime;

			// Rounding to whole units means very small velocities can leave the position
			// unchanged.
			physical.Position = new Vector2(
				(float)Math.Round(physical.Position.X),
				(float)Math.Round(physical.Position.Y));

			if (Entity.HasComponent<InRoom>())
			{
				Entity room = Entity.GetComponent<InRoom>().Room;

				if (room != null)
					room.GetComponent<ItemTree>().UpdateItem(Entity);
			}

			// Forces all collidables to check for collisions, and handle them
			Entity.Notify(MoonMiner.Components.MessageTypes.CheckAllCollisions, null);

			// If an axis did not move, blocked or rounded away, its velocity is zeroed so it does
			// not build up against a wall.
			if (prevPosition.X == physical.Position.X)
			{
				Velocity.X = 0;
			}
			if (prevPosition.Y == physical.Position.Y)
			{
				Velocity.Y = 0;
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

				return;
			}
			else if (message.Equals(MoonMiner.Components.MessageTypes.Collision))
			{
				Vector2? collisionInfo = data as Vector2?;

				if (collisionInfo != null)
				{
					// Only a purely vertical contact from below counts as ground.
					if (collisionInfo.Value.X == 0 && collisionInfo.Value.Y != 0 && collisionInfo.Value.Y > 0)
					{
						onGround =  true;
					}
				}
			}
		}
		#endregion
	}
}
