/*
 * Draws a skeleton or zombie as a single directional frame on the isometric map, choosing the
 * image from the mobile's state, facing and zombie flag. UpdateSprite runs in the constructor and
 * at the start of every DrawCore. It selects a rectangle from one of four eight-facing image sets
 * in IsoContent, passes it to UpdateFrame, and then recomputes the screen position from world
 * coordinates. The Grid and Draw properties expose the mobile's cell and a coarse, floored draw
 * cell derived from its position.
 */
using System;
using MiveNix.Graphics;
using Taptitude;
using Isometric.Blocks;
using Isometric.Objects;

namespace Isometric.View
{
    public class SkeletonSprite : FrameSprite
    {
        protected Skeleton skeleton;
        protected Frame frame;

        public IsoContent IsoContent;

        public int GridX
        {
            get
            {
                return this.skeleton.GridX;
            }
        }
        public int GridY
        {
            get
            {
                return this.skeleton.GridY;
            }
        }
        public int GridZ
        {
            get
            {
                return this.skeleton.GridZ;
            }
        }

        public int DrawX
        {
            get
            {
                // The 22-unit offset is added before dividing, and floor keeps negative results
                // rounding down; for example, X = -30 gives a negative quotient and so cell -1.
                return (int)Math.Floor((skeleton.X + 22) / (float)BlockStack.HALF_WIDTH);
            }
        }

        public int DrawY
        {
            get
            {
                var ddrawY = ((double)(skeleton.Y + 22) / BlockStack.HALF_WIDTH);

                return (int)(Math.Floor(ddrawY));
            }
        }

        public int DrawZ
        {
            get
            {
                // Heights are grouped eight units to a draw level, so Z = 7 gives 0 and Z = 8
                // gives 1.
                return (int)Math.Floor(((float)skeleton.Z) / 8f);
            }
        }

        public Microsoft.Xna.Framework.Rectangle FrameRect
        {
            get { return Frame.SourceRect; }
            // Writes the rectangle into the owned frame and reassigns Frame; the next draw
            // replaces it whenever the facing matches a case in UpdateSprite.
            set
            {
                frame.SourceRect = value;
                Frame = frame;
            }
        }

        public SkeletonSprite(Skeleton skeleton, IsoContent content)
            : base()
        {
            this.IsoContent = content;
            this.skeleton = skeleton;

            this.frame = new Frame();
            this.frame.Texture = IsoContent.ObjectTexture;
            // No source rectangle or Frame is assigned here; the UpdateSprite call below supplies
            // both through UpdateFrame when the facing matches one of the switch cases.
            this.frame.CenterPoint = new Microsoft.Xna.Framework.Vector2(BlockStack.HALF_WIDTH, BlockStack.HEIGHT);

            UpdateSprite();
        }

        public virtual void UpdateFrame(Microsoft.Xna.Framework.Rectangle source)
        {
            // Every frame choice passes through here, so this is the one place that updates the
            // frame field and the sprite's Frame together.
            this.frame.SourceRect = source;
            this.Frame = frame;
        }

        protected virtual void UpdateSprite()
        {
            var state = skeleton.State;

            // Only the Skeleton state shows a full body. Any other state falls to the else branch
            // and shows just the head: a skull for a skeleton or a zombie head for a zombie.
            if (state == Skeleton.SkeltonState.Skeleton)
            {
                // IsZombie selects the zombie image in each case; a facing not listed leaves the
                // previous frame unchanged.
                switch (skeleton.Direction)
                {
                    case Mobile.FacingDirection.East:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieEast : this.IsoContent.SkeletonEast);
                        break;
                    case Mobile.FacingDirection.North:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieNorth : this.IsoContent.SkeletonNorth);
                        break;

                    case Mobile.FacingDirection.NorthEast:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieNortheast : this.IsoContent.SkeletonNortheast);
                        break;

                    case Mobile.FacingDirection.NorthWest:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieNorthwest : this.IsoContent.SkeletonNorthwest);
                        break;

                    case Mobile.FacingDirection.South:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieSouth : this.IsoContent.SkeletonSouth);
                        break;

                    case Mobile.FacingDirection.SouthEast:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieSoutheast : this.IsoContent.SkeletonSoutheast);
                        break;

                    case Mobile.FacingDirection.SouthWest:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieSouthwest : this.IsoContent.SkeletonSouthwest);
                        break;

                    case Mobile.FacingDirection.West:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieWest : this.IsoContent.SkeletonWest);
                        break;
                }
            }
            else
            {
                // Mirrors the body switch with head images, so changing how a facing is handled
                // means editing both switches.
                switch (skeleton.Direction)
                {
                    case Mobile.FacingDirection.East:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadEast : this.IsoContent.SkullEast);
                        break;
                    case Mobile.FacingDirection.North:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadNorth : this.IsoContent.SkullNorth);
                        break;

                    case Mobile.FacingDirection.NorthEast:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadNortheast : this.IsoContent.SkullNortheast);
                        break;

                    case Mobile.FacingDirection.NorthWest:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadNorthwest : this.IsoContent.SkullNorthwest);
                        break;

                    case Mobile.FacingDirection.South:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadSouth : this.IsoContent.SkullSouth);
                        break;

                    case Mobile.FacingDirection.SouthEast:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadSoutheast : this.IsoContent.SkullSoutheast);
                        break;

                    case Mobile.FacingDirection.SouthWest:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadSouthwest : this.IsoContent.SkullSouthwest);
                        break;

                    case Mobile.FacingDirection.West:
                        UpdateFrame(skeleton.IsZombie ? this.IsoContent.ZombieHeadWest : this.IsoContent.SkullWest);
                        break;
                }
            }

            // Isometric projection: world X steps right and down, Y steps left and down, and Z
            // lifts straight up; X = 3, Y = 5, Z = 1 gives screen (-2, 3).
            this.Position = skeleton.Y * new Microsoft.Xna.Framework.Vector2(-1f, 0.5f) + skeleton.X * new Microsoft.Xna.Framework.Vector2(1f, 0.5f) - skeleton.Z * new Microsoft.Xna.Framework.Vector2(0f, 1f);
        }

        protected override void DrawCore(MiveNix.Graphics.DrawingContext context, ref Microsoft.Xna.Framework.Matrix transform)
        {
            // Refreshing before base drawing means a change of state or facing shows on the very
            // next draw without any other call.
            UpdateSprite();

            base.DrawCore(context, ref transform);
        }

        public void Update()
        {

        }
    }
}
