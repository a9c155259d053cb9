/*
 * Builds a fixed-height list button for the zoom UI. It has an icon and a text label on the left,
 * and a right-aligned stack holding an arrow image that starts with the "NoArrow" texture. Text,
 * icon and color properties pass straight through to the inner TextBlock and Image. On focus, the
 * label pulses around the selected text color through a chain of two animations. On focus loss,
 * the running animation is stopped and the normal text color is restored.
 */
using MiveNix.Screens;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Animation;


namespace MiveNix.Layout
{
	public abstract class ButtonBase : ItemBase
	{
        /// <summary>
        /// Row height in pixels; it is also used as the icon's width and height, so the default
        /// icon is a 38×38 square.
        /// </summary>
        public const int c_buttonHeight = 38;
        public const float c_fontScale = 0.5f;

        protected TextBlock TextBlock  { get; set; }
        protected Image Image { get; set; }

        /// <summary>
        /// Holds the fade stage that is currently running. The Complete handler swaps the looping
        /// stage into this field, so stopping this field stops whichever stage is live.
        /// </summary>
        private ColorFromToAnimation _fadeAnimation;


        protected StackPanel _stackPanel;
        protected Frame _noArrowFrame;
        protected Frame _arrowFrame;
        protected StackPanel _rightStack;
        protected Image _aButton;
        protected Image _arrowImage;


        public ButtonBase(ScreenLayer layer, string text, SpriteFont font) : base(layer)
        {
            Height = c_buttonHeight;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            
            TextBlock = new TextBlock(font)
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
                Scale = new Vector2(c_fontScale),
                Color = TextColor
            };

            // Set only after the TextBlock exists, because the Text property writes through to it.
            Text = text;

            Image = new Image
            {
                Width = c_buttonHeight,
                Height = c_buttonHeight,
                VerticalAlignment = VerticalAlignment.Center
            };

            _stackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };

            _stackPanel.Children.Add(Image);
            _stackPanel.Children.Add(TextBlock);
            Children.Add(_stackPanel);

            // Both arrow frames are loaded here, but only the no-arrow frame is shown. The arrow
            // frame is kept in a protected field for derived types to swap in.
            _noArrowFrame = new Frame(layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("NoArrow"));
            _arrowFrame = new Frame(layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("PageArrow"));

            _rightStack = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            Children.Add(_rightStack);

            _arrowImage = new Image(_noArrowFrame)
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };

            _rightStack.Children.Add(_arrowImage);
        }

        #region Properties
        public string Text
        {
            get { return TextBlock.Text; }
            set { TextBlock.Text = value; }
        }

        public Frame Icon
        {
            get { return Image.Frame; }
            set { Image.Frame = value; }
        }

        public Color IconColor
        {
            get { return Image.Color; }
            set{ Image.Color = value; }
        }

        public virtual bool HasAction { get { return false; } }
        #endregion

        #region Properties
        public Vector2 TextScale
        {
            get { return TextBlock.Scale; }
            set { TextBlock.Scale = value; }
        }

        public virtual float IconHeight
        {
            get { return Image.Height; }
            set {Image.Height = value;}
        }

        public virtual float IconWidth
        {
            get { return Image.Width; }
            set { Image.Width = value; }
        }

        public override Color TextColor
        {
            get { return base.TextColor; }
            set
            {
                base.TextColor = value;
                TextBlock.Color = value;
            }
        }
        #endregion

        /// <summary>
        /// Replaces any previous overlay with a single child image the size of the icon, shifted up
        /// and left by half the icon width. With the default 38-pixel icon, that shift is -19 on
        /// both axes.
        /// </summary>
        public void SetOverlayIconImage(Frame frame)
        {
            Image.Children.Clear();

            var overlayImage = new Image(frame)
            {
                Width = Image.Width,
                Height = Image.Height,
                Margin = new Thickness(-Image.Width / 2, -Image.Width / 2, 0, 0)
            };

            Image.Children.Add(overlayImage);
        }

        private void StopFadeAnimation()
        {
            if (_fadeAnimation != null)
            {
                _fadeAnimation.Stop();
                _fadeAnimation = null;
            }
        }

        #region EventHandlers

        public override void OnGotFocus()
        {
            base.OnGotFocus();

            // Snaps to the selected color first, so the brighten stage starts from it rather than
            // from the unfocused color.
            TextBlock.Color = SelectedTextColor;

			_fadeAnimation = new ColorFromToAnimation(ScreenLayer.Screen.ClockManager)
			{
				From = TextBlock.Color,
				To = SelectedTextColor * 1.3f,
				Duration = 0.5,
				Apply = (v) => TextBlock.Color  = v
			};

			// After the half-second brighten, a second animation starts from the current color and
			// fades toward 0.7 of the selected color and back, repeating until stopped. XNA scales
			// every channel, alpha included, so DarkOrange (255,140,0,255) brightens to about
			// (255,182,0,255) and dims to about (178,98,0,178).
			_fadeAnimation.Complete += (s,e) =>
			{
				_fadeAnimation = new ColorFromToAnimation(ScreenLayer.Screen.ClockManager)
				{
					From = TextBlock.Color,
					To = SelectedTextColor * 0.7f,
					Duration = 1,
					AutoReverse = true,
					ProgressTransform = ProgressTransforms.Snake,
					RepeatCount = int.MaxValue,
					Apply = (v) => TextBlock.Color  = v
				};

				_fadeAnimation.Start();
			};
			
			_fadeAnimation.Start();
        }

        public override void OnLostFocus()
        {
            base.OnLostFocus();
            // Stopped first so that no later animation step overwrites the color restored below.
            StopFadeAnimation();

            TextBlock.Color = TextColor;
        }
        #endregion
    }
}
