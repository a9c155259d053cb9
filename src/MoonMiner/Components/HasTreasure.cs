/*
 * Links an entity to another entity, Treasure, set at construction.
 */
using XnaEngine.Components;

namespace MoonMiner.Components
{
	internal class HasTreasure : Component
	{
		public Entity Treasure;

		public HasTreasure(Entity Treasure)
		{
			this.Treasure = Treasure;
		}
	}
}
