using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MoonMiner.Components
{
    /// <summary>
    /// A region quad tree over a fixed area. Each object is kept in the smallest node whose area
    /// holds its whole bounds (read through the bounds function); objects that fit no child, or lie
    /// outside the area, stay in the node above. Move must be called after an object's bounds change.
    /// </summary>
    class QuadTree<T>
    {
        private const int c_maxObjectsPerNode = 8;
        private const int c_minNodeSize = 16;

        private readonly Func<T, Rectangle> _boundsOf;
        private readonly Node _root;
        private readonly Dictionary<T, Node> _nodeOf = new Dictionary<T, Node>();

        public QuadTree(Func<T, Rectangle> boundsOf, Rectangle area)
        {
            _boundsOf = boundsOf;
            _root = new Node(area);
        }

        public void Add(T item)
        {
            Insert(_root, item, _boundsOf(item));
        }

        public void Remove(T item)
        {
            Node node;
            if (_nodeOf.TryGetValue(item, out node))
            {
                node.Objects.Remove(item);
                _nodeOf.Remove(item);
            }
        }

        public void Move(T item)
        {
            Remove(item);
            Add(item);
        }

        public void GetAllObjects(ref List<T> results, Func<T, bool> filter)
        {
            Collect(_root, null, results, filter);
        }

        public void GetObjects(Rectangle bounds, ref List<T> results, Func<T, bool> filter)
        {
            Collect(_root, bounds, results, filter);
        }

        private void Insert(Node node, T item, Rectangle bounds)
        {
            while (true)
            {
                if (node.Children == null && node.Objects.Count >= c_maxObjectsPerNode &&
                    node.Area.Width >= 2 * c_minNodeSize && node.Area.Height >= 2 * c_minNodeSize)
                {
                    Split(node);
                }
                Node child = node.Children == null ? null : ChildHolding(node, bounds);
                if (child == null)
                {
                    node.Objects.Add(item);
                    _nodeOf[item] = node;
                    return;
                }
                node = child;
            }
        }

        private void Split(Node node)
        {
            Rectangle a = node.Area;
            int halfW = a.Width / 2, halfH = a.Height / 2;
            node.Children = new[]
            {
                new Node(new Rectangle(a.X, a.Y, halfW, halfH)),
                new Node(new Rectangle(a.X + halfW, a.Y, a.Width - halfW, halfH)),
                new Node(new Rectangle(a.X, a.Y + halfH, halfW, a.Height - halfH)),
                new Node(new Rectangle(a.X + halfW, a.Y + halfH, a.Width - halfW, a.Height - halfH))
            };
            // The node's objects are handed down where a child holds them whole.
            List<T> objects = node.Objects;
            node.Objects = new List<T>();
            foreach (T item in objects)
            {
                Rectangle bounds = _boundsOf(item);
                Node child = ChildHolding(node, bounds) ?? node;
                child.Objects.Add(item);
                _nodeOf[item] = child;
            }
        }

        private static Node ChildHolding(Node node, Rectangle bounds)
        {
            foreach (Node child in node.Children)
            {
                if (child.Area.Contains(bounds))
                    return child;
            }
            return null;
        }

        private void Collect(Node node, Rectangle? bounds, List<T> results, Func<T, bool> filter)
        {
            foreach (T item in node.Objects)
            {
                if ((!bounds.HasValue || _boundsOf(item).Intersects(bounds.Value)) && filter(item))
                    results.Add(item);
            }
            if (node.Children == null)
                return;
            foreach (Node child in node.Children)
            {
                if (!bounds.HasValue || child.Area.Intersects(bounds.Value))
                    Collect(child, bounds, results, filter);
            }
        }

        private class Node
        {
            public Node(Rectangle area)
            {
                Area = area;
                Objects = new List<T>();
            }

            public Rectangle Area;
            public List<T> Objects;
            public Node[] Children;
        }
    }
}
