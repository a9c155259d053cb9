/*
 * Displays one frame through a FrameSprite and, by default, reshapes the size it is arranged at to
 * the frame's aspect ratio, keeping the side that matches the frame's longer dimension.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;
using MiveNix.Graphics;

namespace MiveNix.Layout
{
    public class Image : Element
    {
        public Image()
        {
            Sprite = new FrameSprite();

            ShouldMaintainAspectRatio = true;
        }

        public Image(Frame frame)
            : this()
        {
            FrameSprite.Frame = frame;
        }

        public Frame Frame
        {
            get { return FrameSprite.Frame; }
            set { FrameSprite.Frame = value; }
        }

        private FrameSprite FrameSprite
        { 
            get { return (FrameSprite)Sprite; }
        }

        /// <summary>
        /// The ratio is applied after the base arrange, so it is the returned size, not the given
        /// one, that carries it.
        /// </summary>
        protected override Vector2 ArrangeCore(Vector2 arrangeSize)
        {
            Vector2 base_result = base.ArrangeCore(arrangeSize);
            Vector2 result = AdjustForAspectRatio(base_result);
            return result;
        }

        /// <summary>
        /// Example: a 50 by 100 source arranged at 80 by 80 becomes 40 by 80, and a 200 by 100
        /// source becomes 80 by 40. A source with zero width and height leaves the size unchanged.
        /// </summary>
        private Vector2 AdjustForAspectRatio(Vector2 size)
        {
            if (ShouldMaintainAspectRatio)
            {
                Vector2 sourceSize = Sprite.GetCoreBoundingRect().Size;
                if (sourceSize.X < sourceSize.Y)
                {
                    if (sourceSize.Y != 0)
                    {
                        size.X = size.Y * (sourceSize.X / sourceSize.Y);
                    }
                }
                else
                {
                    if (sourceSize.X != 0)
                    {
                        size.Y = size.X * (sourceSize.Y / sourceSize.X);
                    }
                }
            }

            return size;
        }

        public bool ShouldMaintainAspectRatio { get; set; }
    }
}
