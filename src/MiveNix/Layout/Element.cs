/*
 * Lays out a tree of UI elements, each backed by a Sprite whose tree mirrors the element tree.
 * Layout runs in two passes. Measure computes each element's DesiredSize from the space offered,
 * its margin, explicit Width and Height, and its children. Arrange then places the element in a
 * given rectangle by alignment, sets its LayoutOffset relative to its parent, clips the sprite
 * when content overflows and hands the final rectangle to the sprite. Measure must run first,
 * since Arrange reads DesiredSize for dimensions that are not stretched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;

namespace MiveNix.Layout
{
    public class Element : TreeNode<Element>
    {
        public Element()
        {
            // NaN means no explicit size, and AccountForElementSize applies only the values that
            // are not NaN.
            Width = float.NaN;
            Height = float.NaN;
        }

        /// <summary>
        /// When StaticLayout is set, Measure and Arrange do nothing once HasLayedOut is true;
        /// clearing HasLayedOut allows one more layout.
        /// </summary>
        public Boolean StaticLayout { get; set; }
        public Boolean HasLayedOut { get; set; }

        Sprite _sprite;
        public Sprite Sprite
        {
            get
            {
                if (_sprite == null)
                {
                    Sprite = new Sprite();
                }

                return _sprite;
            }
            set
            {
                // The old sprite leaves its parent sprite before _sprite changes, because
                // OnDetached removes whatever Sprite returns. The new sprite is then added under
                // the parent element's sprite. The value must not be null, since Tag is set on it.
                Boolean attach = false;

                if (_sprite != null && _sprite.Parent != null)
                {
                    attach = true;
                    OnDetached();    
                }
                
                _sprite = value;
                _sprite.Tag = this;

                if (attach)
                {
                    OnAttached();
                }
            }
        }

        public virtual Color Color 
        {
            get
            {
                return Sprite.Color;
            } 
            set
            {
                Sprite.Color = value;
            }
        }

        #region Attachment

        /// <summary>
        /// Keeps the sprite tree in step with the element tree, and Parent must be non-null here.
        /// </summary>
        protected internal override void OnAttached()
        {
            Parent.Sprite.Children.Add(Sprite);

            base.OnAttached();
        }

        protected internal override void OnDetached()
        {
            Sprite.Parent.Children.Remove(Sprite);
            
            base.OnDetached();
        }
        #endregion

        #region Layout Processing

        /// <summary>
        /// With 100 by 50 offered and a margin of 10 on every side, MeasureCore gets 80 by 30. If
        /// it returns 40 by 20, DesiredSize becomes 60 by 40. An offer smaller than the margin is
        /// clamped to zero.
        /// </summary>
        public void Measure(Vector2 availableSize)
        {
            if (!StaticLayout || !HasLayedOut)
            {
                // Get the margin size
                Thickness margin = Margin;
                Single marginWidth = margin.Left + margin.Right;
                Single marginHeight = margin.Top + margin.Bottom;

                // Reduce the size available to the child element by the margin size             
                Vector2 availableSizeMinusMargins = new Vector2(System.Math.Max(availableSize.X - marginWidth, 0), System.Math.Max(availableSize.Y - marginHeight, 0));

                // Measure the child
                Vector2 measuredSize = MeasureCore(availableSizeMinusMargins) + new Vector2(marginWidth, marginHeight);

                // Store the child's desired size
                DesiredSize = measuredSize;
            }
        }

        /// <summary>
        /// With children, the result starts at the offered size in each finite stretched dimension,
        /// otherwise zero. Width or Height replaces it where set, and it grows to the largest
        /// child, never past an explicit size. Example: Height 50, no Width, offered 200 by
        /// infinity, stretching horizontally, gives 200 by 50. A child offered 200 by 50 that wants
        /// 120 by 70 leaves it at 200 by 50. Leaves ignore the offer and use the sprite's scaled
        /// bounds, overridden by Width and Height.
        /// </summary>
        protected virtual Vector2 MeasureCore(Vector2 availableSize)
        {
            Vector2 size = Vector2.Zero;

            if (Children.Count > 0)
            {
                // If we are in a layout, to begin our measurements we start with one value in 
                // each dimension. If the alignment in that dimension is a stretch, that value is 
                // the measure of our final arrange. Otherwise we start with zeros
                Vector2 measureSize = Vector2.Zero;
                if (availableSize.X != Single.PositiveInfinity && HorizontalAlignment == HorizontalAlignment.Stretch)
                {
                    if (measureSize.X < availableSize.X)
                    {
                        measureSize.X = availableSize.X;
                    }
                }

                if (availableSize.Y != Single.PositiveInfinity && VerticalAlignment == VerticalAlignment.Stretch)
                {
                    if (measureSize.Y < availableSize.Y)
                    {
                        measureSize.Y = availableSize.Y;
                    }
                }

                // If we have a specific width and/or height, use that ... otherwise we get back
                // from Measure, the size the child would like to be
                Vector2 size2 = new Vector2(Single.PositiveInfinity, Single.PositiveInfinity);
                AccountForElementSize(ref size2);

                // If we have a specified width or height, use those for our measure otherwise 
                // grow to the size available.
                if (size2.X != Single.PositiveInfinity)
                {
                    measureSize.X = size2.X;
                }

                if (size2.Y != Single.PositiveInfinity)
                {
                    measureSize.Y = size2.Y;
                }
                
                // Loop through the children and measure them
                ReadOnlyCollection<Element> children = Children.Open();
                for (int i = 0, count = children.Count; i < count; ++i)
                {
                    Element el = children[i];
                    el.Measure(Vector2.Min(size2, availableSize));

                    // Our provisional size is the maximum of all children sizes
                    Vector2 desiredSize = el.DesiredSize;
                    measureSize.X = Math.Min(size2.X, Math.Max(measureSize.X, desiredSize.X));
                    measureSize.Y = Math.Min(size2.Y, Math.Max(measureSize.Y, desiredSize.Y));
                }

                Children.Close();
                size = measureSize;
            }
            else
            {
                Vector2 size3 = Sprite.GetCoreBoundingRect().Size * Sprite.Scale;
                availableSize = size3;
                AccountForElementSize(ref availableSize);
                size = availableSize;
            }
            return size;
        }

        protected void AccountForElementSize(ref Vector2 availableSize)
        {
            if (!Single.IsNaN(Width)) availableSize.X = Width;
            if (!Single.IsNaN(Height)) availableSize.Y = Height;
        }

        /// <summary>
        /// Example: a rect 200 wide, Right alignment, DesiredSize.X 80 and margins of 10 left and
        /// right give a content width of 60. The X offset from finalRect.Min is then 200 - (60 +
        /// 10) = 130. HasLayedOut is set even when the body is skipped.
        /// </summary>
        public void Arrange(BoundingRect finalRect)
        {
            if (!StaticLayout || !HasLayedOut)
            {
                Vector2 vector = finalRect.Size;

                // Get the margin size
                Thickness margin = Margin;
                Single marginWidth = margin.Left + margin.Right;
                Single marginHeight = margin.Top + margin.Bottom;

                // Reduce the size available to the child element by the margin size             
                Vector2 arrangeSizeMinusMargins = new Vector2(Math.Max(vector.X - marginWidth, 0), Math.Max(vector.Y - marginHeight, 0));

                if (HorizontalAlignment != HorizontalAlignment.Stretch)
                {
                    arrangeSizeMinusMargins.X = DesiredSize.X - marginWidth;
                }

                if (VerticalAlignment != VerticalAlignment.Stretch)
                {
                    arrangeSizeMinusMargins.Y = DesiredSize.Y - marginHeight;
                }

                AccountForElementSize(ref arrangeSizeMinusMargins);

                Vector2 arrangeSizeMinusMarginsWidthHeight = arrangeSizeMinusMargins;

                // Set before ArrangeCore because children compute absolute clip positions by
                // summing ancestors' LayoutOffset. It is recomputed afterwards, since ArrangeCore
                // may return a different size.
                LayoutOffset = finalRect.Min + ComputeAlignmentOffset(arrangeSizeMinusMargins, vector);

                arrangeSizeMinusMargins = ArrangeCore(arrangeSizeMinusMargins);

                LayoutOffset = finalRect.Min + ComputeAlignmentOffset(arrangeSizeMinusMargins, vector);

                // Clips to the requested size at this element's absolute position when the content
                // exceeds it by more than 0.0001 in either dimension, or when AlwaysClips is set.
                // Coordinates are truncated to integers.
                if (arrangeSizeMinusMarginsWidthHeight.X - arrangeSizeMinusMargins.X < -0.0001 ||
                    arrangeSizeMinusMarginsWidthHeight.Y - arrangeSizeMinusMargins.Y < -0.0001 ||
                    AlwaysClips)
                {
                    Vector2 abs = GetAbsoluteOffset();
                    Sprite.ClipRect = new Microsoft.Xna.Framework.Rectangle((int)(abs.X), (int)(abs.Y), (int)(arrangeSizeMinusMarginsWidthHeight.X), (int)(arrangeSizeMinusMarginsWidthHeight.Y));
                }
                else
                {
                    Sprite.ClipRect = null;
                }

                SetDestinationRect(new BoundingRect(LayoutOffset, LayoutOffset + arrangeSizeMinusMargins));
            }

            this.HasLayedOut = true;
        }

        /// <summary>
        /// Sums LayoutOffset up to the root, because each offset is relative to the parent.
        /// </summary>
        private Vector2 GetAbsoluteOffset()
        {
            Vector2 total = LayoutOffset;
            for (Element nav = Parent; nav != null; nav = nav.Parent)
            {
                total += nav.LayoutOffset;
            }

            return total;
        }

        /// <summary>
        /// Stops below ancestor and excludes its offset; a null ancestor, or one outside the chain,
        /// sums to the root. For point (5,5), own offset (10,0) and parent offset (20,20) with the
        /// grandparent as ancestor, the result is (35,25).
        /// </summary>
        public Vector2 TransformToAncestor(Element ancestor, Vector2 point)
        {
            Vector2 total = LayoutOffset + point;
            for (Element nav = Parent; (nav != ancestor) && (nav != null); nav = nav.Parent)
            {
                total += nav.LayoutOffset;
            }

            return total;
        }

        protected virtual void SetDestinationRect(BoundingRect boundingRect)
        {
            this.Sprite.SetDestinationRect(boundingRect);
        }

        /// <summary>
        /// desiredSize is the content size without margins, and arrangeSize is the whole rect.
        /// Stretch acts like Left or Top, and Center splits the leftover space evenly without
        /// margins, e.g. (200 - 60) / 2 = 70.
        /// </summary>
        private Vector2 ComputeAlignmentOffset(Vector2 desiredSize, Vector2 arrangeSize)
        {
            Vector2 offset = Vector2.Zero;

            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Stretch:
                case HorizontalAlignment.Left:
                    offset.X = Margin.Left;
                    break;
                case HorizontalAlignment.Center:
                    offset.X = (arrangeSize.X - desiredSize.X) / 2;
                    break;
                case HorizontalAlignment.Right:
                    offset.X = arrangeSize.X - (desiredSize.X + Margin.Right);
                    break;
            }

            switch (VerticalAlignment)
            {
                case VerticalAlignment.Stretch:
                case VerticalAlignment.Top:
                    offset.Y = Margin.Top;
                    break;
                case VerticalAlignment.Center:
                    offset.Y = (arrangeSize.Y - desiredSize.Y) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    offset.Y = arrangeSize.Y - (desiredSize.Y + Margin.Bottom);
                    break;
            }

            return offset;
        }

        /// <summary>
        /// Returns this element if it is a Control, otherwise the nearest Control ancestor, or null
        /// when none exists.
        /// </summary>
        public virtual Control GetNearestControl(Vector2 positionContext)
        {
            Control control = (this is Control) ? this as Control : (Parent != null ? Parent.GetNearestControl(positionContext) : null);
            return control;
        }

        /// <summary>
        /// Every child is arranged in the same rectangle from the origin to arrangeSize, so
        /// children overlay one another. The size is returned unchanged, and overrides that return
        /// more trigger clipping in Arrange.
        /// </summary>
        protected virtual Vector2 ArrangeCore(Vector2 arrangeSize)
        {
            // Loop through Children
            if (Children.Count > 0)
            {
                BoundingRect anchorRect = new BoundingRect(Vector2.Zero, arrangeSize);

                ReadOnlyCollection<Element> children = Children.Open();
                for (int i = 0, count = children.Count; i < count; ++i)
                {
                    children[i].Arrange(anchorRect);
                }

                Children.Close();
            }

            return arrangeSize;
        }
        #endregion

        #region Layout Properties

        public object Tag { get; set; }

        public virtual float Width { get; set; }
        public virtual float Height { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Thickness Margin { get; set; }
        public Thickness Padding { get; set; }

        public Vector2 LayoutOffset { get; set; }
        public Vector2 DesiredSize { get; private set; }

        public Boolean AlwaysClips { get; protected set; }
        #endregion
    }
}
