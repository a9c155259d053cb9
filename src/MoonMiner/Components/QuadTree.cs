/*
 * Places each item in the deepest node whose area contains the bounds getBounds gives, and records
 * that node in owners, so Remove needs no search. A node splits into quarters once it holds
 * Capacity items and is at least twice MinSize on each side. Its items are then placed again.
 * Queries descend only into children whose area meets the query rectangle, testing each item's
 * bounds on the way.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MoonMiner.Components
{
    /// <summary>
    /// Quad tree over a fixed area. Each item sits in the smallest node that holds its whole
    /// bounds; items outside the area stay in the root.
    /// </summary>
    class QuadTree<T>
    {
        private const int Capacity = 4;
        private const int MinSize = 32;

        private class Node
        {
            public Rectangle Area;
            public List<T> Items = new List<T>();
            public Node[] Children;
        }

        private Func<T, Rectangle> getBounds;
        private Node root;
        /// <summary>
        /// Keyed by item, so T's equality decides which entry Remove finds.
        /// </summary>
        private Dictionary<T, Node> owners = new Dictionary<T, Node>();

        public QuadTree(Func<T, Rectangle> getBounds, Rectangle area)
        {
            this.getBounds = getBounds;
            root = new Node { Area = area };
        }

        public void Add(T item)
        {
            insert(root, item, getBounds(item));
        }

        public void Remove(T item)
        {
            Node node;
            if (owners.TryGetValue(item, out node))
            {
                node.Items.Remove(item);
                owners.Remove(item);
            }
        }

        /// <summary>
        /// Needed after an item's bounds change, since its node was chosen from the old bounds.
        /// </summary>
        public void Move(T item)
        {
            Remove(item);
            Add(item);
        }

        public void GetAllObjects(ref List<T> results, Func<T, bool> filter)
        {
            collect(root, null, results, filter);
        }

        public void GetObjects(Rectangle bounds, ref List<T> results, Func<T, bool> filter)
        {
            collect(root, bounds, results, filter);
        }

        private void insert(Node node, T item, Rectangle bounds)
        {
            while (true)
            {
                // Only nodes at least 64 on each side split, so no child is under 32. A 64x64 node
                // splits into four 32x32 nodes, which never split again.
                if (node.Children == null && node.Items.Count >= Capacity && node.Area.Width >= MinSize * 2 && node.Area.Height >= MinSize * 2)
                    split(node);
                Node next = null;
                if (node.Children != null)
                    foreach (var child in node.Children)
                        if (child.Area.Contains(bounds)) { next = child; break; }
                // An item that straddles a child border fits no child and stays in this node.
                if (next == null) break;
                node = next;
            }
            node.Items.Add(item);
            owners[item] = node;
        }

        private void split(Node node)
        {
            // Odd sizes give the extra unit to the right and lower quarters: a width of 65 splits
            // into 32 and 33.
            int w = node.Area.Width / 2, h = node.Area.Height / 2;
            node.Children = new[]
            {
                new Node { Area = new Rectangle(node.Area.X, node.Area.Y, w, h) },
                new Node { Area = new Rectangle(node.Area.X + w, node.Area.Y, node.Area.Width - w, h) },
                new Node { Area = new Rectangle(node.Area.X, node.Area.Y + h, w, node.Area.Height - h) },
                new Node { Area = new Rectangle(node.Area.X + w, node.Area.Y + h, node.Area.Width - w, node.Area.Height - h) },
            };
            // The old items are inserted again from this node, so each moves into a child that
            // contains it, and owners is updated.
            var items = node.Items;
            node.Items = new List<T>();
            foreach (var item in items)
                insert(node, item, getBounds(item));
        }

        /// <summary>
        /// Results are appended to, not cleared. A null bounds collects every item. The filter only
        /// runs on items whose bounds meet the query.
        /// </summary>
        private void collect(Node node, Rectangle? bounds, List<T> results, Func<T, bool> filter)
        {
            foreach (var item in node.Items)
                if ((!bounds.HasValue || getBounds(item).Intersects(bounds.Value)) && filter(item))
                    results.Add(item);
            if (node.Children == null) return;
            foreach (var child in node.Children)
                if (!bounds.HasValue || child.Area.Intersects(bounds.Value))
                    collect(child, bounds, results, filter);
        }
    }
}
