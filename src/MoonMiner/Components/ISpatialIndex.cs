using System.Collections.Generic;
using XnaEngine.Components;
using Microsoft.Xna.Framework;

namespace MoonMiner.Components
{
    /// <summary>
    /// A lookup of entities by area.
    /// </summary>
    interface ISpatialIndex
    {
        void GetItems<TComponent>(Rectangle bounds, List<Entity> returnList) where TComponent : Component;
    }
}
