/*
 * Draws a slime as a green, half-transparent bubble image, with a second layer in an opaque green
 * tint drawn as a child sprite. In the constructor and before every draw, UpdateSprite maps the
 * slime's state to a bubble rectangle. UpdateFrame applies that rectangle to the main frame and a
 * shifted copy to the child, and the screen position is then recomputed from the slime's world
 * coordinates.
 */
using System;
using MiveNix.Graphics;
using Taptitude;
using Isometric.Blocks;
using Isometric.Objects;

namespace Isometric.View
{
    public class SlimeSprite : FrameSprite
    {
        protected FrameSprite child;
        protected Frame childFrame;

        protected Slime slime;
        protected Frame frame;
        private IsoContent IsoContent;

        public int GridX
        {
            get
            {
                return this.slime.GridX;
            }
        }
        public int GridY
        {
            get
            {
                return this.slime.GridY;
            }
        }
        public int GridZ
        {
            get
            {
                return this.slime.GridZ;
            }
        }

        public int DrawX
        {
            get
            {
                return (int)Math.Floor((slime.X + 22) / (float)BlockStack.HALF_WIDTH);
            }
        }

        public int DrawY
        {
            get
            {
                var ddrawY = ((double)(slime.Y + 22) / BlockStack.HALF_WIDTH);

                return (int)(Math.Floor(ddrawY));
            }
        }

        public int DrawZ
        {
            get {
                return (int)Math.Floor(((float)slime.Z) / 8f);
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

        public SlimeSprite(Slime slime, IsoContent content)
            : base()
        {
            this.IsoContent = content;
            this.slime = slime;

            this.frame = new Frame();
            this.frame.Texture = IsoContent.ObjectTexture;
            this.frame.CenterPoint = new Microsoft.Xna.Framework.Vector2(BlockStack.HALF_WIDTH, BlockStack.HEIGHT);
            // The half-scaled LimeGreen also halves alpha, while the child below gets an opaque
            // RGB tint, so the two layers blend differently.
            this.Color = Microsoft.Xna.Framework.Color.LimeGreen * 0.5f;

            // Sharing the texture and center point with the main frame keeps both layers aligned,
            // so only the source rectangle differs.
            this.childFrame = new Frame(frame.Texture, frame.CenterPoint, Microsoft.Xna.Framework.Graphics.SpriteEffects.None);
            this.child = new FrameSprite(childFrame);

            this.Children.Add(child);
            child.Color = new Microsoft.Xna.Framework.Color(142, 229, 81);
            
            UpdateSprite();
        }

        public virtual void UpdateFrame(Microsoft.Xna.Framework.Rectangle source)
        {
            this.frame.SourceRect = source;
            this.Frame = frame;
            // The child's source is the same-sized region four half-widths to the left in the
            // texture, so the two images must sit that far apart on one row of the sheet.
            this.childFrame.SourceRect = new Microsoft.Xna.Framework.Rectangle(source.Left - 4 * BlockStack.HALF_WIDTH, source.Top, source.Width, source.Height);
            this.child.Frame = childFrame;
        }

        protected virtual void UpdateSprite()
        {
            var state = slime.State;
            
            // Initializing, Fall and Jump all show BubbleUp, while Down and Up both show
            // BubbleDown; any other state keeps the last frame.
            switch (state)
            {
                case Slime.SlimeState.Initializing:
                    UpdateFrame(this.IsoContent.BubbleUp);
                    break;

                case Slime.SlimeState.Down:
                    UpdateFrame(this.IsoContent.BubbleDown);
                    break;

                case Slime.SlimeState.Fall:
                    UpdateFrame(this.IsoContent.BubbleUp);
                    break;

                case Slime.SlimeState.Jump:
                    UpdateFrame(this.IsoContent.BubbleUp);
                    break;

                case Slime.SlimeState.Up:
                    UpdateFrame(this.IsoContent.BubbleDown);
                    break;
            }

            // Screen x is X minus Y and screen y is (X + Y) / 2 minus Z; for X = 8, Y = 8, Z = 4
            // the slime sits at (0, 4).
            Position = (slime.Y) * new Microsoft.Xna.Framework.Vector2(-1f, 0.5f) + (slime.X) * new Microsoft.Xna.Framework.Vector2(1f, 0.5f) - (slime.Z) * new Microsoft.Xna.Framework.Vector2(0f, 1f);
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
