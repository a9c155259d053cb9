/*
 * Resolves overlaps between a moving entity and nearby Collidable items. On "check-all-collisions"
 * it asks the room's Contents grid for Collidable entities under its bounding box and sends itself
 * "check-collision" for each one. That handler filters each item by type and layer, then pushes
 * the entity's Physical position out along one axis and announces a "collision" carrying the local
 * edge that touched. The bottom edge recorded after each pass decides, on the next pass, whether a
 * platform can hold the entity.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using XnaEngine.Components;
using static SelsaVik.RectangleExtensions;

namespace MoonMiner.Components
{
	class BasicCollider : DependantComponent
	{
		/// <summary>
		/// Reused on every pass and cleared before each query, so items found in the previous frame
		/// are not checked again.
		/// </summary>
		private List<Entity> collidables = new List<Entity>();
		/// <summary>
		/// Bottom of the world bounds after the previous pass. A platform stops the entity only if
		/// this was at or above the platform's top.
		/// </summary>
		private float previousBottom;
		/// <summary>
		/// Bitmask ANDed with the other item's Layer. At 0 nothing matches and no collision is ever
		/// resolved.
		/// </summary>
		public byte Layer = 0;
		
		protected override Type[] Dependencies
		{
			get { return new Type[] { typeof(BoundingBox), typeof(Physical), typeof(Mobile), typeof(InRoom) }; }
		}
		
		public override void Register(Entity entity)
		{
			base.Register(entity);
			entity.RegisterListener("check-all-collisions", this);
			entity.RegisterListener("check-collision", this);
		}
		
		public override void Unregister(Entity entity)
		{
			entity.UnregisterListener("check-all-collisions", this);
			entity.UnregisterListener("check-collision", this);
			base.Unregister(entity);
		}
		
		public override void Receive(string message, object data)
		{
			if (message.Equals("check-all-collisions")) {
				// Embedded entities skip the whole pass, including the update of previousBottom.
				if (Entity.GetComponent<Mobile>().Embedded) {
					return;
				}
				
				collidables.Clear();
				var ItemGrid = Entity.GetComponent<InRoom>().Room.GetComponent<Contents>();
				ItemGrid.GetItems<Collidable>(Entity.GetComponent<BoundingBox>().Bounds, collidables);
				
				foreach (var entity in collidables) {
					if (entity != Entity) {
						// This goes through the entity's listeners, so this component's own
						// check-collision branch handles each item in query order. A push from an
						// earlier item moves the box before later items are tested.
						Entity.Notify("check-collision", entity);
					}
				}
				
				BoundingBox box = Entity.GetComponent<BoundingBox>();
				
				// Read after all pushes, so it holds the resolved position.
				previousBottom = box.Bounds.Bottom;
			} else if (message.Equals("check-collision") && data is Entity) {
				Entity entity = data as Entity;
				
				BoundingBox bounds = Entity.GetComponent<BoundingBox>();
				
				if (entity.HasComponent<Collidable>()) {
					Collidable other = entity.GetComponent<Collidable>() as Collidable;
					
					// Example: Layer 2 against other.Layer 3 gives 2 & 3 = 2, so the item is
					// tested. Passable items are never tested.
					if (other.Type != Collidable.CollisionType.Passable && (other.Layer & Layer) != 0) {
						HandleCollision(bounds.Bounds, other.Type, other.Bounds);
					}
				}
			}
		}
		
		private Rectangle HandleCollision(Rectangle bounds, Collidable.CollisionType collision, Rectangle tileBounds)
		{	
			// An entity lying wholly inside a solid item is left where it is. Platforms do not
			// take this exit.
			if (tileBounds.Contains(bounds) && collision != Collidable.CollisionType.Platform) {
				return bounds;
			}
			
			Vector2 depth = bounds.GetIntersectionDepth(tileBounds); 
			
			if (depth != Vector2.Zero) {
				float absDepthX = Math.Abs(depth.X);
	            float absDepthY = Math.Abs(depth.Y);
				
				// An overlap under 2 pixels on one axis is zeroed, so that axis is chosen. Depth
				// (1.5, 1) gives absDepthX 0, the vertical test 1 < 0 fails, and an impassable
				// item pushes the entity 1.5 horizontally.
				if (absDepthX < 2) {
					absDepthX = 0f;
				} else if (absDepthY < 2) {
					absDepthY = 0f;
				}
				
				Mobile mobile = Entity.GetComponent<Mobile>();
				Physical physical = Entity.GetComponent<Physical>();
				BoundingBox collider = Entity.GetComponent<BoundingBox>();
				
				if (absDepthY < absDepthX || collision == Collidable.CollisionType.Platform) {
	                // Impassable items always stop vertical motion. A platform does so only when
	                // last pass's bottom was at or above its top and Mobile.ShouldDrop is false.
	                if (collision == Collidable.CollisionType.Impassable || (previousBottom <= tileBounds.Top && !mobile.ShouldDrop)) {
						float depthX = 0f;
						
						physical.Position = new Vector2(physical.Position.X + depthX, physical.Position.Y + depth.Y);
						
						bounds = collider.Bounds;
						
						// A negative depth.Y moved the entity toward smaller Y, so
						// LocalBounds.Bottom is reported as the contact edge. Otherwise
						// LocalBounds.Top is reported.
						Entity.Notify("collision", new Vector2(0f, depth.Y < 0f ? collider.LocalBounds.Bottom : collider.LocalBounds.Top));
					}
	            } else if (collision == Collidable.CollisionType.Impassable) {
					float depthY = 0f;
					
					physical.Position = new Vector2(physical.Position.X + depth.X, physical.Position.Y + depthY);
					
					bounds = collider.Bounds;
					
					Entity.Notify("collision", new Vector2(depth.X < 0f ? collider.LocalBounds.Right : collider.LocalBounds.Left, 0f));
				}
			}
			
			return bounds;
		}
	}
}
