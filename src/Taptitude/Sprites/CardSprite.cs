/*
 * Playing-card sprite whose visible image is a child FrameSprite showing either the back or the
 * face frame. Flip runs two short width animations on that child: it squashes the child to zero,
 * swaps the frame, then stretches it back, and can call a callback at the end. Selection enlarges
 * the card, and Explode and DoGleam add a burst of circles and a colour pulse.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class CardSprite : FrameSprite, ISelectable
	{
		public CardSprite (ContentManager content, CardSuit suit, CardValue value, CardBackTheme theme)
		{
			Suit = suit;
			Value = value;
			BackTheme = theme;

			// The asset name is the suit's name followed by the value's name, so every suit/value
			// pair needs its own texture.
			_faceFrame = new Frame (content.Load<Texture2D> ("Images\\Cards\\" + Suit.ToString () + Value.ToString ()));
			_backFrame = new Frame (content.Load<Texture2D> ("Images\\Cards\\CardBack_" + BackTheme.ToString ()));

			_contentSprite = new FrameSprite ();
			_contentSprite.Frame = _backFrame;
			Children.Add (_contentSprite);

			IsFacingDown = true;
		}

		public bool IsSelected {
			get {
				return _isSelected;
			}
			set {
				// Scaling only on a real change keeps repeated sets from compounding; selecting
				// then deselecting multiplies and then divides by 1.25, which restores the size.
				if (value != _isSelected) {
					if (value) {
						Scale *= 1.25f;
					} else {
						Scale /= 1.25f;
					}
				}

				_isSelected = value;
			}
		}

		public void Flip (ClockManager clockMan, Action callback)
		{
			FlipCore (clockMan, callback);
		}

		public void Flip (ClockManager clockMan)
		{
			FlipCore (clockMan, null);
		}

		void FlipCore (ClockManager clockMan, Action callback)
		{
			// Stopping a running flip keeps two width animations from driving the same scale.
			if (WidthAnimation != null) {
				WidthAnimation.Stop ();
			}

			WidthAnimation = new Vector2FromToAnimation (clockMan) {
				From = _contentSprite.Scale,
				To = new Vector2 (0, _contentSprite.Scale.Y),
				Duration = 0.1f,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = (v) => _contentSprite.Scale = v
			};
			WidthAnimation.Complete += delegate {
				// IsFacingDown was already toggled at the end of FlipCore, so this picks the frame
				// for the new side.
				if (IsFacingDown) {
					_contentSprite.Frame = _backFrame;
				} else {
					_contentSprite.Frame = _faceFrame;
				}

				WidthAnimation = new Vector2FromToAnimation (clockMan) {
					From = _contentSprite.Scale,
					To = new Vector2 (1, _contentSprite.Scale.Y),
					Duration = 0.1f,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = (v) => _contentSprite.Scale = v
				};
				// WidthAnimation goes back to null after the stretch only when a callback is
				// given.
				if (callback != null) {
					WidthAnimation.Complete += (a, b) => {
						WidthAnimation = null;
						callback ();
					};
				}
				WidthAnimation.Start ();
			};
			WidthAnimation.Start ();

			IsFacingDown = !IsFacingDown;
		}

		public void Explode (ContentManager content, ClockManager clockMan)
		{
			var circle = new TaptitudeCircleSprite (content) {
				Radius = 50,
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor,
				StrokeThickness = 10,
			};
			// Index 0 puts the circle ahead of the content sprite in Children.
			Children.Insert (0, circle);

			circle.Explode (clockMan, 8, 1f, 100f);
		}

		public void DoGleam (ClockManager clockMan, float beginOffset)
		{
			new ColorFromToAnimation (clockMan) {
				From = Color.White,
				To = Color.Lerp (Color.White, Theme.CircleStrokeColor, 0.5f),
				BeginOffset = beginOffset,
				Duration = 0.4f,
				AutoReverse = true,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = (v) => _contentSprite.Color = v
			}.Start ();
		}

		public CardSuit Suit { get; private set; }

		public CardValue Value { get; private set; }

		public Color SuitColor {
			get {
				// Clubs and spades are black; every other suit is red.
				if (Suit == CardSuit.Club || Suit == CardSuit.Spade) {
					return Color.Black;
				} else {
					return Color.Red;
				}
			}
		}

		public CardBackTheme BackTheme { get; private set; }

		public bool IsFacingDown { get; private set; }

		public Vector2FromToAnimation PositionAnimation { get; set; }

		public Vector2FromToAnimation ScaleAnimation { get; set; }

		public Vector2FromToAnimation WidthAnimation { get; private set; }

		readonly Frame _backFrame, _faceFrame;

		FrameSprite _contentSprite;

		bool _isSelected;
	}
}
