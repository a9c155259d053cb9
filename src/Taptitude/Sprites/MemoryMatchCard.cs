/*
 * A memory-match card drawn through one child sprite, which shows either a card back or a blank
 * face with an icon. Flip squeezes the child's X scale to zero, swaps frame, tint and icon to
 * match the new side, and scales back to one. It then notifies the tutorial service and runs the
 * optional callback. IsFacingDown toggles as soon as Flip is called, so the midpoint handler reads
 * the side being turned to. Other members add a color pulse, a circle explosion and a padded hit
 * area.
 */
namespace Taptitude.Sprites {
	using System;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;

	using Tutorials;

	using MiveNix.Animation;
	using MiveNix.Graphics;
	using MiveNix.Util;

	public class MemoryMatchCard : Sprite {
		public MemoryMatchCard(ContentManager content, Frame image) {
			_faceFrame = new Frame(content.Load<Texture2D>(@"Images\Cards\CardBlank"));
			_backFrame = new Frame(content.Load<Texture2D>(@"Images\Cards\CardBack_Blue"));

			_contentSprite = new FrameSprite();
			_contentSprite.Frame = _backFrame;
			// The card starts on its back frame, and the icon is not yet a child; it is attached
			// only when the card turns face up.
			IsFacingDown = true;

			Icon = new FrameSprite(image);

			this.HitTestSkipChildren = true;
			this.Children.Add(_contentSprite);
		}

		#region Explode
		public void Explode(ContentManager content, ClockManager clockMan) {
			const int lineCount = 8;			// how many lines to create
			const float lineThickness = 1f;		// how thick each line should be
			const float lineRange = 100;		// distance from the center the lines will go

			var circle = new TaptitudeCircleSprite(content) {
				Radius = 50,
				Color = Theme.CircleStrokeColor,	// make the circle the same as the outline to expand out
				StrokeColor = Theme.CircleColor,
				StrokeThickness = 10,
			};
			// Inserted at index 0, so the circle comes before the content sprite in child order.
			Children.Insert(0, circle);
			circle.Explode(clockMan, lineCount, lineThickness, lineRange);
		}
		#endregion

		/// <summary>
		/// Pulses the child's color from SlateGray to gleamColor and back. SlateGray is the same
		/// tint Flip gives a face-up card.
		/// </summary>
		public void DoGleam(ClockManager clockMan, float beginOffset, Color gleamColor) {
			var gleam = new ColorFromToAnimation(clockMan) {
				From = Color.SlateGray,
				To = gleamColor,
				BeginOffset = beginOffset,
				Duration = 0.4f,
				AutoReverse = true,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = (Color v) => {
					_contentSprite.Color = v;
				},
			};

			gleam.Start();
		}

		public void DoGleam(ClockManager clockMan, float beginOffset) {
			DoGleam(clockMan, beginOffset, Color.White);
		}

		#region Flip
		public void Flip(ClockManager clockMan, System.Action callback) {
			FlipCore(clockMan, callback);
		}

		public void Flip(ClockManager clockMan) {
			FlipCore(clockMan, null);
		}

		private void FlipCore(ClockManager clockMan, System.Action callback) {
			// A flip already running is stopped so that two width animations do not both drive
			// _contentSprite.Scale. Because IsFacingDown toggles again below, a second flip sends
			// the card back toward the side it came from.
			if (this.WidthAnimation != null) {
				WidthAnimation.Stop();
			}
			Vector2FromToAnimation animation = new Vector2FromToAnimation(clockMan) {
				From = _contentSprite.Scale,
				To = new Vector2(0, _contentSprite.Scale.Y),
				Duration = 0.1f,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = (Vector2 v) => {
					_contentSprite.Scale = v;
				},
			};
			WidthAnimation = animation;

			// Runs when the card is edge-on at zero width, so the frame and icon swap cannot be
			// seen.
			WidthAnimation.Complete += delegate(Object s, EventArgs e) {
				if (IsFacingDown) {
					_contentSprite.Color = Color.White;
					_contentSprite.Frame = _backFrame;
					if (_contentSprite.Children.Contains(Icon))
						_contentSprite.Children.Remove(Icon);
				} else {
					_contentSprite.Color = Color.SlateGray;
					_contentSprite.Frame = _faceFrame;
					if (!_contentSprite.Children.Contains(Icon))
						_contentSprite.Children.Add(Icon);
				}

				Vector2FromToAnimation animation2 = new Vector2FromToAnimation(clockMan) {
					From = _contentSprite.Scale,
					To = new Vector2(1, _contentSprite.Scale.Y),
					Duration = 0.1f,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = (Vector2 v) => {
						_contentSprite.Scale = v;
					},
				};
				WidthAnimation = animation2;

				// Clearing WidthAnimation marks the flip as finished before the callback runs.
				WidthAnimation.Complete += (object a, EventArgs b) => {
					ServiceCache<TutorialService>.Get(clockMan.GameEngine).NotifyEvent("CardFlipped", null);
					WidthAnimation = null;
					if (callback != null) {
						callback();
					}
				};

				WidthAnimation.Start();
			};

			WidthAnimation.Start();

			// The squeeze lasts 0.1 seconds on the clock, so its Complete handler reads this
			// toggled value and draws the new side.
			IsFacingDown = !IsFacingDown;
		}
		#endregion

		/// <summary>
		/// Checks for a hit whether or not the mouse is over this sprite
		/// </summary>
		/// <param name="point">The point to check for a containing point</param>
		/// <returns>True if the point is the sprite, false otherwise</returns>
		protected override bool HitTestCore(Vector2 point) {
			// Example: a box from (0,0) to (100,140) at Scale (1,1) becomes (-12,-12) to
			// (112,152). Both the box and the 12-unit padding are multiplied by Scale.
			BoundingRect bbox = this.BoundingRectangle(1f);

			// Expand the bounding box to make clicking on cards easier
			const int EXPAND_CARD_BOUNDS_BY = 12;
			bbox.Min = new Vector2(bbox.Min.X - EXPAND_CARD_BOUNDS_BY, bbox.Min.Y - EXPAND_CARD_BOUNDS_BY) * this.Scale;
			bbox.Max = new Vector2(bbox.Max.X + EXPAND_CARD_BOUNDS_BY, bbox.Max.Y + EXPAND_CARD_BOUNDS_BY) * this.Scale;

			return BoundingRect.ContainsPoint(bbox, point);
		}

		public Vector2FromToAnimation WidthAnimation { get; private set; }

		public FrameSprite Icon { get; private set; }

		public bool IsFacingDown { get; private set; }
		public Vector2FromToAnimation ScaleAnimation { get; set; }

		protected FrameSprite _contentSprite;
		protected readonly Frame _backFrame;
		protected readonly Frame _faceFrame;
	}
}
