/*
 * Shows an integer value between a minimum and maximum as a horizontal bar with a draggable thumb,
 * optional minus and plus buttons and a text label, inside the subpage button layout it inherits.
 * Every change goes through the Value setter, which clamps the value, raises ValueChanged and sets
 * a dirty flag. The bar is rebuilt only on the next MeasureCore, which throws away the old bar and
 * creates a new one with new sprites. A touch near the thumb captures that touch id, and later
 * moves with the same id turn horizontal pixel offsets into value steps. D-pad left and right step
 * the value by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Graphics;
using MiveNix.Core;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Input;
using Microsoft.Xna.Framework;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;
using MiveNix.Content;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Taptitude.Descriptors;

namespace Taptitude.Layout
{
    public class SliderControl : SuperSubpageButton
    {
        /// <summary>
        /// Raised on every Value assignment, including ones where clamping leaves the value
        /// unchanged, such as pressing minus at the minimum.
        /// </summary>
        public EventHandler ValueChanged;
        private int _value;
        private Element _sliderElement;
        private Element _progElement;
        private TaptitudeRectangleSprite _thumb;
        private int _min;
        private int _max;
        /// <summary>
        /// Dirty flag set by the Value setter and cleared by MeasureCore. It is the only trigger
        /// for rebuilding the bar, so changes to SliderWidth or SliderColorFade show only after the
        /// next value change.
        /// </summary>
        private bool _fValueChanged;

        private Color _slideColor = Color.Turquoise;

        public SliderControl(ScreenLayer layer, string text, SpriteFont font, int min, int max)
            : base(layer, text, font)
        {
            SliderColorFade = 0.25f;
            _min = min;
            _max = max;
            HideArrow = true;
            // Assigning through the setter rather than the field sets the dirty flag, so the first
            // measure pass builds the bar.
            Value = _min;
        }

        public int Value
        {
            get { return _value; }
            set
            {
                _fValueChanged = true;
                // Clamped into [_min, _max]. For example, with range 0..10, setting 14 stores 10
                // and setting -3 stores 0.
                _value = Math.Min(_max, Math.Max(_min, value));
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        public string ExtendedQuantityText { get; set; }

        public Color SliderColor
        {
            set
            {
                _slideColor = value;
                if (_progElement != null)
                {
                    // Only the filled part is recoloured at once. The unfilled part keeps its old
                    // tint until ShowSlider builds it again.
                    _progElement.Color = value;
                }
            }
            get { return _slideColor; }
        }


        public bool HidePlusMinus { get; set; }

        /// <summary>
        /// Id of the touch that grabbed the thumb, or -1 when none is held. IsEngaged and the
        /// gesture overrides read it.
        /// </summary>
        private int _touchID = -1;

        /// <summary>
        /// Pixel width used both to lay out the bar and to turn drag distance into a value change
        /// in HandleThumbDelta.
        /// </summary>
        private float _sliderWidth = 275f;


        public bool HideText { get; set; }

        public float SliderColorFade
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds the whole bar from a progress fraction in 0..1. Each call inserts a new panel
        /// at index 1 of the inherited vertical stack, so the previous panel is removed first to
        /// keep a single bar in the layout.
        /// </summary>
        private void ShowSlider(float progress)
        {
            if (_sliderElement != null && _sliderElement.Parent != null)
            {
                _sliderElement.Parent.Children.Remove(_sliderElement);
            }

            // When the minimum is positive the filled part gets 20 extra pixels, so in that case
            // the filled and unfilled widths together exceed _sliderWidth by 20.
            float topMargin = _min > 0 ? 20.0f : 0;

            _sliderElement = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 00, 40, 0),
                Width = _sliderWidth,
                Height=15
            };

            if (!HidePlusMinus)
            {
                GameButton minusButton =
                    new GameButton(this.ScreenLayer.Screen.Content, this.ScreenLayer, Color.LightGreen, Color.Turquoise)
                    {
                        Margin = new Thickness(-60, -30, 15, 0),
                        Width=40,
                        Height=40,
                        VerticalAlignment = VerticalAlignment.Center,
 SuperText =
                        "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"1.0\">-</Text>"

                    };

                // The button steps through the setter, so clamping, the event and the rebuild all
                // apply.
                minusButton.Pressed += (s, e) => Value = Value - 1 ;
                _sliderElement.Children.Add(minusButton);
            }

            // Example: with range 0..10, Value 4 and width 275, progress is 0.4, so this part is
            // 110 pixels wide and the unfilled part below is 165.
            _progElement = new Element()
            {
                Width = topMargin + _sliderElement.Width * progress,
                Height = 15
            };

            _progElement.Sprite = new TaptitudeRectangleSprite(this.ScreenLayer.Screen.ScreenManager.Game.Content)
            {
                StrokeColor = Color.Transparent
            };
            _progElement.Color = _slideColor;
            _sliderElement.Children.Add(_progElement);

            Element perHolder = new Element()
            {
                Width = _sliderElement.Width * (1 - progress),
                Height = 15
            };
            perHolder.Sprite = new TaptitudeRectangleSprite(this.ScreenLayer.Screen.ScreenManager.Game.Content)
            {
                StrokeColor = Color.Transparent
            };
            // The unfilled part uses the same colour scaled by SliderColorFade (0.25 by default),
            // so it shows as a dimmer track.
            perHolder.Color = _slideColor * SliderColorFade;
            _sliderElement.Children.Add(perHolder);

            // The thumb is a child of the filled part's sprite, placed at half that part's width.
            // The touch handlers measure against its root position, and each rebuild replaces it
            // with a new thumb.
            _thumb = new TaptitudeRectangleSprite(this.ScreenLayer.Screen.ScreenManager.Game.Content)
            {
                Color = Color.Black,
                StrokeColor = HasFocus ? SelectedTextColor : TextColor,
                StrokeThickness = 2,
                Width = 10,
                Height = 20,
                Position = new Vector2(_progElement.Width / 2, 0),
                Tag = this
            };

            _progElement.Sprite.Children.Add(_thumb);


            if (!HidePlusMinus)
            {
                GameButton plusButton =
                    new GameButton(this.ScreenLayer.Screen.Content, this.ScreenLayer, Color.LightGreen, Color.Turquoise)
                    {
                        Margin = new Thickness(15, -30, 0, 0),
                        Width = 40,
                        Height = 40,
                        VerticalAlignment = VerticalAlignment.Center,
                        SuperText =
                         "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"1.0\">+</Text>"
                    };

                plusButton.Pressed += (s, e) => Value = Value + 1;
                _sliderElement.Children.Add(plusButton);
            }

            _vertStack.Children.Insert(1, _sliderElement);
        }

        public override bool OnBeginAction(InputMapper sender, ActionEventArgs e)
        {
            // Handled on both begin and repeat so that holding the D-pad keeps stepping the value.
            OnAction(e);
            return base.OnBeginAction(sender, e);
        }

        public override bool OnRepeatAction(InputMapper sender, ActionEventArgs e)
        {
            OnAction(e);
            return base.OnRepeatAction(sender, e);
        }

        private void OnAction(ActionEventArgs e)
        {
            if (e.Action.Name == "DPadRight")
            {
                Value = Value + 1;
            }
            else if (e.Action.Name == "DPadLeft")
            {
                Value = Value - 1;
            }
        }

        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            if (_fValueChanged)
            {
                _fValueChanged = false;
                // Progress is (Value - min) / (max - min). For range 5..15 with Value 12 that is
                // 7/10 = 0.7.
                float dvalue = Value - _min;
                float drange = _max - _min;
                // An empty or inverted range would divide by zero. Using 1/1 instead gives a
                // full bar.
                if (drange <= 0)
                {
                    dvalue = 1;
                    drange = 1;
                }

                ShowSlider(dvalue / drange);

                // The label comes from LevelManager.CountConverter, with ExtendedQuantityText
                // appended when set. With HideText set it is built but never shown.
                string countText = LevelManager.CountConverter(Value);

                if (ExtendedQuantityText != null)
                {
                    countText += ExtendedQuantityText;
                }

                if (!HideText)
                {
                    SetValue1(countText);
                }
            }


            return base.MeasureCore(availableSize);
        }


        private void HandleThumbDelta(float delta)
        {
            // The pixel offset becomes a fraction of the bar width, then a fraction of the range,
            // then whole steps. For example, width 275, range 0..100 and a 55 pixel offset give
            // 0.2 * 100 = 20. Offsets worth under half a step round to 0, and Math.Round by
            // default rounds exact halves to the even number.
            float perDelta = delta / _sliderWidth;
            float deltaValue = perDelta * (_max - (float)_min);

            Value +=(int) Math.Round(deltaValue);

            // Only the current thumb's stroke is updated here. A later rebuild creates a new thumb
            // that applies the same focus rule.
            if (HasFocus)
            {
                _thumb.StrokeColor = SelectedTextColor;
            }
            else
            {
                _thumb.StrokeColor = TextColor;
            }
        }

        public override bool OnTouchBegin(int id, Microsoft.Xna.Framework.Vector2 position)
        {
            Vector2 thumbPosition = _thumb.GetRootPosition();
            // A touch within 30 pixels of the thumb's root position grabs it. The value then moves
            // by the horizontal distance from the thumb to the touch, and the control takes focus.
            if ((thumbPosition - position).Length() < 30)
            {
                _touchID = id;
                HandleThumbDelta(position.X - thumbPosition.X);
                HasFocus = true;
                return true;
            }

            return base.OnTouchBegin(id, position);
        }

        public override bool OnTouchMove(int id, Microsoft.Xna.Framework.Vector2 position)
        {
            if (id == _touchID)
            {
                // Each move is measured against the thumb's current position, which changes only
                // after a measure pass rebuilds the bar. Moves that arrive before that are
                // measured from the old spot.
                HandleThumbDelta(position.X - _thumb.GetRootPosition().X);
                return true;
            }

            return base.OnTouchMove(id, position);
        }

        public override bool OnTouchEnd(int id, Microsoft.Xna.Framework.Vector2 position)
        {
            if (id == _touchID)
            {
                _touchID = -1;

                // On release, focus goes to the owning page when there is one. The touch id is
                // cleared either way.
                if (Group != null && Group.Page != null)
                    Group.Page.HasFocus = true;

                return true;
            }

            return base.OnTouchEnd(id, position);
        }

        public bool IsEngaged
        {
            get { return _touchID != -1; }
        }

        public override bool OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            // While a touch holds the thumb, flicks and drags are consumed here instead of
            // reaching the base class.
            return _touchID != -1 ? true : base.OnFlick(position, delta, timeStamp);
        }

        public override bool OnFreeDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return _touchID != -1 ? true : base.OnFreeDrag(position, delta, timeStamp);
        }

        public override bool OnVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return _touchID != -1 ? true : base.OnVerticalDrag(position, delta, timeStamp);
        }

        public float SliderWidth {
            get { return _sliderWidth; }
            set { _sliderWidth = value; }
        }
    }
}
