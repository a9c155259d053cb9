/*
 * Runs a timed rush level where the balls must pass through three numbered waypoints in order.
 * Each update checks only the first waypoint not yet cleared; a waypoint is cleared once its
 * collision callback has fired as many times as there are balls, and the next one is then undimmed
 * and the balls reset. Clearing the third waypoint spawns a fresh set, adds five seconds to the
 * limit and clones a ball. When the time limit is reached the level completes and all balls
 * explode.
 */
using System;
using Taptitude.Descriptors;
using Taptitude.Entities;
using Taptitude.Sprites;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude.Screens
{
	public class WaypointRushScreen : RushScreen
	{
		#region Constructors
		public WaypointRushScreen ( ScreenManager manager, LevelDescriptor level ) : base ( manager, level )
		{
		}
		#endregion


		#region Fields
		private TaptitudeCircleSprite _waypoint1;
		private TaptitudeCircleSprite _waypoint2;
		private TaptitudeCircleSprite _waypoint3;
		/// <summary>
		/// Total of all waypoint hits across the level, used as the score.
		/// </summary>
		private int _waypointsHit;
		/// <summary>
		/// Hits on the current waypoint only; it goes back to zero each time a waypoint is cleared.
		/// </summary>
		private int _curHitCount;
		/// <summary>
		/// Time limit, starting at 30 seconds and growing by 5 for each full set of waypoints
		/// cleared.
		/// </summary>
		private TimeSpan _maxTime = new TimeSpan ( 0, 0, 30 );
		#endregion


		#region Methods
		protected bool CheckWaypoint ( TaptitudeCircleSprite waypoint )
		{
			UpdateSensorCollisions ( waypoint, entity =>
			{
				_waypointsHit++;
				_curHitCount++;
			} );

			// Callback invocations are compared with the ball count, so with three balls the
			// waypoint clears after its third hit.
			if (_curHitCount >= _circleEntities.Count)
			{
				waypoint.Explode ( ClockManager, 8, 1.5f, 300.0f / TaptitudeConstants.PixelsPerMeter );

				_curHitCount = 0;

				return true;
			}

			return false;
		}

		public override void LoadLevel ()
		{
			base.LoadLevel ();

			float spawnPadding = 20;
			SpawnCircle ( spawnPadding, new Vector2 ( MathUtil.RandomFloat ( spawnPadding, TaptitudeConstants.ScreenWidth - spawnPadding ) / TaptitudeConstants.PixelsPerMeter, MathUtil.RandomFloat ( spawnPadding + TaptitudeConstants.ScreenOffset, TaptitudeConstants.ScreenHeight - spawnPadding ) / TaptitudeConstants.PixelsPerMeter ) );

			SpawnWaypoints ();
		}

		protected override void OnUpdate ( GameEngineTime time )
		{
			if ((IsComplete == false) && (IsTransitioning == false))
			{
				if (_time >= _maxTime)
				{
					OnLevelComplete ();

					ExplodeBalls ( _circleEntities );
				}

				// The waypoint fields are set to null as they clear, so this chain always works on
				// the lowest-numbered waypoint still pending.
				if (_waypoint1 != null)
				{
					if (CheckWaypoint ( _waypoint1 ) == true)
					{
						_waypoint1 = null;

						UnDimWaypoint ( _waypoint2 );

						ResetCircles ();
					}
				}
				else if (_waypoint2 != null)
				{
					if (CheckWaypoint ( _waypoint2 ) == true)
					{
						_waypoint2 = null;

						UnDimWaypoint ( _waypoint3 );

						ResetCircles ();
					}
				}
				else if (_waypoint3 != null)
				{
					if (CheckWaypoint ( _waypoint3 ) == true)
					{
						_waypoint3 = null;

						SpawnWaypoints ();

						ResetCircles ();

						// Extra time rewards a full set: after two sets the limit is 40 seconds.
						_maxTime += TimeSpan.FromSeconds ( 5 );

						// The clone copies the first ball and is pushed at right angles to that
						// ball's direction of motion, so the level gains one ball per completed
						// set.
						var entity = CloneEntity ( _circleEntities [ 0 ] );

						var vel = _circleEntities [ 0 ].Body.GetLinearVelocity ();
						vel.Normalize ();
						vel = Vector2.Transform ( vel, Matrix.CreateRotationZ ( MathHelper.PiOver2 ) );

						entity.Body.ApplyLinearImpulse ( vel * 0.5f, Vector2.Zero );
					}
				}

				// Remaining time is clamped at zero so the display never shows a negative value.
				ReasonText.Text = LevelManager.TimeConverter ( (float)Math.Max ( 0, (_maxTime - _time).TotalMilliseconds ) );
			}

			base.OnUpdate ( time );
		}

		protected void SpawnWaypoints ()
		{
			float spawnPadding = 80;

			// Waypoint radius is 80 pixels. The first and third waypoints take the ball's colours
			// swapped, and the second takes them unswapped, so neighbouring waypoints in the
			// sequence differ. All three read from the first ball, so the list must not be empty.
			_waypoint1 = new TaptitudeCircleSprite ( ScreenManager.Game.Content )
				{
					Radius = spawnPadding / TaptitudeConstants.PixelsPerMeter,
					Color = _circleEntities [ 0 ].TaptitudeSprite.StrokeColor,
					StrokeColor = _circleEntities [ 0 ].TaptitudeSprite.Color,
					StrokeThickness = spawnPadding / 10 / TaptitudeConstants.PixelsPerMeter,
					Position = new Vector2 ( MathUtil.RandomFloat ( spawnPadding, TaptitudeConstants.ScreenWidth - spawnPadding ) / TaptitudeConstants.PixelsPerMeter, MathUtil.RandomFloat ( spawnPadding + TaptitudeConstants.ScreenOffset, TaptitudeConstants.ScreenHeight - spawnPadding ) / TaptitudeConstants.PixelsPerMeter ),
					Text = "1",
					TextScale = new Vector2 ( 1.0f / 50.0f )
				};

			_waypoint2 = new TaptitudeCircleSprite ( ScreenManager.Game.Content )
				{
					Radius = spawnPadding / TaptitudeConstants.PixelsPerMeter,
					Color = _circleEntities [ 0 ].TaptitudeSprite.Color,
					StrokeColor = _circleEntities [ 0 ].TaptitudeSprite.StrokeColor,
					TextColor = Color.White,
					StrokeThickness = spawnPadding / 10 / TaptitudeConstants.PixelsPerMeter,
					Text = "2",
					TextScale = new Vector2 ( 1.0f / 50.0f )
				};

			_waypoint3 = new TaptitudeCircleSprite ( ScreenManager.Game.Content )
				{
					Radius = spawnPadding / TaptitudeConstants.PixelsPerMeter,
					Color = _circleEntities [ 0 ].TaptitudeSprite.StrokeColor,
					StrokeColor = _circleEntities [ 0 ].TaptitudeSprite.Color,
					TextColor = Color.White,
					StrokeThickness = spawnPadding / 10 / TaptitudeConstants.PixelsPerMeter,
					Text = "3",
					TextScale = new Vector2 ( 1.0f / 50.0f )
				};

			// Waypoint 2 is re-rolled until its centre is at least two radii, 160 pixels, from
			// waypoint 1, so the circles do not overlap. The counter allows up to 201 tries; if
			// they all fail, the last position is kept even if the circles overlap.
			int placementAttempts = 200;

			do
			{
				_waypoint2.Position = new Vector2 ( MathUtil.RandomFloat ( spawnPadding, TaptitudeConstants.ScreenWidth - spawnPadding ) / TaptitudeConstants.PixelsPerMeter, MathUtil.RandomFloat ( spawnPadding + TaptitudeConstants.ScreenOffset, TaptitudeConstants.ScreenHeight - spawnPadding ) / TaptitudeConstants.PixelsPerMeter );

				placementAttempts--;
			} while (Math.Abs ( ( _waypoint1.Position - _waypoint2.Position ).Length () ) < ( 2.0f * spawnPadding / TaptitudeConstants.PixelsPerMeter ) && placementAttempts >= 0);

			placementAttempts = 200;

			// Waypoint 3 must be clear of both earlier waypoints, under the same limit on tries.
			do
			{
				_waypoint3.Position = new Vector2 ( MathUtil.RandomFloat ( spawnPadding, TaptitudeConstants.ScreenWidth - spawnPadding ) / TaptitudeConstants.PixelsPerMeter, MathUtil.RandomFloat ( spawnPadding + TaptitudeConstants.ScreenOffset, TaptitudeConstants.ScreenHeight - spawnPadding ) / TaptitudeConstants.PixelsPerMeter );

				placementAttempts--;
			} while (((Math.Abs ( ( _waypoint1.Position - _waypoint3.Position ).Length () ) < (2.0f * spawnPadding / TaptitudeConstants.PixelsPerMeter)) || Math.Abs ( (_waypoint2.Position - _waypoint3.Position).Length () ) < ( 2.0f * spawnPadding / TaptitudeConstants.PixelsPerMeter )) && placementAttempts >= 0);

			_sensorLayer.SpriteManager.Root.Children.Add ( _waypoint1 );
			_sensorLayer.SpriteManager.Root.Children.Add ( _waypoint2 );
			_sensorLayer.SpriteManager.Root.Children.Add ( _waypoint3 );

			// Only the first waypoint starts undimmed; the others are undimmed one at a time as
			// the sequence advances.
			DimWaypoint ( _waypoint2 );
			DimWaypoint ( _waypoint3 );
		}

		public override void UpdateScore ()
		{
			Score = _waypointsHit;
		}
		#endregion
	}
}
