using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Entities;
using MiveNix.Graphics;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    /// <summary>
    /// A disc the throwing stars are aimed at. A breakable target breaks when a star hits it, once
    /// every target in TargetsToClear is gone. The sprite Tag points back here. Its kinematic body
    /// is solid, so stars bounce off it; the stars that touch it wait in PendingHits for the
    /// screen, which breaks targets outside the physics step.
    /// </summary>
    public class ThrowingStarTarget : PhysicsEntity
    {
        private bool _breakable;
        private TaptitudeCircleSprite _circle;
        private ContentManager _content;

        /// <summary>The sprite is built by EndInit, as for every entity.</summary>
        public ThrowingStarTarget(EntityManager entityManager, ContentManager content, float radius, bool breakable)
            : base(entityManager)
        {
            _content = content;
            TargetsToClear = new List<ThrowingStarTarget>();
            TargetsToHit = new List<ThrowingStarTarget>();
            Radius = radius;
            _breakable = breakable;
            PendingHits = new List<ThrowingStarEntity>();
        }

        protected override Body CreateBody(World world)
        {
            Body body = world.CreateBody(new BodyDef { type = BodyType.Kinematic });
            body.CreateFixture(new FixtureDef { shape = new CircleShape { _radius = Radius }, restitution = 1f, friction = 0f });
            return body;
        }

        public override void BeginContact(Contact contact)
        {
            base.BeginContact(contact);
            var star = contact.GetFixtureA().GetUserData() as ThrowingStarEntity ?? contact.GetFixtureB().GetUserData() as ThrowingStarEntity;
            if (star != null)
                PendingHits.Add(star);
        }

        /// <summary>Stars that touched this target since the screen last looked.</summary>
        public List<ThrowingStarEntity> PendingHits { get; private set; }

        /// <summary>Set once the target has broken.</summary>
        public bool BreakReported { get; set; }

        /// <summary>
        /// Breaking this target also hits the other, which cannot break before this one is gone.
        /// </summary>
        public void ForceBreak(ThrowingStarTarget other)
        {
            TargetsToHit.Add(other);
            other.TargetsToClear.Add(this);
        }

        public void ForceBreak(IEnumerable<ThrowingStarTarget> others)
        {
            foreach (var other in others)
                ForceBreak(other);
        }

        protected override Sprite CreateSprite()
        {
            _circle = new TaptitudeCircleSprite(_content)
            {
                Radius = Radius,
                StrokeThickness = Radius / 10,
                Tag = this,
            };
            ApplyColors();
            return _circle;
        }

        private void ApplyColors()
        {
            if (_circle == null)
                return;
            _circle.Color = _breakable ? Color.Red : Color.Gray;
            _circle.StrokeColor = _breakable ? Color.White : Color.DarkGray;
        }

        public float Radius { get; private set; }

        public bool Breakable
        {
            get { return _breakable; }
            set
            {
                _breakable = value;
                ApplyColors();
            }
        }

        /// <summary>When set, the target turns breakable once all of TargetsToClear are gone.</summary>
        public bool HighlightTransition { get; set; }

        /// <summary>Targets that must be gone before this one can be broken.</summary>
        public List<ThrowingStarTarget> TargetsToClear { get; private set; }

        /// <summary>Targets hit in turn when this one breaks.</summary>
        public List<ThrowingStarTarget> TargetsToHit { get; private set; }
    }
}
