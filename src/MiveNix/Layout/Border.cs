/*
 * Draws a nine-grid frame around its children and lays them out inside it. During measure the
 * frame's edge thickness is subtracted from the space offered to children and added back to their
 * combined desired size. During arrange every child gets the same inner rectangle, offset by the
 * left and top edges. When the element has no nine-grid sprite, both passes treat the thickness as
 * zero.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework.Graphics;

namespace MiveNix.Layout
{
    public class Border : Element
    {
        /// <summary>
        /// With a null texture no nine-grid sprite is created here, so the measure and arrange
        /// passes fall back to a zero thickness.
        /// </summary>
        public Border(Texture2D texture, Thickness thickness)
        {
            if (texture != null)
            {
                Sprite = new NineGridSprite(texture, thickness);
            }
        }

        /// <summary>
        /// Reads and writes through the cast in NineGridSprite, so it needs Sprite to be a
        /// nine-grid sprite.
        /// </summary>
        public Texture2D Texture
        {
            get { return NineGridSprite.Texture; }
            set { NineGridSprite.Texture = value; }
        }

        private NineGridSprite NineGridSprite
        { 
            get { return (NineGridSprite)Sprite; }
        }

        /// <summary>
        /// Example, if AccountForElementSize leaves the limit as it is: thickness 4 left and right
        /// and 2 top and bottom, horizontal stretch, available 200 by infinity, one child wanting
        /// 50 by 30. The limit becomes 192 by infinity, desired starts at 192 by 0, the child
        /// leaves it at 192 by 30, and adding the border back gives 200 by 34.
        /// </summary>
        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            Thickness thickness = new Thickness(0);
            if (Sprite is NineGridSprite)
            {
                NineGridSprite sprite = NineGridSprite;
                thickness = sprite.Thickness;
            }
            Vector2 borderThickness = new Vector2(thickness.Left + thickness.Right, thickness.Top + thickness.Bottom);

            Vector2 desiredSize = Vector2.Zero;

            // assume a size of infinity unless we find out otherwise
            Vector2 frameworkLimitedSize = new Vector2(float.PositiveInfinity);
            // if we stretch horizontally then we're limited to the available width
            if (this.HorizontalAlignment == Layout.HorizontalAlignment.Stretch)
            {
                frameworkLimitedSize.X = availableSize.X;
            }
            // if we stretch vertically then we're limited to the available height
            if (this.VerticalAlignment == Layout.VerticalAlignment.Stretch)
            {
                frameworkLimitedSize.Y = availableSize.Y;
            }
            // take into account the size that we're given
            AccountForElementSize(ref frameworkLimitedSize);
            // remove the thickness of the border (since it's no offered to the child)
            frameworkLimitedSize -= borderThickness;
            if (frameworkLimitedSize.X != float.PositiveInfinity)
            {
                // we know the width of at least one child
                desiredSize.X = frameworkLimitedSize.X;
            }
            if (frameworkLimitedSize.Y != float.PositiveInfinity)
            {
                // we know the height of at least one child
                desiredSize.Y = frameworkLimitedSize.Y;
            }

            if (this.Children.Count > 0)
            {
                ReadOnlyCollection<Element> children = this.Children.Open();
                for (int i = 0, len = children.Count; i < len; i++)
                {
                    Element child = children[i];
                    child.Measure(frameworkLimitedSize);

                    Vector2 childDesiredSize = child.DesiredSize;
                    // Each child can grow the desired size but never past the limit; with no
                    // children it keeps the starting value taken from the limit.
                    desiredSize.X = Math.Min(frameworkLimitedSize.X, Math.Max(desiredSize.X, childDesiredSize.X));
                    desiredSize.Y = Math.Min(frameworkLimitedSize.Y, Math.Max(desiredSize.Y, childDesiredSize.Y));
                }
                this.Children.Close();
            }

            desiredSize += borderThickness;
            return desiredSize;
        }

        protected override Vector2 ArrangeCore(Vector2 arrangeSize)
        {
            if (Children.Count > 0)
            {
                Thickness thickness = new Thickness(0);
                if (Sprite is NineGridSprite)
                {
                    NineGridSprite sprite = NineGridSprite;
                    thickness = sprite.Thickness;
                }
                Vector2 borderThickness = new Vector2(thickness.Left + thickness.Right, thickness.Top + thickness.Bottom);

                // Clamped at zero so a frame thicker than the arranged size never hands children a
                // negative size; e.g. 100 by 50 with the thickness above gives inner bounds from
                // (4,2) to (96,48).
                Vector2 inputSize = arrangeSize - borderThickness;
                if (inputSize.X < 0)
                {
                    inputSize.X = 0;
                }
                if (inputSize.Y < 0)
                {
                    inputSize.Y = 0;
                }
                Vector2 borderMin = new Vector2(thickness.Left, thickness.Top);
                BoundingRect childBounds = new BoundingRect(borderMin, borderMin + inputSize);

                ReadOnlyCollection<Element> children = this.Children.Open();
                for (int i = 0, len = children.Count; i < len; i++)
                {
                    children[i].Arrange(childBounds);
                }
                Children.Close();
            }
            // The border keeps the whole arranged size, frame included.
            return arrangeSize;
        }
    }
}
