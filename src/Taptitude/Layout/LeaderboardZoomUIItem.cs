/*
 * Builds one leaderboard row holding a rank number, a player name, a score and a relative time,
 * plus an optional icon and a "hot" badge. The constructor picks one of two layouts from the root
 * size, once, and never revisits it. In one layout the text blocks sit directly in the row. In the
 * other, a 57-pixel icon sits on the left and the text goes in a two-line stack beside it. The
 * Date setter turns the timestamp into text such as "5m ago" and sets IsHot. A hot date adds a
 * badge image to the row.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Layout
{
    public class LeaderboardZoomUIItem : ItemBase
    {
        #region Constants
        /// <summary>
        /// Base row height. The icon layout multiplies it by 1.5, which gives 57, the same as the
        /// icon's width and height.
        /// </summary>
        private const int c_buttonHeight = 38;
        private const float c_fontScale = 0.5f;
        #endregion
        #region Fields
        private readonly TextBlock _date;
        private readonly TextBlock _itemCountText;
        private readonly EffectTextBlock _name;
        private readonly TextBlock _score;
        private Image _image;
        private DateTime _dateTime;
        private int _itemCount;
        private ContentManager _content;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LeaderboardZoomUIItem"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="font">The font.</param>
        public LeaderboardZoomUIItem(ScreenLayer layer, SpriteFont font, ContentManager content)
            : base(layer)
        {
            _content = content;
            Height = c_buttonHeight;
            _score = new TextBlock(font)
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(3, 0, 0, 10),
                Scale = new Vector2(c_fontScale),
                Color = TextColor
            };

            // The name is an EffectTextBlock rather than a TextBlock so that its per-letter
            // sprites can be exposed through NameSprites.
            _name = new EffectTextBlock(font)
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(47, 28, 0, 0),
                Scale = new Vector2(c_fontScale),
                Color = TextColor
            };

            _date = new TextBlock(font)
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 0, 10),
                Scale = new Vector2(0.35f),
                Color = Color.SlateGray
            };

            _itemCountText = new TextBlock(font)
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0),
                Scale = new Vector2(c_fontScale),
                Color = TextColor
            };

            
            // True when the root is taller than wide. Only this branch shows _image; the other
            // layout keeps an image that is never added as a child.
            bool horizontalMode = ScreenLayer.LayoutManager.RootSize.X < ScreenLayer.LayoutManager.RootSize.Y;
            // In this layout all four blocks are direct children of the row. They are told apart
            // only by their alignments and margins, such as the name's left margin of 47 and top
            // margin of 28.
            if (!horizontalMode)
            {
                _image = new Image();

                Children.Add(_itemCountText);
                Children.Add(_score);
                Children.Add(_name);
                Children.Add(_date);
            }
            else
            {
                // 38 × 1.5 = 57, so the row is as tall as the icon.
                Height *= 1.5f;
                _date.VerticalAlignment = VerticalAlignment.Bottom;

                _image = new Image()
                {
                    Width = 57,
                    Height = 57,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                };

                // The left margin equals the icon width, so the text column starts just to the
                // right of the icon.
                var textStack = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(_image.Width, 0, 0, 0)
                };

                // These are plain Elements, not stacks, so the two children in each one place
                // themselves by their own alignment and margin within a shared line.
                var topStack = new Element();
                var bottomStack = new Element();

                topStack.Children.Add(_itemCountText);
                topStack.Children.Add(_name);
                bottomStack.Children.Add(_score);
                bottomStack.Children.Add(_date);

                textStack.Children.Add(topStack);
                textStack.Children.Add(bottomStack);

                Children.Add(_image);
                Children.Add(textStack);
            }

            StaticLayout = true;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public Frame Icon
        {
            get
            {
                // _image is assigned in both branches, so these accessors always have an image to
                // read or write.
                return _image.Frame;
            }
            set
            {
                _image.Frame = value;
            }
        }
        
        public System.Collections.Generic.IEnumerable<TextSprite> NameSprites
        {
            get
            {
                // The sprites come from the name's last rebuild; setting Name again replaces them.
                return _name.TextSprites;
            }
        }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTime Date
        {
            get { return _dateTime; }
            set
            {
                _dateTime = value;
                // Elapsed time is measured from UtcNow, so the stored value is treated as a UTC
                // time.
                TimeSpan dt = DateTime.UtcNow - _dateTime;

                // weird date diff (probably sent from different zone), zero it out
                if (dt.TotalMinutes < 0)
                    dt = TimeSpan.Zero;

                // IsHot is cleared first, so only the two recent branches below can set it.
                IsHot = false;

                // Under a minute shows whole seconds and is always hot; 45.9 s gives "45s ago".
                // Under an hour shows truncated minutes and is hot below 10 minutes; 7.5 minutes
                // gives "7m ago" and hot. Under a day shows truncated hours; 5 h 59 m gives "5h
                // ago".
                if (dt.TotalMinutes < 1)
                {
                    int diff = (int)dt.TotalSeconds;
                    _date.Text = string.Format("{0}s ago", diff);
                    IsHot = true;
                }
                else if (dt.TotalHours < 1)
                {
                    int diff = (int)dt.TotalMinutes;
                    _date.Text = string.Format("{0}m ago", diff);
                    IsHot = dt.TotalMinutes < 10;
                }
                else if (dt.TotalDays < 1)
                {
                    int diff = (int)dt.TotalHours;
                    _date.Text = string.Format("{0}h ago", diff);
                }
                else
                {
                    // Older entries show a calendar date. In a .NET format string, "/" is replaced
                    // by the current culture's date separator.
                    _date.Text = string.Format("{0:M/d/yyyy}", _dateTime);
                }

                if (IsHot)
                {
                    Image hot = new Image()
                    {
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Height = 68.4f,
                        Color = Color.White * 1f,
                        Frame = new Frame(_content.Load<Texture2D>(@"Icons\hot"))
                    };
                    // The width is scaled by the row height over the texture height, not by the
                    // texture's own width. With a texture 76 pixels tall: 68.4 × 38 / 76 = 34.2.
                    hot.Width = 68.4f * ((float)c_buttonHeight / hot.Frame.Texture.Height);

                    // Both sides shrink to three quarters. With the 76-pixel example the badge
                    // ends up 51.3 × 25.65.
                    hot.Height *= 0.75f;
                    hot.Width *= 0.75f;
                    Children.Add(hot);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hot.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is hot; otherwise, <c>false</c>.
        /// </value>
        public bool IsHot { get; protected set; }

        /// <summary>
        /// Gets or sets the itemNumber.
        /// </summary>
        /// <value>
        /// The itemNumber.
        /// </value>
        public int ItemNumber
        {
            get { return _itemCount; }
            set
            {
                _itemCount = value;
                // Rank 3 displays as "3.".
                _itemCountText.Text = _itemCount + ".";
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public String Name
        {
            get { return _name.Text; }
            // Each assignment rebuilds the name's per-letter sprites.
            set { _name.Text = value; }
        }

        public Color NameColor
        {
            get { return _name.Color; }
            // The letters copy this color when Name is assigned, so setting the color before the
            // name gives every letter that color.
            set { _name.Color = value; }
        }

        /// <summary>
        /// Gets or sets the score.
        /// </summary>
        /// <value>
        /// The score.
        /// </value>
        public String Score
        {
            get { return _score.Text; }
            // The leading spaces push the score rightward inside its left-aligned block, beside
            // the rank. The getter returns the padded string, not the value that was passed in.
            set { _score.Text = "           "+ value; }
        }
        #endregion
    }
}
