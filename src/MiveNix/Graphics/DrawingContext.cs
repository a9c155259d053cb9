/*
 * Batches 2D drawing for one GraphicsDevice in two modes. Vector shapes such as lines, polygons
 * and circles become coloured triangles in a fixed vertex array, and sprites and text go through a
 * SpriteBatch. Switching modes flushes whatever is pending, so draw order is kept across modes.
 * OnClientSizeChanged fits the virtual area from the SpacialManager into the back buffer, which
 * yields ViewportMatrix and a screen-space clip. A stack of clip rectangles is intersected into
 * the device scissor rectangle. Open prepares the vector effect for a frame and Close flushes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Layout;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    public class DrawingContext
    {
        /// <summary>
        /// This field, together with _spriteBatchSamplerState, remembers how the current
        /// SpriteBatch was begun, so a change to either forces a new Begin.
        /// </summary>
        private Effect _spriteBatchEffect;
        private SamplerState _spriteBatchSamplerState;

        /// <summary>
        /// Closed follows Close, and None means no batch is pending. Vector and Sprite name the
        /// kind of batch currently collecting draws.
        /// </summary>
        private enum DrawingMode
        {
            Closed,
            None,
            Vector,
            Sprite,
        }
        private const int MaxVerts = 4096;
        /// <summary>
        /// Counts triangles, not vertices, so the array in use runs up to _fillCount times 3.
        /// </summary>
        private int _fillCount;
        private BasicEffect _simpleColorEffect;
        private VertexPositionColor[] _vertsFill = new VertexPositionColor[MaxVerts];

        /// <summary>
        /// A stack of scissor rectangles in back-buffer pixels. SetClip intersects all of them.
        /// </summary>
        private List<Rectangle> _clips = new List<Rectangle>();
        private RasterizerState _rasterizerState;
        private SpriteBatch _spriteBatch;
        private SpacialManager _spacialManager;
        /// <summary>
        /// The top-left corner of the virtual area that stays visible. It is read only when
        /// OnClientSizeChanged recomputes the viewport.
        /// </summary>
        private Vector2 _clipOrigin;

        private DrawingMode _drawingMode;
        /// <summary>
        /// True between a SpriteBatch.Begin and its End. Flush uses it to end a batch even when the
        /// mode has already moved away from Sprite.
        /// </summary>
        private bool _began;

        public DrawingContext(SpacialManager spacialManager, GraphicsDevice device)
        {
            _spacialManager = spacialManager;
            _spriteBatch = new SpriteBatch(device);
            RenderScale = 1.0f;
            _simpleColorEffect = new BasicEffect(device);
            _simpleColorEffect.VertexColorEnabled = true;
            GameplayVerticalAlignment = VerticalAlignment.Top;
        }

        public void OnClientSizeChanged(object sender, EventArgs e)
        {
            // Removes the top clip. When only the viewport clip from the previous call is on the
            // stack, it is replaced instead of a second one being added.
            if (_clips.Count > 0)
            {
                PopClip();
            }

            Vector2 virtSize = _spacialManager.VirtualSize;

            float scale;
            Vector2 offset;


            PresentationParameters presParams = GraphicsDevice.PresentationParameters;


            // These are candidate scales for fitting the visible virtual area to the back buffer's
            // height (scalex1) or width (scaley1). The second pair first subtracts the reserved
            // MinimumNonGameSpace.
            float scalex1 = (presParams.BackBufferHeight) / (virtSize.Y - _clipOrigin.Y);
            float scaley1 = (presParams.BackBufferWidth) / (virtSize.X - _clipOrigin.X);

            float scalex2 = (presParams.BackBufferHeight - MinimumNonGameSpace.Height) / (virtSize.Y - _clipOrigin.Y);
            float scaley2 = (presParams.BackBufferWidth - MinimumNonGameSpace.Width) / (virtSize.X - _clipOrigin.X);


            // Height fitting is chosen when it is the smaller scale both with and without the
            // reserved space. Example: with 480x800 virtual, a 1280x720 buffer and nothing
            // reserved, the scales are 0.9 and 2.67, so the scale is 0.9.
            if (scalex1 <= scaley1 && scalex2 <= scaley2)
            {
                scale = scalex1;
                float xOffset = 0;
                float newWidth = (virtSize.X - _clipOrigin.X) * scale;

                // Reserved width takes effect only when the side margin is narrower than it.
                // Example: reserving 500 in a 1280-wide buffer leaves a margin of (1280-432)/2 =
                // 424, which is less than 500. The game area then shifts right, and offset x
                // becomes 500+(1280-500-432)/2 = 674.
                if ((presParams.BackBufferWidth - newWidth) / 2 < MinimumNonGameSpace.Width)
                {
                    // The scale shrinks only if even the whole leftover width, 848 in the example,
                    // cannot hold the reserved width.
                    if (presParams.BackBufferWidth - newWidth < MinimumNonGameSpace.Width)
                    {
                        scale = (presParams.BackBufferWidth - MinimumNonGameSpace.Width) / (virtSize.X - _clipOrigin.X);
                        newWidth = (virtSize.X - _clipOrigin.X) * scale;
                    }
                    xOffset = MinimumNonGameSpace.Width;
                }
                Vector2 clipOffset = _clipOrigin * scale;
                float yOffset = -clipOffset.Y;
                // Without reserved space, this centres the game horizontally. The 1280x720 example
                // gives x = (1280-432)/2 = 424 and y = 0 when ClipOrigin is zero.
                offset = new Vector2(xOffset + (-clipOffset.X / 2.0f + (presParams.BackBufferWidth - xOffset - virtSize.X * scale) / 2.0f), yOffset);
            }
            else
            {
                // Width fitting is used otherwise. Example: for a 480x1000 buffer, scalex1 is 1.25
                // and scaley1 is 1, so the scale is 1.
                scale = scaley1;
                float newHeight = (virtSize.Y - _clipOrigin.Y) * scale;
                // If the space left under the game is smaller than the reserved height, the scale
                // shrinks. With 300 reserved, 1000-800 = 200 is too small, so the scale becomes
                // 700/800 = 0.875.
                if ((presParams.BackBufferHeight - newHeight) < MinimumNonGameSpace.Height)
                {
                    scale = (presParams.BackBufferHeight - MinimumNonGameSpace.Height) / (virtSize.Y - _clipOrigin.Y);
                }
                Vector2 clipOffset = _clipOrigin * scale;
                // Center splits the spare height, giving 100 pixels above for the 480x1000 example
                // at scale 1. Top shifts the part above ClipOrigin off screen, and any other
                // alignment leaves y at 0.
                float yOffset =
                    GameplayVerticalAlignment == VerticalAlignment.Center ? -clipOffset.Y / 2.0f + (presParams.BackBufferHeight - virtSize.Y * scale) / 2.0f :
                    GameplayVerticalAlignment == VerticalAlignment.Top ? -clipOffset.Y : 0;
                offset = new Vector2(-clipOffset.X / 2.0f + (presParams.BackBufferWidth - virtSize.X * scale) / 2.0f, yOffset);
            }
            
            // Scaling is applied before translation, so a screen point equals the virtual point
            // times scale plus offset.
            ViewportMatrix = Matrix.CreateScale(scale, scale, 1.0f) * Matrix.CreateTranslation(new Vector3(offset, 0.0f)) ;

            // The clip covers the visible virtual region from ClipOrigin to VirtualSize. It is
            // given in virtual units, and PushClip converts it to pixels.
            Rectangle rect = new Rectangle((int)_clipOrigin.X, (int)_clipOrigin.Y, (int)virtSize.X - (int)_clipOrigin.X, (int)virtSize.Y - (int)_clipOrigin.Y);
            PushClip(ref rect);
        }
        public void PushClip(ref Rectangle rect)
        {
            // Corners are mapped through ViewportMatrix only, so callers pass rectangles in
            // virtual coordinates, not camera or world coordinates.
            Vector2 topLeft = Vector2.Transform(new Vector2(rect.Left, rect.Top), ViewportMatrix);
            Vector2 bottomRight = Vector2.Transform(new Vector2(rect.Width + rect.Left, rect.Height + rect.Top), ViewportMatrix);
            _clips.Add(new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)(bottomRight.X - topLeft.X), (int)(bottomRight.Y - topLeft.Y)));
            SetClip();
        }
        /// <summary>
        /// An empty stack throws here. Pending draws are flushed before mode is set to None, so
        /// they keep the popped clip.
        /// </summary>
        public void PopClip()
        {
            Flush();
            _drawingMode = DrawingMode.None;
            _clips.RemoveAt(_clips.Count - 1);
            SetClip();
        }
        public void SetClip()
        {
            // Pending draws are flushed first, so they are clipped by the rectangle that was
            // active when they were queued.
            Flush();
            bool enabled = false;
            if (_clips.Count > 0)
            {
                // Intersecting all entries means a pushed rectangle can only narrow the visible
                // area, never widen it.
                Rectangle finalRect = _clips[0];
                for (int i = 1; i < _clips.Count; i++)
                {
                    finalRect = Rectangle.Intersect(finalRect, _clips[i]);
                }
                GraphicsDevice.ScissorRectangle = finalRect;
                enabled = true;
            }
            // The rasterizer state is built on the first call only. Its scissor flag comes from
            // whether clips existed at that moment, and it culls counterclockwise faces.
            if (_rasterizerState == null)
            {
                _rasterizerState = new RasterizerState()
                {
                    ScissorTestEnable = enabled,
                    CullMode = CullMode.CullCounterClockwiseFace
                };
            }
            // The state is assigned only when the device holds a different object.
            // EnsureSpriteBatch passes the device's state to Begin, so sprites share it.
            if (GraphicsDevice.RasterizerState != _rasterizerState) GraphicsDevice.RasterizerState = _rasterizerState;

        }
        public Rectangle PeekClip()
        {
            // Returns the first rectangle pushed, in back-buffer pixels, not the most recent one.
            // An empty stack throws.
            return _clips[0];
        }


        public void Draw(ref Frame frame, Effect effect, Color color, ref Matrix transform)
        {
            // A frame without a texture draws nothing and leaves the current batch and mode
            // untouched.
            if (frame.Texture != null)
            {
                EnsureSpriteBatch(effect, frame.SamplerState);
                _spriteBatch.Draw(frame.Texture, frame.SourceRect, color, frame.CenterPoint, ref transform, frame.FlipMode, 0.0f);
            }
        }
        public void Draw(ref Frame frame, Color color, ref Matrix transform)
        {
            Draw(ref frame, null, color, ref transform);
        }

        public void DrawText(SpriteFont font, string text, Vector2 centerPoint, Color color, ref Matrix transform)
        {
            // Text always uses the default effect and sampler, so it can share a batch with plain
            // sprites.
            EnsureSpriteBatch(null, null);
            Vector2 translation;
            float rotation;
            Vector2 scale;
            // The transform is split into translation, rotation and scale because DrawString takes
            // those separately. Only the scale is multiplied by RenderScale.
            MathUtil.DecomposeMatrix(ref transform, out translation, out rotation, out scale);
            _spriteBatch.DrawString(font, text, translation, color, rotation, centerPoint, scale * RenderScale, SpriteEffects.None, 0.0f);
        }


        public void DrawModel(VertexBuffer vertexBuffer, IndexBuffer indexBuffer, BasicEffect effect, ref Matrix transform)
        {
            // Flushing first makes earlier queued sprites and triangles appear beneath the model.
            Flush();
            GraphicsDevice.SetVertexBuffer(vertexBuffer);
            GraphicsDevice.Indices = indexBuffer;
            effect.World = transform;
            effect.View = ViewportMatrix;
            // This is an orthographic projection over viewport pixels with y growing downward.
            // With ViewportMatrix as the view, model coordinates are in virtual units. The depth
            // range is -1000 to 1000.
            effect.Projection = Matrix.CreateOrthographicOffCenter(0, _spriteBatch.GraphicsDevice.Viewport.Width, _spriteBatch.GraphicsDevice.Viewport.Height, 0, -1000, 1000);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The index buffer is drawn as a triangle list, so the primitive count is
                // IndexCount / 3.
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexBuffer.VertexCount, 0, indexBuffer.IndexCount / 3);
            }
        }
        public Matrix ViewportMatrix { get; set; }
        private void EnsureSpriteBatch(Effect effect, SamplerState samplerState)
        {
            // A new Begin is needed when sprites were not being batched, or when the effect or
            // sampler differs from the running batch. Consecutive sprites with equal settings
            // share one batch.
            if (_drawingMode != DrawingMode.Sprite || _spriteBatchEffect != effect || _spriteBatchSamplerState != samplerState)
            {
                Flush();
                _spriteBatchEffect = effect;
                if (_spriteBatchEffect == null)
                {
                    // Without a custom effect, Deferred mode collects sprites until End. The
                    // device's current rasterizer state carries the scissor test, and
                    // ViewportMatrix converts virtual to screen coordinates.
                    _spriteBatch.Begin(
                        SpriteSortMode.Deferred,
                        BlendState.AlphaBlend,
                        samplerState,
                        null,
                        GraphicsDevice.RasterizerState,
                        null,
                        ViewportMatrix);
                    _began = true;
                } else {
                    // With a custom effect, Immediate mode is used, so each sprite is drawn with
                    // the effect as it stands when submitted.
                    _spriteBatch.Begin(
                        SpriteSortMode.Immediate,
                        BlendState.AlphaBlend,
                        samplerState,
                        null,
                        GraphicsDevice.RasterizerState, 
                        _spriteBatchEffect, 
                        ViewportMatrix);
                    _began = true;
                }
                _drawingMode = DrawingMode.Sprite;
            }
        }
        private void EnsureVector()
        {
            if (_drawingMode != DrawingMode.Vector)
            {
                Flush();
                _drawingMode = DrawingMode.Vector;
            }
        }

        public void Open()
        {
            // The effect's World is captured here, so a ViewportMatrix change takes effect for
            // vector shapes only after the next Open. Open sets the Vector mode without flushing
            // anything.
            _drawingMode = DrawingMode.Vector;
            PresentationParameters presParams = ((GraphicsResource)_spriteBatch).GraphicsDevice.PresentationParameters;
            _simpleColorEffect.World = ViewportMatrix;
            // Maps back-buffer pixels to clip space with y downward, matching the pixel
            // coordinates produced by ViewportMatrix.
            _simpleColorEffect.Projection = Matrix.CreateOrthographicOffCenter(0, presParams.BackBufferWidth, presParams.BackBufferHeight, 0, 0, 1);
        }
        public void Close()
        {
            // After Close, the next vector or sprite draw switches out of Closed and starts a new
            // batch.
            Flush();
            _drawingMode = DrawingMode.Closed;
        }
        public void Flush()
        {
            // A vector flush keeps the Vector mode, so triangle collection continues. A sprite
            // flush ends the batch and sets None.
            switch (_drawingMode)
            {
                case DrawingMode.Vector:
                    FlushVector();
                    break;
                case DrawingMode.Sprite:
                    _spriteBatch.End();
                    _drawingMode = DrawingMode.None;
                    _began = false;
                    break;
            }
            // This catches a SpriteBatch that is still begun after the mode changed without a
            // flush, for example when Open has set Vector.
            if (_began)
            {
                _spriteBatch.End();
                _began = false;
            }
        }
        public void FlushVector()
        {
            // If no triangles are queued, nothing is drawn and no effect pass is applied.
            if (_fillCount > 0)
            {
                GraphicsDevice graphicsDevice = ((GraphicsResource)_spriteBatch).GraphicsDevice;
                _simpleColorEffect.CurrentTechnique.Passes[0].Apply();
                // The triangle-list primitive count is _fillCount because that field counts
                // triangles. The array is reused once the count is reset.
                graphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, _vertsFill, 0, _fillCount);
                _fillCount = 0;
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                return ((GraphicsResource)_spriteBatch).GraphicsDevice;
            }
        }

        /// <summary>
        /// This factor multiplies each point before the caller's transform in the vector and text
        /// methods.
        /// </summary>
        public float RenderScale { get; internal set; }

        /// <summary>
        /// Width and height reserved outside the game area when OnClientSizeChanged fits the
        /// viewport. Its Width reserves space to the left of a height-fitted game, and its Height
        /// reserves space below a width-fitted one.
        /// </summary>
        public Rectangle MinimumNonGameSpace { get; set; }

        private void DrawTriangleInternal(Vector2 v1, Vector2 v2, Vector2 v3, Color color)
        {
            // Flushes when fewer than three vertex slots remain. With 4096 slots, 1365 triangles
            // use 4095 and trigger a flush before the next triangle. Inside vector mode, Flush
            // draws and resets _fillCount.
            if (MaxVerts - _fillCount * 3 < 3)
            {
                Flush();
            }

            // Each triangle occupies three consecutive vertex slots, starting at _fillCount times
            // 3.
            int vertindex = _fillCount * 3;

            _vertsFill[vertindex].Position = new Vector3(v1, 0);
            _vertsFill[vertindex].Color = color;

            _vertsFill[vertindex + 1].Position = new Vector3(v2, 0);
            _vertsFill[vertindex + 1].Color = color;

            _vertsFill[vertindex + 2].Position = new Vector3(v3, 0);
            _vertsFill[vertindex + 2].Color = color;

            _fillCount++;

        }
        private void DrawLineInternal(Vector2 v1, Vector2 v2, Color color, float thickness)
        {
            Vector2 diff = v2 - v1;
            // Rotating the direction a quarter turn, normalizing it and halving the thickness
            // gives an offset to each side of the line.
            Vector2 perp = new Vector2(-diff.Y, diff.X);
            perp.Normalize();
            perp *= 0.5f * thickness;

            // These two triangles cover the quad with corners at v1 and v2 plus and minus perp,
            // giving a band thickness units wide in already transformed coordinates.
            DrawTriangleInternal(v1 - perp, v2 + perp, v1 + perp, color);
            DrawTriangleInternal(v2 + perp, v1 - perp, v2 - perp, color);
        }
        public void DrawLine(Vector2 v1, Vector2 v2, Color color, ref Matrix transform)
        {
            DrawLine(v1, v2, color, 1.0f, ref transform);
        }
        public void DrawLine(Vector2 v1, Vector2 v2, Color color, float thickness, ref Matrix transform)
        {
            EnsureVector();
            // The thickness is not scaled by RenderScale or by the transform, so lines keep the
            // same pixel-space width under zoom.
            DrawLineInternal(Vector2.Transform(v1 * RenderScale, transform), Vector2.Transform(v2 * RenderScale, transform), color, thickness);
        }
        /// <summary>
        /// Round caps at every point hide seams between segments; the caps take identity, with
        /// RenderScale divided out, since points are already transformed.
        /// </summary>
        public void DrawLines(IList<Vector2> points, Color color, float thickness, ref Matrix transform)
        {
            if (points.Count > 1)
            {
                EnsureVector();
                Vector2 v1 = Vector2.Transform(points[0] * RenderScale, transform);
                Matrix ident = Matrix.Identity;
                DrawCircle(v1 / RenderScale, thickness / 2.0f / RenderScale, color, Color.Transparent, 0, ref ident);
                for (int i = 1, length = points.Count; i < length; ++i)
                {
                    Vector2 v2 = Vector2.Transform(points[i] * RenderScale, transform);
                    DrawCircle(v2 / RenderScale, thickness / 2.0f / RenderScale, color, Color.Transparent, 0, ref ident);
                    // v1 carries the previous transformed point, so each point is transformed only
                    // once.
                    DrawLineInternal(v1, v2, color, thickness);
                    v1 = v2;
                }
            }
        }
        public void DrawConvexPolygon(IList<Vector2> vertices, Color fillColor, Color strokeColor, float strokeThickness, bool isRoundedStroke, ref Matrix transform)
        {
            EnsureVector();
            int length = vertices.Count;
            // vertices must hold at least one point, because the first one is read before any
            // count check.
            Vector2 v1 = Vector2.Transform(vertices[0] * RenderScale, transform);
            // The fill is a triangle fan from the first vertex, which is valid only for convex
            // shapes. Five vertices give three triangles.
            if (fillColor.A > 0 && length > 2)
            {
                Vector2 v2 = Vector2.Transform(vertices[1] * RenderScale, transform);
                for (int i = 2; i < length; ++i)
                {
                    Vector2 v3 = Vector2.Transform(vertices[i] * RenderScale, transform);
                    DrawTriangleInternal(v1, v2, v3, fillColor);
                    v2 = v3;
                }
            }
            if (strokeColor.A > 0 && length > 0)
            {
                Vector2 v2 = v1;

                // Rounded strokes put a filled circle at each vertex. DrawCircle applies
                // RenderScale and transform itself, so the raw vertex is passed.
                if (isRoundedStroke)
                {
                    DrawCircle(vertices[0], strokeThickness / 2.0f, strokeColor, Color.Transparent, 0, ref transform);
                    for (int i = 1; i < length; ++i)
                    {
                        DrawCircle(vertices[i], strokeThickness / 2.0f, strokeColor, Color.Transparent, 0, ref transform);
                        Vector2 v3 = Vector2.Transform(vertices[i] * RenderScale, transform);
                        DrawLineInternal(v2, v3, strokeColor, strokeThickness);
                        v2 = v3;
                    }
                }
                else {
                    for (int i = 1; i < length; ++i)
                    {
                        Vector2 v3 = Vector2.Transform(vertices[i] * RenderScale, transform);
                        DrawLineInternal(v2, v3, strokeColor, strokeThickness);
                        v2 = v3;
                    }
                }
                // This last segment closes the outline from the final vertex back to the first.
                DrawLineInternal(v2, v1, strokeColor, strokeThickness);
            }
        }
        public void DrawCircle(Vector2 center, float radius, Color fillColor, Color strokeColor, float strokeThickness, ref Matrix transform)
        {
            EnsureVector();
            Matrix ident = Matrix.Identity;
            // The radius is transformed as a direction, ignoring translation, to estimate the
            // circle's on-screen size.
            Vector2 scale = Vector2.TransformNormal(new Vector2(radius, 0), transform);
            // The segment count grows with size, with a floor of 16. A radius of 100 under
            // identity gives 40 segments, and a radius of 10 gives the minimum of 16.
            int max = Math.Max(16, (int)(scale.Length() / 2.5f));
            double interval = Math.PI * 2 / max;
            // v1 is the point at angle zero. It anchors the fill fan and starts the stroke.
            Vector2 v1 = Vector2.Transform((center + radius * new Vector2(1, 0)) * RenderScale, transform);
            if (fillColor.A > 0.0f && radius > 0)
            {
                double theta = interval;
                Vector2 v2 = Vector2.Transform((center + radius * new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta))) * RenderScale, transform);
                theta += interval;
                // The fan uses the points at angles 1 to max-1, giving max-2 triangles that all
                // meet at v1.
                for (int i = 2; i < max; ++i)
                {
                    Vector2 v3 = Vector2.Transform((center + radius * new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta))) * RenderScale, transform);
                    DrawTriangleInternal(v1, v2, v3, fillColor);
                    theta += interval;
                    v2 = v3;
                }
            }
            // Both the stroke and the fill require a positive radius. A transparent stroke colour
            // skips this branch, and that is what the caps drawn below rely on.
            if (strokeColor.A > 0.0f && radius > 0)
            {
                Vector2 v2 = v1;
                double theta = interval;
                // Round caps are filled circles at each stroke point, already transformed, so
                // identity is passed with RenderScale divided out. Stroke thickness 0 stops the recursion.
                DrawCircle(v1 / RenderScale, strokeThickness / 2.0f / RenderScale, strokeColor, Color.Transparent, 0, ref ident);
                for (int i = 1; i < max; ++i)
                {
                    Vector2 v3 = Vector2.Transform((center + radius * new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta))) * RenderScale, transform);
                    DrawCircle(v3 / RenderScale, strokeThickness / 2.0f / RenderScale, strokeColor, Color.Transparent, 0, ref ident);
                    DrawLineInternal(v2, v3, strokeColor, strokeThickness);
                    theta += interval;
                    v2 = v3;
                }
                // This last segment joins the final point back to the starting point at angle
                // zero.
                DrawLineInternal(v2, v1, strokeColor, strokeThickness);
            }
            
        }

        public VerticalAlignment GameplayVerticalAlignment { get; set; }
        public Vector2 ClipOrigin
        {
            get { return _clipOrigin; }
            // The new origin is applied only at the next OnClientSizeChanged, which rebuilds
            // ViewportMatrix and the viewport clip.
            set { _clipOrigin = value; }
        }
    }
}
