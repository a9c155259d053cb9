using Box2D.XNA;
using Microsoft.Xna.Framework.Content;
using MiveNix.Entities;
using MiveNix.Graphics;
using Taptitude.Sprites;

namespace Taptitude.Entities
{
    /// <summary>
    /// A box-shaped Box2D body drawn as a TaptitudeRectangleSprite of the same size. The fixture
    /// user data of each begin contact goes to OnBeginContactAction when it is set.
    /// </summary>
    public class TaptitudeRectanglePhysicsEntity : TaptitudeShapePhysicsEntity
    {
        private float _width;
        private float _height;

        public TaptitudeRectanglePhysicsEntity(EntityManager manager, BodyType type, float density,
            float restitution, float friction, ContentManager contentManager)
            : base(manager, type, density, restitution, friction, contentManager)
        {
        }

        public TaptitudeRectangleSprite RectangleSprite
        {
            get { return Sprite as TaptitudeRectangleSprite; }
        }

        public override float Width
        {
            get { return _width; }
            set
            {
                _width = value;
                Resize();
            }
        }

        public override float Height
        {
            get { return _height; }
            set
            {
                _height = value;
                Resize();
            }
        }

        /// <summary>
        /// Keeps the sprite and the box the same size; either may not exist yet.
        /// </summary>
        private void Resize()
        {
            if (RectangleSprite != null)
            {
                RectangleSprite.Width = _width;
                RectangleSprite.Height = _height;
            }
            if (Body != null)
            {
                (Body.GetFixtureList().GetShape() as PolygonShape).SetAsBox(_width / 2, _height / 2);
            }
        }

        protected override Body CreateBody(World world)
        {
            PolygonShape box = new PolygonShape();
            box.SetAsBox(_width / 2, _height / 2);
            return CreateBody(world, box, 0f);
        }

        protected override Sprite CreateSprite()
        {
            return new TaptitudeRectangleSprite(_contentManager)
            {
                Color = Theme.CircleColor,
                StrokeColor = Theme.CircleStrokeColor,
                Width = _width,
                Height = _height
            };
        }
    }
}
