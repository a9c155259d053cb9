using Box2D.XNA;
using Microsoft.Xna.Framework.Content;
using MiveNix.Entities;
using MiveNix.Graphics;
using Taptitude.Sprites;

namespace Taptitude.Entities
{
    /// <summary>
    /// A circular Box2D body drawn as a TaptitudeCircleSprite of the same radius. The fixture
    /// user data of each begin contact goes to OnBeginContactAction when it is set.
    /// </summary>
    public class TaptitudeCirclePhysicsEntity : TaptitudeShapePhysicsEntity
    {
        private float _radius;

        public TaptitudeCirclePhysicsEntity(EntityManager manager, BodyType type, float density,
            float restitution, float friction, ContentManager contentManager)
            : base(manager, type, density, restitution, friction, contentManager)
        {
        }

        /// <summary>
        /// Keeps the sprite and the physics circle the same size; either may not exist yet.
        /// </summary>
        public virtual float Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                if (TaptitudeSprite != null)
                {
                    TaptitudeSprite.Radius = _radius;
                    TaptitudeSprite.StrokeThickness = _radius / 10f;
                }
                if (Body != null)
                {
                    (Body.GetFixtureList().GetShape() as CircleShape)._radius = _radius;
                }
            }
        }

        public TaptitudeCircleSprite TaptitudeSprite
        {
            get { return Sprite as TaptitudeCircleSprite; }
        }

        protected override Body CreateBody(World world)
        {
            CircleShape circleShape = new CircleShape();
            circleShape._radius = Radius;
            return CreateBody(world, circleShape, 0.5f);
        }

        protected override Sprite CreateSprite()
        {
            return new TaptitudeCircleSprite(_contentManager)
            {
                Color = Theme.CircleColor,
                StrokeColor = Theme.CircleStrokeColor,
                StrokeThickness = Radius / 10f,
                Radius = Radius
            };
        }
    }
}
