/*
 * Bubble physics body: a dynamic circle that can carry a Loot whose sprite is moved to the body's
 * position each update. Its sprite is drawn 10% larger than the physics circle, and the sprite's
 * rotation mostly ignores the body's spin.
 */
namespace Taptitude.Screens
{
    using Box2D.XNA;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    using Taptitude.Entities;
    using Taptitude.Sprites;

    using MiveNix.Core;
    using MiveNix.Entities;

    public class BubbleEntity : TaptitudeCirclePhysicsEntity
    {
        public Loot Loot { get; set; }

        public BubbleEntity(EntityManager manager, float density, float restitution, float friction, ContentManager contentManager)
            : base(manager, BodyType.Dynamic, density, restitution, friction, contentManager)
        {
        }

        public override void Update(GameEngineTime time)
        {
            float initRotation = Rotation;

            base.Update(time);

            var deltaRotation = Rotation - initRotation;
            if (Sprite != null)
            {
                // The sprite takes the body's pre-update angle plus only 0.7% of this update's
                // turn, so a 0.1 rad spin moves it by 0.0007 rad from that angle.
                Sprite.Rotation = initRotation + deltaRotation * 0.007f;
            }

            if (Loot != null)
            {
                Loot.Sprite.Position = Position;
            }
        }

        public override float Radius
        {
            get
            {
                return base.Radius;
            }
            set
            {
                base.Radius = value;

                if (TaptitudeSprite != null)
                {
                    (Sprite as TaptitudeCircleSprite).Radius *= 1.1f;
                    // this shouldn't effect the sprite diameter so we can actually hit test
                    TaptitudeSprite.StrokeThickness = 0;
                }
            }
        }
    }
}
