/*
 * Lets an entity with a bounding box keep its place in an ItemTree: Update hands the entity to
 * Tree.UpdateItem, so Tree must be assigned before Update is called.
 */
using System;

using Microsoft.Xna.Framework;

using XnaEngine.Components;

using MiveNix.Util;

namespace MoonMiner.Components
{
    class TreeItem : DependantComponent
    {
        protected override Type[] Dependencies 
        {
            get 
            {
                return new[] { typeof(BoundingBox) };
            }
        }

        public void Update(float elapsedTime)
        {
            Tree.UpdateItem(Entity);
        }

        public ItemTree Tree;
    }
}
