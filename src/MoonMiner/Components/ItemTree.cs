/*
 * Holds free-moving entities in a quadtree keyed by each entity's BoundingBox.Bounds and answers
 * area and component queries from it. The tree is created only on "bounds-changed", so AddItem,
 * UpdateItem, RemoveItem and every query need that message to have arrived first.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;
using XnaEngine.Components;
using Microsoft.Xna.Framework;

namespace MoonMiner.Components
{
    class ItemTree : DependantComponent, ISpatialIndex
    {
        private QuadTree<Entity> tree;

        protected override Type[] Dependencies { get { return new[] { typeof(BoundingBox) }; } }

        #region Register
        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("bounds-changed", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("bounds-changed", this);
            base.Unregister(entity);
        }
        public override void Receive(string message, object data)
        {
            if (message.Equals("bounds-changed"))
            {
                // The tree spans three level widths, from one width left of the bounds to two
                // widths past their left edge, at the level's height. A new tree replaces the old
                // one, so entities added earlier are no longer held.
                tree = new QuadTree<Entity>((item) => item.GetComponent<BoundingBox>().Bounds, new Rectangle(Entity.GetComponent<BoundingBox>().Bounds.X - Entity.GetComponent<BoundingBox>().Bounds.Width, Entity.GetComponent<BoundingBox>().Bounds.Y, Entity.GetComponent<BoundingBox>().Bounds.Width * 3, Entity.GetComponent<BoundingBox>().Bounds.Height));
            }
        }
        #endregion

        #region Public Interface
        public void AddItem(Entity item)
        {
            tree.Add(item);
        }

        public void UpdateItem(Entity item)
        {
            tree.Move(item);
        }

        public void RemoveItem(Entity item)
        {
            tree.Remove(item);
        }
        #endregion

        #region ISpatialIndex
        public void GetAllItems(List<Entity> returnList)
        {
            tree.GetAllObjects(ref returnList, (E) => true);
        }

        public void GetItems(Rectangle bounds, List<Entity> returnList)
        {
            tree.GetObjects(bounds, ref returnList, (E) => true);
        }

        public void GetItems<TComponent>(Rectangle bounds, List<Entity> returnList) where TComponent : Component
        {
            // Keeps only entities carrying TComponent; results are appended to the caller's list.
            tree.GetObjects(bounds, ref returnList, (E) => E.HasComponent<TComponent>());
        }
        #endregion
    }
}
