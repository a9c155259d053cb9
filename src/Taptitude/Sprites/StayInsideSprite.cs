/*
 * Moves a circle in straight legs between random targets, speeding it up and shrinking it as it
 * goes. Targets lie inside a 480 by 800 area, inset by the radius and kept 80 units below the top.
 * Update must run each frame; its first call records the stroke color and picks the first leg.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Store;
using Taptitude.Screens.Games;
using MiveNix.Animation;

namespace Taptitude.Sprites
{
	public class StayInsideSprite : TaptitudeCircleSprite
	{
		private Color _defaultStrokeColor;
		private bool _hasStarted;

		private ClockManager _clockManager;

		public StayInsideSprite(ContentManager content, ClockManager clockManager)
			: base(content)
		{
			_clockManager = clockManager;
			WarningChangeColor = Color.Green;
			Speed = 100;
		}

		public Color WarningChangeColor
		{
			get;
			set;
		}

		private void ChooseNextBallLocation()
		{
			_start = Position;
			_t = 0;

			var distance = 0.0f;
			// Retries until the target is at least 5 units away. This keeps the distance that
			// UpdateBallLocation divides by from nearing zero.
			while (distance < 5.0f)
			{
				_end = MathUtil.RandomVector2(
					new Vector2(Radius, Radius + 80.0f),
					new Vector2(480.0f - Radius, 800.0f - Radius));

				distance = (_end - _start).Length();
			}
		}


		public float Speed
		{
			get;
			set;
		}

		private float _dt;
		private Vector2 _end;
		private Vector2 _start;
		private float _t;

		public void Update(GameEngineTime time)
		{
			if (!_hasStarted)
			{
				_defaultStrokeColor = StrokeColor;
				ChooseNextBallLocation();
				_hasStarted = true;
			}

			UpdateBallLocation((float)time.ElapsedGameTime.TotalSeconds);
		}

		private void UpdateBallLocation(float elapsed)
		{
			// Speed rises by 0.2 per call, not per second.
			Speed += 0.2f;
			var distance = (_end - _start).Length();
			// This is the fraction of the leg covered per second. Speed 100 over a 200-unit leg
			// gives 0.5, so the leg takes two seconds.
			_dt = Speed / distance;

			_t += _dt * elapsed;
			_t = Math.Min(1, _t);

			Position = Vector2.Lerp(_start, _end, _t);
			// The radius shrinks by 0.5 per second but never below 60.
			Radius = Math.Max(60, Radius - elapsed * 0.5f);

			// From 60% of the leg onward, each update starts a short stroke color and thickness
			// pulse toward WarningChangeColor that reverses back.
			if (_t >= 0.6f)
			{
				var clockColor = new ColorFromToAnimation(_clockManager)
				{
					From = _defaultStrokeColor,
					To = WarningChangeColor,
					AutoReverse = true,
					Duration = 0.10f,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => StrokeColor = v
				};
				clockColor.Start();

				var clockThickness = new FloatFromToAnimation(_clockManager)
				{
					From = 4,
					To = 8,
					AutoReverse = true,
					Duration = 0.10,
					ProgressTransform = ProgressTransforms.Snake,
					Apply = v => StrokeThickness = v
				};
				clockThickness.Start();
			}

			if (_t >= 1)
			{
				ChooseNextBallLocation();
			}
		}
	}
}
