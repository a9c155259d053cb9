/*
 * A circle sprite made of a stroke ring texture with a fill circle child, both scaled from a
 * single radius, plus an optional text label. Setting Radius or StrokeThickness calls UpdateSize
 * to rescale the two layers, and the colour setters pass values on to child sprites once those
 * exist. ApplyVelocity moves the circle and bounces it inside a rectangle. Explode takes the
 * circle out of its parent and adds smaller particle circles that fly outward, fade, shrink and
 * then remove themselves.
 */
namespace Taptitude.Sprites {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using MiveNix.Animation;
    using MiveNix.Graphics;
    using MiveNix.Util;

    public class TaptitudeCircleSprite : Sprite {
        private Color _dropShadowColor;
        private readonly float _baseRadius;
        private readonly ContentManager _content;
        private readonly FrameSprite _fillSprite;
        private readonly SpriteFont _font;
        private readonly FrameSprite _strokeSprite;
        private float _radius;
        private Color _strokeColor;
        private float _strokeThickness;
        private Color _textColor;
        private TextSprite _textSprite;
        private Vector2 _textScale = Vector2.One;

        public TaptitudeCircleSprite(ContentManager contentManager) {
            _content = contentManager;
            HitTestSkipChildren = true;

            var frame = new Frame(contentManager.Load<Texture2D>("Images\\circle"));
            var backgroundFrame = new Frame(contentManager.Load<Texture2D>("Images\\stroke"));
            _font = contentManager.Load<SpriteFont>("Fonts\\TaptitudeZoomUI");

            // Half the stroke texture's width is the radius drawn at scale 1, so a 128-pixel
            // texture gives a base radius of 64.
            _baseRadius = (backgroundFrame.Texture.Width/2.0f);

            // These setters run before the child sprites are assigned, so their null checks skip
            // forwarding; the next lines copy the stored colours into the children.
            StrokeColor = Theme.CircleStrokeColor;
            Color = Theme.CircleColor;
            TextColor = Theme.CircleStrokeColor;

            _strokeSprite = new FrameSprite(backgroundFrame) {Color = StrokeColor};
            _fillSprite = new FrameSprite(frame) {Color = Color};
            _strokeSprite.Children.Add(_fillSprite);
            Children.Add(_strokeSprite);

            VelocityFlipDampener = 0.5f;
            // With radius and thickness both 0, the stroke scale is 0 and the fill scale stays 0
            // because 0 < 0 is false.
            UpdateSize();
        }

        /// <summary>
        /// Each call moves by Velocity once. On any axis where the circle crosses an edge, that
        /// velocity component is flipped and the position is clamped so the circle lies inside. If
        /// the bounds are narrower than the diameter, the clamp yields the minimum edge plus
        /// Radius.
        /// </summary>
        public void ApplyVelocity(BoundingRect bounds) {
            Position += Velocity;

            var xbounce = false;
            var ybounce = false;
            if (Position.X - Radius < bounds.Min.X || Position.X + Radius > bounds.Max.X) {
                xbounce = true;
            }
            if (Position.Y - Radius < bounds.Min.Y || Position.Y + Radius > bounds.Max.Y) {
                ybounce = true;
            }

            Velocity = new Vector2(Velocity.X*(xbounce ? -1 : 1), Velocity.Y*(ybounce ? -1 : 1));
            Position = new Vector2(
                Math.Max(bounds.Min.X + Radius, Math.Min(bounds.Max.X - Radius, Position.X)),
                Math.Max(bounds.Min.Y + Radius, Math.Min(bounds.Max.Y - Radius, Position.Y))
                );

            // Every call applies 0.9 friction, and a bounce multiplies in VelocityFlipDampener as
            // well. For example, (10,0) hitting the right edge with dampener 0.5 becomes (-10,0)
            // and then (-4.5,0).
            Velocity = Velocity*(0.9f*(xbounce || ybounce ? VelocityFlipDampener : 1.0f));
        }

        public float VelocityFlipDampener { get; set; }

        public void Explode(ClockManager cm, int numParticles, float startOffset, float duration, float radius) {
            if (startOffset > 0) {
                // Four arguments cannot match this five-parameter overload, so the call goes to
                // the overload below with duration and radius.
                new Timer(cm, startOffset, true, (s, e) => Explode(cm, numParticles, duration, radius));
            } else {
                Explode(cm, numParticles, duration, radius);
            }
        }

        public void Explode(ClockManager cm, int numParticles, float duration = 1.0f, float radius = 100f) {
            Sprite parent = Parent;
            // A circle with no parent does nothing, because the particles must be inserted into
            // that parent.
            if (parent == null) return;
            parent.Children.Remove(this);

            for (int i = 0; i < numParticles; i++) {
                // Each particle swaps the fill and stroke colours, halves the thickness and
                // radius, and starts at this circle's centre.
                var particle = new TaptitudeCircleSprite(_content) {
                    StrokeColor = Color, 
                    Color = StrokeColor, 
                    StrokeThickness = StrokeThickness/2,
                    Radius = Radius/2, 
                    Position = Position
                };

                // The particle goes in at a random index among the parent's children, which varies
                // its drawing order relative to its siblings.
                parent.Children.Insert(
                    (parent.Children.Count > 0) ? MathUtil.RandomInt(0, parent.Children.Count) : 0,
                    particle
                );

                // The angle is 2π·i/n plus a random offset between 0 and π/n. With n = 4 the base
                // angles are 0°, 90°, 180° and 270°, each shifted by up to 45°.
                var dir = Vector2.Transform(Vector2.UnitX, Matrix.CreateRotationZ(MathUtil.RandomFloat(0, (float) Math.PI/numParticles) + MathHelper.TwoPi*i/numParticles));
                var to = particle.Position + dir*radius;
                var from = particle.Position;
                var origRadius = particle.Radius;
                var origcolor = particle.Color;
                var animation = new Vector2FromToAnimation(cm) {
                    From = from, To = to, Duration = duration, ProgressTransform = ProgressTransforms.Decelerate(3.0f),
                    Apply = v => {
                        particle.Position = v;
                        // The fraction of distance left falls from 1 to 0. Multiplying by
                        // Vector2.One makes the length that fraction times √2. At halfway,
                        // amtLength ≈ 0.707, so colours scale by 0.5 and the radius by 0.707. At
                        // the start they scale by 2 and 1.414.
                        var amt = Vector2.One*((to - v).Length()/(to - from).Length());
                        var amtLength = amt.Length();
                        particle.StrokeColor = origcolor*amtLength*amtLength;
                        particle.Color = origcolor*amtLength*amtLength;
                        particle.Radius = origRadius*amtLength;
                    }
                };
                // On completion each particle removes itself from whatever parent it has at that
                // moment.
                animation.Complete += (s, e) => ((Sprite) particle.Parent).Children.Remove(particle);
                animation.Start();
            }
        }

        public override void SetDestinationRect(BoundingRect dest) {
            // The circle is centred in the rectangle and its radius is half the shorter side, so a
            // 100×60 rectangle gives a radius of 30.
            Position = (dest.Max + dest.Min)/2.0f;
            Radius = Math.Min(dest.Width/2, dest.Height/2);
        }

        public override BoundingRect GetCoreBoundingRect() {
            // The bounds are relative to Position and symmetric about the centre.
            return new BoundingRect(new Vector2(-Radius, -Radius), new Vector2(Radius, Radius));
        }

        protected void UpdateSize() {
            _strokeSprite.Scale = new Vector2(_radius/_baseRadius, _radius/_baseRadius);
            var fillscale = 0.0f;
            // The fill scale is (R − t)/R, so radius 50 with thickness 10 gives 0.8. A thickness
            // at or above the radius hides the fill and also avoids dividing by a zero radius.
            if (_strokeThickness < _radius) {
                fillscale = (_radius - _strokeThickness)/_radius;
            }
            _fillSprite.Scale = new Vector2(fillscale, fillscale);
        }

        public override Color Color {
            get { return base.Color; }
            set {
                base.Color = value;
                // _fillSprite is still null when the constructor first sets Color.
                if (_fillSprite != null) {
                    _fillSprite.Color = value;
                }
            }
        }

        public float Radius {
            get { return _radius; }
            set {
                _radius = value;
                UpdateSize();
            }
        }

        public Color StrokeColor {
            get { return _strokeColor; }
            set {
                _strokeColor = value;
                if (_strokeSprite != null) {
                    _strokeSprite.Color = value;
                }
            }
        }

        public float StrokeThickness {
            get { return _strokeThickness; }
            set {
                _strokeThickness = value;
                UpdateSize();
            }
        }

        public string Text {
            get {
                // Returns null until text has been set once.
                return (_textSprite == null) ? null : _textSprite.Text;
            }
            set {
                if (_textSprite == null) {
                    // The label is created lazily on the first Text assignment, using the current
                    // TextColor and TextScale, with a drop-shadow offset of three times the scale.
                    _textSprite = new TextSprite(_font) {
                        Color = TextColor,
                        Scale = TextScale,
                        DropShadow = TextScale*3,
                    };
                    Children.Add(_textSprite);
                }
                _textSprite.Text = value;
            }
        }

        public Color DropShadowColor {
            get { return _dropShadowColor; }
            set {
                _dropShadowColor = value;
                if (_textSprite != null) {
                    _textSprite.DropShadowColor = value;
                }
            }
        }

        public Color TextColor {
            get { return _textColor; }
            set {
                _textColor = value;
                if (_textSprite != null) {
                    _textSprite.Color = value;
                }
            }
        }

        public Vector2 TextScale {
            get { return _textScale; }
            set {
                _textScale = value;
                if (_textSprite != null) {
                    _textSprite.Scale = value;
                }
            }
        }

        public Vector2 Velocity { get; set; }

        /// <summary>
        /// Explode uses this same manager to build the particle circles.
        /// </summary>
        public ContentManager Content {
            get { return _content; }
        }
    }
}
