/*
 * Runs a level where the player traces a named shape over a fading reference outline; the stroke
 * is then fitted to that shape and scored by how little it strays from the fit. LoadLevel must run
 * first, since it creates the two layers and the ReferenceSprite and ResultSprite containers that
 * every later step uses. ScoreShape starts a round by replacing the TouchLineDrawing and showing
 * the reference shape, and the touch handlers feed input into that drawing while timing it with a
 * stopwatch. An update callback waits for the drawing to complete, then runs the fit, through the
 * platform's async operation when that service exists. It reports 1/variance and the fitted sprite
 * to the caller, who can pass them to ShowResult to animate the shape and enable the score. The
 * fit's output comes back through a shared ShapeResult whose Variance starts as NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using System.Diagnostics;
using Taptitude.Stats;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// Base screen for shape-drawing levels. Callers choose the shape through ScoreShape, and
    /// ShowReferenceShape can be overridden.
    /// </summary>
    public class DrawShapeScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Each value has its own fit, reference sprite and prompt text. A new value needs a case
        /// in ComputeShapeResult, CreateReferenceShape and ShowReferenceShape, or each of those
        /// throws ArgumentException.
        /// </summary>
        protected enum ShapeType
        {
            Circle,
            Square,
            Triangle,
            Star,
            Heart
        }

        /// <summary>
        /// Total time spent with a stroke in progress. Accepted touch begins start it and accepted
        /// touch ends stop it. Nothing in this class resets it, so time adds up across strokes, and
        /// OnLevelComplete divides the score by this total.
        /// </summary>
        private Stopwatch _drawTime = new Stopwatch( );
        /// <summary>
        /// Holds only the current TouchLineDrawing; ResetLineDrawing and ClearLineDrawing add and
        /// remove it here.
        /// </summary>
        protected ScreenLayer DrawingLayer;
        /// <summary>
        /// The stroke being drawn. It stays null until ScoreShape calls ResetLineDrawing, and every
        /// input handler ignores input while it is null.
        /// </summary>
        protected TouchLineDrawing LineDrawing;
        /// <summary>
        /// Container for the reference shape. Each reference shape is built at Vector2.Zero and
        /// added under this sprite, which LoadLevel places at (240, 400).
        /// </summary>
        protected Sprite ReferenceSprite;
        /// <summary>
        /// Container for the fitted shape that ShowResult displays; it holds at most that one child
        /// at a time.
        /// </summary>
        protected Sprite ResultSprite;
        protected ScreenLayer ShapeLayer;

        public DrawShapeScreen( ScreenManager manager, LevelDescriptor level )
            : base( manager, level )
        {
        }

        /// <summary>
        /// Detaching the drawing from the layer removes it from the scene. Nulling the field makes
        /// the input handlers ignore further touches. Calling this with no drawing does nothing.
        /// </summary>
        protected void ClearLineDrawing( )
        {
            if( LineDrawing != null )
            {
                DrawingLayer.SpriteManager.Root.Children.Remove( LineDrawing );
                LineDrawing = null;
            }
        }

        /// <summary>
        /// Fits a circle at the stroke's centroid with the mean point distance as radius. The
        /// spread around that radius is divided by the squared radius so the value is relative to
        /// the circle's size. For example, a raw variance of 100 at radius 100 gives 0.01, which
        /// ScoreShape turns into a score of 100.
        /// </summary>
        protected ShapeResult ComputeCircleShapeResult( TouchLineDrawing lineDrawing )
        {
            var center = lineDrawing.ComputeCentroid( );
            var averageRadius = lineDrawing.ComputeAverageRadius( center );
            var variance = lineDrawing.ComputeVariance( center, averageRadius ) /
                           ( averageRadius * averageRadius );
            var sprite = CreateCircleSprite( center, averageRadius );
            return new ShapeResult
                {
                    Sprite = sprite,
                    Variance = variance
                };
        }

        /// <summary>
        /// Sends the stroke to the fit that matches the requested shape; an unknown value throws.
        /// </summary>
        private ShapeResult ComputeShapeResult( ShapeType shapeType, TouchLineDrawing lineDrawing )
        {
            switch( shapeType )
            {
                case ShapeType.Circle:
                    return ComputeCircleShapeResult( lineDrawing );
                case ShapeType.Square:
                    return ComputeSquareShapeResult( lineDrawing );
                case ShapeType.Triangle:
                    return ComputeTriangleShapeResult( lineDrawing );
                case ShapeType.Star:
                    return ComputeStarShapeResult( lineDrawing );
                case ShapeType.Heart:
                    return ComputeHeartShapeResult( lineDrawing );
                default:
                    throw new ArgumentException( "shapeType" );
            }
        }

        /// <summary>
        /// Writes into the caller's ShapeResult instead of returning, so it can run as a deferred
        /// operation while ScoreShape's callback polls result.Variance. Sprite is written before
        /// Variance because a non-NaN Variance is the signal that the result is ready. A null
        /// stroke or one with fewer than two points skips the fit, leaves Sprite unset and reports
        /// PositiveInfinity, which ScoreShape turns into a score of 0.
        /// </summary>
        protected void ComputeShapeResultAsync( ShapeType shapeType, TouchLineDrawing lineDrawing, ShapeResult result )
        {
            if( lineDrawing != null &&
                lineDrawing.Points.Count > 1 )
            {
                var r = ComputeShapeResult( shapeType, lineDrawing );
                result.Sprite = r.Sprite;
                result.Variance = r.Variance;
            }
            else
            {
                result.Variance = float.PositiveInfinity;
            }
        }

        /// <summary>
        /// Creates the drawing layer first and the shape layer second. Particles and both sprite
        /// containers go on the shape layer.
        /// </summary>
        public override void LoadLevel( )
        {
            base.LoadLevel( );

            DrawingLayer = AddLayer( CameraManager.CreateOverlay(
                                                                  ScreenManager.Game.GraphicsDevice.PresentationParameters ) );
            ShapeLayer = AddLayer( CameraManager.CreateOverlay(
                                                                ScreenManager.Game.GraphicsDevice.PresentationParameters ) );

            ReferenceSprite = new Sprite( ) {Position = new Vector2( 240, 400 )};
            ShapeLayer.SpriteManager.Root.Children.Add( ReferenceSprite );

            ResultSprite = new Sprite( );
            ShapeLayer.SpriteManager.Root.Children.Add( ResultSprite );
        }

        /// <summary>
        /// Drags reach the stroke only while the level is running, not paused, not taken by the
        /// upgrade HUD, and a drawing exists. The HUD flag is cleared after every event, so a HUD
        /// hit blocks only the event it came with. The touch handlers below follow the same
        /// pattern.
        /// </summary>
        protected override void OnFreeDrag( Vector2 position, Vector2 delta, TimeSpan timeStamp )
        {
            base.OnFreeDrag( position, delta, timeStamp );

            if( !IsComplete &&
                !IsPaused &&
                !UpgradeHudHandledInput &&
                LineDrawing != null )
            {
                LineDrawing.OnFreeDrag( position, delta, timeStamp );
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Scoring stays off from load until ShowResult assigns the score and enables it again.
        /// </summary>
        public override void OnLoadComplete( )
        {
            base.OnLoadComplete( );
            IsScoreEnabled = false;
        }

        /// <summary>
        /// The timer and particle react only when the drawing accepts the touch. The IsRunning
        /// check resumes the stopwatch instead of restarting it, so an extra touch begin during a
        /// stroke does not disturb the timing.
        /// </summary>
        protected override void OnTouchBegin( int id, Vector2 position )
        {
            base.OnTouchBegin( id, position );

            if( !IsComplete &&
                !IsPaused &&
                !UpgradeHudHandledInput &&
                LineDrawing != null &&
                LineDrawing.OnTouchBegin( id, position ) )
            {
                if( !_drawTime.IsRunning )
                {
                    _drawTime.Start( );
                }

                AddParticle( ShapeLayer, position, Theme.ParticleColor );
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Stops timing only when the drawing accepts the end of the touch, so the time between
        /// strokes is not counted.
        /// </summary>
        protected override void OnTouchEnd( int id, Vector2 position )
        {
            base.OnTouchEnd( id, position );

            if( !IsComplete &&
                !IsPaused &&
                !UpgradeHudHandledInput &&
                LineDrawing != null &&
                LineDrawing.OnTouchEnd( id, position ) )
            {
                if( _drawTime.IsRunning )
                {
                    _drawTime.Stop( );
                }

                AddParticle( ShapeLayer, position, Theme.ParticleColor );
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Each accepted move emits two particles, which gives a denser trail than the single
        /// particle at the start and end of a touch.
        /// </summary>
        protected override void OnTouchMove( int id, Vector2 position )
        {
            base.OnTouchMove( id, position );

            if( !IsComplete &&
                !IsPaused &&
                !UpgradeHudHandledInput &&
                LineDrawing != null &&
                LineDrawing.OnTouchMove( id, position ) )
            {
                AddParticle( ShapeLayer, position, Theme.ParticleColor );
                AddParticle( ShapeLayer, position, Theme.ParticleColor );
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// Once the level is complete, each frame adds one particle at a random point between (0,
        /// 0) and (800, 600). This happens before the base update.
        /// </summary>
        protected override void OnUpdate( GameEngineTime time )
        {
            if( IsComplete )
            {
                AddParticle( ShapeLayer,
                             MathUtil.RandomVector2( Vector2.Zero,
                                                     new Vector2( 800, 600 ) ),
                             Theme.ParticleColor );
            }

            base.OnUpdate( time );
        }

        /// <summary>
        /// Clearing first keeps only one drawing on DrawingLayer. The new drawing starts empty and
        /// not complete, so the ScoreShape callback waits for fresh input.
        /// </summary>
        private void ResetLineDrawing( )
        {
            ClearLineDrawing( );

            LineDrawing = new TouchLineDrawing( );
            DrawingLayer.SpriteManager.Root.Children.Add( LineDrawing );
        }

        /// <summary>
        /// Starts one scoring round. The registered callback runs each update in two phases. First
        /// it waits for the stroke to complete and starts the fit. Then it waits for a non-NaN
        /// variance while the game is not paused, and hands continuation the score and fitted
        /// sprite. Returning true from the callback signals that the round is finished.
        /// </summary>
        protected void ScoreShape( ShapeType shapeType, Action<float, Sprite> continuation )
        {
            ResetLineDrawing( );
            ShowReferenceShape( shapeType );

            // NaN marks "not computed yet". It must differ from the PositiveInfinity that a
            // too-short stroke produces, which is a finished result.
            var result = new ShapeResult {Variance = float.NaN};

            // Guards the first phase so the fit is started only once, even though
            // LineDrawing.IsComplete stays true on later frames.
            bool started = false;

            RegisterUpdateCallback( gt =>
            {
                if( !started &&
                    LineDrawing != null &&
                    LineDrawing.IsComplete )
                {
                    // If the reference fade-out is still pending, it starts now with no delay.
                    // CreateReferenceShape leaves it pending when the Stencil upgrade is on.
                    // Clearing the field keeps it from being started a second time.
                    if( _referenceRemoveAnimation != null )
                    {
                        _referenceRemoveAnimation.BeginOffset = 0;
                        _referenceRemoveAnimation.Start( );
                        _referenceRemoveAnimation = null;
                    }

                    started = true;

                    // Captures this stroke so the fit works on it even if LineDrawing is later
                    // replaced.
                    var oldLineDrawing = LineDrawing;
                    var p = ServiceCache<PlatformServices>.Get( TaptitudeGame );

                    // With platform services the fit goes through StartAsyncOperation, and
                    // "Analyzing..." is shown until the result arrives. Without them the fit runs
                    // inline. Either way the result is delivered on a later call of this callback,
                    // because the delivery branch is an else-if.
                    if( p != null )
                    {
                        p.StartAsyncOperation( ( ) => ComputeShapeResultAsync( shapeType, oldLineDrawing, result ) );
                        ReasonText.Text = "Analyzing...";
                    }
                    else
                    {
                        ComputeShapeResultAsync( shapeType, oldLineDrawing, result );
                    }
                }
                else if( !float.IsNaN( result.Variance ) &&
                         !IsPaused )
                {
                    ReasonText.Text = null;
                    // Higher variance means a worse fit. For example, a variance of 0.02 gives a
                    // score of 50, PositiveInfinity gives 0, and a variance of 0 gives an infinite
                    // score.
                    var score = 1f / result.Variance;
                    if( continuation != null )
                    {
                        continuation.Invoke( score, result.Sprite );
                    }

                    return true;
                }

                return false;
            } );
        }

        /// <summary>
        /// Fade-out of the current reference shape. Each Create*ReferenceSprite sets it, and it is
        /// consumed, meaning started and set to null, either in CreateReferenceShape or in
        /// ScoreShape's callback.
        /// </summary>
        private FloatFromToAnimation _referenceRemoveAnimation;

        /// <summary>
        /// Builds the reference shape. Without the Stencil upgrade for this level, the fade-out
        /// starts at once, with its BeginOffset of 1 still set, so the outline fades after
        /// appearing. With the upgrade it is left pending and stays at half strength until the
        /// stroke is complete.
        /// </summary>
        private Sprite CreateReferenceShape( ShapeType shapeType )
        {
            Sprite referenceSprite = null;

            switch( shapeType )
            {
                case ShapeType.Circle:
                    referenceSprite = CreateCircleReferenceSprite( );
                    break;
                case ShapeType.Square:
                    referenceSprite = CreateSquareReferenceSprite( );
                    break;
                case ShapeType.Triangle:
                    referenceSprite = CreateTriangleReferenceSprite( );
                    break;
                case ShapeType.Star:
                    referenceSprite = CreateStarReferenceSprite( );
                    break;
                case ShapeType.Heart:
                    referenceSprite = CreateHeartReferenceSprite( );
                    break;
                default:
                    throw new ArgumentException( "shapeType" );
            }

            if( _referenceRemoveAnimation != null )
            {
                var up = ServiceCache<UpgradeInventoryService>.Get( TaptitudeGame );
                var hasShowAnimationUpgrade = up.IsUpgradeEnabled( "Stencil", LevelDescriptor.ID );

                if( !hasShowAnimationUpgrade )
                {
                    _referenceRemoveAnimation.Start( );
                    _referenceRemoveAnimation = null;
                }
            }

            return referenceSprite;
        }

        /// <summary>
        /// Clearing the container first keeps exactly one reference shape on screen. The prompt set
        /// here is later replaced by "Analyzing..." or cleared when the result is delivered.
        /// </summary>
        protected virtual void ShowReferenceShape( ShapeType shapeType )
        {
            // Clear out any existing shapes.
            ReferenceSprite.Children.Clear( );

            var sprite = CreateReferenceShape( shapeType );
            ReferenceSprite.Children.Add( sprite );

            switch( shapeType )
            {
                case ShapeType.Circle:
                    ReasonText.Text = "Draw a Circle";
                    break;
                case ShapeType.Square:
                    ReasonText.Text = "Draw a Square";
                    break;
                case ShapeType.Triangle:
                    ReasonText.Text = "Draw a Triangle";
                    break;
                case ShapeType.Star:
                    ReasonText.Text = "Draw a Star";
                    break;
                case ShapeType.Heart:
                    ReasonText.Text = "Draw a Heart";
                    break;
                default:
                    throw new ArgumentException( "shapeType" );
            }
        }

        /// <summary>
        /// Replaces any earlier result shape and scales it from 0 to 1 over a duration of 1 with
        /// deceleration. continuation runs when that animation completes, or immediately when there
        /// is no shape. A too-short stroke gives no shape, and in that case continuation runs
        /// before Score is assigned below.
        /// </summary>
        protected void ShowResult( float score, Sprite shape, Action continuation )
        {
            // Show the result on top.
            if( shape != null )
            {
                ResultSprite.Children.Clear( );
                ResultSprite.Children.Add( shape );
                var showAnimation = new FloatFromToAnimation( ClockManager )
                    {
                        From = 0,
                        To = 1,
                        Duration = 1,
                        ProgressTransform = ProgressTransforms.Decelerate( 2 ),
                        Apply = v => shape.Scale = new Vector2( v )
                    };
                showAnimation.Start( );
                showAnimation.Complete += ( s, e ) =>
                    {
                        if( continuation != null )
                        {
                            continuation.Invoke( );
                        }
                    };
            }
            else if( continuation != null )
            {
                continuation.Invoke( );
            }

            // Enable score calculation here.
            Score = score;
            IsScoreEnabled = true;
        }

        /// <summary>
        /// Left empty; Score on this screen is set only by ShowResult.
        /// </summary>
        public override void UpdateScore( )
        {
        }

        /// <summary>
        /// Only results worth 4 or more stars record a speed stat. For example, a Score of 50 over
        /// 2.5 seconds of drawing gives 20 under "QuickDraw_" plus the level ID, kept only if it
        /// beats the stored value. With no drawing time, the double division gives infinity.
        /// </summary>
        public override void OnLevelComplete( )
        {
            var s = LevelDescriptor.ScoreToStars( Score );
            if( s >= 4 )
            {
                var avgSpeed = Score / _drawTime.Elapsed.TotalSeconds;
                ServiceCache<StatsService>.Get( TaptitudeGame ).SetValueIfBetter( "QuickDraw_" + LevelDescriptor.ID,
                                                                                 avgSpeed );
            }

            base.OnLevelComplete( );
        }

        #region Square

        /// <summary>
        /// Fits squares at the stroke's centroid, using its smallest centre distance as a first
        /// half-side estimate. It tries five rotations, 0, ±45° and ±22.5°, and keeps the one with
        /// the lowest variance. On equal variances the earlier candidate wins, because the
        /// comparison is strict.
        /// </summary>
        protected ShapeResult ComputeSquareShapeResult( TouchLineDrawing lineDrawing )
        {
            var center = lineDrawing.ComputeCentroid( );
            var minRadius = lineDrawing.ComputeMinRadius( center );

            var r1 = ComputeSquareShapeResult( center, minRadius, 0, lineDrawing );
            var r2 = ComputeSquareShapeResult( center, minRadius, MathHelper.PiOver4, lineDrawing );
            var r3 = ComputeSquareShapeResult( center, minRadius, -MathHelper.PiOver4, lineDrawing );
            var r4 = ComputeSquareShapeResult( center, minRadius, MathHelper.PiOver4 * 0.5f, lineDrawing );
            var r5 = ComputeSquareShapeResult( center, minRadius, -MathHelper.PiOver4 * 0.5f, lineDrawing );

            var results = new[] {r1, r2, r3, r4, r5};

            return results.Aggregate( ( r1a, r2a ) => r1a.Variance < r2a.Variance ? r1a : r2a );
        }

        /// <summary>
        /// The half-side is the mean of the minimum radius and the stroke's distances along the
        /// four rotated axis rays. For example, 95, 100, 105, 100 and 100 give 100, which means a
        /// square 200 wide. The outline repeats its first corner so ComputeShapeVariance gets a
        /// closed path. The variance is divided by the squared half-side to make it relative to
        /// size.
        /// </summary>
        protected ShapeResult ComputeSquareShapeResult( Vector2 center, float minRadius, float rotation,
                                                        TouchLineDrawing lineDrawing )
        {
            var m = Matrix.CreateRotationZ( rotation );
            var distances =
                new[]
                    {
                        minRadius,
                        lineDrawing.ComputeDistanceAlongRay( center, Vector2.Transform( new Vector2( 1, 0 ), m ) ),
                        lineDrawing.ComputeDistanceAlongRay( center, Vector2.Transform( new Vector2( -1, 0 ), m ) ),
                        lineDrawing.ComputeDistanceAlongRay( center, Vector2.Transform( new Vector2( 0, 1 ), m ) ),
                        lineDrawing.ComputeDistanceAlongRay( center, Vector2.Transform( new Vector2( 0, -1 ), m ) ),
                    };
            var averageDistance = distances.Average( );

            var vertices = new List<Vector2>
                {
                    center + Vector2.Transform( new Vector2( -averageDistance, -averageDistance ), m ),
                    center + Vector2.Transform( new Vector2( averageDistance, -averageDistance ), m ),
                    center + Vector2.Transform( new Vector2( averageDistance, averageDistance ), m ),
                    center + Vector2.Transform( new Vector2( -averageDistance, averageDistance ), m ),
                    center + Vector2.Transform( new Vector2( -averageDistance, -averageDistance ), m ),
                };

            var variance = lineDrawing.ComputeShapeVariance( vertices ) / ( averageDistance * averageDistance );

            var r = CreateSquareSprite( center, rotation, averageDistance );

            return new ShapeResult {Sprite = r, Variance = variance};
        }

        /// <summary>
        /// The reference square has half-side 170, so it is 340 wide. Both animations scale the
        /// sprite's original colours, which are captured before any fade. The sprite's fill is
        /// already CircleColor * 0.5, so the fade-in peak of 0.5 shows CircleColor * 0.25. The
        /// fade-out is stored rather than started, and its BeginOffset of 1 lines up with the
        /// fade-in's duration of 1.
        /// </summary>
        protected Sprite CreateSquareReferenceSprite( )
        {
            var square = CreateSquareSprite( Vector2.Zero, 0, 170 );

            var fill = square.Color;
            var stroke = square.StrokeColor;

            var fadeInAnim = new FloatFromToAnimation( ClockManager )
                {
                    From = 0,
                    To = 0.5f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            square.Color = fill*v;
                            square.StrokeColor = stroke*v;
                        }
                };

            fadeInAnim.Start( );
            _referenceRemoveAnimation = new FloatFromToAnimation( ClockManager )
                {
                    BeginOffset = 1,
                    From = 0.5f,
                    To = 0,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            square.Color = fill*v;
                            square.StrokeColor = stroke*v;
                        }
                };

            return square;
        }

        /// <summary>
        /// radius is half the side length, so width and height are twice it. The rotation is
        /// applied through the sprite's Rotation, not to its size.
        /// </summary>
        protected RectangleSprite CreateSquareSprite( Vector2 center, float rotation, float radius )
        {
            return new RectangleSprite
                {
                    Position = center,
                    Rotation = rotation,
                    Width = 2 * radius,
                    Height = 2 * radius,
                    Color = Theme.CircleColor * 0.5f,
                    StrokeColor = Theme.CircleStrokeColor,
                    StrokeThickness = 4
                };
        }

        #endregion

        #region Star

        /// <summary>
        /// Fits stars at the centroid, using the farthest stroke point as a first tip-radius
        /// estimate. It tries the same five rotations as the square and keeps the lowest variance.
        /// </summary>
        protected ShapeResult ComputeStarShapeResult( TouchLineDrawing lineDrawing )
        {
            var center = lineDrawing.ComputeCentroid( );
            var maxRadius = lineDrawing.ComputeMaxRadius( center );

            var r1 = ComputeStarShapeResult( center, maxRadius, 0, lineDrawing );
            var r2 = ComputeStarShapeResult( center, maxRadius, MathHelper.PiOver4, lineDrawing );
            var r3 = ComputeStarShapeResult( center, maxRadius, -MathHelper.PiOver4, lineDrawing );
            var r4 = ComputeStarShapeResult( center, maxRadius, MathHelper.PiOver4 * 0.5f, lineDrawing );
            var r5 = ComputeStarShapeResult( center, maxRadius, -MathHelper.PiOver4 * 0.5f, lineDrawing );

            var results = new[] {r1, r2, r3, r4, r5};

            return results.Aggregate( ( r1a, r2a ) => r1a.Variance < r2a.Variance ? r1a : r2a );
        }

        /// <summary>
        /// Tip directions are spaced a fifth of a turn (72°) apart. Each gets the farthest stroke
        /// point within ±0.1 turn (±36°), so the five windows cover the full circle without
        /// overlap. These five values and maxRadius are averaged to give the tip radius.
        /// </summary>
        protected ShapeResult ComputeStarShapeResult( Vector2 center, float maxRadius, float rotation,
                                                      TouchLineDrawing lineDrawing )
        {
            // Rotate by 90 CCW.
            float angle = -MathHelper.PiOver2 + rotation;

            var distances = new[]
                {
                    maxRadius,
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center, angle + 0 - 0.1f*MathHelper.TwoPi,
                                                               angle + 0 + 0.1f*MathHelper.TwoPi ),
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center, angle + 0.2f*MathHelper.TwoPi - 0.1f*MathHelper.TwoPi,
                                                               angle + 0.2f*MathHelper.TwoPi + 0.1f*MathHelper.TwoPi ),
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center,
                                                               angle + 0.2f*2*MathHelper.TwoPi -
                                                               0.1f*MathHelper.TwoPi,
                                                               angle + 0.2f*2*MathHelper.TwoPi +
                                                               0.1f*MathHelper.TwoPi ),
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center,
                                                               angle + 0.2f*3*MathHelper.TwoPi -
                                                               0.1f*MathHelper.TwoPi,
                                                               angle + 0.2f*3*MathHelper.TwoPi +
                                                               0.1f*MathHelper.TwoPi ),
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center,
                                                               angle + 0.2f*4*MathHelper.TwoPi -
                                                               0.1f*MathHelper.TwoPi,
                                                               angle + 0.2f*4*MathHelper.TwoPi +
                                                               0.1f*MathHelper.TwoPi ),
                };

            var averageRadius = distances.Average( );

            // Steps 0.4 turn (144°) between points, so the path visits every second tip, tracing
            // the crossing five-point outline, and closes on the first tip.
            var vertices = new List<Vector2>
                {
                    center + MathUtil.RotationToUnitVector( angle + 0 )*averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 0.4f*MathHelper.TwoPi )*
                    averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 0.4f*2*MathHelper.TwoPi )*
                    averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 0.4f*3*MathHelper.TwoPi )*
                    averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 0.4f*4*MathHelper.TwoPi )*
                    averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 0 )*averageRadius,
                };

            var variance = lineDrawing.ComputeShapeVariance( vertices ) / ( averageRadius * averageRadius );
            // Halving the variance makes a star's deviation count for half as much as a circle's
            // or square's before the score is taken.
            variance = variance / 2f;

            var r = CreateStarSprite( center, rotation, averageRadius );

            return new ShapeResult {Sprite = r, Variance = variance};
        }

        /// <summary>
        /// Reference star with radius 200, faded in and given a pending fade-out the same way as
        /// the square.
        /// </summary>
        protected Sprite CreateStarReferenceSprite( )
        {
            var star = CreateStarSprite( Vector2.Zero, 0, 200 );

            var fill = star.Color;
            var stroke = star.StrokeColor;

            var fadeInAnim = new FloatFromToAnimation( ClockManager )
                {
                    From = 0,
                    To = 0.5f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            star.Color = fill*v;
                            star.StrokeColor = stroke*v;
                        }
                };

            fadeInAnim.Start( );
            _referenceRemoveAnimation = new FloatFromToAnimation( ClockManager )
                {
                    BeginOffset = 1,
                    From = 0.5f,
                    To = 0,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            star.Color = fill*v;
                            star.StrokeColor = stroke*v;
                        }
                };

            return star;
        }

        /// <summary>
        /// A star built at the fitted centre, rotation and tip radius, with the same colours and
        /// stroke as the other fitted shapes.
        /// </summary>
        protected StarSprite CreateStarSprite( Vector2 center, float rotation, float radius )
        {
            return new StarSprite
                {
                    Position = center,
                    Rotation = rotation,
                    Radius = radius,
                    Color = Theme.CircleColor * 0.5f,
                    StrokeColor = Theme.CircleStrokeColor,
                    StrokeThickness = 4
                };
        }

        #endregion

        #region Triangle

        /// <summary>
        /// Fits triangles at the centroid, starting from the farthest stroke point as corner
        /// radius. It tries the same five rotations and keeps the lowest variance.
        /// </summary>
        protected ShapeResult ComputeTriangleShapeResult( TouchLineDrawing lineDrawing )
        {
            var center = lineDrawing.ComputeCentroid( );
            var maxRadius = lineDrawing.ComputeMaxRadius( center );

            var r1 = ComputeTriangleShapeResult( center, maxRadius, 0, lineDrawing );
            var r2 = ComputeTriangleShapeResult( center, maxRadius, MathHelper.PiOver4, lineDrawing );
            var r3 = ComputeTriangleShapeResult( center, maxRadius, -MathHelper.PiOver4, lineDrawing );
            var r4 = ComputeTriangleShapeResult( center, maxRadius, MathHelper.PiOver4 * 0.5f, lineDrawing );
            var r5 = ComputeTriangleShapeResult( center, maxRadius, -MathHelper.PiOver4 * 0.5f, lineDrawing );

            var results = new[] {r1, r2, r3, r4, r5};

            return results.Aggregate( ( r1a, r2a ) => r1a.Variance < r2a.Variance ? r1a : r2a );
        }

        /// <summary>
        /// The corner windows are ±1/6 turn (±60°) around three directions a third of a turn apart,
        /// so together they cover the full circle. The corner radius is the mean of those three
        /// maxima and maxRadius.
        /// </summary>
        protected ShapeResult ComputeTriangleShapeResult( Vector2 center, float maxRadius, float rotation,
                                                          TouchLineDrawing lineDrawing )
        {
            // Rotate by 90 CCW.
            float angle = -MathHelper.PiOver2 + rotation;

            var distances = new[]
                {
                    maxRadius,
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center, angle + 0 - 1/6f*MathHelper.TwoPi,
                                                               angle + 0 + 1/6f*MathHelper.TwoPi ),
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center, angle + 1/3f*MathHelper.TwoPi - 1/6f*MathHelper.TwoPi,
                                                               angle + 1/3f*MathHelper.TwoPi + 1/6f*MathHelper.TwoPi ),
                    lineDrawing.ComputeMaxRadiusBetweenAngles( center, angle + 2/3f*MathHelper.TwoPi - 1/6f*MathHelper.TwoPi,
                                                               angle + 2/3f*MathHelper.TwoPi + 1/6f*MathHelper.TwoPi ),
                };
            var averageRadius = distances.Average( );

            // Three corners plus the first one again, so the outline is closed.
            var vertices = new List<Vector2>
                {
                    center + MathUtil.RotationToUnitVector( angle + 0 )*averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 1/3f*MathHelper.TwoPi )*
                    averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 2/3f*MathHelper.TwoPi )*
                    averageRadius,
                    center + MathUtil.RotationToUnitVector( angle + 0 )*averageRadius,
                };

            var variance = lineDrawing.ComputeShapeVariance( vertices ) / ( averageRadius * averageRadius );
            // Dividing by 1.5 makes the triangle more lenient than the circle or square but less
            // lenient than the star (2) or heart (2.5).
            variance = variance / 1.5f;

            var r = CreateTriangleSprite( center, rotation, averageRadius );

            return new ShapeResult {Sprite = r, Variance = variance};
        }

        /// <summary>
        /// Reference triangle with corner radius 200, using the same fade-in and pending fade-out
        /// as the other shapes.
        /// </summary>
        protected Sprite CreateTriangleReferenceSprite( )
        {
            var triangle = CreateTriangleSprite( Vector2.Zero, 0, 200 );

            var fill = triangle.Color;
            var stroke = triangle.StrokeColor;

            var fadeInAnim = new FloatFromToAnimation( ClockManager )
                {
                    From = 0,
                    To = 0.5f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            triangle.Color = fill*v;
                            triangle.StrokeColor = stroke*v;
                        }
                };

            fadeInAnim.Start( );
            _referenceRemoveAnimation = new FloatFromToAnimation( ClockManager )
                {
                    BeginOffset = 1,
                    From = 0.5f,
                    To = 0,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            triangle.Color = fill*v;
                            triangle.StrokeColor = stroke*v;
                        }
                };

            return triangle;
        }

        /// <summary>
        /// Corners sit at -90°, 30° and 150° around the local origin. At rotation 0 these match the
        /// fit's corners at angle, angle + 120° and angle + 240°, so the drawn triangle lines up
        /// with the one scored.
        /// </summary>
        protected ConvexPolygonSprite CreateTriangleSprite( Vector2 center, float rotation, float radius )
        {
            List<Vector2> vertices;
            var tempVertices1 = new List<Vector2>( );
            tempVertices1.Add( MathUtil.RotationToUnitVector( -MathHelper.PiOver2 )*radius );
            tempVertices1.Add( MathUtil.RotationToUnitVector( MathHelper.Pi/6 )*radius );
            tempVertices1.Add( MathUtil.RotationToUnitVector( MathHelper.Pi*5/6 )*radius );
            vertices = tempVertices1;

            return new ConvexPolygonSprite
                {
                    Position = center,
                    Rotation = rotation,
                    Vertices = vertices,
                    Color = Theme.CircleColor * 0.5f,
                    StrokeColor = Theme.CircleStrokeColor,
                    StrokeThickness = 4
                };
        }

        #endregion

        #region Circle

        /// <summary>
        /// Reference circle with radius 170, using the same fade pattern as the other reference
        /// shapes.
        /// </summary>
        protected Sprite CreateCircleReferenceSprite( )
        {
            var circle = CreateCircleSprite( Vector2.Zero, 170 );

            var fill = circle.Color;
            var stroke = circle.StrokeColor;

            var fadeInAnim = new FloatFromToAnimation( ClockManager )
                {
                    From = 0,
                    To = 0.5f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            circle.Color = fill*v;
                            circle.StrokeColor = stroke*v;
                        }
                };

            fadeInAnim.Start( );
            _referenceRemoveAnimation = new FloatFromToAnimation( ClockManager )
                {
                    BeginOffset = 1,
                    From = 0.5f,
                    To = 0,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            circle.Color = fill*v;
                            circle.StrokeColor = stroke*v;
                        }
                };

            return circle;
        }

        /// <summary>
        /// Circles ignore rotation, so unlike the other shape factories this one takes no rotation
        /// argument.
        /// </summary>
        protected CircleSprite CreateCircleSprite( Vector2 center, float radius )
        {
            return new CircleSprite
                   {
                       Position = center,
                       Radius = radius,
                       StrokeThickness = 4,
                       Color = Theme.CircleColor * 0.5f,
                       StrokeColor = Theme.CircleStrokeColor
                   };
        }

        #endregion

        #region Heart

        /// <summary>
        /// Only one rotation, 0, is tried for the heart, so the Aggregate simply returns that
        /// single candidate.
        /// </summary>
        protected ShapeResult ComputeHeartShapeResult( TouchLineDrawing lineDrawing )
        {
            var center = lineDrawing.ComputeCentroid( );
            var maxRadius = lineDrawing.ComputeMaxRadius( center );

            var results = new []
                              {
                                  ComputeHeartShapeResult( center, maxRadius, 0, lineDrawing ),
                              };
            return results.Aggregate( ( r1a, r2a ) => r1a.Variance < r2a.Variance ? r1a : r2a );
        }

        /// <summary>
        /// The centre moves 10% of maxRadius against the rotated +y direction. For example, with
        /// maxRadius 150 at rotation 0 it moves 15 units toward -y. The heart's radius is maxRadius
        /// itself, since it is the only value averaged.
        /// </summary>
        protected ShapeResult ComputeHeartShapeResult( Vector2 center, float maxRadius, float rotation,
                                                       TouchLineDrawing lineDrawing )
        {
            // Move up to hit the heart shape better.
            center = center - Vector2.Transform(new Vector2(0, maxRadius*0.1f), Matrix.CreateRotationZ(rotation));

            var distances = new[]
                {
                    maxRadius,
                };
            var averageRadius = distances.Average( );

            var s = CreateHeartSprite(center, rotation, averageRadius);

            // The scoring outline comes from the sprite's own left and right vertex lists, in that
            // order. Each vertex is rotated by the fit's rotation and moved to the sprite's
            // position, so the score matches the shape shown to the player.
            var vertices = new List<Vector2>();
            foreach(var v in s.LeftVertices)
            {
                vertices.Add(s.Position + Vector2.Transform(v, Matrix.CreateRotationZ(rotation)));
            }
            foreach(var v in s.RightVertices)
            {
                vertices.Add(s.Position + Vector2.Transform(v, Matrix.CreateRotationZ(rotation)));
            }

            var variance = lineDrawing.ComputeShapeVariance( vertices ) / (averageRadius * averageRadius);
            // Dividing by 2.5 makes the heart the most lenient of the shapes.
            variance = variance / 2.5f;
            
            return new ShapeResult {Sprite = s, Variance = variance};
        }

        /// <summary>
        /// Reference heart with radius 200, faded in and given a pending fade-out like the others.
        /// </summary>
        protected Sprite CreateHeartReferenceSprite()
        {
            var heart = CreateHeartSprite( Vector2.Zero, 0, 200 );

            var fill = heart.Color;
            var stroke = heart.StrokeColor;

            var fadeInAnim = new FloatFromToAnimation( ClockManager )
                {
                    From = 0,
                    To = 0.5f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate( 3 ),
                    Apply = v =>
                        {
                            heart.Color = fill*v;
                            heart.StrokeColor = stroke*v;
                        }
                };

            fadeInAnim.Start( );
            _referenceRemoveAnimation = new FloatFromToAnimation( ClockManager )
            {
                BeginOffset = 1,
                From = 0.5f,
                To = 0,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Decelerate(3),
                Apply = v =>
                    {
                        heart.Color = fill * v;
                        heart.StrokeColor = stroke * v;
                    }
            };

            return heart;
        }

        /// <summary>
        /// A heart built at the shifted fit centre, with its radius taken directly from maxRadius.
        /// </summary>
        protected HeartSprite CreateHeartSprite( Vector2 center, float rotation, float radius )
        {
            return new HeartSprite
                {
                    Position = center,
                    Rotation = rotation,
                    Radius = radius,
                    Color = Theme.CircleColor * 0.5f,
                    StrokeColor = Theme.CircleStrokeColor,
                    StrokeThickness = 4
                };
        }

        #endregion
    }
}
