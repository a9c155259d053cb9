/*
 * Shows a Human as a frame cut from a shared object texture. Each draw picks the source rectangle
 * from the human's facing direction and type, then projects its world X, Y and Z to screen space.
 * Because DrawCore refreshes the sprite on every draw, movement and turning show up without a
 * separate update call.
 */
using System;
using Isometric.Objects;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;

namespace Isometric.View
{
    public class HumanSprite : FrameSprite
    {
        protected Human human;
        protected Frame frame;

        public IsoContent IsoContent;

        public int GridX { get { return human.GridX; } }
        public int GridY { get { return human.GridY; } }
        public int GridZ { get { return human.GridZ; } }

        /// <summary>
        /// Adds 22 to world X and divides by 32 to get a drawing cell, so X = 42 gives floor(64 /
        /// 32) = 2. DrawZ divides height by 8.
        /// </summary>
        public int DrawX { get { return (int)Math.Floor ((human.X + 22) / 32f); } }
        public int DrawY { get { double x = (human.Y + 22) / 32f; return (int)Math.Floor (x); } }
        public int DrawZ { get { return (int)Math.Floor ((human.Z) / 8f); } }

        public Microsoft.Xna.Framework.Rectangle FrameRect { 
            get {
                return Frame.SourceRect;
            } 
            set {
                this.frame.SourceRect = value;
                // The Frame property is assigned again after the change, as UpdateFrame also does.
                this.Frame = this.frame;
            }
        }

        public HumanSprite (Human human, IsoContent content)
		{
            this.IsoContent = content;
            this.human = human;
            this.frame = new Frame();
            this.frame.Texture = this.IsoContent.ObjectTexture;
            // The frame is anchored 32 pixels across and 48 down within its source rectangle.
            this.frame.CenterPoint = new Microsoft.Xna.Framework.Vector2(32, 48);
            // The frame is set here so that it exists before the first draw.
            this.UpdateSprite();
		}

        /// <summary>
        /// Rectangle is a struct, so the offsets below change only this local copy and never the
        /// direction rectangles stored in IsoContent. Types not listed keep the unshifted
        /// rectangle.
        /// </summary>
        public virtual void UpdateFrame(Microsoft.Xna.Framework.Rectangle source)
        {
            // Direction rectangles lie in a 256 x 128 block. RichMan uses the block below,
            // Skeleton the block 384 pixels below, and Zombie the block diagonally below right.
            switch (this.human.Type)
            {
                case Human.HumanType.RichMan:
                    source.Y += 128;
                    break;
                case Human.HumanType.Skeleton:
                    source.Y += 384;
                    break;
                case Human.HumanType.Zombie:
                    source.X += 256;
                    source.Y += 128;
                    break;
            }

            this.frame.SourceRect = source;
            this.Frame = this.frame;
        }

        protected virtual void UpdateSprite()
        {
            // A direction not listed leaves the current frame as it is.
            switch (human.Direction)
            {
                case global::Isometric.Objects.Mobile.FacingDirection.East:
                    UpdateFrame(this.IsoContent.HumanEast);
                    break;
                case global::Isometric.Objects.Mobile.FacingDirection.North:
                    UpdateFrame(this.IsoContent.HumanNorth);
                    break;
                case global::Isometric.Objects.Mobile.FacingDirection.NorthEast:
                    UpdateFrame(this.IsoContent.HumanNortheast);
                    break;
                case global::Isometric.Objects.Mobile.FacingDirection.NorthWest:
                    UpdateFrame(this.IsoContent.HumanNorthwest);
                    break;
                case global::Isometric.Objects.Mobile.FacingDirection.South:
                    UpdateFrame(this.IsoContent.HumanSouth);
                    break;
                case global::Isometric.Objects.Mobile.FacingDirection.SouthEast:
                    UpdateFrame(this.IsoContent.HumanSoutheast);
                    break;
                case global::Isometric.Objects.Mobile.FacingDirection.SouthWest:
                    UpdateFrame(this.IsoContent.HumanSouthwest);
                    break;
                case global::Isometric.Objects.Mobile.FacingDirection.West:
                    UpdateFrame(this.IsoContent.HumanWest);
                    break;
            }
            // Each unit of X moves the sprite right and down, each unit of Y moves it left and
            // down, and each unit of Z moves it straight up. For example, X 10, Y 4, Z 8 gives (10
            // - 4, 5 + 2 - 8) = (6, -1).
            this.Position = this.human.Y * (new Vector2(-1, 0.5f)) + this.human.X * (new Vector2(1, 0.5f)) - this.human.Z * (new Vector2(0, 1));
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
