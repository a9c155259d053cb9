/*
 * Couples an Entity's sprite with a Box2D body. EndInit builds the sprite first and then the body
 * in the screen's physics world. It tags the body and each fixture with the entity as user data,
 * so physics objects map back to it. Each Update copies the body's position and rotation onto the
 * sprite unless IsSpriteDetatched is set, and the Position and Rotation setters write both.
 * ContactPhysicsEntity keeps the contacts that have begun but not yet ended.
 */
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using MiveNix.Core;

namespace MiveNix.Entities
{
    public abstract class ContactPhysicsEntity : PhysicsEntity
    {
        public ContactPhysicsEntity( EntityManager manager )
            : base( manager )
        {
            // Starts with room for four contacts; BeginContact adds to the list and EndContact
            // removes from it.
            ActiveContacts = new List<Contact>( 4 );
        }

        public override void BeginContact( Contact contact )
        {
            base.BeginContact( contact );
            ActiveContacts.Add( contact );
        }

        public override void EndContact( Contact contact )
        {
            base.EndContact( contact );
            ActiveContacts.Remove( contact );
        }

        public List<Contact> ActiveContacts { get; private set; }
    }

    public abstract class PhysicsEntity : Entity
    {
        public PhysicsEntity( EntityManager manager )
            : base( manager )
        {
        }

        protected abstract Body CreateBody( World world );

        public override void EndInit()
        {
            base.EndInit();
            // The world comes from EntityManager.Screen.PhysicsManager, so the entity must belong
            // to a screen with a physics manager.
            Body = CreateBody( EntityManager.Screen.PhysicsManager.World );
            BindUserData( Body );
        }

        protected void BindUserData( Body body )
        {
            body.SetUserData( this );
            for ( Fixture f = body.GetFixtureList(); f != null; f = f.GetNext() )
            {
                f.SetUserData( this );
            }
        }

        public Body Body { get; protected set; }

        /// <summary>
        /// Only the setter is overridden; reads still come from the sprite, which Update keeps in
        /// step with the body.
        /// </summary>
        public override Vector2 Position
        {
            set
            {
                Body.Position = value;
                base.Position = value;
            }
        }

        public override float Rotation
        {
            set
            {
                Body.Rotation = value;
                base.Rotation = value;
            }
        }

        public bool IsSpriteDetatched { get; set; }

        public bool IsBullet
        {
            get
            {
                return Body.IsBullet;
            }
            set
            {
                Body.SetBullet( value );
            }
        }

        public bool IsSleeping
        {
            get
            {
                Body body = Body;
                // Static bodies never count as sleeping, even when they are not awake.
                return !body.IsAwake() && !( body.GetType() == BodyType.Static );
            }
            set
            {
                if ( value )
                {
                    Body.SetAwake( false );
                }
                else
                {
                    Body.SetAwake( true );
                }
            }
        }

        public override void Update( GameEngineTime time )
        {
            if ( IsSpriteDetatched == false )
            {
                Body body = Body;
                // Writes through base so the body is not set back to its own transform.
                base.Position = body.Position;
                base.Rotation = body.Rotation;
            }
            base.Update( time );
        }

        public override void OnRemoved()
        {
            // The body is destroyed before the sprite is detached, and Body still refers to it
            // afterwards.
            EntityManager.Screen.PhysicsManager.World.DestroyBody( Body );
            base.OnRemoved();
        }

        protected Fixture AddFixture( FixtureDef def )
        {
            Fixture f = Body.CreateFixture( def );
            // Tags fixtures added after EndInit the same way BindUserData tags the first ones.
            f.SetUserData( this );
            return f;
        }

        protected void RemoveFixture( Fixture fixture )
        {
            Body.DestroyFixture( fixture );
        }

        public virtual void BeginContact( Contact contact )
        {
        }

        public virtual void EndContact( Contact contact )
        {
        }
    }
}
