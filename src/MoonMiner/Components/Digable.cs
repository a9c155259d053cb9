/*
 * Lets a grid tile be worn down. Each Dig subtracts damage from the tile's Health. When Health
 * reaches zero, the tile stops colliding, frees any embedded treasure, and tells the room and its
 * 3×3 neighbourhood that it changed. It then removes its own Digable so it cannot be dug again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Components;
using Taptitude.Screens;
using MiveNix.Graphics;
using MiveNix.Util;

namespace MoonMiner.Components
{
	class Digable : DependantComponent, IContentLoader
	{
		private MoonMinerGameScreen screen;
		
		protected override Type[] Dependencies
		{
			get { return new Type[] { typeof(Health), typeof(GridItem), typeof(InRoom) }; }
		}
		
		public bool Invulnerable;
		
		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			this.screen = screen;
		}
		public void Dig(float damage)
		{
			// Invulnerable tiles take no damage at all.
			if (Invulnerable) return;
			Health health = Entity.GetComponent<Health>();
			
			health.Current -= damage;
			
			if (health.Current <= 0) {
				GridItem gridItem = Entity.GetComponent<GridItem>();
				ItemGrid grid = gridItem.Grid;
				
				// Without Collidable, the tile no longer shows up in collider queries.
				Entity.RemoveComponent(Entity.GetComponent<Collidable>());
				
				if (Entity.HasComponent<HasTreasure>()) {
					Entity treasure = Entity.GetComponent<HasTreasure>().Treasure;
					
					// Clearing Embedded lets the treasure's BasicCollider run its collision passes
					// again.
					treasure.GetComponent<Mobile>().Embedded = false;
					screen.TutorialNotification("GemReleased");
					
					Entity.RemoveComponent(Entity.GetComponent<HasTreasure>());
				}
				
				Entity.GetComponent<InRoom>().Room.Notify("tile-updated", Entity);
				
				// The loops run from X-1 to X+1 and Y-1 to Y+1, so the dug tile itself also
				// receives "tile-changed".
				for (int x = gridItem.X - 1; x < gridItem.X + 2; ++x) {
					for (int y = gridItem.Y - 1; y < gridItem.Y + 2; ++y) {
						Entity neighbor = grid[x, y];
						
						if (neighbor != null) {
							neighbor.Notify("tile-changed", null);
						}
					}
				}
				
				// Done last, so Digging's HasComponent<Digable> check fails on later frames.
				Entity.RemoveComponent(this);
			}
		}
	}
}
