/*
 * Base for scene objects whose transform lives on a Sprite: EndInit creates the sprite, and
 * Position, Scale and Rotation read and write it directly. Setting Layer and then calling OnAdded
 * attaches the sprite to that layer's root. Changing Layer later moves an attached sprite to the
 * new root, and OnRemoved detaches it. Serialize and Deserialize store position, rotation and size
 * as culture-invariant XML attributes, and Clone copies an entity by sending it through the
 * EntityManager's Serialize and Deserialize.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Entities
{
    public abstract class Entity
    {
        protected abstract Sprite CreateSprite();

        private ScreenLayer _layer;

        /// <summary>
        /// Sprite stays null until EndInit, so the transform properties must not be used before
        /// then.
        /// </summary>
        public Entity( EntityManager manager )
        {
            EntityManager = manager;

        }

        public virtual void EndInit()
        {
            Sprite = CreateSprite();
        }

        public virtual void Update( GameEngineTime time )
        {
        }

        public virtual string EntityName
        {
            get
            {
                return "Entity";
            }
        }

        /// <summary>
        /// Writes "X, Y" in the invariant culture, the format ParseVector2 reads back.
        /// </summary>
        protected static string Vector2ToString( Vector2 v )
        {
            return v.X.ToString( CultureInfo.InvariantCulture ) + ", " + v.Y.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Uses the invariant culture for floats, so the decimal separator never clashes with the
        /// comma split.
        /// </summary>
        protected static Vector2 ParseVector2( string s )
        {
            // Example: "1.5, 2" splits into "1.5" and " 2", which trim and parse to 1.5 and 2.
            // Text without a comma throws when pair[1] is read, and any parts after the second are
            // ignored.
            string[] pair = s.Split( new[] {','} );
            return new Vector2( float.Parse( pair[0].Trim(), CultureInfo.InvariantCulture ), float.Parse( pair[1].Trim(), CultureInfo.InvariantCulture ) );
        }

        public virtual XElement Serialize()
        {
            // Width and Height come from the bounding rectangle, so the entity needs a sprite and
            // a layer before it can be serialized.
            return new XElement( EntityName,
                new XAttribute( "Position", Vector2ToString( Position ) ),
                new XAttribute( "Rotation", Rotation ),
                new XAttribute( "Width", Width ),
                new XAttribute( "Height", Height )
                );


        }

        public virtual void Deserialize( XElement element )
        {
            // A missing attribute falls back to zero rather than failing.
            XAttribute a = element.Attribute( "Position" );
            Position = a != null ? ParseVector2( a.Value ) : Vector2.Zero;

            a = element.Attribute( "Rotation" );
            Rotation = a != null ? float.Parse( a.Value, CultureInfo.InvariantCulture ) : 0.0f;

            a = element.Attribute( "Width" );
            // The base Width and Height setters discard the value, so these lines only take effect
            // in subclasses that override them.
            Width = a != null ? float.Parse( a.Value, CultureInfo.InvariantCulture ) : 0.0f;

            a = element.Attribute( "Height" );
            Height = a != null ? float.Parse( a.Value, CultureInfo.InvariantCulture ) : 0.0f;
        }

        public EntityManager EntityManager { get; private set; }

        public bool IsAlive { get; private set; }

        public Entity Clone()
        {
            // Only the state that Serialize writes reaches the copy.
            return EntityManager.Deserialize( EntityManager.Serialize( this ) );
        }

        public virtual BoundingRect BoundingRectangle
        {
            get
            {
                // Needs Layer to be set, since the render scale comes from the layer's
                // SpriteManager.
                return Sprite.BoundingRectangle( Layer.SpriteManager.RenderScale );
            }
        }

        public virtual float Width
        {
            get
            {
                return BoundingRectangle.Width;
            }
            set { }
        }

        public virtual float Height
        {
            get
            {
                return BoundingRectangle.Height;
            }
            set { }
        }

        /// <summary>
        /// Moves the sprite only if it is attached, and it goes to the new layer's root whatever
        /// its previous parent was.
        /// </summary>
        public virtual void OnLayerChanging( ScreenLayer newLayer, ScreenLayer oldLayer )
        {
            // fix any coupling when we change layers
            if ( Sprite.Parent != null )
            {
                Sprite root = newLayer.SpriteManager.Root;
                Sprite.Parent.Children.Remove( Sprite );
                root.Children.Add( Sprite );
            }
        }

        public Sprite Sprite { get; private set; }

        public virtual Vector2 Position
        {
            get
            {
                return Sprite.Position;
            }
            set
            {
                Sprite.Position = value;
            }
        }

        public virtual Vector2 Scale
        {
            get
            {
                return Sprite.Scale;
            }
            set
            {
                Sprite.Scale = value;
            }
        }

        public virtual float Rotation
        {
            get
            {
                return Sprite.Rotation;
            }
            set
            {
                Sprite.Rotation = value;
            }
        }

        public ScreenLayer Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                // The first assignment from null just stores the layer. OnLayerChanging runs only
                // when one non-null layer replaces another, and it runs before the field changes.
                if ( _layer != value )
                {
                    if ( _layer != null )
                    {
                        OnLayerChanging( value, _layer );
                    }
                    _layer = value;
                }
            }
        }

        public virtual void OnAdded()
        {
            IsAlive = true;
            // Requires Layer to be set and the sprite to have been created.
            _layer.SpriteManager.Root.Children.Add( Sprite );
        }

        public virtual void OnRemoved()
        {
            IsAlive = false;
            // Expects the sprite to be attached, as OnAdded left it.
            Sprite.Parent.Children.Remove( Sprite );
        }

        public virtual bool IsInEditor { get; set; }

        public virtual void OnDeleted()
        {
            ( (ICollection<Entity>)EntityManager.Entities ).Remove( this );
        }
    }
}
