/*
 * Shows a modal pop-up message with an Okay button, or Okay and Cancel buttons, and runs the
 * callback for the button tapped. DisplayMessage stores the message, measures its text and lays
 * out the buttons, then starts the box opening. Each Update call moves the state from Opening to
 * Open to Closing to Closed over timed transitions and hit-tests taps only while fully open. Draw
 * scales the box by the transition's progress, and the chosen callback runs once the close
 * finishes.
 */
using System;
using System.Collections.Generic;
using SelsaVik.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace SelsaVik.UI
{
	public class PopUpMenu
	{
		/// <summary>
		/// The text to show, the callbacks for each button and whether a Cancel button appears;
		/// either callback may be left null.
		/// </summary>
		public class Message
		{
			public string Text;
			public Action OnOkay;
			public Action OnCancel;
			public bool ShowCancel;

			public Message(string text, bool showCancel = false)
			{
				Text = text;
				ShowCancel = showCancel;
			}
		}
		
		private Texture2D bit;
		private SpriteFont lgFont;
		private SpriteFont smFont;

		/// <summary>
		/// Moves from Closed to Opening to Open to Closing and back to Closed; only Open takes taps
		/// and draws text and buttons.
		/// </summary>
		private enum Target { Closed,  Opening, Open, Closing }
		private Target menuTarget = Target.Closed;
		private float transitionTimer = 0;
		/// <summary>
		/// Seconds that each of the opening and closing animations last.
		/// </summary>
		private float transitionMaxTime = 0.5f;
		private Message message;
		/// <summary>
		/// The callback picked by a tap, held until the closing animation ends and then run once.
		/// </summary>
		private Action todo;

		private Vector2 textSize;
		/// <summary>
		/// Height in pixels kept below the text for the button row, added to the box height.
		/// </summary>
		private int buttonSpace = 160;
		private Rectangle justOkayRect;
		private Rectangle okayRect;
		private Rectangle cancelRect;
		public bool HasMessage { get { return menuTarget != Target.Closed; } }

		public Texture2D BitTexture { get { return bit; } }
		public SpriteFont SmallFont { get { return smFont; } }
		public SpriteFont LargeFont { get { return lgFont; } }

		public PopUpMenu()
		{
		}

		/// <summary>
		/// Must run before DisplayMessage, which measures text with the large font loaded here.
		/// </summary>
		public void LoadContent(ContentManager contentManager, GraphicsDevice graphicsDevice)
		{
			bit = contentManager.Load<Texture2D>("bit");
			smFont = contentManager.Load<SpriteFont>("Fonts/nes_small");
			lgFont = contentManager.Load<SpriteFont>("Fonts/nes_large");
			MenuBox.LoadContent(contentManager);
			ParticleManager.LoadContent(contentManager);
		}

		public void DisplayMessage(Message message)
		{
			this.message = message;
			textSize = lgFont.MeasureString(message.Text);
			menuTarget = Target.Opening;
			// With text 32 pixels high the box is 32 + 32 + 160 = 224 tall, centred on y 400, so
			// it spans 288 to 512; buttons start at 400 + 112 - 144 = 368 and end at 496, 16 above
			// the box bottom. The single button spans x 176 to 304, centred on 240; the pair below
			// sit at 80 to 208 and 272 to 400.
			justOkayRect = new Rectangle(160 + 16, (int)(400 + (32 + textSize.Y + buttonSpace) / 2) - 144, 128, 128);
			okayRect = new Rectangle(80, (int)(400 + (32 + textSize.Y + buttonSpace) / 2) - 144, 128, 128);
			cancelRect = new Rectangle(272, (int)(400 + (32 + textSize.Y + buttonSpace) / 2) - 144, 128, 128);
		}

		/// <summary>
		/// Restarts the fade-out timer; unlike a tap it stores no callback of its own.
		/// </summary>
		public void Close()
		{
			menuTarget = Target.Closing;
			transitionTimer = 0;
		}

		public void Update(float elapsed, Vector2? touchLocation, IList<GestureSample> gestures, ref Matrix viewportMatrix, ref Matrix touchHackMatrix)
		{
			if (gestures != null)
			{
				foreach (var gesture in gestures)
				{
					if (gesture.GestureType == GestureType.Tap)
					{
						// Maps the tap into the same space as the button rectangles, so hit tests
						// compare like with like.
						var pos = Vector2.Transform(gesture.Position, touchHackMatrix * Matrix.Invert(viewportMatrix));
						switch (menuTarget)
						{
							case Target.Open:
								if (!message.ShowCancel)
								{
									// The comparisons are strict, so a tap exactly on a button
									// edge misses.
									if (pos.X > justOkayRect.Left && pos.X < justOkayRect.Right && pos.Y > justOkayRect.Top && pos.Y < justOkayRect.Bottom)
									{
										todo = message.OnOkay;
										menuTarget = Target.Closing;
									}
								}
								else
								{
									if (pos.X > okayRect.Left && pos.X < okayRect.Right && pos.Y > okayRect.Top && pos.Y < okayRect.Bottom)
									{
										todo = message.OnOkay;
										menuTarget = Target.Closing;
									}
									else if (pos.X > cancelRect.Left && pos.X < cancelRect.Right && pos.Y > cancelRect.Top && pos.Y < cancelRect.Bottom)
									{
										todo = message.OnCancel;
										menuTarget = Target.Closing;
									}
								}
								break;
						}
					}
				}
			}

			switch (menuTarget)
			{
				case Target.Opening:
					{
						transitionTimer += elapsed;
						if (transitionTimer >= transitionMaxTime)
						{
							menuTarget = Target.Open;
							transitionTimer = 0;
						}
						break;
					}
				case Target.Closing:
					{
						transitionTimer += elapsed;
						if (transitionTimer >= transitionMaxTime)
						{
							menuTarget = Target.Closed;
							transitionTimer = 0;
							// The action runs after the state is already Closed, so it may call
							// DisplayMessage to chain another pop-up. The stored action is
							// cleared before it runs, so a later close does not run it again.
							var action = todo;
							todo = null;
							if (action != null)
							{
								action();
							}
						}
						break;
					}
			}
		}

		public void Draw(float elapsed, SpriteBatch spriteBatch)
		{
			// Drawing scale from 0 to 1: rising while opening, falling while closing, and 1 in
			// every other state.
			var percent = 1f;
			if (menuTarget == Target.Opening)
			{
				percent = transitionTimer / transitionMaxTime;
			}
			else if (menuTarget == Target.Closing)
			{
				percent = 1f - transitionTimer / transitionMaxTime;
			}

			// The box grows from the point (240, 400) outward; at percent 0.5 it is 240 wide
			// starting at x 120, and half its full height.
			MenuBox.Draw(elapsed, spriteBatch, new Rectangle((int)((1-percent) * 240), 400 - (int)(percent * (32 + textSize.Y + buttonSpace) / 2), (int)(percent * 480), (int)(percent * (32 + textSize.Y + buttonSpace))), Color.White, Color.Black);

			if (menuTarget != Target.Open) return;
			spriteBatch.DrawString(lgFont, message.Text, new Vector2(240 - (int)(textSize.X / 2), 400 - (int)(32 + textSize.Y + buttonSpace) / 2 + 16), Color.White);
			if (!message.ShowCancel)
			{
				DrawButton(elapsed, justOkayRect, "Okay", spriteBatch);
			}
			else
			{
				DrawButton(elapsed, okayRect, "Okay", spriteBatch);
				DrawButton(elapsed, cancelRect, "Cancel", spriteBatch);
			}
		}

		private void DrawButton(float elapsed, Rectangle area, string str, SpriteBatch spriteBatch)
		{
			MenuBox.Draw(elapsed, spriteBatch, area, Color.White, Color.Black);
			var textSize = lgFont.MeasureString(str);
			// Centres the label on the button using its measured size.
			spriteBatch.DrawString(lgFont, str, new Vector2(area.Center.X - textSize.X / 2, area.Center.Y - textSize.Y / 2), Color.White);
		}
	}
}
