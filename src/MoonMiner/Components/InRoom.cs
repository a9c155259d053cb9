/*
 * Links an entity to its room entity. Room is null until it is assigned.
 */
using XnaEngine.Components;

namespace MoonMiner.Components
{
	internal class InRoom : Component
	{
		public Entity Room
		{
			get;
			set;
		}
	}
}
