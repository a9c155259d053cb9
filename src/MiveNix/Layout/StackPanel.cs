/*
 * Lays out child elements one after another along the chosen orientation. MeasureCore leaves the
 * stacking axis unbounded, measures every child, adds up their lengths along that axis and keeps
 * the largest extent across it. ArrangeCore must run after measuring because it reads each child's
 * DesiredSize. It walks the children in the same order, giving each its desired length along the
 * axis and at least the full arranged extent across it, then moves a shared rectangle past that
 * child.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Util;

namespace MiveNix.Layout {
    /// <summary>
    /// A layout element that arranges other elements in a single direction, such as a row or
    /// list that orders items from left-to-right or top-to-bottom.
    /// </summary>
    public class StackPanel : Element {
        public StackPanel() {
        }

        public virtual Orientation Orientation { get; set; }
        
        protected override Vector2 MeasureCore( Vector2 availableSize ) {
            Vector2 size = Vector2.Zero;
            var horizontal = (Orientation == Orientation.Horizontal);

            if (horizontal) {
                // The stacking axis is unbounded, so each child reports its natural length instead
                // of being squeezed into the panel.
                availableSize.X = Single.PositiveInfinity;
            }
            else {
                availableSize.Y = Single.PositiveInfinity;
            }

            if ( Children.Count > 0 ) {
                ReadOnlyCollection<Element> children = Children.Open();
                for (int i = 0, j = children.Count; i < j; i++) {
                    Element child = children[i];
                    child.Measure(availableSize);
                    Vector2 desiredSize = child.DesiredSize;

                    if (horizontal) {
                        // For horizontal stacking, lengths add and heights take the maximum;
                        // children of 30x10 and 20x15 give 50x15.
                        size.X += desiredSize.X;
                        size.Y = Math.Max(size.Y, desiredSize.Y);
                    }
                    else {
                        size.Y += desiredSize.Y;
                        size.X = Math.Max(size.X, desiredSize.X);
                    }
                }
                Children.Close();
            }

            return size;
        }

        protected override Vector2 ArrangeCore( Vector2 arrangeSize ) {
            bool horizontal = (Orientation == Orientation.Horizontal);
            // The rectangle starts at the panel's origin; its Size is replaced for each child and
            // its position advances after each one.
            BoundingRect position = new BoundingRect( Vector2.Zero, arrangeSize );

            if ( Children.Count > 0 ) {
                ReadOnlyCollection<Element> children = Children.Open();

                for ( int i = 0, j = children.Count; i < j; i++ ) {
                    Element child = children[ i ];
                    Vector2 desiredSize = child.DesiredSize;

                    if ( horizontal ) {
                        // The child gets at least the full arranged height; a child taller than
                        // the panel keeps its own height.
                        position.Size = new Vector2( desiredSize.X, Math.Max( arrangeSize.Y, desiredSize.Y ) );
                        child.Arrange(position);
                        // Shifting by the width just used puts the next child at this child's
                        // right edge; widths of 30 then 20 place children at x = 0, 30 and 50.
                        position.Translate( new Vector2( position.Width, 0 ) );
                    }
                    else {
                        position.Size = new Vector2( Math.Max( arrangeSize.X, desiredSize.X ), desiredSize.Y );
                        child.Arrange( position );
                        position.Translate( new Vector2( 0, position.Height ) );
                    }
                }
                Children.Close();
            }

            // The panel reports the size it was given, whatever total length its children take.
            return arrangeSize;
        }
    }
}
