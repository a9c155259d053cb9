/*
 * Draws a shadow image for a mobile at the mobile's horizontal position, but at the top of the
 * block column in the mobile's grid cell rather than at the mobile's own height. Its position is
 * recalculated in the constructor and before each draw from the world's stack at GridX and GridY.
 */
using System;
using MiveNix.Graphics;
using Isometric.Blocks;
using Isometric.Objects;

namespace Isometric.View
{
    public class ShadowSprite : FrameSprite
    {
        protected Mobile mobile;
        protected Frame frame;

        public IsoContent IsoContent;

        public int GridX
        {
            get
            {
                return this.mobile.GridX;
            }
        }
        public int GridY
        {
            get
            {
                return this.mobile.GridY;
            }
        }
        public int GridZ
        {
            get
            {
                return this.mobile.GridZ;
            }
        }

        public int DrawX
        {
            get
            {
                return (int)Math.Floor((mobile.X + 22) / (float)BlockStack.HALF_WIDTH);
            }
        }

        public int DrawY
        {
            get
            {
                var ddrawY = ((double)(mobile.Y + 22) / BlockStack.HALF_WIDTH);

                return (int)(Math.Floor(ddrawY));
            }
        }

        public int DrawZ
        {
            get
            {
                return (int)Math.Floor(((float)mobile.Z) / 8f);
            }
        }

        public Microsoft.Xna.Framework.Rectangle FrameRect
        {
            get { return Frame.SourceRect; }
            set
            {
                frame.SourceRect = value;
                Frame = frame;
            }
        }

        public ShadowSprite(Mobile mobile, IsoContent content)
            : base()
        {
            this.IsoContent = content;
            this.mobile = mobile;

            this.frame = new Frame();
            this.frame.Texture = IsoContent.ObjectTexture;
            // Integer division applies to both terms, so the anchor is half of HALF_WIDTH across,
            // rounded down, and six pixels above half of HEIGHT, also rounded down.
            this.frame.CenterPoint = new Microsoft.Xna.Framework.Vector2(BlockStack.HALF_WIDTH / 2, BlockStack.HEIGHT / 2 - 6);
            this.frame.SourceRect = IsoContent.Shadow;

            this.Frame = frame;

            UpdateSprite();
        }

        protected virtual void UpdateSprite()
        {
            BlockStack stack = mobile.World.GetStack(GridX, GridY);
            // Height comes from the stack, not the mobile: each unit of stack.Z plus stack.Height
            // raises the shadow eight pixels. A stack at Z = 1 with Height = 2 lifts it 24 pixels,
            // whatever the mobile's Z is.
            this.Position = mobile.Y * new Microsoft.Xna.Framework.Vector2(-1f, 0.5f) + mobile.X * new Microsoft.Xna.Framework.Vector2(1f, 0.5f) - (stack.Z + stack.Height) * new Microsoft.Xna.Framework.Vector2(0f, 8f);
        }

        protected override void DrawCore(MiveNix.Graphics.DrawingContext context, ref Microsoft.Xna.Framework.Matrix transform)
        {
            UpdateSprite();

            base.DrawCore(context, ref transform);
        }

        public void Update()
        {

        }
    }
}
