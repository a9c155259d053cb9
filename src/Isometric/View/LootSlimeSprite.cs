/*
 * Draws a loot slime as a half-transparent bubble image, with a second frame sprite attached as a
 * child and any loot sprites reattached beneath it. UpdateSprite runs in the constructor and again
 * before every draw. It reads the slime's state, picks a source rectangle from IsoContent, and
 * passes it to UpdateFrame, which sets both the main and child frames. It then recomputes the
 * screen position from the slime's world coordinates.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;
using Taptitude;
using Taptitude.Sprites;
using Isometric.Blocks;
using Isometric.Objects;

namespace Isometric.View
{
    public class LootSlimeSprite : FrameSprite
    {
        protected FrameSprite child;
        protected Frame childFrame;

        protected LootSlime slime;
        protected Frame frame;
        
        public IsoContent IsoContent;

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
                // Flooring rather than casting keeps negative positions in the lower cell: X = -30
                // gives (-30 + 22) / HALF_WIDTH below zero, which floors to -1 instead of
                // truncating to 0.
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
                // Z is bucketed in steps of eight with floor, so Z = 15 gives 1 and Z = -1 gives
                // -1.
                return (int)Math.Floor(((float)slime.Z) / 8f);
            }
        }

        public Microsoft.Xna.Framework.Rectangle FrameRect
        {
            get { return Frame.SourceRect; }
            // A rectangle set here lasts only until the next draw, where UpdateSprite writes a new
            // source rectangle for each state its switch covers.
            set
            {
                frame.SourceRect = value;
                Frame = frame;
            }
        }

        public LootSlimeSprite(LootSlime slime, IsoContent content)
            : base()
        {
            this.IsoContent = content;
            this.slime = slime;

            this.frame = new Frame();
            this.frame.Texture = IsoContent.ObjectTexture;
            this.frame.CenterPoint = new Microsoft.Xna.Framework.Vector2(BlockStack.HALF_WIDTH, BlockStack.HEIGHT);
            // Multiplying a Color by a float scales every channel including alpha, so the slime
            // itself renders at half strength; the child's color is not changed here.
            this.Color = Microsoft.Xna.Framework.Color.White * 0.5f;

            // The child shares the main frame's texture and center point, so changing only its
            // source rectangle in UpdateFrame is enough to draw a second image aligned with the
            // first.
            this.childFrame = new Frame(frame.Texture, frame.CenterPoint, Microsoft.Xna.Framework.Graphics.SpriteEffects.None);
            this.child = new FrameSprite(childFrame);

            this.Children.Add(child);
            
            UpdateSprite();
        }

        public virtual void UpdateFrame(Microsoft.Xna.Framework.Rectangle source)
        {
            var bubble = true;

            this.frame.SourceRect = source;
            this.Frame = frame;
            // With bubble true, the child shows the region four half-widths to the left of the
            // main source, on the same row and with the same size.
            this.childFrame.SourceRect = bubble ? 
                new Microsoft.Xna.Framework.Rectangle(source.Left - 4 * BlockStack.HALF_WIDTH, source.Top, source.Width, source.Height) :
                new Microsoft.Xna.Framework.Rectangle(source.Left, source.Top - 64, source.Width, source.Height);
            this.child.Frame = childFrame;
        }

        protected virtual void UpdateSprite()
        {
            var bubble = true;
            var state = slime.State;
            
            switch (state)
            {
                case LootSlime.SlimeState.Initializing:
                    UpdateFrame(bubble ? this.IsoContent.BubbleUp : this.IsoContent.SlimeFall);
                    break;

                case LootSlime.SlimeState.Down:
                    UpdateFrame(bubble ? this.IsoContent.BubbleDown : this.IsoContent.SlimeDown);
                    break;


                case LootSlime.SlimeState.Fall:
                    UpdateFrame(bubble ? this.IsoContent.BubbleUp : this.IsoContent.SlimeFall);
                    break;

                case LootSlime.SlimeState.Jump:
                    UpdateFrame(bubble ? this.IsoContent.BubbleUp : this.IsoContent.SlimeJump);
                    break;

                case LootSlime.SlimeState.Up:
                    UpdateFrame(bubble ? this.IsoContent.BubbleDown : this.IsoContent.SlimeUp);
                    break;
            }

            // Converts world coordinates to screen space: screen x is X minus Y and screen y is
            // half of X plus Y, minus Z, so X = 10, Y = 4, Z = 2 lands at (6, 5).
            Position = (slime.Y) * new Microsoft.Xna.Framework.Vector2(-1f, 0.5f) + (slime.X) * new Microsoft.Xna.Framework.Vector2(1f, 0.5f) - (slime.Z) * new Microsoft.Xna.Framework.Vector2(0f, 1f);
        }

        protected override void DrawCore(MiveNix.Graphics.DrawingContext context, ref Microsoft.Xna.Framework.Matrix transform)
        {
            // Refreshing here keeps the frame and position in step with the slime on every draw,
            // before base drawing uses them.
            UpdateSprite();

            base.DrawCore(context, ref transform);
        }

        public void AddLoot(Loot loot)
        {
            // The offset is set before detaching, so the loot sprite has this position in its new
            // parent. A sprite already under this slime is removed and added again, which moves it
            // to the end of Children.
            loot.Sprite.Position = new Microsoft.Xna.Framework.Vector2(0, -16);

            if (loot.Sprite.Parent != null)
            {
                loot.Sprite.Parent.Children.Remove(loot.Sprite);
            }

            this.Children.Add(loot.Sprite);
        }

        public void Update()
        {

        }
    }
}
