// Stand-in for BEPUphysics entities (Entity, the Box, Capsule and Sphere prefabs, Material,
// PositionUpdateMode), written for this project: BEPUphysics is not served by NuGet. Each entity
// lives as a Jitter2 rigid body once added to a Space; a prefab made without a mass does not move.
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.Materials;
using BEPUphysics.PositionUpdating;
using Jitter2;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;

namespace BEPUphysics.PositionUpdating
{
    public enum PositionUpdateMode { Discrete, Passive, Continuous }
}

namespace BEPUphysics.Materials
{
    public class Material
    {
        public float Bounciness { get; set; }
    }
}

namespace BEPUphysics.Entities
{
    public class Entity
    {
        static int _nextId;
        internal readonly int Id = _nextId++;
        internal readonly RigidBodyShape Shape;
        readonly float _mass;
        RigidBody _body;
        Vector3 _position;
        Quaternion _orientation = Quaternion.Identity;

        protected Entity(RigidBodyShape shape, Vector3 position, float mass)
        {
            Shape = shape;
            _position = position;
            _mass = mass;
            CollisionInformation = new EntityCollidable(this);
        }

        public object Tag { get; set; }

        public EntityCollidable CollisionInformation { get; }

        public Material Material { get; } = new Material();

        public PositionUpdateMode PositionUpdateMode { get; set; }

        public Vector3 Position => _body == null ? _position : ToXna(_body.Position);

        public Quaternion Orientation
        {
            get
            {
                if (_body == null) return _orientation;
                JQuaternion q = _body.Orientation;
                return new Quaternion(q.X, q.Y, q.Z, q.W);
            }
            set
            {
                _orientation = value;
                if (_body != null) _body.Orientation = new JQuaternion(value.X, value.Y, value.Z, value.W);
            }
        }

        public Vector3 LinearVelocity => _body == null ? Vector3.Zero : ToXna(_body.Velocity);

        public void ApplyImpulse(Vector3 location, Vector3 impulse)
        {
            JVector j = new JVector(impulse.X, impulse.Y, impulse.Z), at = new JVector(location.X, location.Y, location.Z);
            _body.ApplyImpulse(j, at);
        }

        internal void CreateBody(World world)
        {
            _body = world.CreateRigidBody();
            _body.Tag = this;
            _body.AddShape(Shape);
            _body.Position = new JVector(_position.X, _position.Y, _position.Z);
            Orientation = _orientation;
            if (_mass > 0)
            {
                _body.SetMassInertia(_mass);
            }
            else
            {
                _body.MotionType = MotionType.Static;
            }
        }

        // Hands the settings the game may change between steps on to the Jitter2 body.
        internal void PushSettings()
        {
            // BEPU multiplies the two bounciness values of a pair; Jitter2 takes the larger one.
            // Fixed bodies here count as 1 (the game's walls), so the moving body's value decides.
            _body.Restitution = _mass > 0 ? System.Math.Clamp(Material.Bounciness, 0f, 1f) : 0;
            _body.EnableCcd = PositionUpdateMode == PositionUpdateMode.Continuous;
            if (_mass > 0 && ShapeChanged())
            {
                _body.SetMassInertia(_mass);
            }
        }

        protected virtual bool ShapeChanged() => false;

        static Vector3 ToXna(JVector v) => new Vector3(v.X, v.Y, v.Z);
    }
}

namespace BEPUphysics.Entities.Prefabs
{
    using BEPUphysics.Entities;

    public class Box : Entity
    {
        public Box(Vector3 position, float width, float height, float length)
            : base(new BoxShape(width, height, length), position, 0) { }
    }

    public class Capsule : Entity
    {
        public Capsule(Vector3 position, float length, float radius)
            : base(new CapsuleShape(radius, length), position, 0) { }
    }

    public class Sphere : Entity
    {
        bool _radiusChanged;

        public Sphere(Vector3 position, float radius, float mass)
            : base(new SphereShape(radius), position, mass) { }

        public float Radius
        {
            get => ((SphereShape)Shape).Radius;
            set
            {
                ((SphereShape)Shape).Radius = value;
                _radiusChanged = true;
            }
        }

        protected override bool ShapeChanged()
        {
            bool changed = _radiusChanged;
            _radiusChanged = false;
            return changed;
        }
    }
}
