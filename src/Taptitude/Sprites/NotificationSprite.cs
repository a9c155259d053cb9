/*
 * Shows a message in a bar that widens from its current width to MaxWidth, fades the text in to
 * white, holds it for the given timeout, fades it out and then shrinks to zero width. Each stage
 * is a clock started from the previous stage's Complete handler. _clock holds the current stage,
 * so a new SetText call stops that stage and restarts from the bar's current width with
 * transparent text.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Store;
using Taptitude.Screens.Games;

namespace Taptitude.Sprites
{
	public class NotificationSprite : TaptitudeRectangleSprite
	{
		/// <summary>
		/// The stage currently held. It is replaced as each stage begins and set to null when the
		/// final shrink completes.
		/// </summary>
		private Clock _clock;

		public NotificationSprite(ContentManager contentManager) : base(contentManager)
		{
			StrokeThickness = 1.5f;
			TextColor = Color.Transparent;
			// The bar starts collapsed, and SetText grows it out to MaxWidth.
			Width = 0;
			MaxWidth = 480;
			Height = 50;
		}

		public void SetText(string text, float timeout, ClockManager clockManager)
		{
			if (_clock != null)
			{
				_clock.Stop();
				_clock = null;
			}
			
			Text = text;
			TextColor = Color.Transparent;

			_clock = new FloatFromToAnimation(clockManager)
			{
				From = Width,
				To = MaxWidth,
				Duration = 0.25f,
				ProgressTransform = ProgressTransforms.Accelerate(2.0f),
				Apply = (v) => SetWidth(v)
			};

			_clock.Complete += (s, e) =>
			{
				_clock = new ColorFromToAnimation(clockManager)
				{
					From = TextColor,
					To = Color.White,
					Duration = 0.25f,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = (v) => TextColor = v
				};
				
				_clock.Complete += (s2,e2) =>
				{
					_clock = new Timer(clockManager, timeout, true, (s3,e3) =>
					{
						_clock = new ColorFromToAnimation(clockManager)
						{
							From = TextColor,
							To = Color.Transparent,
							Duration = 0.25f,
							ProgressTransform = ProgressTransforms.Snake,
							Apply = (v) => TextColor = v
						};

						_clock.Complete += (s4, e4) =>
						{
							var shrink = new FloatFromToAnimation(clockManager)
							{
								From = Width,
								To = 0,
								Duration = 0.25f,
								ProgressTransform = ProgressTransforms.Accelerate(2.0f),
								Apply = (v) => SetWidth(v)
							};

							shrink.Complete += (s5, e5) =>
							{
								_clock = null;
							};
							shrink.Start();

						};

						_clock.Start();
					});
				};

				_clock.Start();
			};

			_clock.Start();
		}

		private void SetWidth(float v)
		{
			// Keeps the horizontal center fixed while resizing. With X 100 and Width 200 the
			// center is 200, so a new width of 300 moves X to 50.
			float center = Position.X + Width/2.0f;
			Width = v;
			Position = new Vector2(center - v / 2.0f, Position.Y);
		}

		public float MaxWidth { get; set; }
	}
}
