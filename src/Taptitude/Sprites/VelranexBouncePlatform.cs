/*
 * Platform built from a row of circle sprites that the bouncing ball hits. Subclasses set colours,
 * CircleCount and flags, then call Init to create and lay out the circles. OnVelranexHit chooses
 * bounce, break or kill from the platform flags and the ball's upgrades. Update slides moving
 * platforms within the view and starts the fade of fade-away ones. Breaking, killing and a
 * finished fade each clear IsActive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Util;

namespace Taptitude.Sprites
{
	public class VelranexBouncePlatform : Sprite
	{
		/// <summary>
		/// Does not call Init; each subclass calls it after setting its fields. The starting
		/// direction of movement is random.
		/// </summary>
		public VelranexBouncePlatform (ContentManager contentManager, ClockManager clockManager)
		{
			_contentManager = contentManager;
			ClockManager = clockManager;

			CircleCount = 4;

			IsActive = true;
			IsMoving = false;
			BreakOffset = 0;
			_fMovingLeft = MathUtil.RandomBool ();
		}

		public virtual void OnVelranexHit (VelranexBounceBall ball)
		{
			OnVelranexHit (ball, true);
		}

		public virtual void OnVelranexHit (VelranexBounceBall ball, bool showBounce)
		{
			bool didBounce = true;

			// A breakable platform bounces the ball unless karate training is on, and breaks
			// unless ninja boots are on.
			if (IsBreakable) {
				if (!ball.KarateTrainingEnabled) {
					didBounce = false;

					if (showBounce) {
						ball.Bounce (ClockManager);
					}
				}

				if (!ball.NinjaBootsEnabled) {
					// The broken-platform stat is added once per platform, even if the ball hits
					// again before the break timers fire.
					if (!_fDidUpgradeOnBreak) {
						_fDidUpgradeOnBreak = true;
						ServiceCache<Stats.StatsService>.Get (ball.Screen.ScreenManager.Game).AddStatValue ("PlatformsBroken", 1);
					}

					DoBreak ();
				}
			} else if (IsKiller && !ball.FireBootsEnabled) {
				DoKill (ball);
			} else {
				if (showBounce) {
					ball.Bounce (ClockManager);
				}
			}

			// Puts the ball's bottom on the circle tops: platform Y 400 and ball radius 16 give
			// 400 − 16 − 12 = 372. This is skipped for vertical platforms and when a breakable
			// platform bounced the ball itself.
			if (didBounce && !IsVertical) {
				ball.Position = new Vector2 (ball.Position.X, Position.Y - ball.Radius - c_platformBallRadius);
			}
		}

		protected virtual void DoKill (VelranexBounceBall ball)
		{
			var soundMan = ServiceCache<SoundManager>.Get (ball.Screen.ScreenManager.Game);
			if (soundMan != null) {
				ServiceCache<SoundManager>.Get (ball.Screen.ScreenManager.Game).PlayEffect (SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
			}

			ball.OnHitKillerPlatform (ClockManager);

			for (int i = 0; i < _circles.Length; i++) {
				TaptitudeCircleSprite circleCur = _circles [i];

				circleCur.Explode (ClockManager, 10, 1f, 100f);
			}

			IsActive = false;
		}

		protected virtual void DoBreak ()
		{
			var breakDelay = 0f;

			// Circle i bursts after BreakOffset + 0.075·i, so four circles with offset 0 go at 0,
			// 0.075, 0.15 and 0.225. IsActive turns false when the first one fires.
			for (int i = 0; i < _circles.Length; i++) {
				var circleCur = _circles [i];
				var t = new Timer (ClockManager, BreakOffset + breakDelay, true, (s, e) => {
					circleCur.Explode (ClockManager, 5, 1f, 150);
					IsActive = false;
				});

				breakDelay += 0.075f;
			}
		}

		protected virtual void Init ()
		{
			_circles = new TaptitudeCircleSprite [CircleCount];

			// Centres the row on the origin with cStart = −(n·r − r): four 12-radius circles sit
			// at −36, −12, 12 and 36, and three sit at −24, 0 and 24.
			float cStart = -((_circles.Length / 2f * 2f * c_platformBallRadius) - c_platformBallRadius);

			for (int i = 0; i < _circles.Length; i++) {
				var circleOffset = new Vector2 (cStart + i * 2 * c_platformBallRadius, 0);

				if (IsVertical) {
					circleOffset.Y = circleOffset.X;
					circleOffset.X = 0;
				}

				_circles [i] = new TaptitudeCircleSprite (_contentManager) {
					Radius = c_platformBallRadius,
					Position = circleOffset,
					Color = CircleColor,
					StrokeColor = CircleStrokeColor,
					StrokeThickness = 3,
				};
				Children.Add (_circles [i]);
			}

			// Measured after the circles are added; MoveUpdate uses this width to keep the
			// platform inside the view.
			_size = base.BoundingRectangle (1f);
		}

		public virtual void Update (BoundingRect view)
		{
			if (IsMoving) {
				MoveUpdate (view);
			}

			if (IsFadeAway) {
				FadeUpdate (view);
			}
		}

		protected virtual void FadeUpdate (BoundingRect view)
		{
			// Runs once: the first time the view's Top is below the platform's Y, the fade starts
			// and _fDidFade blocks any restart.
			if (!_fDidFade && view.Top < Position.Y) {
				const float c_fadeAfter = 0.75f;
				const float c_fadeDuration = 3f;

				var fade = new FloatFromToAnimation (ClockManager) {
					From = 1,
					To = 0,
					BeginOffset = c_fadeAfter,
					Duration = c_fadeDuration,
					Apply = (v) => {
						for (int i = 0, u = _circles.Length; i < u; i++) {
							// Multiplying a Color by v scales all four channels, alpha included,
							// so the circles go from full colour to transparent.
							_circles[i].Color = CircleColor * v;
							_circles[i].StrokeColor = CircleStrokeColor * v;
						}
					}
				};
				fade.Start ();
				fade.Complete += (s, e) => {
					IsActive = false;
				};

				_fDidFade = true;
			}
		}

		protected virtual void MoveUpdate (BoundingRect view)
		{
			const float c_moveSpeed = 3;

			// Moves 3 units per call and turns at the edge: with view Left 0 and a 96-wide
			// platform, X stops at 48 and the direction flips.
			if (_fMovingLeft) {
				var newPos = Position.X - c_moveSpeed;
				if (newPos < view.Left + _size.Width / 2) {
					newPos = view.Left + _size.Width / 2;
					_fMovingLeft = false;
				}
				Position = new Vector2 (newPos, Position.Y);
			} else {
				var newPos = Position.X + c_moveSpeed;
				if (newPos > view.Right - _size.Width / 2) {
					newPos = view.Right - _size.Width / 2;
					_fMovingLeft = true;
				}
				Position = new Vector2 (newPos, Position.Y);
			}
		}

		protected void UpdateCircleColors ()
		{
			foreach (var circle in _circles) {
				circle.Color = CircleColor;
				circle.StrokeColor = CircleStrokeColor;
			}
		}

		public bool IsVertical { get; set; }

		public virtual bool IsMoving { get; set; }

		public bool IsFadeAway { get; set; }

		public bool IsBreakable { get; set; }

		public bool IsActive { get; protected set; }

		public bool IsKiller { get; protected set; }

		public float BreakOffset { get; set; }

		protected Color CircleColor { get; set; }

		protected Color CircleStrokeColor { get; set; }

		protected int CircleCount { get; set; }

		protected ClockManager ClockManager { get; private set; }

		ContentManager _contentManager;

		protected TaptitudeCircleSprite[] _circles;

		BoundingRect _size;

		bool _fMovingLeft;

		bool _fDidFade;

		bool _fDidUpgradeOnBreak;

		protected const float c_bounceHeight = 300f;

		/// <summary>
		/// Radius of each circle; circles are spaced two radii apart, and the ball rests this far
		/// plus its own radius above the platform's Y.
		/// </summary>
		protected const float c_platformBallRadius = 12f;
	}
}
