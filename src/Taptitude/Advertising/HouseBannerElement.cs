/*
 * Layout element for a house banner: a textured border holding a stack panel of an icon image
 * followed by a text flow, stacked horizontally or vertically. OnSizeChanged divides the element's
 * Width and Height between image and text, and SetTextContent swaps the XML the text flow shows.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Layout;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace Taptitude.Advertising
{
    public class HouseBannerElement : Element
    {
        private const float _borderThickness = 10;
        private const int _imgSizeMax = 64;
        private const float _imgMargin = 0;
        private int _imgSize;
        private Orientation _orientation;
        private TextFlow _textFlow;
        private Image _image;
        private Element _tileBackgroundElement;

        public HouseBannerElement(Texture2D icon, Orientation orientation, ContentManager content)
        {
            _orientation = orientation;

            _tileBackgroundElement = new Border(content.Load<Texture2D>("GroupItemBoth"),
                    new Thickness(_borderThickness));
            Children.Add(_tileBackgroundElement);

            var container = new StackPanel { Orientation = _orientation };
            _tileBackgroundElement.Children.Add(container);

            _image = new Image(new Frame(icon))
            {
                Margin = new Thickness(_imgMargin)
            };
            container.Children.Add(_image);
            // Each child is centered across the stack direction.
            if (_orientation == Orientation.Horizontal)
            {
                _image.VerticalAlignment = VerticalAlignment.Center;
            }
            else
            {
                _image.HorizontalAlignment = HorizontalAlignment.Center;
            }

            _textFlow = new TextFlow(content);
            if (_orientation == Orientation.Horizontal)
            {
                _textFlow.VerticalAlignment = VerticalAlignment.Center;
            }
            else
            {
                _textFlow.HorizontalAlignment = HorizontalAlignment.Center;
            }

            // Sizes the children from the Width and Height present at construction; HouseBannerAd
            // calls OnSizeChanged again after setting the real size.
            OnSizeChanged();

            container.Children.Add(_textFlow);
        }

        public void OnSizeChanged()
        {
            // The icon is square: the smaller inner dimension after two border thicknesses, capped
            // at 64. For 320x50 that is min(300, 30, 64) = 30.
            _imgSize = (int)Math.Min(Math.Min((int)Width - _imgMargin - _borderThickness * 2, (int)Height - _imgMargin - _borderThickness * 2), _imgSizeMax);
            _image.Width = _image.Height = _imgSize;
            // Text gets what remains along the stack direction and the full other dimension, each
            // minus one border thickness. A horizontal 320x50 banner with a 30 icon gives width
            // 320-30-10 = 280 and height 50-10 = 40.
            _textFlow.Width = (_orientation == Orientation.Horizontal ? Width - _imgSize - _imgMargin : Width) - _borderThickness;
            _textFlow.Height = (_orientation == Orientation.Vertical ? Height - _imgSize - _imgMargin : Height) - _borderThickness;
        }

        public void SetTextContent(XElement content)
        {
            _textFlow.Content = content;
        }
    }
}
