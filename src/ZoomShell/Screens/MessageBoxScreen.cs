/*
 * Shows a modal text dialog: a bordered TextFlow holding the given XML content, with a title
 * centred at its top edge. When it activates, the title bounces up from zero scale and the title,
 * border and text fade in together. A timer created from Delay then controls when Start, A or B
 * may close the dialog, while a tap closes it at any time. Show and Dismiss add the screen to, or
 * remove it from, the game's screen stack through ZoomGame.TransitionToScreen.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace ZoomShell.Screens
{
    public class MessageBoxScreen : Screen
    {
		#region Fields and Constructor

		private Element _container;
		private TextBlock _titleTextBlock;
		private TextFlow _textFlow;
		private Border _border;
		private Timer _delayTimer;

		public MessageBoxScreen(ScreenManager manager, XElement textContent)
			: base(manager)
        {
			// A border with no texture and zero thickness, used only to group the framed text and
			// the title so they are sized and centred as one unit.
			_container = new Border(null, new Thickness(0));
			// The frame texture with its border thickness, which also pads the text flow inside
			// it.
			_border = new Border(ScreenManager.Game.Content.Load<Texture2D>("ZoomUIBorder"), new Thickness(13, 94, 13, 13));
			_textFlow = new TextFlow(Content) { Margin = new Thickness(10) };
			_textFlow.Content = textContent;

			// The title starts at scale zero and stays hidden until the OnActivated animation
			// grows it.
			_titleTextBlock = new TextBlock(ScreenManager.Game.Content.Load<SpriteFont>("Fonts\\Menu"))
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Top,
				Margin = new Thickness(0, 10, 0, 0),
				Scale = new Vector2(0)
			};
			
			_border.Children.Add(_textFlow);
			_container.Children.Add(_border);
			_container.Children.Add(_titleTextBlock);
			OverlayLayer.LayoutManager.RootElement.Children.Add(_container);
			
			// Goes through the Width property, so the 480 default is set on the container; callers
			// can override it with an object initializer after construction.
			Width = 480;
			_container.HorizontalAlignment = HorizontalAlignment.Center;
			_container.VerticalAlignment = VerticalAlignment.Center;
		}

		#endregion

		#region Properties and Methods

		/** Sets or gets the width of the dialog. */
        public float Width
        {
            get { return _container.Width; }
			set { _container.Width = value; }
        }

		/** Sets or gets the height of the dialog. */
        public float Height
        {
			get { return _container.Height; }
			set { _container.Height = value; }

        }

		/** Sets or gets the dialog title. */
		public string Title
        {
            get { return _titleTextBlock.Text; }
			set { _titleTextBlock.Text = value; }
        }

		/** Sets or gets the delay when the dialog appears. */
		public float Delay { get; set; }

		/** Shows the dialog. */
		public void Show()
		{
			((ZoomGame)ScreenManager.Game).TransitionToScreen(null, this);
		}

		/** Dismisses this dialog if tapped. */
		protected override void OnTap(Vector2 position, TimeSpan timeStamp)
		{
			Dismiss();
		}

		/** Dismisses this dialog if user press Start, A or B button. User can dismiss the dialog only if dialog delay is 0 or the delay time has passed. */
		protected override void OnEndAction(object sender, ActionEventArgs e)
		{
			// An action counts when no timer exists yet, or when the timer state is Playing and
			// the action came from the first player slot; only then do Start, A or B dismiss the
			// dialog.
			if (_delayTimer == null || (_delayTimer.State == ClockState.Playing && e.GamePad.Slot == PlayerSlot.First))
				if (e.Action.Name == "Start" || e.Action.Name == "A" || e.Action.Name == "B")
					Dismiss();
			base.OnEndAction(sender, e);
		}

		/// <summary>Dismiss this dialog.</summary>
		public void Dismiss()
		{
			((ZoomGame)ScreenManager.Game).TransitionToScreen(this, null);
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			// After a 0.25 offset, scales the title from its current scale (zero after
			// construction or deactivation) to 0.8 over 0.75 with a bounce.
			Vector2FromToAnimation vector = new Vector2FromToAnimation(ClockManager);
			vector.BeginOffset = .25;
			vector.From = _titleTextBlock.Scale;
			vector.To = new Vector2(.8f);
			vector.Duration = .75;
			vector.ProgressTransform = ProgressTransforms.Bounce;
			vector.Apply = v => _titleTextBlock.Scale = v;
			vector.Start();
			// Fades from 0 to 1 over 1.5, decelerating, with the same value driving the title, the
			// border and the text.
			FloatFromToAnimation alpha = new FloatFromToAnimation(ClockManager);
			alpha.From = 0;
			alpha.To = 1;
			alpha.Duration = 1.5;
			alpha.ProgressTransform = ProgressTransforms.Decelerate(2);
			alpha.Apply = v =>
			{
				// The byte channels are divided by 255 so the colour is rebuilt as floats, keeping
				// RGB and replacing only alpha with v.
				_titleTextBlock.Sprite.Color = new Color(_titleTextBlock.Sprite.Color.R / 255f, _titleTextBlock.Sprite.Color.G / 255f, _titleTextBlock.Sprite.Color.B / 255f, v);
				_border.Sprite.Color = new Color(_border.Sprite.Color.R / 255f, _border.Sprite.Color.G / 255f, _border.Sprite.Color.B / 255f, v);
				_textFlow.Alpha = v;
			};
			alpha.Start();
			
			// A new timer is made on each activation, using the Delay value at that moment.
			_delayTimer = new Timer(ClockManager, Delay, true, null);
		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			// Resetting the scale to zero lets the bounce start from nothing again the next time
			// the dialog activates.
			_titleTextBlock.Scale = new Vector2(0);
		}

		#endregion
	}
}
