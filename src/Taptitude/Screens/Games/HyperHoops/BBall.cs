/*
 * Projects a basketball moving in 3D game space onto the 2D screen and keeps a ground shadow in
 * step with it. The constructor builds the textured ball sprite, gives it a circle outline as a
 * child, and attaches the ball and the shadow to their two layers. Update is called with each new
 * 3D position and places and scales both sprites by depth around a fixed vanishing point. Mode
 * recolours the outline, and for Mini it shrinks both sprites on the next Update.
 */
namespace Taptitude.Screens.Games.HyperHoops
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Taptitude.Sprites;
    using MiveNix.Graphics;
    using MiveNix.Screens;
    using System;

    public class BBall
    {
        private const float ZScaleFactor = 0.0016666667f;

        public BBall(ContentManager content, GraphicsDevice device, ScreenLayer ballLayer, ScreenLayer shadowLayer)
        {
            Ball = new SphereSprite(device, content.Load<Texture2D>("Images\\HyperHoops\\bball"), 50)
            {
                Tag = this,
                Color = Microsoft.Xna.Framework.Color.White,
            };
            BallStroke = new TaptitudeCircleSprite(content)
            {
                Radius = 50,
                Color = Microsoft.Xna.Framework.Color.Transparent,
                StrokeColor = Microsoft.Xna.Framework.Color.Transparent,
            };
            Ball.Children.Add(BallStroke);
            _shadow = new FrameSprite(new Frame(content.Load<Texture2D>("Images\\HyperHoops\\shadow")));

            _ballLayer = ballLayer;
            _shadowLayer = shadowLayer;

            // The sprites are attached at once, so a new ball is on screen at its default position
            // before its first Update.
            Add();
        }
        
        public BBallMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
                switch (_mode)
                {
                    case BBallMode.Normal:
                        BallStroke.StrokeColor = Microsoft.Xna.Framework.Color.Transparent;
                        break;
                    case BBallMode.OnFire:
                        BallStroke.StrokeColor = Microsoft.Xna.Framework.Color.Red * 0.5f;
                        break;
                    case BBallMode.Money:
                        BallStroke.StrokeColor = Microsoft.Xna.Framework.Color.Green * 0.5f;
                        break;
                    case BBallMode.Mini:
                        BallStroke.StrokeColor = Microsoft.Xna.Framework.Color.Blue * 0.5f;
                        break;
                }
            }
        }

        public bool EnteringBasket { get; set; }
        public bool EnteringBasket2 { get; set; }
        public bool Scored { get; set; }
        public bool HitRim { get; set; }
        public bool Cleared { get; set; }
        public int ConsecutivePoints { get; set; }

        public void Update(Vector3 position)
        {
            Position = position;
            Ball.Position = Convert3DTo2DPosition(position);
            // The shadow sits on a floor line at y 830 that rises with depth by tan(π/32) ≈ 0.098
            // per unit of z. At z 600 it lies at about 771 before projection.
            Vector3 shadowPos = new Vector3(position.X, 830 - (float)Math.Tan(Math.PI / 32) * position.Z, position.Z);
            _shadow.Position = Convert3DTo2DPosition(shadowPos);

            // The shadow keeps the ball's z, so both share one depth scale; Mini then multiplies
            // it by 0.75.
            _shadow.Scale = Ball.Scale = new Vector2(GetScaleFromZ(position.Z)) * ModeScale;
            // Shadow opacity falls as the ball rises above y 800. At y 800 the factor is 1, and at
            // y 200 it is 1/(1+1) = 0.5.
            _shadow.Color = Microsoft.Xna.Framework.Color.White * GetScaleFromZ(800 - position.Y);
        }

        private Vector2 Convert3DTo2DPosition(Vector3 position)
        {
            Vector2 ball2DPos = new Vector2(position.X, position.Y);
            float scale = GetScaleFromZ(position.Z);
            Vector2 center = new Vector2(240, 440);
            // Points are pulled toward the fixed centre (240, 440) by the depth scale. For
            // example, x 340 at z 600 has scale 0.5 and lands at 240 + 100 × 0.5 = 290.
            return (ball2DPos - center) * scale + center;
        }

        private float GetScaleFromZ(float z)
        {
            // The scale is 1 at z 0 and halves at z 600, since 0.0016666667 × 600 = 1.
            return 1 / (1 + ZScaleFactor * z);
        }

        public float ModeScale 
        {
            get { return (Mode != BBallMode.Mini) ? 1 : 0.75f; }
        }

        public void Add()
        {
            _ballLayer.SpriteManager.Root.Children.Add(Ball);
            _shadowLayer.SpriteManager.Root.Children.Add(_shadow);
        }

        public void Remove()
        {
            _ballLayer.SpriteManager.Root.Children.Remove(Ball);
            _shadowLayer.SpriteManager.Root.Children.Remove(_shadow);
        }

        public SphereSprite Ball { get; private set; }
        public TaptitudeCircleSprite BallStroke { get; private set; }
        public Vector3 Position { get; private set; }
        public ScreenLayer _ballLayer;
        public ScreenLayer _shadowLayer;

        private BBallMode _mode;
        private FrameSprite _shadow;
    }
}
