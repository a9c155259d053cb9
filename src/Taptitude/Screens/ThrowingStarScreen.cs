/*
 * Runs a throwing-star mini-game as a fixed series of timed stages. LoadLevel builds the physics,
 * two layers, the camera, the Velranex ball and the notification sprite, then starts
 * StageSequences. For each stage, StageSequences runs InitializeStage, then the stage's own
 * coroutine combined with its timeout and finish predicate, then EndStage. Each stage coroutine is
 * an iterator of IOperation that creates targets, links them through TargetsToClear, TargetsToHit
 * or ForceBreak, flies them in and waits. Layout coordinates are written in screen-sized units and
 * divided by _scale into world units. EndStage empties the entity lists held in fields, so each
 * stage begins with only Velranex left on the main layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Entities;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Entities;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using Microsoft.Xna.Framework.Input.Touch;

namespace Taptitude.Screens
{
	public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
	{
		/// <summary>
		/// The player's ball sprite, created in LoadLevel. EndStage skips it when it sweeps the
		/// main layer, so it persists across stages.
		/// </summary>
		private VelranexBounceBall _velranex;
		
		/// <summary>
		/// Raw score; UpdateScore copies it into Score.
		/// </summary>
		private float _score;
		
		/// <summary>
		/// Shows each stage's name for two seconds. It is created in LoadLevel before any stage
		/// starts.
		/// </summary>
		private NotificationSprite _notify;
		
		/// <summary>
		/// Remaining time; OnLootCollected moves it up or down by five seconds for timer or
		/// explosion loot.
		/// </summary>
		private TimeSpan _timeLeft = TimeSpan.FromMinutes(0);
		private TimeSpan _throwingStarBlockedRemaining = TimeSpan.FromMilliseconds(0);
		/// <summary>
		/// Cooldown between throws. ResetUpgrades sets it to 250 ms with the QuickThrower upgrade
		/// and back to 500 ms without it.
		/// </summary>
		private TimeSpan _throwingStarDelay = TimeSpan.FromMilliseconds(500);
		
		private TimeSpan _timerLootDelay = TimeSpan.FromSeconds(1);
		private TimeSpan _timerLootBlockedRemaining;
		
		/// <summary>
		/// Both layers are created in LoadLevel. EndStage's sweep looks only at entities on
		/// _mainLayer.
		/// </summary>
		private ScreenLayer _mainLayer;
		private ScreenLayer _effectLayer;
		
		/// <summary>
		/// Pixels per world unit. Authored positions are divided by it and the camera zoom is set
		/// to it, so (240, 400) / _scale is (2.4, 4.0), the camera centre.
		/// </summary>
		private float _scale = 100;
		
		/// <summary>
		/// Stages in play order; StageSequences walks it front to back.
		/// </summary>
		private List<ThrowingStarStage> _stages;
		
		/// <summary>
		/// Per-stage entity lists. EndStage destroys or clears them so nothing carries into the
		/// next stage.
		/// </summary>
		System.Collections.Generic.List<ThrowingStarEntity> _throwingStars = new System.Collections.Generic.List<ThrowingStarEntity>();
		System.Collections.Generic.List<ThrowingStarBeamEntity> _beams = new System.Collections.Generic.List<ThrowingStarBeamEntity>();
		System.Collections.Generic.List<ThrowingStarTarget> _targets = new System.Collections.Generic.List<ThrowingStarTarget>();
		System.Collections.Generic.List<ThrowingStarBlackHole> _blackHoles = new System.Collections.Generic.List<ThrowingStarBlackHole>();
		System.Collections.Generic.List<LootEntity> _loot = new System.Collections.Generic.List<LootEntity>();
		
		/// <summary>
		/// Clocks that RunStageSequence stops together when a running stage is canceled.
		/// </summary>
		List<Clock> _animations = new List<Clock>();
		/// <summary>
		/// Id of the touch being followed; -1 means none, and OnPaused resets it to that.
		/// </summary>
		int _touchId = -1;
		
		public ThrowingStarScreen( ScreenManager manager, LevelDescriptor level ) : base( manager, level )
		{
			BackgroundOpacityMultiplier = .5f;
			
			// FinishTime is the timeout each stage is combined with in RunStageSequence. "Bonus
			// Stage 6" runs the same coroutine as "Bonus Stage 5", and "Finale" has a zero
			// timeout.
			_stages = new List<ThrowingStarStage>()
			{
				new ThrowingStarStage() { Name="Throwing 101", RunStage=LevelIntro1, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Precision 1", RunStage=LevelPrecision1, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Combo Time", RunStage=LevelIntro2, FinishTime = TimeSpan.FromSeconds(45), },
				new ThrowingStarStage() { Name="Bodacious Bankshots", RunStage=LevelBodaciousBankshots, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Bonus Stage 1", RunStage=LevelBonusStage1, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Curve the Star", RunStage=LevelCurveTheStar, FinishTime = TimeSpan.FromSeconds(90), },
				new ThrowingStarStage() { Name="Open Space", RunStage=LevelOpenSpace, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Choose Sides", RunStage=LevelIntro3, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Shuriken Kunoichi", RunStage=LevelShurikenKunoichi, FinishTime = TimeSpan.FromSeconds(45), },
				new ThrowingStarStage() { Name="Bonus Stage 2", RunStage=LevelBonusStage2, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Basic Form 1", RunStage=LevelBasicForm1, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Blocked Shot", RunStage=LevelBlockedShot, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Rows", RunStage=LevelRows, FinishTime = TimeSpan.FromSeconds(45), },
				new ThrowingStarStage() { Name="Skill Bend", RunStage=LevelSkillBend, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Bonus Stage 3", RunStage=LevelBonusStage3, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Basic Form 2", RunStage=LevelBasicForm2, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Think Fast", RunStage=LevelThinkFast, FinishTime = TimeSpan.FromSeconds(40), },
				new ThrowingStarStage() { Name="Basic Form 3", RunStage=LevelBasicForm3, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Precision 2", RunStage=LevelPrecision2, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Bonus Stage 4", RunStage=LevelBonusStage4, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Pinball", RunStage=LevelPinball, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Puzzle", RunStage=LevelPuzzle, FinishTime = TimeSpan.FromSeconds(45), },
				new ThrowingStarStage() { Name="More Corners", RunStage=LevelMoreCorners, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Mind Bend", RunStage=LevelMindBend, FinishTime = TimeSpan.FromSeconds(75), },
				new ThrowingStarStage() { Name="Bonus Stage 5", RunStage=LevelBonusStage5, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Fish", RunStage=LevelFish, FinishTime = TimeSpan.FromSeconds(60), },
				new ThrowingStarStage() { Name="Puzzle 2", RunStage=LevelPuzzle2, FinishTime = TimeSpan.FromSeconds(45), },
				new ThrowingStarStage() { Name="Bonus Stage 6", RunStage=LevelBonusStage5, FinishTime = TimeSpan.FromSeconds(30), },
				new ThrowingStarStage() { Name="Finale", RunStage=LevelFinale, FinishTime = TimeSpan.FromSeconds(0), },
			};
		}
		
		/// <summary>
		/// Creates the target from def at once, waits delay seconds, then runs it along the
		/// waypoints and destroys it at the end. The first leg heads for waypoints[1], so the
		/// stream starts from wherever CreateTarget placed it, not from waypoints[0].
		/// </summary>
		IEnumerable<IOperation> SpawnStream( string def, float delay, float speed, params Vector2[] waypoints )
		{
			var spawn = CreateTarget( def );
			yield return OperationHelper.WaitSeconds( delay );
			
			yield return BasicOps.SubSequence( FollowWaypoints( spawn, speed, waypoints, true ) );
		}
		
		/// <summary>
		/// Moves spawn leg by leg, and leg i heads for waypoints[(i+1) % Length]: with points A, B,
		/// C it goes to B, then C, then back to A. A leg's velocity is the whole offset times
		/// speed, not a unit direction, so it grows with leg length. With a single waypoint the
		/// only leg targets that point, and if spawn already sits on it, the zero offset ends the
		/// leg at once.
		/// </summary>
		IEnumerable<IOperation> FollowWaypoints( Entity spawn, float speed, Vector2[] waypoints, bool destroyAtEnd )
		{
			for ( int i=0; i < waypoints.Length; i++ )
			{
				var next = waypoints[ (i+1) % waypoints.Length ];
				var delta = next - spawn.Position;
				
				SetVelocity( spawn, delta * speed );
				
				// The lambda reads next and delta while this wait is pending. The loop does not
				// advance until the wait completes, so it sees this leg's values.
				yield return new WaitForPredicate( () =>
				{
					// The leg is done once the offset to the next waypoint no longer points along
					// the leg, that is once the entity has reached or passed it, in any direction.
					return Vector2.Dot( next - spawn.Position, delta ) <= 0;
				});
				
				// Stopping and snapping to the waypoint drops any overshoot from the last step, so
				// the next leg's offset is measured from the exact point.
				SetVelocity( spawn, Vector2.Zero );
				spawn.Position = next;
			}
			
			// With destroyAtEnd false, callers keep the entity at its final waypoint.
			if ( destroyAtEnd )
				Destroy( spawn );
		}
		
		/// <summary>
		/// Sums the distances between consecutive waypoints; for example (0,0), (3,4), (3,0) gives
		/// 5 + 4 = 9. The closing leg back to the first point, which FollowWaypoints does travel,
		/// is not counted. An array of zero or one point gives 0.
		/// </summary>
		float PathLength( Vector2[] waypoints )
		{
			return waypoints.Zip( waypoints.Skip( 1 ), ( a, b) => ( a - b ).Length() ).Sum();
		}
		
		/// <summary>
		/// Maps one layout character to a new entity. A space leaves the cell empty by returning
		/// null, T and t make targets with true and false, B makes explosion loot and C makes timer
		/// loot. Any other character throws ArgumentException.
		/// </summary>
		private Entity SpawnEntity( char c )
		{
			switch ( c )
			{
				case ' ':
					return null;
				case 'T':
					return CreateTarget( true );
				case 't':
					return CreateTarget( false );
				case 'B':
					return CreateExplosionLoot();
				case 'C':
					return CreateTimerLoot();
				default:
					throw new ArgumentException();
			}
		}
		
		/// <summary>
		/// Three waves of random fly-by targets, 5, then 7, then 12, with pauses of 3, 5 and 5
		/// seconds after them. Each wave's targets start flying in while CreateFlyByTargets builds
		/// them.
		/// </summary>
		IEnumerable<IOperation> LevelMoreCorners()
		{
			yield return BasicOps.Parallel( FlyInOutObjects( CreateFlyByTargets( 5, 0f ), true ) );
			
			yield return OperationHelper.WaitSeconds( 3 );
			
			yield return BasicOps.Parallel( FlyInOutObjects( CreateFlyByTargets( 7, 0f ), true ) );
			
			yield return OperationHelper.WaitSeconds( 5 );
			
			yield return BasicOps.Parallel( FlyInOutObjects( CreateFlyByTargets( 12, 0f ), true ) );
			
			yield return OperationHelper.WaitSeconds( 5 );
		}
		
		/// <summary>
		/// After one second, this repeats three times: place a target near the left edge, then pass
		/// ThrowReadyStar that target's move animation and a point on the right edge at the
		/// target's starting height.
		/// </summary>
		IEnumerable<IOperation> LevelBasicForm1()
		{
			yield return OperationHelper.WaitSeconds( 1 );
			
			var t = CreateTarget( false );
			t.Position = new Vector2( 10, 300 ) / _scale;
			yield return ThrowReadyStar(
				OperationHelper.CallWhenComplete(
					StartMoveToAnimation( t, new Vector2( 240, 160 ) / _scale, 50, 1 ),
					() => t.Position = t.Position ),
				new Vector2( 480, 300 ) / _scale );

			t = CreateTarget( false );
			t.Position = new Vector2( 10, 600 ) / _scale;
			yield return ThrowReadyStar(
				OperationHelper.CallWhenComplete(
					StartMoveToAnimation( t, new Vector2( 200, 400 ) / _scale, 50, 1 ),
					() => t.Position = t.Position ),
				new Vector2( 480, 600 ) / _scale );
			
			t = CreateTarget( false );
			t.Position = new Vector2( 10, 500 ) / _scale;
			yield return ThrowReadyStar(
				OperationHelper.CallWhenComplete(
					StartMoveToAnimation( t, new Vector2( 380, 400 ) / _scale, 50, 1 ),
					() => t.Position = t.Position ),
				new Vector2( 480, 500 ) / _scale );
		}
		
		/// <summary>
		/// Places a (false, true) target at (240, 300) and hands it, with the two other targets, to
		/// SpawnOnce. Two ThrowReadyStar steps follow, each moving one target from its start toward
		/// its goal.
		/// </summary>
		IEnumerable<IOperation> LevelBasicForm2()
		{
			var t1 = CreateTarget( false );
			var t2 = CreateTarget( false );
			var b = CreateTarget( false, true );
			b.Position = new Vector2( 240, 300 ) / _scale;
			
			SpawnOnce( "Throwing 101", b, new ThrowingStarTarget[] { t1, t2 } );
			
			t1.Position = new Vector2( 120, 600 ) / _scale;
			yield return ThrowReadyStar(
				OperationHelper.CallWhenComplete(
					StartMoveToAnimation( t1, new Vector2( 240, 400 ) / _scale, 50, 0 ),
					() => t1.Position = t1.Position ),
				new Vector2( 480, 600 ) / _scale );
			
			t2.Position = new Vector2( 20, 300 ) / _scale;
			yield return ThrowReadyStar(
				OperationHelper.CallWhenComplete(
					StartMoveToAnimation( t2, new Vector2( 60, 100 ) / _scale, 50, 1 ),
					() => t2.Position = t2.Position ),
				new Vector2( 480, 300 ) / _scale );
		}
		
		/// <summary>
		/// Follows the same pattern as LevelBasicForm2 with different points; t1 moves straight up
		/// from (250, 300) to the top edge.
		/// </summary>
		IEnumerable<IOperation> LevelBasicForm3()
		{
			var t1 = CreateTarget( false );
			var t2 = CreateTarget( false );
			var b = CreateTarget( false, true );
			b.Position = new Vector2( 240, 300 ) / _scale;
			
			SpawnOnce( "Throwing 101", b, new ThrowingStarTarget[] { t1, t2 } );
			
			
			t1.Position = new Vector2( 250, 300 ) / _scale;
			yield return ThrowReadyStar(
				OperationHelper.CallWhenComplete(
					StartMoveToAnimation( t1, new Vector2( 250, 0 ) / _scale, 50, 0 ),
					() => t1.Position = t1.Position ),
				new Vector2( 480, 300 ) / _scale );
			
			t2.Position = new Vector2( 0, 230 ) / _scale;
			yield return ThrowReadyStar(
				OperationHelper.CallWhenComplete(
					StartMoveToAnimation( t2, new Vector2( 100, 220 ) / _scale, 50, 1 ),
					() => t2.Position = t2.Position ),
				new Vector2( 480, 300 ) / _scale );
		}
		
		/// <summary>
		/// Flies in a diagonal of four targets built from the layout text, each row one column
		/// further left, then leaves eight seconds for shots.
		/// </summary>
		IEnumerable<IOperation> LevelBodaciousBankshots()
		{
			var stripes = CreateTargets( new System.Text.StringBuilder()
				.AppendLine("      t      ")
				.AppendLine("     t       ")
				.AppendLine("    t        ")
				.AppendLine("   t         ")
				.ToString(), new Vector2( 0, 210 ), 30 );
			
			
			yield return BasicOps.Parallel( FlyInOutObjects( stripes, true ) );
						
			yield return OperationHelper.WaitSeconds( 8 );
		}
		
		/// <summary>
		/// Runs two waypoint streams at speed 300. "Primary" starts at once and loops through five
		/// points; "Secondary" waits two seconds and loops through three.
		/// </summary>
		IEnumerable<IOperation> LevelOpenSpace()
		{
			yield return BasicOps.SubSequence( SpawnStream( "Primary", 0.0f, 300, new Vector2( 200, 600 ) / _scale, new Vector2( 300, 200 ) / _scale, new Vector2( 200, 100 ) / _scale, new Vector2( 0, 300 ) / _scale, new Vector2( 200, 500 ) / _scale ) );
			yield return BasicOps.SubSequence( SpawnStream( "Secondary", 2f, 300, new Vector2( 0, 200 ) / _scale, new Vector2( 480, 200 ) / _scale, new Vector2( 280, 600 ) / _scale ) );
		}
		
		/// <summary>
		/// Flies in the row of T targets and the scattered t targets together, then waits two
		/// seconds.
		/// </summary>
		IEnumerable<IOperation> LevelPinball()
		{
			var stripes = CreateTargets( new System.Text.StringBuilder()
				.AppendLine("    t    ")
				.AppendLine("          ")
				.AppendLine("          ")
				.AppendLine("          ")
				.AppendLine("     t   t")
				.ToString(), new Vector2( 0, 210 ), 30 );
			
			var bumpers = CreateTargets( new System.Text.StringBuilder()
				.AppendLine(" T   T    ")
				.ToString(), new Vector2( 0, 400 ), 30 );
			
			yield return BasicOps.Parallel( FlyInOutObjects( bumpers.Concat( stripes ), true ) );
			
			yield return OperationHelper.WaitSeconds( 2 );
			
		}
		
		IEnumerable<IOperation> LevelPuzzle()
		{
			{
				// TrimStart drops the leading newline and TrimEnd drops the trailing blank row.
				// Trimming '\r' from each row lets the split work with either line ending, while
				// leading spaces stay so the columns line up.
				var values = @"
 BBB
BTTTB
BTTTB
BTTTB
 BBB
     ".TrimStart('\r', '\n').TrimEnd().Split('\n').Select(s => s.Trim('\r')).ToArray();
				
				var min = new Vector2( 120 / _scale, 160 / _scale);
				var max = new Vector2( 360 / _scale, 560 / _scale);
				
				// Grid size is the widest row by the number of rows; here it is 5 by 5.
				var dimensions = new Vector2( values.Max( row => row.Length ), values.Length );
				var targets = new ThrowingStarTarget[ (int)dimensions.X, (int)dimensions.Y ];
				// This spacing stretches the grid from min to max: (240 / 4, 400 / 4) / 100 =
				// (0.6, 1.0) world units, so cell (2, 2) lands at (1.2 + 1.2, 1.6 + 2.0) = (2.4,
				// 3.6). The grid needs at least two rows and two columns, because one of either
				// makes a divisor zero.
				var mult = new Vector2( (max.X-min.X) / (dimensions.X-1), (max.Y-min.Y) / (dimensions.Y-1) );
				
				//create targets first
				for ( int i=0; i < dimensions.Y; i++ )
				{
					var row = values[ i ];
					for ( int j=0; j < row.Length; j++ )
					{
						// Only B and T make targets. Spaces and the missing tail of short rows
						// leave null cells, which the later passes skip.
						switch ( row[ j ] )
						{
							case 'B':
								targets[ j, i ] = CreateTarget( false, true );
								break;
							case 'T':
								targets[ j, i ] = CreateTarget( false, false );
								break;
							default:
								continue;
						}
						
						targets[ j, i ].Position = min + ( mult * new Vector2(j, i) );
					}
				}
				
				//assign targets to clear & targets to hit
				for ( int i=0; i < dimensions.Y; i++ )
				{
					var row = values[ i ];
					for ( int j=0; j < row.Length; j++ )
					{
						var t = targets[ j, i ];
						if ( t == null ) continue;
						for ( var y = -1; y <= 1; y++ )
						{
							for ( var x = -1; x <= 1; x++ )
							{
								if ( x == 0 && y == 0 )
									continue;
								
								// Keeps the neighbour inside the grid so the array index stays in
								// range.
								if ( new RectF( 0, 0, dimensions.X-1, dimensions.Y-1 ).ContainsInclusive( new Vector2(j + x, i + y) ) )
								{
									var target = targets[ (int)(j + x), (int)(i + y) ];
									// Links only neighbouring pairs whose Breakable values differ.
									// Both cells of a pair visit each other, so each non-breakable
									// cell ends up with its breakable neighbours in both its
									// TargetsToClear and its TargetsToHit. When B and T differ in
									// Breakable, the T at (1, 1) gets the B cells at (1,0), (2,0),
									// (0,1) and (0,2), while the centre T at (2, 2) touches only T
									// cells and gets nothing.
									if ( target != null && target.Breakable != t.Breakable )
									{
										if ( t.Breakable ) target.TargetsToClear.Add( t );
										else t.TargetsToHit.Add( target );
									}
								}
							}
						}
					}
				}
				
				// This must run after linking, because linking reads the Breakable values the
				// cells were created with. From here on every cell has Breakable set to false.
				foreach ( var target in targets.Cast<ThrowingStarTarget>().Where( e => e != null ) )
				{
						target.Breakable = false;
						target.HighlightTransition = true;
				}
				yield return BasicOps.Parallel( FlyInOutObjects( targets.Cast<Entity>().Where( e => e != null ), true ) );
					
				// Waits up to 15 seconds and ends early if every cell of the grid array is null.
				yield return OperationHelper.WaitSecondsOrPredicate( 15, () => !targets.Cast<ThrowingStarTarget>().Any( e=> e != null ) );
			}
		}
		
		IEnumerable<IOperation> LevelPuzzle2()
		{
			// Builds and links the grid the same way as LevelPuzzle, here a diamond of B cells
			// around one T.
			var values = @"
  B  
 BBB 
BBTBB
 BBB 
  B  
".TrimStart('\r', '\n').TrimEnd().Split('\n').Select(s => s.Trim('\r')).ToArray();
				
			var min = new Vector2( 240 / _scale, 160 / _scale);
			var max = new Vector2( 240 / _scale, 560 / _scale);
			
			var dimensions = new Vector2( values.Max( row => row.Length ), values.Length );
			var targets = new ThrowingStarTarget[ (int)dimensions.X, (int)dimensions.Y ];
			// max.X equals min.X, so mult.X is 0 and every cell gets x = 2.4. Only the row spreads
			// the cells, with mult.Y = 400 / 4 / 100 = 1.0.
			var mult = new Vector2( (max.X-min.X) / (dimensions.X-1), (max.Y-min.Y) / (dimensions.Y-1) );
			
			//create targets first
			for ( int i=0; i < dimensions.Y; i++ )
			{
				var row = values[ i ];
				for ( int j=0; j < row.Length; j++ )
				{
					switch ( row[ j ] )
					{
						case 'B':
							targets[ j, i ] = CreateTarget( false, true );
							break;
						case 'T':
							targets[ j, i ] = CreateTarget( false, false );
							break;
						default:
							continue;
					}
					
					targets[ j, i ].Position = min + ( mult * new Vector2(j, i) );
				}
			}
			
			//assign targets to clear & targets to hit
			for ( int i=0; i < dimensions.Y; i++ )
			{
				var row = values[ i ];
				for ( int j=0; j < row.Length; j++ )
				{
					var t = targets[ j, i ];
					if ( t == null ) continue;
					for ( var y = -1; y <= 1; y++ )
					{
						for ( var x = -1; x <= 1; x++ )
						{
							if ( x == 0 && y == 0 )
								continue;
							
							if ( new RectF( 0, 0, dimensions.X-1, dimensions.Y-1 ).ContainsInclusive( new Vector2(j + x, i + y) ) )
							{
								var target = targets[ (int)(j + x), (int)(i + y) ];
								if ( target != null && target.Breakable != t.Breakable )
								{
									if ( t.Breakable ) target.TargetsToClear.Add( t );
									else t.TargetsToHit.Add( target );
								}
							}
						}
					}
				}
			}
			
			foreach ( var target in targets.Cast<ThrowingStarTarget>().Where( e => e != null ) )
			{
					target.Breakable = false;
					target.HighlightTransition = true;
			}
			yield return BasicOps.Parallel( FlyInOutObjects( targets.Cast<Entity>().Where( e => e != null ), true ) );
				
			yield return OperationHelper.WaitSecondsOrPredicate( 15, () => !targets.Cast<ThrowingStarTarget>().Any( e=> e != null ) );
		}
		
		/// <summary>
		/// Has two phases. First the T targets are each passed the B targets through ForceBreak and
		/// flown in with them. Then targets across the bottom each clear two of the B targets
		/// there.
		/// </summary>
		IEnumerable<IOperation> LevelShurikenKunoichi()
		{
			//shuriken
			{
				var t = CreateTargets( "T   T        T   T ", new Vector2( 50, 210 ), 25 );
				var b = CreateTargets( "    B        B    ", new Vector2( 50, 210 ), 25);

				t[ 2 ].ForceBreak( b );
				t[ 3 ].ForceBreak( b );
				t[ 0 ].ForceBreak( b );
				t[ 1 ].ForceBreak( b );
				
				yield return
					BasicOps.Parallel( FlyInOutObjects(
						t.Concat( b ),
						true
					) );
		

				// Two waits: up to 10 seconds until the list t holds no non-null entry, then up to
				// 5 more seconds until no remaining target has anything in TargetsToClear.
				yield return OperationHelper.WaitSecondsOrPredicate( 10, () => !t.Any( e => e != null ) );
				yield return OperationHelper.WaitSecondsOrPredicate( 5, () => t.All( target => target == null || !target.TargetsToClear.Any() ) );
			}
				
			
			
			//across the bottom
			{
				var t = CreateTargets( "  T     T              T  ", new Vector2( 30, 500 ), 25 );
				
				var b = CreateTargets( "   B    B             B   ", new Vector2( 30, 500 ), 25 );

				// The links form a ring in which each target clears two B targets and each B
				// target is shared by two targets: t0 with b2 and b0, t1 with b0 and b1, t2 with
				// b1 and b2.
				t[0].TargetsToClear.Add( b[2] );
				t[0].TargetsToClear.Add( b[0] );
				
				t[1].TargetsToClear.Add( b[0] );
				t[1].TargetsToClear.Add( b[1] );
				
				t[2].TargetsToClear.Add( b[1] );
				t[2].TargetsToClear.Add( b[2] );
				
				
				yield return 
					BasicOps.Parallel( FlyInOutObjects(
						b.Concat( t ),
						true ) );
			}
		}
		
		/// <summary>
		/// Two (false, true) targets each own six of the twelve plain targets through
		/// TargetsToClear: the first six go to blueTargets[0] and the rest to blueTargets[1]. The
		/// wait lasts up to 10 seconds, until IsCleared holds for both.
		/// </summary>
		IEnumerable<IOperation> LevelRows()
		{
			ThrowingStarTarget[] blueTargets = new ThrowingStarTarget[] { CreateTarget( false, true ), CreateTarget( false, true ) };
			ThrowingStarTarget[] targets = { CreateTarget( false ), CreateTarget( false ), CreateTarget( false ),
				CreateTarget( false ), CreateTarget( false ), CreateTarget( false ),
				CreateTarget( false ), CreateTarget( false ), CreateTarget( false ),
				CreateTarget( false ), CreateTarget( false ), CreateTarget( false ) };
			var all = blueTargets.Concat( targets );
		
			blueTargets[ 0 ].TargetsToClear.AddRange( targets.Take( 6 ) );
			blueTargets[ 1 ].TargetsToClear.AddRange( targets.Skip( 6 ) );
			
			yield return BasicOps.Parallel( FlyInOutObjects( all, true ) );
			
			yield return OperationHelper.WaitSecondsOrPredicate( 10, () => blueTargets.All( t => IsCleared( t ) ) );
		}
		
		/// <summary>
		/// Ten targets are linked by ForceBreak, written here as caller → argument: t2 → t9, t3 →
		/// t8, t0 → t7 and t3, t7 and t4 → t6, t1 → t5 and t3, t5 → t4. Only t6 to t9 get
		/// HighlightTransition. t0 and t2 keep the position CreateTarget gives them; the other
		/// eight are placed by hand.
		/// </summary>
		IEnumerable<IOperation> LevelFish()
		{
			{
				var t = new ThrowingStarTarget[10];
				for ( int i=0; i < 10; i++ )
					t[ i ] = CreateTarget();
				
				
				t[ 9 ].Position = new Vector2( 120, 525 ) / _scale;
				t[ 2 ].ForceBreak( t[ 9 ] );
				
				t[ 8 ].Position = new Vector2( 160, 490 ) / _scale;
				t[ 3 ].ForceBreak( t[ 8 ] );
				
				t[ 7 ].Position = new Vector2( 200, 455 ) / _scale;
				t[ 0 ].ForceBreak( t[ 7 ] );
				
				t[ 6 ].Position = new Vector2( 240, 420 ) / _scale;
				t[ 7 ].ForceBreak( t[ 6 ] );
				
				t[ 4 ].Position = new Vector2( 280, 350 ) / _scale;
				t[ 4 ].ForceBreak( t[ 6 ] );
				
				t[ 5 ].Position = new Vector2( 330, 380 ) / _scale;
				t[ 1 ].ForceBreak( t[ 5 ] );
				
				t[ 3 ].Position = new Vector2( 365, 310 ) / _scale;
				t[ 5 ].ForceBreak( t[ 4 ] );
				
				t[ 1 ].Position = new Vector2( 405, 245 ) / _scale;
				
				t[ 1 ].ForceBreak( t[ 3 ] );
				t[ 0 ].ForceBreak( t[ 3 ] );
				
				t[ 6 ].HighlightTransition =
					t[ 7 ].HighlightTransition =
					t[ 8 ].HighlightTransition =
					t[ 9 ].HighlightTransition = true;
				
				yield return BasicOps.Parallel( FlyInOutObjects( t, true ) );
			}
			
			yield return WaitSecondsOrUntilNoTargetsLeft( 10 );
		}
		
		/// <summary>
		/// Builds two overlapping sets, t and b, from one layout at the same place. Each t[i] is
		/// passed the b at the mirrored index t.Count - i - 1, so with n entries t[0] pairs with
		/// b[n-1]. Even i highlights the b side and odd i highlights the t side.
		/// </summary>
		IEnumerable<IOperation> LevelThinkFast()
		{
			string layout = @"
B   T
".Trim();
			
			var t = CreateTargets( layout, new Vector2(10, 300), 25 );
			var b = CreateTargets( layout, new Vector2(10, 300), 25 );
				
			for ( int i=0; i < t.Count; i++ )
			{
				t[i].ForceBreak( b[ t.Count-i-1 ] );
			
				if ( i % 2 == 0 )
				{
					b[ t.Count-i-1 ].HighlightTransition = true;
				}
				else
					t[i].HighlightTransition = true;
			}
			
			yield return 
				BasicOps.Parallel( FlyInOutObjects(
					b.Concat( t ),
					true
				) );
			
			// !t.Any() is true only once the list t is empty.
			yield return OperationHelper.WaitSecondsOrPredicate( 15, () => !t.Any() );
		}
		
		/// <summary>
		/// Flies in one target, gives it up to 5 seconds to report a break, then flies it out.
		/// </summary>
		IEnumerable<IOperation> LevelIntro1()
		{
			var t = CreateTarget( false );
			
			yield return 
				FlyInOutObject( t, true );
			
			yield return OperationHelper.WaitSecondsOrPredicate( 5, () => t.BreakReported );
			
			yield return FlyInOutObject( t, false );
		}
		
		/// <summary>
		/// t1 and t2 both have b in TargetsToClear. The wait ends once neither of them is left in
		/// _targets, or after 10 seconds.
		/// </summary>
		IEnumerable<IOperation> LevelIntro2()
		{
			var t1 = CreateTarget( false );
			var t2 = CreateTarget( false );
			var b = CreateTarget( false, true );
			
			b.Position = new Vector2( 200, 300 ) / _scale;
			t1.TargetsToClear.Add( b );
			t2.TargetsToClear.Add( b );
			
			t1.Position = new Vector2( 100, 300 ) / _scale;
			t2.Position = new Vector2( 300, 300 ) / _scale;
			
			yield return 
				FlyInOutObject( t1, true );
			
			yield return
				FlyInOutObject( t2, true );
			
			yield return
				FlyInOutObject( b, true );
			
			
			yield return OperationHelper.WaitSecondsOrPredicate( 10, () => IsTargetHit( t1, t2 ) );
			
			yield return FlyInOutObject( t1, false );
			yield return FlyInOutObject( t2, false );
		}
		
		/// <summary>
		/// Each of the three targets lists b in TargetsToHit. The wait ends early as soon as any
		/// one of them leaves _targets.
		/// </summary>
		IEnumerable<IOperation> LevelIntro3()
		{
			var t1 = CreateTarget( false );
			var t2 = CreateTarget( false );
			var t3 = CreateTarget( false );
			var b = CreateTarget( false, true );
			
			b.Position = new Vector2( 200, 300 ) / _scale;
			
			t1.TargetsToHit.Add( b );
			t2.TargetsToHit.Add( b );
			t3.TargetsToHit.Add( b );
			
			t1.Position = new Vector2( 40, 200 ) / _scale;
			t2.Position = new Vector2( 400, 200 ) / _scale;
			t3.Position = new Vector2( 200, 400 ) / _scale;
			
			yield return 
				FlyInOutObject( t1, true );
			
			yield return
				FlyInOutObject( t2, true );
			
			yield return
				FlyInOutObject( t3, true );
			
			yield return
				FlyInOutObject( b, true );
			
			yield return OperationHelper.WaitSecondsOrPredicate( 10, () => IsAnyTargetHit( new[] { t1, t2, t3 } ) );
			
			yield return FlyInOutObject( t1, false );
			yield return FlyInOutObject( t2, false );
			yield return FlyInOutObject( t3, false );
		}
		
		/// <summary>
		/// The links cross: t1 and t2 clear b1 and t3 clears b2, while t1 must hit b2 and t3 must
		/// hit b1. Only t2 and t3 have to leave _targets for the wait to end early.
		/// </summary>
		IEnumerable<IOperation> LevelBlockedShot()
		{
			var t1 = CreateTarget( false );
			var t2 = CreateTarget( false );
			var t3 = CreateTarget( false );
			var b1 = CreateTarget( false, true );
			var b2 = CreateTarget( false, true );
			
			b1.Position = new Vector2( 50, 300 ) / _scale;
			b2.Position = new Vector2( 420, 300 ) / _scale;
			
			t1.TargetsToClear.Add( b1 );
			t2.TargetsToClear.Add( b1 );
			t3.TargetsToClear.Add( b2 );
			
			t1.TargetsToHit.Add( b2 );
			t3.TargetsToHit.Add( b1 );
			
			t1.Position = new Vector2( 300, 200 ) / _scale;
			t2.Position = new Vector2( 400, 600 ) / _scale;
			t3.Position = new Vector2( 110, 200 ) / _scale;
			
			yield return 
				FlyInOutObject( t1, true );
			
			yield return
				FlyInOutObject( t2, true );
			
			yield return
				FlyInOutObject( t3, true );
			
			yield return
				FlyInOutObject( b1, true );
			
			yield return
				FlyInOutObject( b2, true );
			
			yield return OperationHelper.WaitSecondsOrPredicate( 15, () => IsTargetHit( t2, t3 ) );
			
			yield return FlyInOutObject( t1, false );
			yield return FlyInOutObject( t2, false );
			yield return FlyInOutObject( t3, false );
		}
		
		/// <summary>
		/// Hands SpawnOnce two target lists built from the same layout at the same place, then
		/// waits up to 30 seconds or until no targets are left.
		/// </summary>
		IEnumerable<IOperation> LevelBonusStage1()
		{
			SpawnOnce( "Throwing 101",
				CreateTargets( "t   ", new Vector2( 200, 300 ), 30 ),
				CreateTargets( "t   ", new Vector2( 200, 300 ), 30 ) );
			
			yield return WaitSecondsOrUntilNoTargetsLeft( 30 );
		}
		
		/// <summary>
		/// Same as LevelBonusStage1 with the "Throwing 103" key and different layouts.
		/// </summary>
		IEnumerable<IOperation> LevelBonusStage2()
		{
			SpawnOnce( "Throwing 103",
				CreateTargets( " t t   ", new Vector2( 200, 300 ), 30 ),
				CreateTargets( "   b   ", new Vector2( 200, 300 ), 30 ) );
			
			yield return WaitSecondsOrUntilNoTargetsLeft( 30 );
		}
		
		/// <summary>
		/// t[0] is passed b[0] through ForceBreak. The wait ends when every b reports a break or
		/// after 10 seconds, and then only t flies out.
		/// </summary>
		IEnumerable<IOperation> LevelBonusStage3()
		{
			var t = CreateTargets( "  t    ", new Vector2( 20, 300 ), 15 );
			var b = CreateTargets( "     b ", new Vector2( 20, 300 ), 15 );
			
			t[ 0 ].ForceBreak( b [ 0 ] );
			
			yield return BasicOps.Parallel( FlyInOutObjects( t.Concat( b ), true ) );
			
			yield return OperationHelper.WaitSecondsOrPredicate( 10, () => b.All( e => e.BreakReported ) );
			
			yield return BasicOps.Parallel( FlyInOutObjects( t, false ) );
		}
		
		/// <summary>
		/// t2 is created at the start but is not flown in until b has broken. Then t and t2 fly in
		/// together, stay for a fixed 10 seconds and fly out. t's second fly-in starts off screen
		/// and returns to its current position.
		/// </summary>
		IEnumerable<IOperation> LevelBonusStage4()
		{
			var t = CreateTargets( "  t    ", new Vector2( 20, 300 ), 15 );
			var t2 = CreateTargets( "    t  ", new Vector2( 20, 300 ), 15 );
			var b = CreateTargets( "     b ", new Vector2( 20, 300 ), 15 );
			
			t[ 0 ].HighlightTransition = true;
			t2[ 0 ].HighlightTransition = true;
			
			yield return BasicOps.Parallel( FlyInOutObjects( t.Concat( b ), true ) );
			
			yield return OperationHelper.WaitSecondsOrPredicate( 10, () => b.All( e => e.BreakReported ) );

			yield return BasicOps.Parallel( FlyInOutObjects( t.Concat( t2 ), true ) );
			
			yield return OperationHelper.WaitForSeconds( 10 );
			
			yield return BasicOps.Parallel( FlyInOutObjects( t.Concat( t2 ), false ) );
		}
		
		/// <summary>
		/// Fifteen targets in a row get mirrored ForceBreak pairs inside two groups of six, 0→5,
		/// 1→4, 2→3 and 8→13, 9→12, 10→11, each from the lower index to the higher. Targets 7, 8
		/// and 9 are left without HighlightTransition.
		/// </summary>
		IEnumerable<IOperation> LevelCurveTheStar()
		{
			var t = CreateTargets( "ttttttttttttttt", new Vector2( 30, 300 ), 30 );
			t[0].ForceBreak( t[5] );
			t[1].ForceBreak( t[4] );
			t[2].ForceBreak( t[3] );
			
			t[8].ForceBreak( t[13] );
			t[9].ForceBreak( t[12] );
			t[10].ForceBreak( t[11] );
			
			foreach ( var target in new int[]{ 0, 1, 2, 3, 4, 5, 6, 10, 11, 12, 13, 14 } )
				t[ target ].HighlightTransition = true;

			yield return BasicOps.Parallel( FlyInOutObjects( t, true ) );
			
			// Ends early when every target reports a break or when the list is empty.
			yield return OperationHelper.WaitSecondsOrPredicate( 15, () => t.All( e => e.BreakReported ) || !t.Any() );
		}
		/// <summary>
		/// Two targets at the top drop to y = 8 * 60 + 30 = 510 at x = 150 and x = 330. Grid cells
		/// are then brought in, bunched near (240, 390 to 450), linked by ForceBreak and finally
		/// drawn together onto (240, 450).
		/// </summary>
		IEnumerable<IOperation> LevelSkillBend()
		{
			
			var t1 = CreateTarget();
			var t2 = CreateTarget();
			
			t1.Position = new Vector2( 2 * 60 + 30, 30 ) / _scale;
			t2.Position = new Vector2( 5 * 60 + 30, 30 ) / _scale;
			
			yield return
				OperationHelper.CallWhenComplete(
						StartMoveToAnimation( t1, new Vector2( 2 * 60 +30, 8 * 60 + 30 ) / _scale ),
						() => t1.Position = new Vector2( 2 * 60 + 30, 8 * 60 + 30 ) / _scale
				);
			
			yield return
				OperationHelper.CallWhenComplete(
						StartMoveToAnimation( t2, new Vector2( 5 * 60 + 30, 8 * 60 + 30 ) / _scale ),
						() => t2.Position = new Vector2( 5 * 60 + 30, 8 * 60 + 30 ) / _scale
				);

			// Only Trim('\r', '\n') is used, so spaces survive and blank rows still count as rows.
			// The fixed indices used below, [4,3], [1,4], [2,4], [5,4], [6,4] and [7,4], are the b
			// cells of rows 3 and 4, and they shift if the layout text changes.
			var values = @"
       
       
       
    b    
 bb  bbb 
       
       
       
       
       
       
".Trim('\r', '\n').Split('\n').Select(s => s.Trim('\r')).ToArray();
				
			var min = new Vector2( 30 / _scale, 210 / _scale);
			var max = new Vector2( 450 / _scale, 570 / _scale);
			
			var dimensions = new Vector2( values.Max( row => row.Length ), values.Length );
			var targets = new ThrowingStarTarget[ (int)dimensions.X, (int)dimensions.Y ];
			var mult = new Vector2( (max.X-min.X) / (dimensions.X-1), (max.Y-min.Y) / (dimensions.Y-1) );
			
			for ( int i=0; i < dimensions.Y; i++ )
			{
				var row = values[ i ];
				for ( int j=0; j < row.Length; j++ )
				{
					switch ( row[ j ] )
					{
						// b and B make the same (false, true) target.
						case 'b':
							targets[ j, i ] = CreateTarget( false, true );
							break;
						case 'B':
							targets[ j, i ] = CreateTarget( false, true );
							break;
						default:
							continue;
					}
					
					targets[ j, i ].HighlightTransition = true;
					targets[ j, i ].Position = min + ( mult * new Vector2(j, i) );
				}
			}
			
			// Only [4,3], [2,4] and [6,4] fly in; [1,4], [5,4] and [7,4] start moving from their
			// grid positions.
			yield return FlyInOutObject( targets[ 4,3 ], true );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 4,3 ], new Vector2( 240, 390 ) / _scale, 50 ),
				() => targets[ 4,3 ].Position = new Vector2( 240, 390 ) / _scale );
			
			yield return FlyInOutObject( targets[ 2,4 ], true );
			yield return FlyInOutObject( targets[ 6,4 ], true );
			
			yield return OperationHelper.WaitSeconds( 3 );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 7,4 ], new Vector2( 200, 390 ) / _scale, 50 ),
				() => targets[ 7,4 ].Position = new Vector2( 200, 390 ) / _scale );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 2,4 ], new Vector2( 230, 390 ) / _scale, 50 ),
				() => targets[ 2,4 ].Position = new Vector2( 230, 390 ) / _scale );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 1,4 ], new Vector2( 210, 390 ) / _scale, 50 ),
				() => targets[ 1,4 ].Position = new Vector2( 210, 390 ) / _scale );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 6,4 ], new Vector2( 240, 440 ) / _scale, 50 ),
				() => targets[ 6,4 ].Position = new Vector2( 240, 440 ) / _scale );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 5,4 ], new Vector2( 240, 450 ) / _scale, 50 ),
				() => targets[ 5,4 ].Position = new Vector2( 240, 450 ) / _scale );
		
			// The links are set after the moves. t1 and t2 each feed two row-4 cells, and those
			// cells in turn feed [4,3] or [5,4].
			t1.ForceBreak( targets[ 2,4 ] );
			t1.ForceBreak( targets[ 7,4 ] );
			
			t2.ForceBreak( targets[ 1,4 ] );
			t2.ForceBreak( targets[ 6,4 ] );
			
			targets[ 2,4 ].ForceBreak( targets[ 4,3 ] );
			targets[ 1,4 ].ForceBreak( targets[ 4,3 ] );
			
			targets[ 6,4 ].ForceBreak( targets[ 5,4 ] );
			targets[ 7,4 ].ForceBreak( targets[ 5,4 ] );
			
			yield return OperationHelper.WaitSeconds( 1.7f );
			
			// After 1.7 seconds the four linked row-4 cells move onto (240, 450), where [5,4]
			// already sits.
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 1,4 ], new Vector2( 240, 450 ) / _scale, 5 ),
				() => targets[ 1,4 ].Position = new Vector2( 240, 450 ) / _scale );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 2,4 ], new Vector2( 240, 450 ) / _scale, 5 ),
				() => targets[ 2,4 ].Position = new Vector2( 240, 450 ) / _scale );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 6,4 ], new Vector2( 240, 450 ) / _scale, 5 ),
				() => targets[ 6,4 ].Position = new Vector2( 240, 450 ) / _scale );
			
			yield return OperationHelper.CallWhenComplete( StartMoveToAnimation( targets[ 7,4 ], new Vector2( 240, 450 ) / _scale, 5 ),
				() => targets[ 7,4 ].Position = new Vector2( 240, 450 ) / _scale );
			
			yield return WaitSecondsOrUntilNoTargetsLeft( 45 );
		}
		
		/// <summary>
		/// Builds a 5-by-5 diamond from the layout and waits up to 15 seconds, or until no non-null
		/// target has a Breakable entry left in its TargetsToClear.
		/// </summary>
		IEnumerable<IOperation> LevelMindBend()
		{
			var targets = CreateTargets( 
@"  B  
BBBBB
BBTBB
BBBBB
  B  
",
				new Vector2( 240, 210 ),
				48f );
			
			yield return BasicOps.Parallel( FlyInOutObjects( targets, true ) );
			yield return OperationHelper.WaitSecondsOrPredicate( 15, () => !targets.Where(e => e != null).SelectMany( e => e.TargetsToClear ).Any(t => t.Breakable) );
		}
		
		/// <summary>
		/// Three targets start near the top and move to x = 420, stacking at y = 400, 420 and 440.
		/// The callbacks snap them to those exact points.
		/// </summary>
		IEnumerable<IOperation> LevelPrecision1()
		{
			var t1 = CreateTarget();
			var t2 = CreateTarget();
			var t3 = CreateTarget();
			
			t1.Position = new Vector2( 60, 60 ) / _scale;
			t2.Position = new Vector2( 230, 5 ) / _scale;
			t3.Position = new Vector2( 400, 60 ) / _scale;
			
			yield return
				OperationHelper.CallWhenComplete(
						StartMoveToAnimation( t1, new Vector2( 420, 400 ) / _scale ),
						() => t1.Position = new Vector2( 420, 400 ) / _scale
				);
			
			yield return
				OperationHelper.CallWhenComplete(
						StartMoveToAnimation( t2, new Vector2( 420, 420 ) / _scale ),
						() => t2.Position = new Vector2( 420, 420 ) / _scale
				);
			
			yield return
				OperationHelper.CallWhenComplete(
						StartMoveToAnimation( t3, new Vector2( 420, 440 ) / _scale ),
						() => t3.Position = new Vector2( 420, 440 ) / _scale
				);
			
			yield return WaitSecondsOrUntilNoTargetsLeft( 30 );
		}
		
		/// <summary>
		/// Ten targets start at (240, 200) and each moves to y = 570 with x = 420 - (i / 9) * 360:
		/// i = 0 gives 420, i = 3 gives 300 and i = 9 gives 60, so they fan out from right to left.
		/// </summary>
		IEnumerable<IOperation> LevelPrecision2()
		{
			for ( int i=0; i < 10; i++ )
			{
				var t = CreateTarget();
				var p = new Vector2( 240, 200 ) / _scale;
				
				t.Position = p;
				var m = StartMoveToAnimation( t, new Vector2( 420 - ( i / 9f ) * 360, 570 ) / _scale, 20 );
				yield return
					OperationHelper.CallWhenComplete(
						m,
						() => t.Position = new Vector2( 420 - ( i / 9f ) * 360, 570 ) / _scale
				);
			}

			yield return WaitSecondsOrUntilNoTargetsLeft( 30 );
		}
		
		/// <summary>
		/// Starts the finale, waits one second, then sets DemandLevelEnd.
		/// </summary>
		IEnumerable<IOperation> LevelFinale()
		{
			StartFinale();
			yield return OperationHelper.WaitSeconds( 1 );
			DemandLevelEnd = true;
		}
		
		#region Helper Methods
		
		/// <summary>
		/// Each target gets a random start p1 and end p2 inside (50..430, 150..750) / _scale, plus
		/// a random first argument to CreateTarget. Its fly-in clock starts at once. When the clock
		/// completes, the target drifts to p2 over a random 5 to 15 seconds and RemoveAfter is
		/// given the same duration. The list is returned with those clocks already running.
		/// </summary>
		List<ThrowingStarTarget> CreateFlyByTargets( int numberOfTargets, float delay )
		{
			var targets = new List<ThrowingStarTarget>();
			for ( int i=0; i < numberOfTargets; i++ )
			{
				var p1 = MathUtil.RandomVector2( 
					new Vector2( 50, 150) / _scale, new Vector2( 430, 750 ) / _scale );
				var p2 = MathUtil.RandomVector2( 
					new Vector2( 50, 150) / _scale, new Vector2( 430, 750 ) / _scale );
				
				var t = CreateTarget( MathUtil.RandomBool() );
				t.Position = p1;
				var a =	GetFlyInOutAnimation( t, true, delay );
				a.Complete += ( s, e) =>
				{
					var dur = MathUtil.RandomFloat( 5, 15 );
					StartMoveToAnimation( t, p2, dur, 0 );
					RemoveAfter( t, dur, true );
				};
				a.Start();
				targets.Add( t );
			}
			return targets;
		}
		
		/// <summary>
		/// Plays every stage in list order, with a 0.75-second gap after each.
		/// </summary>
		IEnumerable<IOperation> StageSequences()
		{
			foreach ( var stageDef in _stages )
			{
				yield return BasicOps.SubSequence( RunStageSequence( stageDef ) );
				
				yield return OperationHelper.WaitSeconds( 0.75 );
			}
		}
		
		/// <summary>
		/// Runs setup, then the stage coroutine together with a FinishTime-second timeout that
		/// writes "Timeout" to debug output and with FinishPredicate. On cancel, every clock in
		/// _animations is stopped. EndStage then removes the stage's entities before the PostDelay
		/// wait.
		/// </summary>
		IEnumerable<IOperation> RunStageSequence( ThrowingStarStage stageDef )
		{
			yield return BasicOps.SubSequence( InitializeStage( stageDef ) );
			
			yield return OperationHelper.WaitForPredicateOrAny(
				stageDef.RunStage(),
				OperationHelper.WaitForSeconds( stageDef.FinishTime.TotalSeconds ).Then( OperationHelper.CallFunction( _ => { System.Diagnostics.Debug.WriteLine( "Timeout" ); } ) ),
				stageDef.FinishPredicate ).OnCancel( op => { foreach ( var a in _animations ) a.Stop(); }, op => { System.Diagnostics.Debug.WriteLine( "Canceled level" ); } );
			
			yield return BasicOps.SubSequence( EndStage( stageDef ) );
			
			yield return OperationHelper.WaitSeconds( stageDef.PostDelay );
		}
		
		IEnumerable<IOperation> InitializeStage( ThrowingStarStage stage)
		{
			// Everything here runs as one operation. The stage's setup hook runs before the name
			// is shown and before Velranex readies a throw.
			yield return OperationHelper.CallFunction( _ =>
			{
				if ( stage.InitializeStage != null )
					stage.InitializeStage();
				
				// A stage with a null or empty name shows no notification.
				if ( !string.IsNullOrEmpty( stage.Name ) )
		        {
	       			_notify.SetText( stage.Name, 2f, ClockManager );
		        }
				
				ReadyThrow();
			});
		}
		
		IEnumerable<IOperation> EndStage( ThrowingStarStage stage)
		{
			// The ToArray snapshot captures every current star before the list is cleared below.
			// Cleanup of all the stars is yielded as one parallel operation.
			yield return OperationHelper.Parallel(
				_throwingStars.Select(t => CleanupThrowingStar( t )).ToArray()
			);
			
			foreach ( var target in _targets )
				Destroy( target );
			
			foreach ( var beam in _beams )
				Destroy( beam );

			// The lists are cleared only after the Destroy loops, because those loops walk them.
			_throwingStars.Clear();
			_beams.Clear();
			_targets.Clear();
			
			_blackHoles.Clear();
			
			// This sweeps anything left on the main layer, such as loot and other unlisted
			// entities. Velranex is the only thing that survives between stages.
			foreach ( var entity in EntityManager.Entities.Where( e => e.Layer == _mainLayer ).ToList()
				.OfType<Entity>()
				.Where( e => e.Sprite != _velranex )
			)
			{
				Destroy( entity );
			}
		}
		
		/// <summary>
		/// Builds a 0.5-second clock that moves an object between its current position and a point
		/// 9 world units (900 / _scale) from the centre (2.4, 4.0), on the object's side. For an
		/// object at (2.4, 2.0) the direction is (0, 1) and the far point is (2.4, -5.0). With
		/// moveIn the clock runs from there to the object; otherwise it runs the reverse.
		/// </summary>
		Clock GetFlyInOutAnimation( Entity flyObject, bool moveIn, float delay )
		{
			var playAreaCenter = new Vector2( 240, 400 ) / _scale;
			
			var direction = playAreaCenter - flyObject.Position;
			// An object exactly at the centre has no direction, so (0, 1) is used, which gives the
			// same far point (2.4, -5.0).
			if ( direction == Vector2.Zero )
				direction = new Vector2( 0, 1 );
			direction.Normalize();

			var offset = playAreaCenter - (direction * 900 / _scale);
			var a = offset;
			// The object's position is read now, so it must already be placed before the clock is
			// built.
			var b = flyObject.Position;
			
			if ( !moveIn )
			{
				a = flyObject.Position;
				b = offset;
			}
			
			return new Vector2FromToAnimation( base.ClockManager )
			{
				From = a, To = b,
				Duration = 0.5,
				BeginOffset = delay,
				Apply = v => flyObject.Position = v
			};
		}
		
		MiveNix.IOperation FlyInOutObject( Entity flyObject, bool moveIn )
		{
			return FlyInOutObject( flyObject, moveIn, 0 );
		}
		
		MiveNix.IOperation FlyInOutObject( Entity flyObject, bool moveIn, float delay )
		{
			return BasicOps.RunClock( GetFlyInOutAnimation( flyObject, moveIn, delay ) );
		}
		
		IEnumerable<MiveNix.IOperation> FlyInOutObjects( IEnumerable<Entity> flyObjects, bool moveIn )
		{
			return FlyInOutObjects( flyObjects, moveIn, 0 );
		}

		/// <summary>
		/// An iterator that yields nothing. Enumerating it starts one clock per object; objects are
		/// grouped by (int)(Y / 20) and each group's clocks are started together. Nothing happens
		/// until the caller enumerates it.
		/// </summary>
		IEnumerable<MiveNix.IOperation> FlyInOutObjects( IEnumerable<Entity> flyObjects, bool moveIn, float delay )
		{
			foreach ( var targetG in flyObjects
				.GroupBy( t => (int)(t.Position.Y / 20))
			)
			{
				var animations = targetG.Select( t => GetFlyInOutAnimation( t, moveIn, delay ) ).ToArray();
				foreach ( var a in animations )
					a.Start();
			}
			yield break;
		}
		
		#endregion
		
		/// <summary>
		/// Forgets the followed touch so tracking starts fresh after a pause.
		/// </summary>
		protected override void OnPaused()
		{
			_touchId = -1;
			
			base.OnPaused();
		}

		public override Vector2 TimePositionInCameraSpace
		{
			get
			{
				// Converts ReasonText's position into world units with the same _scale.
				return ReasonText.Position / _scale;
			}
		}
		
		/// <summary>
		/// Loot changes the clock only while the level is not complete. Timer loot adds five
		/// seconds and explosion loot takes five away, so 20 seconds becomes 25 or 15.
		/// </summary>
		public override void OnLootCollected( Loot loot )
		{
			base.OnLootCollected( loot );
			
			if ( !IsComplete )
			{
				if ( loot is TimerLoot )
				{
					_timeLeft += TimeSpan.FromSeconds( 5 );
				}
				else if ( loot is ExplosionLoot )
				{
					_timeLeft -= TimeSpan.FromSeconds( 5 );
				}
			}
		}
		
		/// <summary>
		/// Empty: hitting a killer platform has no effect on this screen.
		/// </summary>
		public void OnHitKillerPlatform(){}
		
		public override void ResetUpgrades( UpgradeInventoryService inventory )
		{
			base.ResetUpgrades( inventory );
			
			_velranex.ResetCostume();
			
			// The else branch restores 500 ms so a removed upgrade stops applying.
			if ( EnabledUpgrades.ContainsKey( "QuickThrower" ) )
				_throwingStarDelay = TimeSpan.FromMilliseconds( 250 );
			else
				_throwingStarDelay = TimeSpan.FromMilliseconds( 500 );
		}
		
		public override void LoadLevel()
		{
			base.LoadLevel();
			
			//slow the game for android so the targets fit perfectly
			bool isTouchDevice = ServiceCache<PlatformServices>.Get( TaptitudeGame ).IsFeatureEnabled( PlatformFeatures.Touch );
			// Touch devices step physics at 1/120 s; other devices step at 1/60 s.
			base.PhysicsManager.TimeStep = isTouchDevice ? 1 / 120f : 1 / 60f;
			
			// Zero gravity keeps stars and targets from falling.
			base.PhysicsManager.World.Gravity = new Vector2( 0, 0 );

			
			var cameraManager = CameraManager.CreateBasic( ScreenManager.Game.GraphicsDevice.PresentationParameters );

			// Both layers share one camera manager, and the effect layer is added first.
			_effectLayer = base.AddLayer( cameraManager );
			_mainLayer = base.AddLayer( cameraManager );

			var cam = _mainLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;
			// A zoom of _scale makes one world unit 100 pixels, and centring on (2.4, 4.0) frames
			// the authored point (240, 400).
			cam.Zoom = new Vector2( _scale );
			cam.Position = new Vector2( 240, 400 ) / _scale;
			
			// Velranex sits near the bottom at (240, 755). Its 25-pixel radius and 3-pixel stroke
			// are divided by _scale like every other world size.
			_velranex = new VelranexBounceBall( this )
			{
				Position = new Vector2( 240, 755 ) / _scale,
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor,
				StrokeThickness = 3f / _scale,
				Radius = 25f / _scale
			};
			_mainLayer.SpriteManager.Root.Children.Add( _velranex );
			
			// The notification is placed on UpgradeHudLayer in HUD pixel coordinates, not divided
			// by _scale.
			_notify = new NotificationSprite( TaptitudeGame.Content )
			{
				Position = new Vector2( 480, 380 ),
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor,
			};
			
			UpgradeHudLayer.SpriteManager.Root.Children.Add( _notify );
			
			// This starts the stage sequence. _velranex and _notify must be created first, because
			// InitializeStage uses both.
			ExecuteSequence( StageSequences() );
		}
		
		public override void UpdateScore()
		{
			Score = _score;
		}
		
		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
		}
		
		/* HELPERS */
		public bool IsTargetHit( IEnumerable<ThrowingStarTarget> targets )
		{
			// True when none of the targets is still in _targets, which here counts as all of them
			// hit; an empty input gives true. Count and ElementAt walk the sequence again on each
			// pass.
			bool s = true;
			for ( int i=0; i < targets.Count(); i++ )
			{
				if ( _targets.Contains( targets.ElementAt( i ) ) )
				{
					s = false;
					break;
				}
			}
			return s;
		}
		
		public bool IsAnyTargetHit( IEnumerable<ThrowingStarTarget> targets )
		{
			// True as soon as one target has left _targets; an empty input gives false.
			bool s = false;
			for ( int i=0; i < targets.Count(); i++ )
			{
				if ( !_targets.Contains( targets.ElementAt( i ) ) )
				{
					s = true;
					break;
				}
			}
			return s;
		}

		
		/// <summary>
		/// Same test as the sequence overload but takes the targets as arguments, as LevelIntro2
		/// and LevelBlockedShot pass them.
		/// </summary>
		public bool IsTargetHit( params ThrowingStarTarget[] targets )
		{
			bool s = true;
			for ( int i=0; i < targets.Length; i++ )
			{
				if ( _targets.Contains( targets.ElementAt( i ) ) )
				{
					s = false;
					break;
				}
			}
			return s;
		}
		
		/// <summary>
		/// Passes false as the third RemoveAfter argument; CreateFlyByTargets passes true instead.
		/// </summary>
		Timer RemoveAfter( Entity entity, float removeAfterTime )
		{
			return RemoveAfter( entity, removeAfterTime, false );
		}
	}
}
