// Stand-in for Box2D.XNA (not served by NuGet), written for this project: the world that steps
// bodies, finds contacts, tells the contact listener and resolves contacts with impulses, with
// only the members the game calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public class World
    {
        private const float LinearSlop = 0.005f, Baumgarte = 0.2f, MaxCorrection = 0.2f;
        private const float VelocityThreshold = 1f, MaxTranslation = 2f, TimeToSleep = 0.5f;
        private const float LinearSleepTolerance = 0.01f, AngularSleepTolerance = 2f / 180f * MathHelper.Pi;

        private readonly bool _doSleep;
        private Body _bodyList;
        private readonly List<Contact> _contacts = new List<Contact>();
        private readonly Dictionary<(int, int), Contact> _contactMap = new Dictionary<(int, int), Contact>();
        private readonly List<Fixture> _fixtures = new List<Fixture>();

        public World(Vector2 gravity, bool doSleep)
        {
            Gravity = gravity;
            _doSleep = doSleep;
        }

        public Vector2 Gravity { get; set; }
        public IContactListener ContactListener { get; set; }
        public int BodyCount { get; private set; }

        public Body GetBodyList() { return _bodyList; }

        /// <summary>
        /// No world lock is kept here, so bodies can be created or destroyed during Step, even from
        /// listener callbacks. Box2D.XNA refuses both while the world is locked in a step.
        /// </summary>
        public Body CreateBody(BodyDef def)
        {
            var b = new Body(def, this) { _next = _bodyList };
            if (_bodyList != null) _bodyList._prev = b;
            _bodyList = b;
            BodyCount++;
            return b;
        }

        public void DestroyBody(Body body)
        {
            if (body == null || body._world != this) return;
            for (Fixture f = body._fixtureList; f != null; f = f._next) DestroyContactsOf(f);
            if (body._prev != null) body._prev._next = body._next;
            if (body._next != null) body._next._prev = body._prev;
            if (_bodyList == body) _bodyList = body._next;
            body._prev = body._next = null;
            body._world = null;
            BodyCount--;
        }

        public void ClearForces()
        {
            for (Body b = _bodyList; b != null; b = b._next)
            {
                b._force = Vector2.Zero;
                b._torque = 0f;
            }
        }

        /// <summary>
        /// Unlike Box2D, a step has no islands and no time-of-impact phase. A dt of zero or less
        /// returns before Collide, whereas Box2D still updates contacts and raises Begin/EndContact
        /// then.
        /// </summary>
        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            if (dt <= 0f) return;
            Collide();
            IntegrateVelocities(dt);

            var solving = new List<Contact>();
            foreach (Contact c in _contacts.ToArray())
            {
                if (c._removed || c._fixtureA._isSensor || c._fixtureB._isSensor) continue;
                if (!IsActive(c._fixtureA._body) && !IsActive(c._fixtureB._body)) continue;
                WakeBoth(c);
                // Box2D hands PreSolve the manifold from before this step's collision update. Here
                // Collide has already stored the new manifold, so old holds the current one.
                Manifold old = c._manifold;
                ContactListener?.PreSolve(c, ref old);
                if (!c._removed) solving.Add(c);
            }
            foreach (Contact c in solving) PrepareRestitution(c);
            for (int i = 0; i < velocityIterations; i++)
                foreach (Contact c in solving) SolveVelocity(c);

            IntegratePositions(dt);
            // Every position iteration runs here, while Box2D stops them early once all contacts
            // are within tolerance.
            for (int i = 0; i < positionIterations; i++)
                foreach (Contact c in solving) SolvePosition(c);

            foreach (Contact c in solving)
                if (!c._removed) ContactListener?.PostSolve(c, ref c._impulse);
            UpdateSleep(dt);
        }

        private static bool IsActive(Body b) { return b._awake && b._type != BodyType.Static; }

        private static void WakeBoth(Contact c)
        {
            Body a = c._fixtureA._body, b = c._fixtureB._body;
            if (a._type == BodyType.Dynamic && !a._awake) a.SetAwake(true);
            if (b._type == BodyType.Dynamic && !b._awake) b.SetAwake(true);
        }

        /// <summary>Brute-force broad phase and narrow phase; raises Begin/EndContact.</summary>
        private void Collide()
        {
            _fixtures.Clear();
            for (Body b = _bodyList; b != null; b = b._next)
                for (Fixture f = b._fixtureList; f != null; f = f._next)
                {
                    f.UpdateAABB();
                    _fixtures.Add(f);
                }

            for (int i = 0; i < _fixtures.Count; i++)
            {
                Fixture fa = _fixtures[i];
                for (int j = i + 1; j < _fixtures.Count; j++)
                {
                    Fixture fb = _fixtures[j];
                    Body ba = fa._body, bb = fb._body;
                    if (ba == bb || ba == null || bb == null || ba._world != this || bb._world != this) continue;
                    // At least one body must be dynamic, and sleeping pairs keep their contacts as they are.
                    if (ba._type != BodyType.Dynamic && bb._type != BodyType.Dynamic) continue;
                    if (!IsActive(ba) && !IsActive(bb)) continue;

                    var key = fa._id < fb._id ? (fa._id, fb._id) : (fb._id, fa._id);
                    _contactMap.TryGetValue(key, out Contact contact);
                    Manifold m = new Manifold();
                    bool overlap = fa._aabbLower.X <= fb._aabbUpper.X && fb._aabbLower.X <= fa._aabbUpper.X
                                && fa._aabbLower.Y <= fb._aabbUpper.Y && fb._aabbLower.Y <= fa._aabbUpper.Y;
                    if (overlap)
                    {
                        if (contact != null) Collision.Collide(contact._fixtureA, contact._fixtureB, out m);
                        else Collision.Collide(fa, fb, out m);
                    }

                    // A contact exists here only while its manifold has points. Box2D keeps
                    // contacts, listed on the bodies, for pairs whose fattened bounding boxes
                    // overlap even when they are not touching.
                    if (m._pointCount > 0)
                    {
                        if (contact == null)
                        {
                            contact = new Contact(fa, fb) { _manifold = m };
                            AddContact(key, contact);
                            ContactListener?.BeginContact(contact);
                        }
                        else
                        {
                            contact._manifold = m;
                        }
                    }
                    else if (contact != null)
                    {
                        RemoveContact(key, contact);
                    }
                }
            }
        }

        private void AddContact((int, int) key, Contact c)
        {
            _contactMap[key] = c;
            _contacts.Add(c);
            Link(c._nodeA, c, c._fixtureA._body, c._fixtureB._body);
            Link(c._nodeB, c, c._fixtureB._body, c._fixtureA._body);
        }

        private static void Link(ContactEdge e, Contact c, Body body, Body other)
        {
            e.Contact = c;
            e.Other = other;
            e.Prev = null;
            e.Next = body._contactList;
            if (body._contactList != null) body._contactList.Prev = e;
            body._contactList = e;
        }

        private static void Unlink(ContactEdge e, Body body)
        {
            if (e.Prev != null) e.Prev.Next = e.Next;
            if (e.Next != null) e.Next.Prev = e.Prev;
            if (body._contactList == e) body._contactList = e.Next;
        }

        private void RemoveContact((int, int) key, Contact c)
        {
            _contactMap.Remove(key);
            _contacts.Remove(c);
            c._removed = true;
            Unlink(c._nodeA, c._fixtureA._body);
            Unlink(c._nodeB, c._fixtureB._body);
            ContactListener?.EndContact(c);
        }

        /// <summary>Ends every contact of the fixture (it or its body is being destroyed).</summary>
        internal void DestroyContactsOf(Fixture f)
        {
            for (int i = _contacts.Count - 1; i >= 0; i--)
            {
                if (i >= _contacts.Count) continue;
                Contact c = _contacts[i];
                if (c._fixtureA != f && c._fixtureB != f) continue;
                Body other = (c._fixtureA == f ? c._fixtureB : c._fixtureA)._body;
                if (other._type == BodyType.Dynamic) other.SetAwake(true);
                int ia = c._fixtureA._id, ib = c._fixtureB._id;
                RemoveContact(ia < ib ? (ia, ib) : (ib, ia), c);
            }
        }

        private void IntegrateVelocities(float dt)
        {
            for (Body b = _bodyList; b != null; b = b._next)
            {
                if (b._type != BodyType.Dynamic || !b._awake) continue;
                b._linearVelocity += dt * (Gravity + b._invMass * b._force);
                b._angularVelocity += dt * b._invI * b._torque;
                b._linearVelocity *= MathHelper.Clamp(1f - dt * b._linearDamping, 0f, 1f);
                b._angularVelocity *= MathHelper.Clamp(1f - dt * b._angularDamping, 0f, 1f);
            }
        }

        private void IntegratePositions(float dt)
        {
            for (Body b = _bodyList; b != null; b = b._next)
            {
                if (b._type == BodyType.Static || !b._awake) continue;
                Vector2 translation = dt * b._linearVelocity;
                // Box2D also caps rotation per step; only translation is capped here.
                if (translation.LengthSquared() > MaxTranslation * MaxTranslation)
                    b._linearVelocity *= MaxTranslation / translation.Length();
                b._worldCenter += dt * b._linearVelocity;
                b._angle += dt * b._angularVelocity;
                b.SynchronizeTransform();
            }
        }

        private static float InvMass(Body b) { return b._awake ? b._invMass : 0f; }
        private static float InvI(Body b) { return b._awake ? b._invI : 0f; }

        private static Vector2 PointVelocity(Body b, Vector2 r)
        {
            return b._linearVelocity + MathUtils.Cross(b._angularVelocity, r);
        }

        private static void ApplyImpulse(Body a, Body b, Vector2 ra, Vector2 rb, Vector2 p)
        {
            a._linearVelocity -= InvMass(a) * p;
            a._angularVelocity -= InvI(a) * MathUtils.Cross(ra, p);
            b._linearVelocity += InvMass(b) * p;
            b._angularVelocity += InvI(b) * MathUtils.Cross(rb, p);
        }

        private static float EffectiveMass(Body a, Body b, Vector2 ra, Vector2 rb, Vector2 dir)
        {
            float cra = MathUtils.Cross(ra, dir), crb = MathUtils.Cross(rb, dir);
            return InvMass(a) + InvMass(b) + InvI(a) * cra * cra + InvI(b) * crb * crb;
        }

        /// <summary>Bounces aim at the approach speed times the restitution.</summary>
        private void PrepareRestitution(Contact c)
        {
            Body a = c._fixtureA._body, b = c._fixtureB._body;
            float e = Math.Max(c._fixtureA._restitution, c._fixtureB._restitution);
            for (int i = 0; i < c._manifold._pointCount; i++)
            {
                Vector2 p = c._manifold._points[i];
                Vector2 dv = PointVelocity(b, p - b._worldCenter) - PointVelocity(a, p - a._worldCenter);
                float vn = Vector2.Dot(dv, c._manifold._normal);
                c._velocityBias[i] = vn < -VelocityThreshold ? -e * vn : 0f;
            }
            // Accumulated impulses restart at zero every step, so there is no warm starting from
            // the previous step as in Box2D.
            c._impulse = new ContactImpulse();
        }

        /// <summary>Sequential impulses: friction clamped by the normal impulse, normal impulse kept non-negative.</summary>
        private void SolveVelocity(Contact c)
        {
            Body a = c._fixtureA._body, b = c._fixtureB._body;
            Vector2 n = c._manifold._normal, t = new Vector2(n.Y, -n.X);
            float friction = (float)Math.Sqrt(c._fixtureA._friction * c._fixtureB._friction);
            for (int i = 0; i < c._manifold._pointCount; i++)
            {
                Vector2 p = c._manifold._points[i], ra = p - a._worldCenter, rb = p - b._worldCenter;

                float kt = EffectiveMass(a, b, ra, rb, t);
                if (kt > 0f)
                {
                    float vt = Vector2.Dot(PointVelocity(b, rb) - PointVelocity(a, ra), t);
                    float maxF = friction * c._impulse.normalImpulses[i];
                    float old = c._impulse.tangentImpulses[i];
                    float acc = MathHelper.Clamp(old - vt / kt, -maxF, maxF);
                    c._impulse.tangentImpulses[i] = acc;
                    ApplyImpulse(a, b, ra, rb, (acc - old) * t);
                }

                float kn = EffectiveMass(a, b, ra, rb, n);
                if (kn > 0f)
                {
                    float vn = Vector2.Dot(PointVelocity(b, rb) - PointVelocity(a, ra), n);
                    float old = c._impulse.normalImpulses[i];
                    float acc = Math.Max(old - (vn - c._velocityBias[i]) / kn, 0f);
                    c._impulse.normalImpulses[i] = acc;
                    ApplyImpulse(a, b, ra, rb, (acc - old) * n);
                }
            }
        }

        /// <summary>Pushes overlapping shapes apart, a fraction of the overlap per iteration.</summary>
        private void SolvePosition(Contact c)
        {
            if (c._removed) return;
            Body a = c._fixtureA._body, b = c._fixtureB._body;
            Collision.Collide(c._fixtureA, c._fixtureB, out Manifold m);
            for (int i = 0; i < m._pointCount; i++)
            {
                Vector2 n = m._normal, p = m._points[i], ra = p - a._worldCenter, rb = p - b._worldCenter;
                float C = MathHelper.Clamp(Baumgarte * (m._separations[i] + LinearSlop), -MaxCorrection, 0f);
                float k = EffectiveMass(a, b, ra, rb, n);
                if (k <= 0f || C >= 0f) continue;
                Vector2 P = (-C / k) * n;
                a._worldCenter -= InvMass(a) * P;
                a._angle -= InvI(a) * MathUtils.Cross(ra, P);
                b._worldCenter += InvMass(b) * P;
                b._angle += InvI(b) * MathUtils.Cross(rb, P);
                a.SynchronizeTransform();
                b.SynchronizeTransform();
            }
        }

        /// <summary>
        /// Bodies fall asleep one at a time here, whereas Box2D puts a whole island to sleep only
        /// once every body in it has been still for TimeToSleep.
        /// </summary>
        private void UpdateSleep(float dt)
        {
            for (Body b = _bodyList; b != null; b = b._next)
            {
                if (b._type == BodyType.Static || !b._awake) continue;
                bool still = b._linearVelocity.LengthSquared() <= LinearSleepTolerance * LinearSleepTolerance
                          && b._angularVelocity * b._angularVelocity <= AngularSleepTolerance * AngularSleepTolerance;
                b._sleepTime = _doSleep && b._allowSleep && still ? b._sleepTime + dt : 0f;
                if (b._sleepTime >= TimeToSleep) b.SetAwake(false);
            }
        }
    }
}
