// Stand-in for Box2D.XNA (not served by NuGet), written for this project: rigid bodies, their
// definitions and fixtures, with only the members the game calls.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public enum BodyType { Static, Kinematic, Dynamic }

    public class BodyDef
    {
        public BodyType type = BodyType.Static;
        public Vector2 position;
        public float linearDamping;
        public float angularDamping;
        public bool bullet;
    }

    public class Body
    {
        internal World _world;
        internal BodyType _type;
        internal Transform _xf;
        internal float _angle;
        internal Vector2 _localCenter, _worldCenter;
        internal Vector2 _linearVelocity, _force;
        internal float _angularVelocity, _torque;
        internal float _mass, _invMass, _I, _invI;
        internal float _linearDamping, _angularDamping, _sleepTime;
        internal bool _awake, _allowSleep, _bullet;
        internal Fixture _fixtureList;
        internal int _fixtureCount;
        internal ContactEdge _contactList;
        internal Body _prev, _next;
        private object _userData;

        internal Body(BodyDef def, World world)
        {
            _world = world;
            _type = def.type;
            _xf = new Transform(def.position, 0f);
            _worldCenter = def.position;
            _linearDamping = def.linearDamping;
            _angularDamping = def.angularDamping;
            _allowSleep = true;
            _awake = true;
            _bullet = def.bullet;
            ResetMassData();
        }

        /// <summary>Hides object.GetType, as Box2D.XNA does.</summary>
        public new BodyType GetType() { return _type; }

        public Vector2 Position
        {
            get { return _xf.Position; }
            set { SetTransform(value, _angle); }
        }

        public float Rotation
        {
            get { return _angle; }
            set { SetTransform(_xf.Position, value); }
        }

        private void SetTransform(Vector2 position, float angle)
        {
            // Box2D.XNA's SetTransform also moves each fixture's broad-phase proxy and looks for
            // new contacts; this stub only sets the angle, the transform and the world centre.
            _angle = angle;
            _xf = new Transform(position, angle);
            _worldCenter = _xf.Apply(_localCenter);
        }

        public Vector2 GetLinearVelocity() { return _linearVelocity; }
        public void SetLinearVelocity(Vector2 v)
        {
            if (_type == BodyType.Static) return;
            if (Vector2.Dot(v, v) > 0f) SetAwake(true);
            _linearVelocity = v;
        }

        public void SetAngularVelocity(float w)
        {
            if (_type == BodyType.Static) return;
            if (w * w > 0f) SetAwake(true);
            _angularVelocity = w;
        }

        public void ApplyForce(Vector2 force, Vector2 point)
        {
            if (_type != BodyType.Dynamic) return;
            SetAwake(true);
            _force += force;
            _torque += MathUtils.Cross(point - _worldCenter, force);
        }

        public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
        {
            if (_type != BodyType.Dynamic) return;
            SetAwake(true);
            _linearVelocity += _invMass * impulse;
            _angularVelocity += _invI * MathUtils.Cross(point - _worldCenter, impulse);
        }

        public bool IsBullet { get { return _bullet; } }
        public void SetBullet(bool flag) { _bullet = flag; }

        public bool IsAwake() { return _awake; }
        public void SetAwake(bool flag)
        {
            if (flag)
            {
                _awake = true;
                _sleepTime = 0f;
            }
            else
            {
                _awake = false;
                _sleepTime = 0f;
                _linearVelocity = Vector2.Zero;
                _angularVelocity = 0f;
                _force = Vector2.Zero;
                _torque = 0f;
            }
        }

        public void AllowSleeping(bool flag)
        {
            _allowSleep = flag;
            if (!flag) SetAwake(true);
        }

        public object GetUserData() { return _userData; }
        public void SetUserData(object data) { _userData = data; }

        public Fixture GetFixtureList() { return _fixtureList; }
        public ContactEdge GetContactList() { return _contactList; }
        public Body GetNext() { return _next; }

        public Fixture CreateFixture(FixtureDef def)
        {
            var f = new Fixture(this, def);
            f._next = _fixtureList;
            _fixtureList = f;
            _fixtureCount++;
            if (def.density > 0f) ResetMassData();
            return f;
        }

        public Fixture CreateFixture(Shape shape, float density)
        {
            return CreateFixture(new FixtureDef { shape = shape, density = density });
        }

        public void DestroyFixture(Fixture fixture)
        {
            if (fixture._body != this) return;
            _world.DestroyContactsOf(fixture);
            Fixture prev = null;
            for (Fixture f = _fixtureList; f != null; prev = f, f = f._next)
            {
                if (f != fixture) continue;
                if (prev == null) _fixtureList = f._next; else prev._next = f._next;
                _fixtureCount--;
                break;
            }
            fixture._body = null;
            fixture._next = null;
            ResetMassData();
        }

        /// <summary>Mass, centre and rotational inertia from the fixtures' densities.</summary>
        internal void ResetMassData()
        {
            _mass = _invMass = _I = _invI = 0f;
            _localCenter = Vector2.Zero;
            if (_type != BodyType.Dynamic)
            {
                _worldCenter = _xf.Position;
                return;
            }
            Vector2 center = Vector2.Zero;
            for (Fixture f = _fixtureList; f != null; f = f._next)
            {
                if (f._density == 0f) continue;
                f._shape.ComputeMass(f._density, out float m, out Vector2 c, out float I);
                _mass += m;
                center += m * c;
                _I += I;
            }
            if (_mass > 0f)
            {
                _invMass = 1f / _mass;
                center *= _invMass;
            }
            else
            {
                // A dynamic body always has some mass.
                _mass = _invMass = 1f;
            }
            if (_I > 0f)
            {
                _I -= _mass * center.LengthSquared();
                _invI = _I > 0f ? 1f / _I : 0f;
            }
            else
            {
                _I = _invI = 0f;
            }
            _localCenter = center;
            // Box2D.XNA also adds the angular velocity crossed with the centre's shift to the
            // linear velocity when the centre moves; this stub leaves both velocities unchanged.
            _worldCenter = _xf.Apply(center);
        }

        /// <summary>Places the body origin from its centre of mass after the centre has moved.</summary>
        internal void SynchronizeTransform()
        {
            _xf = new Transform(Vector2.Zero, _angle);
            _xf.Position = _worldCenter - _xf.Rotate(_localCenter);
        }
    }

    public class FixtureDef
    {
        public Shape shape;
        public object userData;
        public float friction = 0.2f;
        public float restitution;
        public float density;
        public bool isSensor;
    }

    public class Fixture
    {
        internal Body _body;
        internal Fixture _next;
        internal Shape _shape;
        internal float _density, _friction, _restitution;
        internal bool _isSensor;
        internal Vector2 _aabbLower, _aabbUpper;
        internal readonly int _id;
        private static int s_nextId;
        private object _userData;

        internal Fixture(Body body, FixtureDef def)
        {
            _body = body;
            _shape = def.shape.Clone();
            _density = def.density;
            _friction = def.friction;
            _restitution = def.restitution;
            _isSensor = def.isSensor;
            _userData = def.userData;
            _id = ++s_nextId;
        }

        public Fixture GetNext() { return _next; }
        public Shape GetShape() { return _shape; }
        public object GetUserData() { return _userData; }
        public void SetUserData(object data) { _userData = data; }
        public float GetDensity() { return _density; }

        /// <summary>The body's mass follows the new density at once.</summary>
        public void SetDensity(float density)
        {
            // Box2D.XNA's SetDensity only stores the density, and the body's mass changes only
            // when ResetMassData is called; this stub recomputes the body's mass immediately.
            _density = density;
            _body.ResetMassData();
        }

        internal void UpdateAABB()
        {
            _shape.ComputeAABB(ref _body._xf, out _aabbLower, out _aabbUpper);
        }
    }
}
