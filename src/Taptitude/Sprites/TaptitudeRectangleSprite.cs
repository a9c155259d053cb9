/*
 * Draws a rectangle with a separate border and fill, each a stretched texture, and adds an
 * optional text label, bouncing motion and an explode effect. Setting Width, Height or
 * StrokeThickness reruns UpdateSize, which turns those pixel sizes into the two scale factors that
 * DrawCore applies to the border and, nested inside it, the fill. ApplyVelocity moves the sprite
 * within given bounds on each call. Explode replaces the sprite in its parent with smaller copies
 * that fly outward, shrink and fade under animations driven by a ClockManager.
 */
namespace Taptitude.Sprites
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using MiveNix;
    using MiveNix.Animation;
    using MiveNix.Graphics;
    using MiveNix.Input;
    using MiveNix.Util;

    public class TaptitudeRectangleSprite : FrameSprite
    {
        public TaptitudeRectangleSprite(ContentManager contentManager) :
            this(contentManager, contentManager.Load<SpriteFont>("Fonts\\TaptitudeZoomUI"))
        {
        }
        public TaptitudeRectangleSprite(ContentManager contentManager, SpriteFont font)
        {
            _content = contentManager;

            HitTestSkipChildren = true;

            Frame = new Frame(contentManager.Load<Texture2D>("Images\\rectangle"));
            StrokeFrame = new Frame(contentManager.Load<Texture2D>("Images\\rectanglestroke"));
            _font = font;
            // The border scale is measured against the border texture's pixel size, so a Width
            // equal to that size draws the texture unscaled.
            _baseWidth = this.StrokeFrame.Texture.Width;
            _baseHeight = this.StrokeFrame.Texture.Height;

            StrokeColor = Theme.CircleStrokeColor;
            Color = Theme.CircleColor;

            TextColor = Theme.CircleStrokeColor;

            // Width, height and thickness are all still zero here, so both scales come out zero
            // and nothing shows until Width and Height are set.
            UpdateSize();
        }

        public override BoundingRect GetCoreBoundingRect()
        {
            // The box spans half of Width and Height on each side of the origin, for example ±25
            // for a 50-wide tile.
            return new BoundingRect(new Vector2(-Width/2, -Height/2), new Vector2(Width/2, Height/2));
        }

        public void ApplyVelocity(BoundingRect bounds)
        {
            this.Position = this.Position + this.Velocity;
            bool mirrorX = false, mirrorY = false;
            // Edges are tested against bounds inset by the full Width and Height, and the clamp
            // below uses the same inset.
            if (Position.X - Width < bounds.Min.X || Position.X + Width > bounds.Max.X)
            {
                mirrorX = true;
            }
            if (Position.Y - Height < bounds.Min.Y || Position.Y + Height > bounds.Max.Y)
            {
                mirrorY = true;
            }
            this.Velocity = new Vector2(Velocity.X * (mirrorX ? -1 : 1), Velocity.Y * (mirrorY ? -1 : 1));
            this.Position = new Vector2(Math.Max(bounds.Min.X + Width, Math.Min(bounds.Max.X - Width, Position.X)),
                Math.Max(bounds.Min.Y + Height, Math.Min(bounds.Max.Y - Height, Position.Y)));
            // Speed drops by 10% on every call and is halved again on a bounce. For example,
            // velocity (10, 0) hitting a side becomes (-4.5, 0).
            this.Velocity = this.Velocity * 0.9f * ((mirrorX || mirrorY) ? 0.5f : 1);
        }

        public void Explode(ClockManager cm, int numParticles, float startOffset, float duration, float radius)
        {
            // A positive offset defers the whole explosion to a Timer on cm; zero or a negative
            // offset explodes at once.
            if (startOffset > 0)
            {
                new Timer(cm, startOffset, true, (s, e) =>
                {
                    Explode(cm, numParticles, duration, radius);
                });
            }
            else
            {
                Explode(cm, numParticles, duration, radius);
            }
        }
        public void Explode(ClockManager cm, int numParticles, float duration, float radius)
        {
            // A sprite with no parent is left as it is, because the particles can only be inserted
            // into a parent's children.
            Sprite parent = Parent;
            if (parent != null)
            {
                parent.Children.Remove(this);
                for (int i = 0; i < numParticles; i++)
                {
                    // Particles swap fill and stroke colours and take half this sprite's size and
                    // stroke thickness, starting at its position.
                    TaptitudeRectangleSprite child = new TaptitudeRectangleSprite(_content)
                    {
                        StrokeColor = this.Color,
                        Color = this.StrokeColor,
                        StrokeThickness = this.StrokeThickness / 2,
                        Width = this.Width / 2,
                        Height = this.Height / 2,
                        Position = this.Position,
                    };
                    // Add the child at a random place (to break monotony of pattern).
                    parent.Children.Insert(parent.Children.Count > 0 ? MathUtil.RandomInt(0, parent.Children.Count) : 0, child);

                    // Calculate the explosion motion.
                    Vector2 direction = Vector2.Transform(Vector2.UnitX, Matrix.CreateRotationZ(MathUtil.RandomFloat(0f, MathHelper.Pi / numParticles) +
                        MathHelper.TwoPi * i / numParticles));
                    // Each particle gets its own sector: a base angle of 2π·i/n plus random jitter
                    // below π/n. With 4 particles the bases are 0°, 90°, 180° and 270°, each with
                    // up to 45° added, and each particle ends radius units away along its
                    // direction.
                    Vector2 to = child.Position + direction * radius;
                    Vector2 from = child.Position;
                    float origWidth = child.Width;
                    float origHeight = child.Height;
                    // The captured colour is this sprite's stroke colour, which became the
                    // particle's fill.
                    Color origcolor = child.Color;
                    Vector2FromToAnimation motion = new Vector2FromToAnimation(cm)
                    {
                        From = from,
                        To = to,
                        Duration = duration,
                        ProgressTransform = ProgressTransforms.Decelerate(3),
                        Apply = v =>
                        {
                            child.Position = v;

                            // Both components are the part of the path still left, measured
                            // along the path, so a particle flying along an axis gets no 0/0.
                            Vector2 progress = Vector2.One * ((to - v).Length() / (to - from).Length());

                            // Progress holds the ratio in both components, so its length is the
                            // ratio times √2. That gives about 1.41 at the start, 0.71 halfway and
                            // 0 at the end.
                            float value = progress.Length();
                            // Colour is scaled by value squared, so a particle fades faster than
                            // it shrinks, since its size scales linearly.
                            child.StrokeColor = origcolor * value * value;
                            child.Color = origcolor * value * value;
                            child.Width = origWidth * value;
                            child.Height = origHeight * value;
                        },
                    };
                    motion.Complete += (s, e) =>
                        {
                            // Each particle removes itself from the parent that holds it once its
                            // motion finishes.
                            child.Parent.Children.Remove(child);
                        };
                    motion.Start();
                }
            }
        }

        public override void SetDestinationRect(BoundingRect dest)
        {
            this.Position = dest.Min + (dest.Max - dest.Min) / 2;
            this.Width = dest.Width;
            this.Height = dest.Height;
        }

        protected void UpdateSize()
        {
            _strokeScale = new Vector2(_width / _baseWidth, _height / _baseHeight);

            // Calculate the scale that the inner (filled) rectangle must be.
            Vector2 fill = new Vector2(0);
            // When the stroke is as thick as the width or the height, the fill scale stays zero
            // and only the border is drawn.
            if (_strokeThickness < _width && _strokeThickness < _height)
            {
                // For example, Width 50, Height 50 and thickness 4 give a fill scale of (46/50,
                // 46/50) = 0.92 of the border size.
                fill = new Vector2((_width - _strokeThickness) / _width, (_height - _strokeThickness) / _height);
            }
            _fillScale = fill;
        }

        protected override void DrawCore(DrawingContext context, ref Matrix transform)
        {
            // Draw the border
            Matrix childMat = Matrix.CreateScale(new Vector3(_strokeScale.X, _strokeScale.Y, 1)) * transform;
            if (StrokeColor != Color.Transparent)
                context.Draw(ref StrokeFrame, StrokeColor, ref childMat);

            // Draw the inside
            childMat = Matrix.CreateScale(new Vector3(_fillScale.X, _fillScale.Y, 1)) * childMat;
            // The fill matrix is built on top of the already scaled border matrix, so the fill is
            // a fraction of the border. The border is drawn first, so the fill covers its inner
            // part.
            if (Color != Color.Transparent)
                base.DrawCore(context, ref childMat);
        }

        public float Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                UpdateSize();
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
                _height = value;
                UpdateSize();
            }
        }

        public Color StrokeColor
        {
            get;
            set;
        }

        public float StrokeThickness
        {
            get
            {
                return _strokeThickness;
            }
            set
            {
                _strokeThickness = value;
                UpdateSize();
            }
        }

        public string Text
        {
            get
            {
                return _textSprite != null ? _textSprite.Text : null;
            }
            set
            {
                // The label is created on the first Text assignment and takes the current
                // TextColor; until then Text reads as null.
                if (_textSprite == null)
                {
                    _textSprite = new TextSprite(_font);
                    _textSprite.Color = TextColor;
                    Children.Add(_textSprite);
                }
                _textSprite.Text = value;
            }
        }

        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                if (_textSprite != null)
                    _textSprite.Color = value;
            }
        }

        public Vector2 TextScale
        {
            get
            {
                return _textScale;
            }
            set
            {
                // The scale only reaches a label that already exists, so Text must be set before
                // TextScale for the scale to apply.
                _textScale = value;
                if (_textSprite != null)
                {
                    _textSprite.Scale = value;
                }
            }
        }

        public Vector2 Velocity
        {
            get;
            set;
        }

        public ContentManager Content
        {
            get
            {
                return _content;
            }
        }

        private Vector2 _strokeScale;
        private Vector2 _fillScale;
        private Frame StrokeFrame;

        private readonly float _baseWidth;
        private readonly float _baseHeight;

        private readonly ContentManager _content;
        private readonly SpriteFont _font;
        private float _width;
        private float _height;
        private float _strokeThickness;

        private Color _textColor;
        private Vector2 _textScale;
        private TextSprite _textSprite;
    }
}
