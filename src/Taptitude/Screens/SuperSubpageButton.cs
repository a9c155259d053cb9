/*
 * Extends a two-row subpage button with up to three status icons on the right, one or two coloured
 * value lines, and a progress bar under the first row. Values and progress can be set directly or
 * bound to functions. Bound functions are read again on every measure pass, so bound lines and the
 * bar are torn down and rebuilt each layout. Status icons come from a fixed pool of three images
 * made in the constructor: AddStatus hands them out in turn and ClearStatus returns them all.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Orientation = MiveNix.Layout.Orientation;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public class SuperSubpageButton : Taptitude.Layout.TwoRowSubPageButton
    {
        //-----------------------------------------------------------------------------------------
        #region Constants
        public const float c_iconScale = 1.8f;
        #endregion

        //-----------------------------------------------------------------------------------------
        #region Members
        private int _maxStatuses = 3;
        /// <summary>
        /// Color of the progress bar's filled part. The unfilled part uses the same color at a
        /// quarter strength.
        /// </summary>
        public Color ProgressColor { get; set; }
        private StackPanel _statusStackPanel;
        private TextBlock _valueText;
        private TextBlock _valueText2;
        private StackPanel _valueStack;
        /// <summary>
        /// A pool of three reusable images. They join the status panel only when AddStatus hands
        /// them out.
        /// </summary>
        private List<Image> _statusImages = new List<Image>();
        /// <summary>
        /// Index of the next free pool image, and also the number of icons now shown.
        /// </summary>
        private int _numStatusUsed = 0;
        private Element _progressElement;

        /// <summary>
        /// These stay null until bound. When set, MeasureCore reads them on each pass.
        /// </summary>
        private Func<float> _progressBind;
        private Func<string> _value1Bind;
        private Func<string> _value2Bind;
        #endregion

        //-----------------------------------------------------------------------------------------
        #region Construction
        public SuperSubpageButton(ScreenLayer layer, string text, SpriteFont font)
            : base(layer, text, true, font)
        {
            ProgressColor = Color.Turquoise;

            _statusStackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 30, 0)
            };

            // Must keep all the images on the stack in case their values get updated
            for (int i = 0; i < _maxStatuses; i++)
            {
                // Each pool image starts fully transparent (alpha 0) and becomes visible only when
                // AddStatus sets it to White. The margins of −10 and +10 shift it left without
                // changing the total spacing.
                Image newImage = new Image()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Color = Color.White * (0 / 255f),
                    Margin = new Thickness(-10, 0, 10, 0)
                };

                newImage.Width = 38;
                newImage.Height = newImage.Width;

                _statusImages.Insert(0, newImage);
            }

            // Only the empty panel is added here; images are moved in by AddStatus.
            Children.Add(_statusStackPanel);
        }
        #endregion

        //-----------------------------------------------------------------------------------------
        #region Properties
        public void SetStatusAlignment(VerticalAlignment alignment)
        {
            _statusStackPanel.VerticalAlignment = alignment;
        }

        public override bool HideArrow
        {
            get
            {
                return base.HideArrow;
            }
            set
            {
                base.HideArrow = value;

                // Only true changes the margin, dropping the 30-pixel right gap. False leaves
                // whatever margin is current.
                if( value == true)
                {
                    _statusStackPanel.Margin = new Thickness(0, 0, 0, 0);
                }
            }
        }

        public bool ValuesOnSameRow { get; set; }
        #endregion

        //-----------------------------------------------------------------------------------------
        #region Public Methods

        public void SetValue1(string value)
        {
            // The old block is removed from whichever parent holds it, either the vertical stack
            // or the same-row stack. Passing null leaves the line removed with nothing put back.
            if( _valueText != null && _valueText.Parent != null)
            {
                _valueText.Parent.Children.Remove(_valueText);
            }

            if (value != null)
                SetValueCore(value, Color.LightGreen, out _valueText);
        }

        public void SetValue2(string value)
        {
            if (_valueText2 != null && _valueText2.Parent != null)
            {
                _valueText2.Parent.Children.Remove(_valueText2);
            }

            if (value != null)
                SetValueCore(value, Color.Turquoise, out _valueText2);
        }

        private void SetValueCore(string value, Color color, out TextBlock valueText)
        {
            // The same-row stack is made once, on the first value added while ValuesOnSameRow is
            // true, and then reused for both values.
            if (ValuesOnSameRow && _valueStack == null)
            {
                _valueStack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                };

                _vertStack.Children.Add(_valueStack);
            }


            // Value lines use the base button's font at 0.375 scale. Only the stacked layout keeps
            // a right margin of 40.
            valueText = new TextBlock(base.TextBlock.Font)
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = ValuesOnSameRow ? new Thickness(10, 0, 0, 0) : new Thickness(10, 0, 40, 0),
                Text = value,
                Scale = new Vector2(0.375f),
                Color = color
            };

            if (!ValuesOnSameRow)
                _vertStack.Children.Add(valueText);
            else
                _valueStack.Children.Add(valueText);
        }

        /// <summary>
        /// Adds the status.
        /// </summary>
        /// <param name="status">The status frame.</param>
        public void AddStatus(Frame status)
        {
            // A fourth or later status is ignored until ClearStatus runs.
            if (_numStatusUsed >= _maxStatuses)
                return;

            // Pool images are reused in order, and each one's frame is overwritten every time it
            // is handed out again.
            Image image = _statusImages[_numStatusUsed];
            image.Color = Color.White;
            image.Frame = status;
            _numStatusUsed++;

            _statusStackPanel.Children.Add(image);
        }

        /// <summary>
        /// Clears the status.
        /// </summary>
        public void ClearStatus()
        {
            // Resetting the index lets the same three images be handed out again from the start.
            _numStatusUsed = 0;
            _statusStackPanel.Children.Clear();
        }

        /// <summary>
        /// Shows the progress.
        /// </summary>
        /// <param name="progress">The progress.</param>
        public void ShowProgress(float progress)
        {
            // A previous bar is removed so that repeated calls never show two bars.
            if (_progressElement != null && _progressElement.Parent != null)
                _progressElement.Parent.Children.Remove(_progressElement);

            Color activeColor = ProgressColor;

            _progressElement = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 40, 0),
                Width = 275,
                Height = 15
            };

            // The 275-pixel track is split by progress. For example, 0.4 gives a 110-pixel filled
            // part and a 165-pixel unfilled part.
            Element activeElement = new Element()
            {
                Width = 275 * progress,
                Height = 15
            };

            activeElement.Sprite = new TaptitudeRectangleSprite(ScreenLayer.Screen.ScreenManager.Game.Content)
            {
                StrokeColor = Color.Transparent
            };

            activeElement.Color = activeColor;

            _progressElement.Children.Add(activeElement);

            Element inactiveElement = new Element()
            {
                Width = 275 * (1 - progress),
                Height = 15
            };

            

            inactiveElement.Sprite = new TaptitudeRectangleSprite(ScreenLayer.Screen.ScreenManager.Game.Content)
            {
                StrokeColor = Color.Transparent
            };
            
            inactiveElement.Color = activeColor * 0.25f;

            _progressElement.Children.Add(inactiveElement);

            // Inserting at index 1 puts the bar directly after the first row of the vertical stack
            // rather than at the end.
            _vertStack.Children.Insert(1, _progressElement);
        }

        public void BindProgress(Func<float> value)
        {
            _progressBind = value;
            // The function is read at once, so the bar is correct before the first measure pass.
            ShowProgress(_progressBind());
        }

        public void BindValue1(Func<string> value)
        {
            _value1Bind = value;
            SetValue1(_value1Bind());
        }

        /// <summary>
        /// Returns null if BindValue1 was never called.
        /// </summary>
        public Func<string> GetBindValue1()
        {
            return _value1Bind;
        }

        public void BindValue2(Func<string> value)
        {
            _value2Bind = value;
            SetValue2(_value2Bind());
        }

        public Func<string> GetBindValue2()
        {
            return _value2Bind;
        }
        #endregion

        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            // Every measure pass calls the bound functions and replaces the bar and value blocks
            // with new ones, so changes in bound data show without any explicit update.
            if (_progressBind != null)
                ShowProgress(_progressBind());

            if (_value1Bind != null)
                SetValue1(_value1Bind());

            if (_value2Bind != null)
                SetValue2(_value2Bind());

            return base.MeasureCore(availableSize);
        }
    }
}
