using Box2D.XNA;
using Microsoft.Xna.Framework;
using MiveNix.Entities;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    /// <summary>
    /// An unseen static Box2D box that fences a play area. Size (world units, full width and
    /// height) is read when EndInit builds the body, so it is set before EndInit.
    /// </summary>
    public class WallPhysicsEntity : PhysicsEntity
    {
        public WallPhysicsEntity(EntityManager manager)
            : base(manager)
        {
        }

        public Vector2 Size { get; set; }

        protected override Body CreateBody(World world)
        {
            BodyDef def = new BodyDef();
            def.type = BodyType.Static;
            Body body = world.CreateBody(def);

            PolygonShape box = new PolygonShape();
            box.SetAsBox(Size.X / 2, Size.Y / 2);

            FixtureDef fixtureDef = new FixtureDef();
            fixtureDef.shape = box;
            body.CreateFixture(fixtureDef);
            return body;
        }

        protected override Sprite CreateSprite()
        {
            return new Sprite();
        }
    }
}
