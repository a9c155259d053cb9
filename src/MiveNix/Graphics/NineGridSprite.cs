/*
 * Draws a texture as a nine-slice panel stretched to Width by Height. The corners keep their pixel
 * size unless the panel is narrower than its borders, the edges stretch along one axis and the
 * centre stretches along both. Thickness gives the border widths in texture pixels. DrawCore works
 * out a source rectangle and destination box for each of the nine pieces. ComputeFinalTransform
 * turns each pair into a scale-and-translate matrix cached in _transforms, rebuilt only after
 * size, scale, thickness or render scale change.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    public class NineGridSprite : Sprite
    {
        /// <summary>
        /// Cleared when Width, Height, Scale, Thickness or render scale actually changes. While true, the per-piece matrices in
        /// _transforms are reused and not rebuilt.
        /// </summary>
        private bool _transormsValid;
        private float _width;
        private float _height;
        /// <summary>
        /// Holds one cached local matrix per piece, indexed in reading order: 0-2 top row, 3-5
        /// middle row, 6-8 bottom row.
        /// </summary>
        private Matrix[] _transforms = new Matrix[9];
        /// <summary>
        /// Holds the values seen at the last draw; any difference from them clears _transormsValid
        /// in DrawCore.
        /// </summary>
        private Vector2 _cachedScale;
        private Vector4 _cachedThickness;
        private float _cachedRenderScale;

        public Texture2D Texture { get; set; }
        public Thickness Thickness { get; set; }
        
        public float Width
        {
            get
            {
                return _width;
            }

            set
            {
                // Compares before assigning, so bounds and cached matrices are invalidated only on
                // a real change; setting the same width again keeps the cache.
                var width = _width != value;
                _width = value;
                if (width) 
                {
                    InvalidateBoundingRectangle();
                    _transormsValid = false;
                }
            }
        }

        public float Height
        {
            get
            {
                return _height;
            }

            set
            {
                var height = _height != value;
                _height = value;
                if (height)
                {
                    InvalidateBoundingRectangle();
                    _transormsValid = false;
                }
            }
        }

        public NineGridSprite(Texture2D texture, Thickness thickness)
        {
            this.Texture = texture;
            this.Thickness = thickness;
            // Starts at the texture's pixel size, so with Scale and RenderScale of 1 every piece
            // draws at scale 1.
            this.Width = texture.Width;
            this.Height = texture.Height;
        }

        #region 描画

        /// <summary>
        /// 描画処理。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="transform">変形行列</param>
        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            // A zero or negative size draws nothing and leaves the cache flag as it was.
            if (this.Width <= 0 || this.Height <= 0)
            {
                return;
            }

            var thickness = this.Thickness;
            var texture = this.Texture;
            // Packs the thickness into a Vector4 so it can be compared with the cached value in
            // one test.
            var thicknessKey = new Vector4(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
            if (this.Scale != _cachedScale || context.RenderScale != _cachedRenderScale || thicknessKey != _cachedThickness)
            {
                _transormsValid = false;
                _cachedScale = this.Scale;
                _cachedRenderScale = context.RenderScale;
                _cachedThickness = thicknessKey;
            }
            var frame = new Frame(texture);
            frame.CenterPoint = Vector2.Zero;
            // Source rectangles use the thickness truncated to whole pixels, so 10.7 becomes 10,
            // while destination boxes use the float values.
            int right = texture.Width - (int)thickness.Right;
            int bottom = texture.Height - (int)thickness.Bottom;
            int centerWidth = texture.Width - (int)thickness.Left - (int)thickness.Right;
            int centerHeight = texture.Height - (int)thickness.Top - (int)thickness.Bottom;
            bool isLeftRightDivided = true;
            bool isTopBottomDivided = true;
            Matrix finalTransform;
            var thicknessLeft = thickness.Left * context.RenderScale;
            var thicknessTop = thickness.Top * context.RenderScale;
            // Divided by Scale, as in GetCoreBoundingRect, so the laid-out area matches the
            // sprite's bounds.
            Vector2 size = new Vector2(Width, Height) / this.Scale;
            // thicknessRight and thicknessBottom are positions of the inner border lines, not
            // widths. For example, a 30x30 texture with borders of 10, RenderScale 1, Scale 1 and
            // size 100x50 gives left 10, top 10, right 90 and bottom 40.
            var thicknessRight = size.X - thickness.Right * context.RenderScale;
            var thicknessBottom = size.Y - thickness.Bottom * context.RenderScale;
            // When the panel is narrower than both borders together, left and right meet in the
            // middle. The top and bottom strips are then skipped and the centre gets zero width.
            // For example, width 15 with borders of 10 puts both lines at 7.5, so the corners draw
            // at 0.75 of their width.
            if (size.X < (thickness.Left + thickness.Right) * context.RenderScale)
            {
                thicknessRight =  thicknessLeft = size.X / 2.0f;
                isLeftRightDivided = false;
            }
            // Collapses vertically in the same way; here the whole middle row, centre included, is
            // skipped.
            if (size.Y < (thickness.Top + thickness.Bottom) * context.RenderScale)
            {
                thicknessBottom = thicknessTop = size.Y / 2.0f;
                isTopBottomDivided = false;
            }

            Rectangle sourceRect;
            BoundingRect dest;
            
            // 左上の部分。
            if (thickness.Top > 0 && thickness.Left > 0)
            {
                sourceRect = new Rectangle(0, 0, (int)thickness.Left, (int)thickness.Top);
                dest = new BoundingRect(
                    new Vector2(0, 0),
                    new Vector2(thicknessLeft, thicknessTop));

                // For whole-pixel borders the corner scale is always 1, because both the box and
                // the source are multiplied by the render scale; 10x10 onto 10x10 gives 1.
                this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[0], out finalTransform);

                frame.SourceRect = sourceRect;
                context.Draw(ref frame, this.Color, ref finalTransform);
            }

            // 上の部分。
            if (isLeftRightDivided)
            {
                sourceRect = new Rectangle((int)thickness.Left, 0, centerWidth, (int)thickness.Top);
                dest = new BoundingRect(
                    new Vector2(thicknessLeft, 0),
                    new Vector2(thicknessRight, thicknessTop));

                // In the 100x50 example the top strip maps a source 10 wide onto 80 units, giving
                // scale 8 by 1, translated to (10,0).
                this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[1], out finalTransform);

                frame.SourceRect = sourceRect;
                context.Draw(ref frame, this.Color, ref finalTransform);
            }

            // 右上の部分。
            if (thickness.Top > 0 && thickness.Right > 0)
            {
                sourceRect = new Rectangle(right, 0, (int)thickness.Right, (int)thickness.Top);
                dest = new BoundingRect(
                new Vector2(thicknessRight, 0),
                new Vector2(size.X, thicknessTop));

                this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[2], out finalTransform);

                frame.SourceRect = sourceRect;
                context.Draw(ref frame, this.Color, ref finalTransform);
            }

            if (isTopBottomDivided)
            {
                // 左の部分
                if (thickness.Left > 0)
                {
                    sourceRect = new Rectangle(0, (int)thickness.Top, (int)thickness.Left, centerHeight);
                    dest = new BoundingRect(
                        new Vector2(0, thicknessTop),
                        new Vector2(thicknessLeft, thicknessBottom));
                    this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[3], out finalTransform);

                    frame.SourceRect = sourceRect;
                    context.Draw(ref frame, this.Color, ref finalTransform);
                }

                // 真ん中の部分
                sourceRect = new Rectangle((int)thickness.Left, (int)thickness.Top, centerWidth, centerHeight);
                dest = new BoundingRect(
                    new Vector2(thicknessLeft, thicknessTop),
                    new Vector2(thicknessRight, thicknessBottom));
                // The centre stretches both ways: a 10x10 source onto an 80x30 box gives scale 8
                // by 3.
                this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[4], out finalTransform);

                frame.SourceRect = sourceRect;
                context.Draw(ref frame, this.Color, ref finalTransform);

                // 右の部分
                if (thickness.Right > 0)
                {
                    sourceRect = new Rectangle(right, (int)thickness.Top, (int)thickness.Right, centerHeight);
                    dest = new BoundingRect(
                        new Vector2(thicknessRight, thicknessTop),
                        new Vector2(size.X, thicknessBottom));
                    this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[5], out finalTransform);

                    frame.SourceRect = sourceRect;
                    context.Draw(ref frame, this.Color, ref finalTransform);
                }

            }

            // 左下の部分
            if (thickness.Bottom > 0 && thickness.Left > 0)
            {
                sourceRect = new Rectangle(0, bottom, (int)thickness.Left, (int)thickness.Bottom);
                dest = new BoundingRect(
                    new Vector2(0, thicknessBottom),
                    new Vector2(thicknessLeft, size.Y));

                this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[6], out finalTransform);

                frame.SourceRect = sourceRect;
                context.Draw(ref frame, this.Color, ref finalTransform);
            }

            // 下の部分
            if (isLeftRightDivided)
            {
                sourceRect = new Rectangle((int)thickness.Left, bottom, centerWidth, (int)thickness.Bottom);
                dest = new BoundingRect(
                    new Vector2(thicknessLeft, thicknessBottom),
                    new Vector2(thicknessRight, size.Y));

                this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[7], out finalTransform);

                frame.SourceRect = sourceRect;
                context.Draw(ref frame, this.Color, ref finalTransform);
            }

            // 右下の部分
            if (thickness.Bottom > 0 && thickness.Right > 0)
            {
                sourceRect = new Rectangle(right, bottom, (int)thickness.Right, (int)thickness.Bottom);
                dest = new BoundingRect(
                    new Vector2(thicknessRight, thicknessBottom),
                    size);

                this.ComputeFinalTransform(context.RenderScale, ref sourceRect, ref dest, ref transform, ref _transforms[8], out finalTransform);
                frame.SourceRect = sourceRect;
                context.Draw(ref frame, this.Color, ref finalTransform);

            }

            // Set only after every piece drawn this time has refreshed its slot, so later draws
            // reuse the slots until something changes.
            _transormsValid = true;
        }

        /// <summary>
        /// While the cache is invalid, builds the local matrix as a scale of dest size over source
        /// size times renderScale, then a translation to dest.Min. Otherwise it reuses the stored
        /// slot. Either way the result is multiplied by the global transform on every call, so
        /// moving or rotating the sprite needs no rebuild.
        /// </summary>
        private void ComputeFinalTransform(float renderScale, ref Rectangle sourceRect, ref BoundingRect destRect, ref Matrix global, ref Matrix local, out Matrix finalTransform)
        {
            if (!_transormsValid)
            {
                Matrix translation;
                Matrix.CreateTranslation(destRect.Min.X, destRect.Min.Y, 0, out translation);

                Matrix scale;
                Matrix.CreateScale(destRect.Width / (sourceRect.Width * renderScale), destRect.Height / (sourceRect.Height * renderScale), 1, out scale);
                Matrix.Multiply(ref scale, ref translation, out local);
            }

            Matrix.Multiply(ref local, ref global, out finalTransform);
        }

        #endregion

        #region 境界矩形計算

        /// <summary>
        /// 境界矩形を取得。
        /// </summary>
        /// <returns>境界矩形</returns>
        public override BoundingRect GetCoreBoundingRect()
        {
            // The origin sits at the top-left corner, unlike the centred rectangle and circle
            // sprites.
            return new BoundingRect(Vector2.Zero, new Vector2(this.Width / this.Scale.X, this.Height / this.Scale.Y));
        }

        public override void SetDestinationRect(BoundingRect dest)
        {
            // dest.Min becomes Position because the panel extends right and down from its origin.
            // Rotation is cleared so the panel matches the axis-aligned dest.
            this.Position = dest.Min;
            this.Width = dest.Size.X;
            this.Height = dest.Size.Y;
            this.Rotation = 0;
        }

        #endregion
    }
}
