using System.Collections.Generic;
using Microsoft.Xna.Framework;
using XnaEngine.Components;

namespace MoonMiner.Components
{
    /// <summary>
    /// A component that can list the entities whose bounds meet a rectangle.
    /// </summary>
    interface ISpatialIndex
    {
        /// <summary>
        /// Appends to returnList the entities with a TComponent inside or touching bounds.
        /// </summary>
        void GetItems<TComponent>(Rectangle bounds, List<Entity> returnList) where TComponent : Component;
    }
}
