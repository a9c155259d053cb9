/*
 * Draws a string in a SpriteFont, placed around the local origin by horizontal and vertical
 * alignment. It can sit over a background frame stretched to the text and above a drop shadow. The
 * measured text size is cached whenever Font or Text is assigned. Alignment turns that size into
 * the pivot used for drawing, bounds and destination placement. DecomposeCharacters splits the
 * text into one sprite per visible character, laid out from this sprite's Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MiveNix.Util;

namespace MiveNix.Graphics
{
    /// <summary>
    /// テキストスプライト。
    /// </summary>
    public class TextSprite : Sprite
    {
        private SpriteFont _font;
        /// <summary>
        /// Holds the SpriteFont.MeasureString size of the current text, or zero while Font or Text
        /// is null; InvalidateMeasure refreshes it on every assignment.
        /// </summary>
        private Vector2 _measureSize;
        private string _text;

        /// <summary>書体リソース。</summary>
        public SpriteFont Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
                InvalidateMeasure();
            }
        }

        /// <summary>テキスト。</summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                InvalidateMeasure();
            }
        }

        /// <summary>横方向のアライメント</summary>
        public TextHorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>縦方向のアライメント</summary>
        public TextVerticalAlignment VerticalAlignment { get; set; }

        /// <summary>テキストの背景図形。</summary>
        public Frame Background { get; set; }

        public TextSprite(SpriteFont font)
        {
            this.Font = font;
            // Text is still null here, so MeasureSize starts at zero.
            this.DropShadowColor = Color.Black;
        }

        private void InvalidateMeasure()
        {
            if (_font != null && _text != null)
            {
                _measureSize = _font.MeasureString(_text);
            }
            else
            {
                _measureSize = Vector2.Zero;
            }
        }

        #region 描画

        /// <summary>
        /// 描画処理。
        /// </summary>
        /// <param name="context">描画コンテキスト</param>
        /// <param name="transform">変形行列</param>
        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            // Without a font, or with empty text, nothing is drawn, background and shadow
            // included.
            if (_font == null || string.IsNullOrEmpty(_text))
            {
                return;
            }

            Vector2 centerPoint = this.ComputeCenterPoint();

            Frame background = this.Background;
            if (background.Texture != null)
            {
                // Stretches the background's source rect over the measured text. For example,
                // 100x20 text over a 50x10 source scales by 2. The frame's centre point is placed
                // so the background covers the text wherever the alignment pivot puts it.
                Vector2 backgroundScale = this.MeasureSize / new Vector2(background.SourceRect.Width, background.SourceRect.Height);
                Matrix backgroundTransform = Matrix.CreateScale(new Vector3(backgroundScale.X, backgroundScale.Y, 1)) * Matrix.CreateTranslation(background.CenterPoint.X * backgroundScale.X - centerPoint.X, background.CenterPoint.Y * backgroundScale.Y - centerPoint.Y, 0) * transform;
                // Drawn in white, so the sprite's Color never tints the background.
                context.Draw(ref background, Color.White, ref backgroundTransform);
            }

            if (this.DropShadow != Vector2.Zero)
            {
                // The offset is applied before the sprite transform, so it scales and rotates with
                // the sprite. The shadow is drawn first so the text covers it.
                Matrix shadowTransform = Matrix.CreateTranslation(this.DropShadow.X, this.DropShadow.Y, 0) * transform;
                context.DrawText(_font, _text, centerPoint, this.DropShadowColor, ref shadowTransform);
            }
            context.DrawText(_font, _text, centerPoint, this.Color, ref transform);
        }

        /// <summary>
        /// Gives the pivot inside the measured text box: 0, half or the full size on each axis by
        /// alignment. For example, 100x20 text with Center and Bottom gives (50,20); Left and Top
        /// give 0.
        /// </summary>
        private Vector2 ComputeCenterPoint()
        {
            Vector2 centerPoint = Vector2.Zero;
            if (this.HorizontalAlignment == TextHorizontalAlignment.Center)
            {
                centerPoint.X = MeasureSize.X / 2;
            }
            else if (this.HorizontalAlignment == TextHorizontalAlignment.Right)
            {
                centerPoint.X = MeasureSize.X;
            }
            if (this.VerticalAlignment == TextVerticalAlignment.Center)
            {
                centerPoint.Y = MeasureSize.Y / 2;
            }
            else if (this.VerticalAlignment == TextVerticalAlignment.Bottom)
            {
                centerPoint.Y = MeasureSize.Y;
            }
            return centerPoint;
        }

        /// <summary>
        /// Uses the same mapping as ComputeCenterPoint; DecomposeCharacters calls this one.
        /// </summary>
        private Vector2 GetCenterPoint()
        {
            Vector2 centerPoint = Vector2.Zero;
            if (this.HorizontalAlignment == TextHorizontalAlignment.Center)
            {
                centerPoint.X = MeasureSize.X / 2;
            }
            else if (this.HorizontalAlignment == TextHorizontalAlignment.Right)
            {
                centerPoint.X = MeasureSize.X;
            }
            if (this.VerticalAlignment == TextVerticalAlignment.Center)
            {
                centerPoint.Y = MeasureSize.Y / 2;
            }
            else if (this.VerticalAlignment == TextVerticalAlignment.Bottom)
            {
                centerPoint.Y = MeasureSize.Y;
            }
            return centerPoint;
        }

        /// <summary>
        /// Walks Text character by character from this sprite's Position, shifted by the alignment
        /// pivot. A newline returns X to Position.X and moves Y down by LineSpacing, and a space
        /// only advances X. Any other character yields a centre-aligned TextSprite with this font
        /// and Color, placed at the middle of its own measured box. Each character is measured
        /// alone, and the sprites are produced lazily as the sequence is enumerated.
        /// </summary>
        public IEnumerable<TextSprite> DecomposeCharacters()
        {
            var centerPoint = this.GetCenterPoint();
            var nextPosition = this.Position;
            foreach (char singleChar in this.Text)
            {
                if (singleChar == '\n')
                {
                    nextPosition.X = this.Position.X;
                    nextPosition.Y += this.Font.LineSpacing;
                }
                else
                {
                    var text = "" + singleChar;
                    var measureSize = this.Font.MeasureString(text);
                    if (singleChar != ' ')
                    {
                        yield return new TextSprite(this.Font)
                        {
                            Position = nextPosition - centerPoint + measureSize / 2.0f,
                            HorizontalAlignment = TextHorizontalAlignment.Center,
                            VerticalAlignment = TextVerticalAlignment.Center,
                            Color = this.Color,
                            Text = text
                        };
                    }
                    // Advances by the character's own measured width. For example, a 10-wide
                    // letter followed by a 6-wide space puts the next character 16 units right.
                    nextPosition.X += measureSize.X;
                }
            }
        }

        #endregion

        #region 境界矩形計算

        /// <summary>
        /// 境界矩形を取得。
        /// </summary>
        /// <returns>境界矩形</returns>
        public override BoundingRect GetCoreBoundingRect()
        {
            Vector2 adjust = this.ComputeCenterPoint();
            // In the 100x20 Center/Bottom example this gives (-50,-20) to (50,0), so the pivot
            // sits at the local origin.
            return new BoundingRect(-adjust, -adjust + _measureSize);
        }

        public Vector2 MeasureSize
        {
            get
            {
                return _measureSize;
            }
        }

        public override void SetDestinationRect(BoundingRect dest)
        {
            BoundingRect bounds = this.GetCoreBoundingRect();
            // Moves the text so the top-left of its box lands on dest.Min; the text is not resized
            // to dest.
            this.Position = dest.Min - bounds.Min;
            this.Rotation = 0;
        }

        #endregion

        /// <summary>ドロップシャドウのオフセット値</summary>
        public Vector2 DropShadow { get; set; }

        /// <summary>ドロップシャドウの色。</summary>
        public Color DropShadowColor { get; set; }

    }
}
