/*
 * Acts as the level's combined spatial index and update relay. Queries ask ItemGrid and then
 * ItemTree and append both results to the caller's list. Each "update" message is forwarded to
 * every entity held by ItemTree.
 */
using System;
using Microsoft.Xna.Framework;
using XnaEngine.Components;
using System.Collections.Generic;

namespace MoonMiner.Components
{
    class Contents : DependantComponent, ISpatialIndex
    {
        protected override Type[] Dependencies { get { return new[] { typeof(BoundingBox), typeof(ItemGrid), typeof(ItemTree) }; } }

        public void GetItems<TComponent>(Rectangle bounds, List<Entity> returnList) where TComponent : Component
        {
            getItems<TComponent>(bounds, returnList);
        }

        private void getItems<TComponent>(Rectangle bounds, List<Entity> returnList) where TComponent : Component
        {
            // Grid tiles come first in the list and tree items after them; the list is not
            // cleared, so callers empty it themselves.
            Entity.GetComponent<ItemGrid>().GetItems<TComponent>(bounds, returnList);
            Entity.GetComponent<ItemTree>().GetItems<TComponent>(bounds, returnList);
        }
  
        #region Register
        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("update", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("update", this);
            base.Unregister(entity);
        }
        #endregion

        private List<Entity> records = new List<Entity>();
        public override void Receive(string message, object data)
        {
            if (message.Equals("update"))
            {
                var elapsed = data as float?;

                records.Clear();
                // Only ItemTree entities are relayed the update here. records is cleared first
                // because GetAllItems appends to it.
                Entity.GetComponent<ItemTree>().GetAllItems(records);
                foreach (var item in records)
                    item.Notify("update", elapsed);

            }
        }
    }
}
