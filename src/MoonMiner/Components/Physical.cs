using Microsoft.Xna.Framework;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	/// <summary>
	/// A component that stores a position
	/// </summary>
	class Physical : Component
	{
		public Vector2 Position;
	}
}
