/*
 * Tracks a focus entity with a dead-zone scroll and builds the translation matrix used for
 * drawing. On each "update" message, Position moves only enough to keep the focus inside the
 * middle band of the viewport. It is then clamped to the owning entity's BoundingBox, and
 * Transform is rebuilt from the new Position. Focus and a BoundingBox component must both exist
 * before the first update, because both are read without null checks.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using XnaEngine.Components;

namespace MoonMiner.Components
{
    class Camera : Component, IUpdateable
    {
        private Vector2? lastPosition = null;
        public Vector2 Position;
        public Vector2 Viewport = new Vector2(480, 480);
        private Physical focus;

        public Physical Focus 
        {
            get { return focus; }
            set { focus = value; }
        }

        public Rectangle BoundingBox 
        {
            // This is the world-space rectangle the camera shows, with Position truncated to whole
            // pixels; ItemGrid and LightRenderer query with it.
            get { return new Rectangle((int)Position.X, (int)Position.Y, (int)Viewport.X, (int)Viewport.Y); }
        }

        #region Public Interface
        private Matrix cameraTransform;
        private Matrix scaleTransform;
        private Matrix viewTransform;
        private Matrix transform;
        public Matrix Transform { get { return transform; } }

        /// <summary>
        /// Scrolling runs first so Transform reflects this frame's Position. The matrix is a
        /// translation by -Position; the scale of 1 and the zero screen offsets leave it unchanged,
        /// so the world point at Position maps to the origin.
        /// </summary>
        public void Update(float elapsed)
        {
            ScrollCamera(Viewport);

            var cameraPosition = Position.X;
            var cameraPosition2 = Position.Y;

            cameraTransform = Matrix.CreateTranslation(-cameraPosition, -cameraPosition2, 0);
            scaleTransform = Matrix.CreateScale( 1f);
            var screenOffsetX = 0;
            var screenOffsetY = 0;
            viewTransform = Matrix.CreateTranslation(screenOffsetX, screenOffsetY, 0);

            transform = cameraTransform * scaleTransform * viewTransform;
        }

        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("update", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("update", this);
            base.Unregister(entity);
        }
        public override void Receive(string message, object data)
        {
            if (message.Equals("update"))
            {
                // data must be a boxed float; anything else leaves elapsed null and Value throws.
                var elapsed = data as float?;
                Update(elapsed.Value);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The dead zone is 35% of the viewport on each side. With a 480-wide viewport and
        /// Position.X 0, the focus can range from X 168 to 312 without scrolling. A focus at X 400
        /// gives moveX 400 - 312 = 88, so Position.X becomes 88 unless clamping stops it.
        /// </summary>
        private bool ScrollCamera(Vector2 viewport)
        {
            float pixelsFromLeft = viewport.X * 0.35f;
            float left = Position.X + pixelsFromLeft;
            float right = Position.X + viewport.X - pixelsFromLeft;
            
            float pixelsFromTop = viewport.Y * 0.35f;
            float top = Position.Y + pixelsFromTop;
            float bottom = Position.Y + viewport.Y - pixelsFromTop;

            float moveX = 0;

            if (Focus.Position.X < left) moveX = Focus.Position.X - left;
            else if (Focus.Position.X > right) moveX = Focus.Position.X - right;

            float moveY = 0;

            if (Focus.Position.Y < top) moveY = Focus.Position.Y - top;
            else if (Focus.Position.Y > bottom) moveY = Focus.Position.Y - bottom;
            

            //move the camera.
            float border = 0;

            border = Entity.GetComponent<BoundingBox>().Bounds.Right - viewport.X;
            var leftBorder = Entity.GetComponent<BoundingBox>().Bounds.Left;
            // The clamp keeps the whole viewport inside the entity's bounds: Position.X stays
            // between Bounds.Left and Bounds.Right minus the viewport width.
            Position.X = MathHelper.Clamp(Position.X + moveX, leftBorder, border);
            
            border = Entity.GetComponent<BoundingBox>().Bounds.Bottom - viewport.Y;
            var topBorder = Entity.GetComponent<BoundingBox>().Bounds.Top;
            Position.Y = MathHelper.Clamp(Position.Y + moveY, topBorder, border);

            //if the camera didn't move, nothing updated.
            if (lastPosition.HasValue)
                if (lastPosition.Value.Equals(Position)) return false;

            //the camera moved.
            lastPosition = Position;
            return true;
        }
        #endregion
    }
}
