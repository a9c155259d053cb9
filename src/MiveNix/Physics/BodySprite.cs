/*
 * Draws the fixtures of a Box2D body, circles and convex polygons, in body-local coordinates,
 * using the sprite's Color as fill and StrokeColor as outline. When DrawContacts is set, it also
 * marks each contact point with a dot and a short line along the contact normal. The contact
 * points are converted from world space into the sprite's frame using its Position and Rotation. A
 * BodySprite with no Body draws nothing.
 */
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Util;

namespace MiveNix.Physics {
	public class BodySprite : Sprite {
        static bool DrawContacts;
        /// <summary>
        /// A reusable buffer with capacity for the largest Box2D polygon; it is refilled for each
        /// polygon, so drawing does not allocate a new list per shape.
        /// </summary>
        private IList<Vector2> _vertices = new List<Vector2>( Box2D.XNA.Settings.b2_maxPolygonVertices );

        public BodySprite() {
            // A transparent stroke means that, by default, only the fill is visible.
            StrokeColor = Color.Transparent;
        }

		public Color StrokeColor { get; set; }

		public Body Body { get; set; }

		protected override void DrawCore( DrawingContext context, ref Matrix transform ) {
			if ( Body != null ) {
				Fixture fixture = Body.GetFixtureList();

				while ( fixture != null ) {
					Shape s = fixture.GetShape();

                    switch ( s.ShapeType ) {
                        case ShapeType.CircleShape:
                            var cs = s as CircleShape;
                            // The circle center and radius are in body-local coordinates, which
                            // the supplied transform maps to the screen.
                            context.DrawCircle( cs._p, cs._radius, Color, StrokeColor, 1f, ref transform );
                            break;
                        case ShapeType.PolygonShape:
                            var ps = s as PolygonShape;
                            _vertices.Clear();
                            // Only the first _vertexCount entries of the shape's vertex array are
                            // copied.
                            for ( int v = 0; v < ps._vertexCount; v++ ) {
                                _vertices.Add( ps._vertices[ v ] );
                            }
                            context.DrawConvexPolygon( _vertices, Color, StrokeColor, 1f, false, ref transform );
                            break;
                    }

					fixture = fixture.GetNext();
				}

                if ( DrawContacts ) {
                    // Subtracting Position and then rotating by -Rotation turns world-space
                    // contact points into the same local frame in which the fixtures are drawn.
                    Matrix m = Matrix.CreateRotationZ( -Rotation );

                    ContactEdge contact = Body.GetContactList();
                    while ( contact != null ) {
                        Contact c = contact.Contact;

                        WorldManifold wm;
                        c.GetWorldManifold( out wm );

                        Manifold manifold;
                        c.GetManifold( out manifold );

                        int fi = 0;
                        int fic = 0;
                        Fixture f = Body.GetFixtureList();
                        // fi ends as the list index of the last fixture of this body that takes
                        // part in the contact, or 0 if none matches.
                        while ( f != null ) {
                            if ( f == c.GetFixtureA() || f == c.GetFixtureB() ) {
                                fi = fic;
                            }
                            fic++;
                            f = f.GetNext();
                        }

                        Color contactColor = Color.Yellow;
                        // The color cycles with the fixture index: 0 is yellow, 1 cyan, 2 magenta;
                        // index 4 gives 4 % 3 = 1, which is cyan.
                        switch ( fi % 3 ) {
                            case 1: contactColor = Color.Cyan; break;
                            case 2: contactColor = Color.Magenta; break;
                        }

                        // The manifold's point count limits how many world-manifold points are
                        // drawn.
                        for ( int i = 0; i < manifold._pointCount; i++ ) {
                            Vector2 p = Vector2.Transform( wm._points[ i ] - Position, m );
                            context.DrawCircle( p, 0.05f, contactColor * .5f, contactColor, 1f, ref transform );
                            // TransformNormal only rotates the normal, so the 0.1-long line points
                            // along the contact normal in local space without being shifted again.
                            context.DrawLine( p, p + Vector2.TransformNormal( wm._normal, m ) * 0.1f, Color.White, ref transform ); 
                        }

                        contact = contact.Next;
                    }
                }
			}
		}

        public override BoundingRect GetCoreBoundingRect() {
            // The bounds are an empty rectangle at the origin, so the drawn fixtures add nothing
            // to this sprite's bounds.
            return new BoundingRect(Vector2.Zero, Vector2.Zero);
        }
    }
}
