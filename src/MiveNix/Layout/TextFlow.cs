/*
 * Turns an XML markup tree into positioned text and image sprites that wrap to the available
 * width. Assigning Content clears and reparses the tree into a flat list of parts, one per word,
 * image or line break, each carrying the font, color, scale and drop shadow inherited from its
 * enclosing Text elements. MeasureCore wraps those parts into lines, rebuilds Sprite's children
 * through OutputLine, and stores the resulting size, which ArrangeCore returns unchanged. Because
 * the sprites are built during measuring, a change to Alpha shows only after the next measure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Xml.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using System.Reflection;

namespace MiveNix.Layout {
    public class TextFlow : Element {
        /// <summary>
        /// Holds the tree last assigned to Content; the parsed parts live in _parts.
        /// </summary>
        private XElement _content;

        /// <summary>
        /// Only a root Align attribute changes this, and assigning new Content does not reset it,
        /// so a root without Align keeps the previous alignment.
        /// </summary>
        HorizontalAlignment _alignment = HorizontalAlignment.Left;
        /// <summary>
        /// Parts are stored in document order, and each word is a separate entry so lines can break
        /// between any two words.
        /// </summary>
        List<Part> _parts = new List<Part>();
        ContentManager _contentManager;
        /// <summary>
        /// Holds the size computed by the last MeasureCore, which ArrangeCore returns.
        /// </summary>
        Vector2 _layoutSize;

        enum PartType {
            Text,
            Image,
            NewLine
        }

        /// <summary>
        /// A single layout unit; Size already includes the part's scale, and Font is kept even for
        /// images and line breaks because spacing and empty-line height are measured with it.
        /// </summary>
        struct Part {
            public PartType Type;
            public Vector2 Size;
            public string Text;
            public SpriteFont Font;
            public Texture2D Texture;
            public Rectangle SourceRectangle;
            public Color Color;
            public float Scale;
            public bool DropShadow;
        }

        public TextFlow( ContentManager contentManager ) {
            _contentManager = contentManager;
            // A plain Sprite serves as the container whose children MeasureCore clears and
            // refills.
            Sprite = new Sprite();
            Alpha = 1;
        }

        public XElement Content {
            get { return _content; }
            set {
                _parts.Clear();
                // Parsing runs before _content is stored. If it throws, the old tree is still
                // reported, while _parts is already cleared and may hold only part of the new
                // content.
                ParseContent( value );
                _content = value;
            }
        }

        /// <summary>
        /// Multiplied into every part's color alpha when OutputLine builds the sprites.
        /// </summary>
        public float Alpha { get; set; }

        void ParseContent( XElement content ) {
            SpriteFont font = null;

            if ( content.Name == "Text" ) {
                var fontAttribute = content.Attribute( "Font" );
                if ( fontAttribute != null ) {
                    // Doubled backslashes in the asset path are collapsed to single ones before
                    // loading.
                    font = _contentManager.Load<SpriteFont>( fontAttribute.Value.Replace( "\\\\", "\\" ) );
                }
                else {
                    throw new Exception( "Root Text element must have a Font attribute" );
                }
                var alignAttribute = content.Attribute( "Align" );
                if ( alignAttribute != null ) {
                    // An unrecognized value leaves the alignment as it was.
                    switch ( alignAttribute.Value ) {
                        case "Left":
                            _alignment = HorizontalAlignment.Left;
                            break;
                        case "Center":
                            _alignment = HorizontalAlignment.Center;
                            break;
                        case "Right":
                            _alignment = HorizontalAlignment.Right;
                            break;
                    }
                }
                // The root starts from white, scale 1 and no shadow. ParseText reads the root's
                // Font attribute again, so the font is loaded twice.
                ParseText( content, font, Color.White, 1, false );
            }
            else {
                throw new Exception( "Root element must be Text" );
            }
        }

        /// <summary>
        /// The attributes found here override the inherited values, which are passed by value.
        /// Nested Text elements inherit this element's style, but their overrides never leak back
        /// to later siblings.
        /// </summary>
        void ParseText( XElement text, SpriteFont font, Color color, float scale, bool dropShadow ) {
            var fontAttribute = text.Attribute( "Font" );
            if ( fontAttribute != null ) {
                font = _contentManager.Load<SpriteFont>( fontAttribute.Value.Replace("\\\\", "\\") );
            }
            var colorAttribute = text.Attribute( "Color" );
            if ( colorAttribute != null ) {
                color = ParseColor( colorAttribute.Value );
            }
            var scaleAttribute = text.Attribute( "Scale" );
            if ( scaleAttribute != null ) {
                // The invariant culture makes "1.5" parse the same way regardless of the machine's
                // locale.
                scale = Single.Parse( scaleAttribute.Value, CultureInfo.InvariantCulture );
            }
            var dropShadowAttribute = text.Attribute( "DropShadow" );
            if ( dropShadowAttribute != null ) {
                // Boolean.Parse accepts "true" or "false" in any letter case and throws on
                // anything else.
                dropShadow = Boolean.Parse( dropShadowAttribute.Value );
            }
            // Part is a struct, so each Add stores a copy. Reusing this variable for the next word
            // leaves the stored parts unchanged.
            Part part = new Part();
            part.Color = color;
            part.Font = font;
            part.Scale = scale;
            part.DropShadow = dropShadow;
            foreach ( var node in text.Nodes() ) {
                switch ( node.NodeType ) {
                    case System.Xml.XmlNodeType.Text:
                        part.Type = PartType.Text;
                        var textNode = (XText)node;
                        // Only spaces and newlines separate words, so tabs and carriage returns
                        // stay inside words. Runs of separators produce empty strings, which the
                        // following check skips.
                        foreach ( var word in textNode.Value.Split( new[] { ' ', '\n' } ) ) {
                            if ( word != String.Empty ) {
                                part.Text = word;
                                // For example, a word that measures 40x20 in its font, with Scale
                                // 1.5, gets a Size of 60x30.
                                part.Size = part.Scale * part.Font.MeasureString( part.Text );
                                _parts.Add( part );
                            }
                        }
                        break;
                    case System.Xml.XmlNodeType.Element:
                        var childElement = (XElement)node;
                        if ( childElement.Name == "Text" ) {
                            // The nested element inherits this element's values after its own
                            // attributes have been applied.
                            ParseText( childElement, font, color, scale, dropShadow );
                        }
                        else if ( childElement.Name == "Image" ) {
							// Images take only the font, which is used for word spacing; they do
							// not inherit the text color or scale.
							ParseImage( childElement, font );
                        }
                        else if ( childElement.Name == "NewLine" ) {
                            ParseNewLine( childElement, font, scale );
                        }
                        else {
                            // Comments and other node types match neither case and are skipped;
                            // only unknown element names throw.
                            throw new Exception(String.Concat("Invalid element: ", childElement.Name));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a zero-sized marker at which MeasureCore ends the current line. Font and scale set
        /// the height of the line when it is otherwise empty.
        /// </summary>
        void ParseNewLine( XElement newLine, SpriteFont font, float scale ) {
            Part part = new Part();
            part.Scale = scale;
            part.Font = font;
            part.Type = PartType.NewLine;
            part.Size = Vector2.Zero;
            _parts.Add( part );
        }

        /// <summary>
        /// Image size starts at the full texture, is replaced by a four-number SourceRectangle when
        /// one is given, and is then either multiplied by Scale or overridden per axis by Width and
        /// Height.
        /// </summary>
        void ParseImage( XElement image, SpriteFont font ) {
            var sourceAttribute = image.Attribute( "Source" );
            if ( sourceAttribute == null ) {
                throw new Exception( "Image element must have a Source property." );
            }
            Part part = new Part();
            part.Scale = 1;
            part.Font = font;
            part.Type = PartType.Image;
            part.Texture = _contentManager.Load<Texture2D>( sourceAttribute.Value );
            part.Size = new Vector2( part.Texture.Width, part.Texture.Height );
            part.SourceRectangle = part.Texture.Bounds;
            
            var srcRectAttribute = image.Attribute( "SourceRectangle" );
            if ( srcRectAttribute != null ) {
                string[] parts = srcRectAttribute.Value.Split( new string[] { "," }, StringSplitOptions.RemoveEmptyEntries );
                // Any count other than four, for example "0,0,32", is ignored, and the full
                // texture is kept. "0, 0, 32, 16" selects a 32x16 region; Trim allows the spaces.
                if ( parts.Length == 4 ) {
                    part.SourceRectangle = new Rectangle( int.Parse( parts[ 0 ].Trim() ), int.Parse( parts[ 1 ].Trim() ), int.Parse( parts[ 2 ].Trim() ), int.Parse( parts[ 3 ].Trim() ) );
                    part.Size = new Vector2( part.SourceRectangle.Width, part.SourceRectangle.Height );
                }
            }
            
            var scaleAttribute = image.Attribute( "Scale" );
            if ( scaleAttribute != null ) {
                // Scale multiplies the current size; a 32x16 region with Scale 2 becomes 64x32.
                // Width and Height are read only when Scale is absent, and each replaces a single
                // axis.
                part.Size = part.Size * Single.Parse( scaleAttribute.Value, CultureInfo.InvariantCulture );
            }
            else {
                var widthAttribute = image.Attribute( "Width" );
                if ( widthAttribute != null ) {
                    part.Size.X = Single.Parse( widthAttribute.Value, CultureInfo.InvariantCulture );
                }
                var heightAttribute = image.Attribute( "Height" );
                if ( heightAttribute != null ) {
                    part.Size.Y = Single.Parse( heightAttribute.Value, CultureInfo.InvariantCulture );
                }
            }

            var colorAttribute = image.Attribute( "Color" );
            if ( colorAttribute != null ) {
                part.Color = ParseColor( colorAttribute.Value );
            }
            else {
                // Without a Color attribute the image is drawn untinted in white, not in the
                // surrounding text color.
                part.Color = Color.White;
            }
            
            _parts.Add( part );
        }

        /// <summary>
        /// Accepts three forms: "{R:255 G:128 B:0 A:255}", "[R=255, G=128, B=0, A=255]", or the
        /// name of a static Color property such as "White". The property lookup runs first for
        /// every input, and an unknown or misspelled name leaves it null, so the final branch
        /// throws. An empty string throws at the first-character check.
        /// </summary>
        Color ParseColor(string color) {
            var property = typeof( Color ).GetProperty( color );
            if (color[0] == '{') {
                // For "{R:255 G:128 B:0 A:255}", R is at index 1 and G at index 7, so the slice
                // starts at 3 and has length 7 - 1 - 3 = 3, giving "255".
                string r = color.Substring(color.IndexOf('R') + 2, color.IndexOf('G') - 1 - (color.IndexOf('R') + 2));
                string g = color.Substring(color.IndexOf('G') + 2, color.IndexOf('B') - 1 - (color.IndexOf('G') + 2));
                string b = color.Substring(color.IndexOf('B') + 2, color.IndexOf('A') - 1 - (color.IndexOf('B') + 2));
                string a = color.Substring(color.IndexOf('A') + 2, color.IndexOf('}') - (color.IndexOf('A') + 2));
                return new Color(int.Parse(r), int.Parse(g), int.Parse(b), int.Parse(a));
            }
            else if (color[0] == '['){
                int startIndex = color.IndexOf('R');
                // Each value runs from two characters after its letter to the next comma; the
                // alpha value runs to the closing bracket instead.
                string r = color.Substring(startIndex + 2, color.IndexOf(',', startIndex) - (startIndex + 2));
                startIndex = color.IndexOf('G');
                string g = color.Substring(startIndex + 2, color.IndexOf(',', startIndex) - (startIndex + 2));
                startIndex = color.IndexOf('B');
                string b = color.Substring(startIndex + 2, color.IndexOf(',', startIndex) - (startIndex + 2));
                startIndex = color.IndexOf('A');
                string a = color.Substring(startIndex + 2, color.IndexOf(']', startIndex) - (startIndex + 2));
                return new Color(int.Parse(r), int.Parse(g), int.Parse(b), int.Parse(a));
            }
            else {
                return (Color)property.GetValue(null, null);
            }
        }

        /// <summary>
        /// Wraps parts greedily: a part joins the current line while the line width, plus a space
        /// before every part but the first, stays strictly below the available width. With a width
        /// of 100, spaces of 5 and parts 40, 30 and 40 wide, the first line holds 40 + 5 + 30 = 75,
        /// and the third part would reach 120, so it starts the next line.
        /// </summary>
        protected override Vector2 MeasureCore( Vector2 availableSize ) {
            Vector2 layoutSize = Vector2.Zero;

            Vector2 lineSize = Vector2.Zero;
            // availableSize is passed by reference, so wrapping and alignment use whatever value
            // this call leaves.
            AccountForElementSize( ref availableSize );

            var sprite = (Sprite)Sprite;
            // Sprites from the previous measure are discarded; each measure rebuilds them all.
            sprite.Children.Clear();
            bool firstPartInLine = true;
            //
            // Wrap parts into rows - measure each row and output parts
            //
            int lineStart = 0;
            int linePartCount = 0;
            for ( int i = 0; i < _parts.Count; i++ ) {
                if ( _parts[ i ].Type == PartType.NewLine ) {
                    OutputLine( lineStart, linePartCount, lineSize, availableSize, layoutSize.Y );
                    layoutSize.X = Math.Max( layoutSize.X, lineSize.X );

                    if ( lineSize.Y > 0 ) {
                        layoutSize.Y += lineSize.Y;
                    }
                    else {
                        // A NewLine with nothing before it still adds the height of a space in its
                        // font and scale, so consecutive NewLines produce blank lines.
                        layoutSize.Y += _parts[ i ].Font.MeasureString( " " ).Y * _parts[ i ].Scale;
                    }
                    lineSize = Vector2.Zero;
                    lineStart = i + 1;
                    linePartCount = 0;
                    firstPartInLine = true;
                    continue;
                }
                float partSizeX = lineSize.X + _parts[ i ].Size.X;
                if ( !firstPartInLine ) {
                    partSizeX += _parts[ i ].Font.MeasureString( " " ).X * _parts[ i ].Scale;
                }
                firstPartInLine = false;
                // A part wider than the available width on an empty line also lands in the else
                // branch. The line it emits has zero parts and adds no height, and the wide part
                // then sits alone on its own line and overflows.
                if ( partSizeX < availableSize.X ) {
                    lineSize.X = partSizeX;
                    lineSize.Y = Math.Max(lineSize.Y, _parts[ i ].Size.Y);
                    linePartCount++;
                }
                else {
                    OutputLine( lineStart, linePartCount, lineSize, availableSize, layoutSize.Y );

                    lineStart += linePartCount;
                    // The parts just emitted are skipped, and the line restarts holding the part
                    // that did not fit.
                    linePartCount = 1; // reset part counter - we already have an element in line

                    // update measurement
                    layoutSize.X = Math.Max( layoutSize.X, lineSize.X );
                    layoutSize.Y += lineSize.Y;

                    // The new line's width excludes a leading space. firstPartInLine is already
                    // false, so the next part does get a space.
                    lineSize = _parts[ i ].Size;
                }
            }

            // Emits the trailing line. When the last part is a NewLine, lineStart equals the count
            // and nothing is added.
            if ( lineStart < _parts.Count ) {
                // Wrap last line and measure it
                OutputLine( lineStart, linePartCount, lineSize, availableSize, layoutSize.Y );

                // Update desired size
                layoutSize.X = Math.Max( layoutSize.X, lineSize.X );
                layoutSize.Y += lineSize.Y;
            }

            // Cached because ArrangeCore returns it.
            _layoutSize = layoutSize;
            return layoutSize;
        }

        /// <summary>
        /// Builds the sprites for one line. y is the line's vertical center, because text is
        /// center-aligned vertically and images use an origin at half their height. x starts at 0
        /// for Left alignment and is offset for Center and Right.
        /// </summary>
        void OutputLine( int lineStart, int linePartCount, Vector2 lineSize, Vector2 availableSize, float yOffset ) {
            float y = lineSize.Y / 2 + yOffset;
            float x = 0;
            bool firstPartInLine = true;
            

            switch ( _alignment ) {
                case HorizontalAlignment.Center:
                    x = (availableSize.X - lineSize.X) / 2;
                    break;
                case HorizontalAlignment.Right:
                    x = availableSize.X - lineSize.X;
                    break;
            }
            for ( int j = lineStart; j < lineStart + linePartCount; j++ ) {
                if ( !firstPartInLine ) {
                    // Spacing uses the same rule as MeasureCore, so the placed positions match the
                    // measured width.
                    x += _parts[ j ].Font.MeasureString( " " ).X * _parts[ j ].Scale;
                }
                firstPartInLine = false;

                if ( _parts[ j ].Type == PartType.Text ) {
                    // Color bytes are converted to the 0 to 1 range, and alpha is multiplied by
                    // Alpha, so an opaque part with Alpha 0.5 draws at half opacity. With a drop
                    // shadow, the shadow offset is 0.2 of the font's line spacing times the scale
                    // on both axes; a line spacing of 20 at scale 1 gives (4, 4).
                    Sprite.Children.Add( new TextSprite( _parts[ j ].Font ) {
                        Color = new Color( _parts[ j ].Color.R / 255f, _parts[ j ].Color.G / 255f, _parts[ j ].Color.B / 255f, ((_parts[ j ].Color.A / 255f) * Alpha)),
                        HorizontalAlignment = TextHorizontalAlignment.Left,
                        VerticalAlignment = TextVerticalAlignment.Center,
                        Position = new Vector2( x, y ),
                        Text = _parts[ j ].Text,
                        Scale = new Vector2(_parts[ j ].Scale),
                        DropShadow = _parts[ j ].DropShadow ? new Vector2( _parts[ j ].Font.LineSpacing * _parts[ j ].Scale * 0.2f ) : Vector2.Zero
                    } );
                    // Advances by the scaled width computed during parsing, not by measuring the
                    // text again.
                    x += _parts[ j ].Size.X;
                }
                else if ( _parts[ j ].Type == PartType.Image ) {
                    // The origin is at the left edge and half the source height, so the image is
                    // vertically centered on y. The scale maps the source region onto Size; a
                    // 32x16 region with a Size of 64x32 draws at (2, 2).
                    Sprite.Children.Add( new FrameSprite( new Frame( _parts[ j ].Texture, _parts[ j ].SourceRectangle, new Vector2(0, _parts[j].SourceRectangle.Height / 2f), SpriteEffects.None) ) {
                        Color = new Color( _parts[ j ].Color.R / 255f, _parts[ j ].Color.G / 255f, _parts[ j ].Color.B / 255f, ((_parts[ j ].Color.A / 255f) * Alpha)),
                        Scale = new Vector2(_parts[ j ].Size.X / _parts[ j].SourceRectangle.Width, _parts[j].Size.Y / _parts[j].SourceRectangle.Height),
                        Position = new Vector2( x, y ),
                    } );
                    x += _parts[ j ].Size.X;
                }
            }
        }

        protected override Vector2 ArrangeCore( Vector2 arrangeSize ) {
            // Ignores the offered size and returns the size from the last measure, which must
            // already have run.
            return _layoutSize;
        }
    }
}
