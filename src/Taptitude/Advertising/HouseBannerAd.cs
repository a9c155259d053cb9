/*
 * Full-screen renderer for one house banner. LoadAd reads Icon, Text, Orientation and Url from the
 * Tag JSON, builds a HouseBannerElement and attaches its sprite under a root sprite. The
 * ScaleFactor, Size and Space setters scale that root, size the element and center it in the
 * space. Update rotates the text every 5 seconds and reruns layout, DrawCore draws the root, and a
 * tap inside its scaled bounds opens the Url.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json.Linq;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using System.Xml.Linq;

namespace Taptitude.Advertising
{
    class HouseBannerAd : FullScreenRenderer
    {
        private Vector2 _size;
        private float _scaleFactor;
        private Rectangle _space;
        private Sprite _layoutRoot;
        private List<XElement> _textContent;
        private int _textContentIdx;
        private string _url;
        private TimeSpan _elapsedRotationTime;
        /// <summary>
        /// Interval between text changes. Update resets the elapsed time to zero, dropping any
        /// overshoot.
        /// </summary>
        private TimeSpan _rotationTime = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The identity, so only the root sprite's own Position and Scale place the banner.
        /// </summary>
        private Matrix _baseTransform = Matrix.Identity;

        private HouseBannerElement _adView;

        public HouseBannerAd(SpacialManager manager)
            : base(manager)
        {
            _layoutRoot = new Sprite();
        }

        /// <summary>
        /// Needs a non-null tag whose Text is an array of XML strings; a missing Text or malformed
        /// XML throws. UpdateTextContent runs here so the first entry shows immediately.
        /// </summary>
        public void LoadAd(JObject tag)
        {
            var icon = GetIconFromName((string)tag["Icon"]);
            _textContent = GetText((JArray)tag["Text"]);
            _textContentIdx = 0;
            _elapsedRotationTime = TimeSpan.Zero;
            var orientation = GetOrientation((string)tag["Orientation"]);
            _url = (string)tag["Url"];

            _adView = new HouseBannerElement(icon, orientation, SpacialManager.Game.Content);
            UpdateTextContent();
            _layoutRoot.Children.Add(_adView.Sprite);
        }

        private Orientation GetOrientation(string orient)
        {
            // Only the exact string "Vertical" gives vertical; anything else, including null, is
            // horizontal.
            return orient == "Vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        private List<XElement> GetText(JArray array)
        {
            var elements = new List<XElement>();
            foreach (var element in array)
            {
                elements.Add(XElement.Parse((string)element));
            }
            return elements;
        }

        /// <summary>
        /// Unrecognized or null names load the star icon.
        /// </summary>
        private Texture2D GetIconFromName(string name)
        {
            Texture2D texture = null;
            switch (name)
            {
                case "TaptitudeGold":
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\badge_gold");
                    break;
                case "Share":
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\share");
                    break;
                case "Credit":
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\credit");
                    break;
                case "Store":
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\store");
                    break;
                case "Rate":
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\rate");
                    break;
                case "Device":
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\local");
                    break;
                case "Flame":
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\hot");
                    break;
                default:
                    texture = SpacialManager.Game.Content.Load<Texture2D>("Icons\\star");
                    break;
            }
            return texture;
        }

        public float ScaleFactor 
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value; OnScaleChanged(); }
        }

        public Vector2 Size
        {
            get { return _size; }
            set { _size = value; OnSizeChanged(); }
        }

        public Rectangle Space
        {
            get { return _space; }
            set { _space = value; OnSpaceChanged(); }
        }

        /// <summary>
        /// Resizes the element only; its position is recomputed by a later Space or ScaleFactor
        /// assignment.
        /// </summary>
        private void OnSizeChanged()
        {
            if (_adView != null)
            {
                _adView.Width = _size.X;
                _adView.Height = _size.Y;
                _adView.OnSizeChanged();
            }
        }

        private void OnScaleChanged()
        {
            if (_adView != null)
            {
                // Centering is redone because the scaled footprint has changed.
                _layoutRoot.Scale = new Vector2(_scaleFactor);
                OnSpaceChanged();
            }
        }

        private void OnSpaceChanged()
        {
            if (_adView != null)
            {
                // Centers the scaled element. A 480x80 space at (0,0) with a 320x50 element at
                // scale 1 gives position (80, 15).
                _layoutRoot.Position = new Vector2(
                    _space.Left + (_space.Width - _adView.Width * _layoutRoot.Scale.X) / 2.0f,
                    _space.Top + (_space.Height - _adView.Height * _layoutRoot.Scale.Y) / 2.0f);
            }
        }

        public void OnTap(Vector2 position)
        {
            if (_layoutRoot == null)
                return;

            // The bounds come back in unscaled local coordinates. They are scaled and offset by
            // the root's transform so they can be compared with the screen-space tap.
            var rect = _layoutRoot.BoundingRectangle(1);
            rect.Min *= _layoutRoot.Scale;
            rect.Max *= _layoutRoot.Scale;
            rect.Min += _layoutRoot.Position;
            rect.Max += _layoutRoot.Position;
            if (BoundingRect.ContainsPoint(rect, position))
            {
                ProcessUrlAction();
            }
        }

        private void ProcessUrlAction()
        {
            if (_url != null)
            {
                HyperlinkZoomUIButton.ProcessUrlAction(
                    ServiceCache<PlatformServices>.Get(SpacialManager.Game),
                    SpacialManager.Game,
                    _url
                );
            }
        }

        public void Update(GameEngineTime time)
        {
            _elapsedRotationTime += time.ElapsedGameTime;
            if (_elapsedRotationTime > _rotationTime)
            {
                _elapsedRotationTime = TimeSpan.Zero;
                UpdateTextContent();
            }

            // update layout
            var host = _adView;
            // Layout runs every frame at the element's set size, so rotated text is measured and
            // arranged before the next draw.
            if (host == null)
                return;
            var availableSize = new Vector2(host.Width, host.Height);
            host.Measure(availableSize);
            host.Arrange(new BoundingRect(Vector2.Zero, availableSize));
        }

        /// <summary>
        /// Shows the entry at _textContentIdx and then advances the index, wrapping past the end:
        /// with three entries the order is 0, 1, 2, 0. Errors from setting content are ignored and
        /// the index still advances; with an empty list the lookup throws and is swallowed.
        /// </summary>
        private void UpdateTextContent()
        {
            if (_adView != null)
            {
                if (_textContentIdx >= _textContent.Count)
                {
                    _textContentIdx = 0;
                }
                try
                {
                    _adView.SetTextContent(_textContent[_textContentIdx]);
                }
                catch
                {
                }
                ++_textContentIdx;
            }
        }

        protected override void DrawCore(GameEngineTime time)
        {
            // Nothing is drawn until LoadAd has created the element.
            if (_adView != null)
                _layoutRoot.Draw(SpacialManager.DrawingContext, ref _baseTransform);
        }
    }
}
