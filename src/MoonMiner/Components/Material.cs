using System;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	/// <summary>
	/// A component storing the type of material an entity is composed of
	/// </summary>
	class Material : Component
	{
		public enum MaterialType
		{ 
			Dirt,
			Stone,
			Ore,
			Metal,
			Lava
		};

		MaterialType type;

		public MaterialType Type 
		{ 
			get 
			{
				return type;
			}

			set
			{
				type = value;
				// The entity must already be set before assigning Type, or this throws.
				Entity.Notify("material-changed", value);
			}
		}
	}
}
