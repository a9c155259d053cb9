/*
 * Runs a rush level where balls that touch a timed sensor circle are scored and split in two. Each
 * update passes the sensor to the inherited collision check, replaces the sensor when its
 * countdown ends, and completes the level once no balls remain; each replacement explodes the old
 * sensor, swaps the shared colours and resets the balls.
 */
using System;
using Taptitude.Descriptors;
using Taptitude.Entities;
using Taptitude.Sprites;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Content;

namespace Taptitude.Screens
{
	public class SplitRushScreen : RushScreen
	{
		#region Constructors
		public SplitRushScreen ( ScreenManager manager, LevelDescriptor level ) : base ( manager, level )
		{
		}
		#endregion


		#region Fields
		/// <summary>
		/// Count of sensor hits, reported as the score by UpdateScore.
		/// </summary>
		private int _convertedBallz;
		private TimeSpan _nextSpawnTime;
		private TaptitudeCircleSprite _sensorCircle;
		#endregion


		#region Methods
		public override void LoadLevel ()
		{
			base.LoadLevel ();

			float spawnPadding = 15;
			// Pixel bounds keep the ball 15 pixels inside the screen and below the ScreenOffset
			// band, then are divided by PixelsPerMeter into physics units.
			SpawnCircle ( spawnPadding, new Vector2 ( MathUtil.RandomFloat ( spawnPadding, TaptitudeConstants.ScreenWidth - spawnPadding ) / TaptitudeConstants.PixelsPerMeter, MathUtil.RandomFloat ( spawnPadding + TaptitudeConstants.ScreenOffset, TaptitudeConstants.ScreenHeight - spawnPadding ) / TaptitudeConstants.PixelsPerMeter ) );
		}

		protected override void OnUpdate ( GameEngineTime time )
		{
			if ((IsComplete == false) && (IsTransitioning == false))
			{
				UpdateSensorCollisions ( _sensorCircle, entity =>
					{
						_convertedBallz++;
						
						// At 75 balls no more clones are made, but hits still count towards the
						// score.
						if (_circleEntities.Count < 75)
						{
							TaptitudeCirclePhysicsEntity newEntity = CloneEntity ( entity );

							var vel = entity.Body.GetLinearVelocity ();
							if (vel != Vector2.Zero)
								vel.Normalize ();
							// A quarter turn of the normalized velocity sends the clone off at
							// right angles: (1, 0) becomes (0, 1). A ball at rest gives the clone
							// no push.
							vel = Vector2.Transform ( vel, Matrix.CreateRotationZ ( MathHelper.PiOver2 ) );

							newEntity.Body.ApplyLinearImpulse ( vel * 0.5f, Vector2.Zero );
						}
					} );

				// _nextSpawnTime starts at zero, so the first sensor appears after two seconds,
				// and each later one when its countdown runs out.
				if (_time.TotalSeconds > 2 && _time >= _nextSpawnTime)
				{
					ResetSensor ();
				}

				if (_sensorCircle != null)
				{
					_sensorCircle.Text = (_nextSpawnTime - _time).Seconds.ToString ();
				}

				if (_circleEntities.Count == 0)
				{
					OnLevelComplete ();
				}
			}

			base.OnUpdate ( time );
		}

		protected void ResetSensor ()
		{
			bool explodeSensor = false;

			if (_sensorCircle != null)
			{
				explodeSensor = true;

				_sensorCircle.Explode ( ClockManager, 8, 1.5f, 300.0f / TaptitudeConstants.PixelsPerMeter );

				MathUtil.Swap ( ref _colorA, ref _colorB );
			}

			int sensorRadiusMax = 50;
			int reductionTriggerCount = 2;
			if (_resetCount > reductionTriggerCount)
			{
				// Past two resets the radius shrinks by about 1.5 pixels per reset, never below
				// 25: with _resetCount 6, k = 4 gives 50 - 8 + 4/2 = 44.
				sensorRadiusMax = Math.Max ( 25, sensorRadiusMax - ((_resetCount - reductionTriggerCount) * 2) + ( (_resetCount - reductionTriggerCount) / 2 ) );
			}

			_sensorCircle = new TaptitudeCircleSprite ( ScreenManager.Game.Content )
				{
					Radius = sensorRadiusMax / TaptitudeConstants.PixelsPerMeter,
					Color = _colorB,
					StrokeColor = _colorA,
					StrokeThickness = sensorRadiusMax / 10 / TaptitudeConstants.PixelsPerMeter,
					Position = new Vector2 ( MathUtil.RandomFloat ( sensorRadiusMax, TaptitudeConstants.ScreenWidth - sensorRadiusMax ) / TaptitudeConstants.PixelsPerMeter, MathUtil.RandomFloat ( sensorRadiusMax + TaptitudeConstants.ScreenOffset, TaptitudeConstants.ScreenHeight - sensorRadiusMax ) / TaptitudeConstants.PixelsPerMeter ),
					Text = (_nextSpawnTime - _time).Seconds.ToString (),
					TextScale = new Vector2 ( 1.0f / 64.0f )
				};

			_sensorLayer.SpriteManager.Root.Children.Add ( _sensorCircle );

			// Countdown is 6 seconds minus 0.3 per reset, never under 2: _resetCount 5 gives 4.5
			// seconds.
			_nextSpawnTime = _time + TimeSpan.FromSeconds ( 6 - Math.Min ( 4, _resetCount * 0.3 ) );

			// Balls are reset only when an earlier sensor was replaced, not when the first
			// appears.
			if (explodeSensor == true)
			{
				ResetCircles ();
			}
		}

		public override void UpdateScore ()
		{
			Score = _convertedBallz;
		}
		#endregion
	}
}
