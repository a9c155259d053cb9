/*
 * Draws a single Frame stretched over the entity's bounding box, tinted by Color and darkened by a
 * light level. The light comes from the entity's own Lightable, or else from the grid entity found
 * through its room, and nothing is drawn at zero or below. The box-to-frame transform is cached,
 * recomputed only when Physical.Position changes, and combined with the caller's transform on
 * every draw.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MiveNix.Graphics;
using MiveNix.Util;

namespace MoonMiner.Components
{
    class TextureRenderer : DependantComponent, IRenderer
    {
        protected override Type[] Dependencies
        {
            get
            {
                return new[] { typeof(BoundingBox) };
            }
        }

        /// <summary>
        /// Must be set before Draw; its SourceRect is the texture area mapped onto the bounding
        /// box.
        /// </summary>
        public Frame Frame;

        private const int tileWidth = 32;
        private const int tileHeight = 32;

        private Color color = Color.White;

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        #region IRenderer Implementation

        private Matrix finalTransform;
        /// <summary>
        /// Scales from the source size (multiplied by renderScale) to the destination size, then
        /// translates to destRect.Min. For example, a 32x32 source at scale 1 drawn on a 64x32 box
        /// scales X by 2 and Y by 1.
        /// </summary>
        private void ComputeFinalTransform(float renderScale, ref Rectangle sourceRect, ref BoundingRect destRect, ref Matrix global, ref Matrix local, out Matrix finalTransform)
        {
            Matrix translation;
            Matrix.CreateTranslation(destRect.Min.X, destRect.Min.Y, 0.0f, out translation);

            Matrix scaling;
            Matrix.CreateScale((float)destRect.Width / (sourceRect.Width * renderScale), (float)destRect.Height / (sourceRect.Height * renderScale), 1.0f, out scaling);

            Matrix.Multiply(ref scaling, ref translation, out local);
 
            Matrix.Multiply(ref local, ref global, out finalTransform);
        }

        private Matrix localTransform;

        private Vector2? lastPosition = null;

        public void Draw(DrawingContext context, ref Matrix transform)
        {
            // An own Lightable wins. Otherwise a lit grid entity gives its Light, an unlit one
            // gives 0, and a missing one or one without Lightable leaves 1.
            float light = 1;

            if (Entity.HasComponent<Lightable>())
            {
                light = Entity.GetComponent<Lightable>().Light;
            }
            else
            {
                var room = Entity.GetComponent<InRoom>().Room;
                var entity = room.GetComponent<ItemGrid>()[Entity];
                if (entity != null)
                {
                    if (entity.HasComponent<Lightable>())
                    {
                        if (entity.GetComponent<Lightable>().IsLit)
                        {
                            light = entity.GetComponent<Lightable>().Light;
                        }
                        else
                        {
                            light = 0;
                        }
                    }
                    else
                    {
                        light = 1;
                    }
                }
            }

            if (light <= 0)
            {
                return;
            }

            // Built on the first draw and again whenever the position moves; between moves the
            // cached local transform is reused.
            if(lastPosition == null || !Entity.GetComponent<Physical>().Position.Equals(lastPosition.Value))
            {
                var destRect = new BoundingRect(Entity.GetComponent<BoundingBox>().Bounds);

                MatrixHelper.ComputeLocalTransform(context.RenderScale, ref Frame.SourceRect, ref destRect, out localTransform);

                lastPosition = Entity.GetComponent<Physical>().Position;
            }
            Matrix.Multiply(ref localTransform, ref transform, out finalTransform);

            Vector3 clr = color.ToVector3();
            // Tint channels are scaled by light, and alpha stays full.
            context.Draw(ref Frame, new Color(clr.X * light, clr.Y * light, clr.Z * light), ref finalTransform);
        }

        #endregion
    }
}
