using System;
using Microsoft.Xna.Framework;
using Taptitude.Screens;
using XnaEngine.Components;
using Microsoft.Xna.Framework.Content;

namespace MoonMiner.Components
{
	/// <summary>
	/// An inventory component.  Collects treasure it collides with
	/// </summary>
	class Inventory : DependantComponent, IContentLoader
	{
		public float Capacity = 10.0f;

		private float current = 0.0f;

		private float value = 0.0f;

        private MoonMinerGameScreen screen;

		protected override Type[] Dependencies
		{
			get
			{
				return new Type[] { typeof(InRoom), typeof(BoundingBox) };
			}
		}

		public float Percent
		{
			get
			{
				return current / Capacity;
			}
		}

		public float Value
		{
			get
			{
				return value;
			}
		}

		/// <summary>
		/// Removes amount of size and returns the proportional share of value, e.g. 2 of 8 carried
		/// with value 40 returns 10.
		/// </summary>
		public float ReduceBy(float amount)
		{
			// An empty inventory gives back nothing and is left unchanged.
			if (current <= 0)
				return 0;

			float percent = amount / current;

			// Removing more than is carried returns all the value, and current is floored at zero
			// below.
			if (percent > 1)
				percent = 1;

			float ret = percent * Value;

			value -= ret;

			current -= amount;

			if (current <= 0)
				current = 0;

			return ret;
		}

		public bool AddItem(Treasure item)
		{
			// An item is taken only if it fits whole; there is no partial pickup.
			if (Capacity - current >= item.Size)
			{
				current += item.Size;
				value += item.Value;
				return true;
			}
			else
			{
				return false;
			}
		}

		public void Clear()
		{
			current = 0;
			value = 0;
		}

        public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
        {
            this.screen = screen;
        }

		#region Messaging

		/// <summary>
		/// Registers the component for messages
		/// </summary>
		/// <param name="Entity">The entity the component is registering for</param>
		public override void Register(Entity entity)
		{
			base.Register(entity);

			entity.RegisterListener(MoonMiner.Components.MessageTypes.CheckCollision, this);
		}

		/// <summary>
		/// Unregisters the component from messages
		/// </summary>
		/// <param name="Entity">The entity the component is unregistering from</param>
		public override void Unregister(Entity entity)
		{
			entity.UnregisterListener(MoonMiner.Components.MessageTypes.CheckCollision, this);

			base.Unregister(entity);
		}

		/// <summary>
		/// Receives incoming messages
		/// </summary>
		/// <param name="message">The type of message being sent</param>
		/// <param name="data">The data sent with the message</param>
		public override void Receive(string message, object data)
		{
			// Runs once per candidate entity; only those with both Collidable and Treasure can be
			// picked up.
			if (message.Equals(MoonMiner.Components.MessageTypes.CheckCollision) && data is Entity)
			{
				Entity entity = data as Entity;
				BoundingBox bounds = Entity.GetComponent<BoundingBox>();
				Entity room = Entity.GetComponent<InRoom>().Room;

				if (entity.HasComponent<Collidable>() && entity.HasComponent<Treasure>())
				{
					Collidable collidable = entity.GetComponent<Collidable>();
					Treasure treasure = entity.GetComponent<Treasure>();

                    // On pickup the gem leaves the room's item tree before being destroyed, so
                    // nothing later finds a destroyed entity there.
                    if (HandleCollision(bounds.Bounds, collidable.Type, collidable.Bounds, treasure))
                    {
                        // Tracks the deepest collected gem by the largest bottom edge, since y
                        // grows downwards.
                        screen.DeepestGem = Math.Max(screen.DeepestGem, entity.GetComponent<BoundingBox>().Bounds.Bottom);
                        room.GetComponent<ItemTree>().RemoveItem(entity);
                        Entity.Manager.DestroyEntity(entity);
                        screen.PlaySoundEffect("Sounds\\Coin2", 0.5f);
                        screen.TutorialNotification("GemCollected");
                    }
				}
			}
		}

		/// <summary>
		/// Handles collisions with treasure items
		/// </summary>
		/// <param name="bounds">The bounds of the colliding entity</param>
		/// <param name="itemBounds">The bounds of the item we are colliding with</param>
		private bool HandleCollision(Rectangle bounds, Collidable.CollisionType collision, 
			Rectangle itemBounds, Treasure item)
		{
			if (bounds.Intersects(itemBounds))
			{
				if (AddItem(item))
				{
					return true;
				}
				else
				{
					// Touching a gem that does not fit flags the screen and leaves the gem in
					// place.
					screen.InventoryFull = true;
					return false;
				}
			}
			return false;
		}
		#endregion
	}
}
