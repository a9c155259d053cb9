/*
 * Shows children through a clipped viewport. Measure gives children unlimited space along the
 * scrollable axes and records their combined desired size as ContentSize. Arrange places every
 * child at its desired size, with its top-left corner moved by the negative scroll offsets.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Util;

namespace MiveNix.Layout
{
    public class ScrollViewer : Element
    {
        /// <summary>
        /// Not clamped here; arrange uses them as given, so any value, even one past ContentSize,
        /// shifts the children by that much.
        /// </summary>
        public float ScrollX { get; set; }
        public float ScrollY { get; set; }

        public bool CanScrollHorizontal { get; set; }
        public bool CanScrollVertical { get; set; }

        public Vector2 ContentSize { get; private set; }

        public ScrollViewer()
        {
            CanScrollVertical = CanScrollHorizontal = true;
            AlwaysClips = true;
        }

        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            Vector2 desiredSize = Vector2.Zero;
            Vector2 frameworkLimitedSize = new Vector2(float.PositiveInfinity);
            AccountForElementSize(ref frameworkLimitedSize);
            if (frameworkLimitedSize.X != float.PositiveInfinity)
            {
                desiredSize.X = frameworkLimitedSize.X;
            }
            if (frameworkLimitedSize.Y != float.PositiveInfinity)
            {
                desiredSize.Y = frameworkLimitedSize.Y;
            }

            // A non-scrolling axis passes the available size on to children, while a scrolling
            // axis offers infinity.
            Vector2 constraintSize = new Vector2(float.PositiveInfinity);
            if (!CanScrollHorizontal)
            {
                constraintSize.X = availableSize.X;
            }
            if (!CanScrollVertical)
            {
                constraintSize.Y = availableSize.Y;
            }

            ReadOnlyCollection<Element> children = this.Children.Open();
            for (int i = 0, len = children.Count; i < len; i++)
            {
                Element child = children[i];
                child.Measure(constraintSize);

                Vector2 childDesiredSize = child.DesiredSize;
                desiredSize.X = Math.Min(frameworkLimitedSize.X, Math.Max(desiredSize.X, childDesiredSize.X));
                desiredSize.Y = Math.Min(frameworkLimitedSize.Y, Math.Max(desiredSize.Y, childDesiredSize.Y));
            }
            Children.Close();

            // Example, if AccountForElementSize leaves the limit infinite: vertical scrolling
            // only, available 300 by 200, one child wanting 250 by 600. The child is measured with
            // 300 by infinity, ContentSize becomes 250 by 600, and the viewer returns 250 by 200.
            ContentSize = desiredSize;

            // Along a scrollable axis the viewer takes all available space whatever its content,
            // if that space is finite; otherwise it fits the content.
            return new Vector2(
                CanScrollHorizontal && !float.IsPositiveInfinity(availableSize.X) ? availableSize.X : desiredSize.X,
                CanScrollVertical && !float.IsPositiveInfinity(availableSize.Y) ? availableSize.Y : desiredSize.Y
            );
        }

        protected override Vector2 ArrangeCore(Vector2 arrangeSize)
        {
            if (Children.Count > 0)
            {
                // With ScrollY at 100, every child's top edge sits at -100; all children share
                // this origin rather than stacking.
                Vector2 topLeft = new Vector2(-ScrollX, -ScrollY);

                ReadOnlyCollection<Element> children = this.Children.Open();
                for (int i = 0, len = children.Count; i < len; i++)
                {
                    Element child = children[i];
                    Vector2 childDesiredSize = child.DesiredSize;

                    BoundingRect childBounds = new BoundingRect(topLeft, topLeft + childDesiredSize);
                    child.Arrange(childBounds);
                }
                Children.Close();
            }
            // The viewer keeps the full arranged size, independent of the content.
            return arrangeSize;
        }
    }
}
