/*
 * Runs a stacking game: a row of blocks steps sideways one block-width at a time on a countdown,
 * and a tap drops it onto the row below. OnTouchBegin only records the tap. OnUpdate acts on it
 * when the countdown next expires, calling HandleOnTap to remove blocks that overhang the previous
 * row and to pause for half a second. After that, EnsureCurrentBlockRow builds the next row one
 * block higher from the surviving length, and MoveBlockRow animates each step. Every new row
 * shortens the step interval, the camera follows the stack upward, and rows below the view are
 * discarded. The level completes when a row loses all its blocks, and then every remaining block
 * explodes.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Util;
using MiveNix.Screens;
using MiveNix.Layout;


using Taptitude.Sprites;
using Taptitude.Descriptors;
using Taptitude.Upgrades;

using MiveNix.Animation;


#endregion

namespace Taptitude.Screens
{
    public class StackerScreen: TaptitudeGameScreen
    {
        /// <summary>
        /// Block count for the next row built; it only shrinks, by one per overhanging block on
        /// each drop.
        /// </summary>
        private int _currentLength = 4;
        private bool _handledTap;
        private bool _hasSolidBaseUpgrade;
        /// <summary>
        /// Running total of surviving blocks over all drops, copied into Score by UpdateScore.
        /// </summary>
        private float _numScore;
        private float _blockSize;
        /// <summary>
        /// Step animation in flight, kept so that an early tap can cancel it and restore its start
        /// position.
        /// </summary>
        private Vector2FromToAnimation _currentAnimation;
        private bool _isMovingRight;
        /// <summary>
        /// The moving row; it is null between a drop and the next call to EnsureCurrentBlockRow.
        /// </summary>
        private Sprite _currentBlocks;
        /// <summary>
        /// Row below the moving one, whose horizontal span decides which blocks survive a drop.
        /// </summary>
        private Sprite _lastBlocks;
        /// <summary>
        /// Rows currently in the block layer, pruned once they fall below the view and exploded at
        /// level end.
        /// </summary>
        private List<Sprite> _allBlocks = new List<Sprite>( );
        /// <summary>
        /// Height index of the row being built; its Y is _offsetZero - _currentBlockRow *
        /// _blockSize, so higher rows have smaller Y.
        /// </summary>
        private int _currentBlockRow;
        private float _offsetZero;
        private TimeSpan _minMoveTime;
        private TimeSpan _perRowSpeedIncrease;
        private TimeSpan _nextMoveTime;
        /// <summary>
        /// Countdown to the next step or drop; OnUpdate acts each time it goes below zero.
        /// </summary>
        private TimeSpan _currentTime;
        /// <summary>
        /// Set by a touch and consumed by OnUpdate. _handledTap blocks a second drop until one
        /// build-and-step has run.
        /// </summary>
        private bool _isTapped;
        private CameraManager _cameraManager;
        private ScreenLayer _blockLayer;

        /// <summary>
        /// Upgrades are read before the starting length is chosen: with SolidBase, rows start at 5
        /// blocks instead of 4.
        /// </summary>
        public StackerScreen( ScreenManager manager, LevelDescriptor level ): base( manager, level )
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
            
            _blockSize = 40f;
            // The step interval starts at 170 ms and loses 5 ms per new row down to a 25 ms floor,
            // which it reaches after 29 rows (170 - 29 * 5 = 25).
            _minMoveTime = TimeSpan.FromMilliseconds(25);
            _nextMoveTime = TimeSpan.FromMilliseconds(170);
            _currentTime = _nextMoveTime;
            _perRowSpeedIncrease = TimeSpan.FromMilliseconds(5);
            
            UpgradeInventoryService inventory = MiveNix.Util.ServiceCache<UpgradeInventoryService>.Get( this.TaptitudeGame );
            ResetUpgrades( inventory );
            
            if ( _hasSolidBaseUpgrade )
            {
                _currentLength = 5;
            }

        }

        public override void ResetUpgrades( UpgradeInventoryService inventory )
        {
            base.ResetUpgrades( inventory );
            _hasSolidBaseUpgrade = inventory.IsUpgradeEnabled( "SolidBase", LevelDescriptor.ID );
        }

        #region Initialization
        /// <summary>
        /// Builds row 0 as an already-placed base: it becomes _lastBlocks without being dropped, so
        /// the first moving row is row 1.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel( );
            
            _cameraManager = CameraManager.CreateOverlay( ScreenManager.Game.GraphicsDevice.PresentationParameters );;
            _offsetZero = 700f;

            _blockLayer = AddLayer( _cameraManager );
            BasicCamera camera = _cameraManager.Cameras[0] as BasicCamera;
            camera.Position = new Vector2( 240, 400 );
            camera.DesiredPosition = new Vector2( 240, 400 );

            // Must run after the layer and camera manager exist, because EnsureCurrentBlockRow
            // adds to the layer and moves the camera.
            EnsureCurrentBlockRow( );

            // Initial Movement
            _currentBlocks.Position -= new Vector2( _blockSize * 8f, 0 );

            _allBlocks.Add( _currentBlocks );
            _lastBlocks = _currentBlocks;
            _currentBlocks = null;
            ++_currentBlockRow;

        }
        #endregion

        #region Input
        /// <summary>
        /// A touch only records intent; the drop is resolved on the next countdown expiry in
        /// OnUpdate.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if ( !IsComplete && !IsPaused && !UpgradeHudHandledInput )
            {
                _isTapped = true;

                // Stop the animation if it has barely started, and snap back to where it came from
                if ( _currentAnimation != null && _currentAnimation.Progress < 0.3f )
                {
                    _currentAnimation.Stop( );
                    _currentBlocks.Position = _currentAnimation.From;
                    _currentAnimation = null;
                }
            }

            // Cleared on every touch so that a touch the HUD consumed does not suppress later
            // ones.
            UpgradeHudHandledInput = false;
        }

        #endregion

        #region Update

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if ( !IsComplete && !IsPaused )
            {
                _currentTime -= time.ElapsedGameTime;

                if ( _currentTime < TimeSpan.Zero )
                {
                    // When the countdown expires, a pending tap takes priority unless the previous
                    // expiry was itself a drop. A tap made during the half-second pause therefore
                    // stays pending and drops the new row one step later.
                    if ( _isTapped && !_handledTap ) 
                    {
                        _isTapped = false;
                        _handledTap = true;

                        HandleOnTap();
                    }
                    else 
                    {
                        _handledTap = false;

                        _currentTime = _nextMoveTime;

                        EnsureCurrentBlockRow();
                        MoveBlockRow();
                    }
                }
            }
        }
        #endregion

        public override void OnLevelComplete()
        {
            base.OnLevelComplete( );

            ExplodeAll( );
        }

        /// <summary>
        /// Each block survives if its center lies within the previous row's outer edges. Example:
        /// the previous row is at X 160 with children at 20, 60, 100 and 140, so its span is 160 to
        /// 320. A row at X 200 has centers 220, 260, 300 and 340, so only the last block falls and
        /// the length becomes 3.
        /// </summary>
        private void HandleOnTap( )
        {
            float animationDuration = 0.5f;
            int newLength = _currentLength;
            
            if ( _currentBlocks != null )
            {
                if ( _lastBlocks != null )
                {
                    foreach ( Sprite child in _currentBlocks.Children )
                    {
                        TaptitudeRectangleSprite rect = child as TaptitudeRectangleSprite;
                        if ( rect != null )
                        {
                            float X = _currentBlocks.Position.X + child.Position.X;

                            float minX = float.MaxValue;
                            float maxX = float.MinValue;

                            foreach ( Sprite lastChild in _lastBlocks.Children ) 
                            {
                                float minLastSpriteX = _lastBlocks.Position.X + lastChild.Position.X - _blockSize / 2f;
                                float maxLastSpriteX = _lastBlocks.Position.X + lastChild.Position.X + _blockSize / 2f;

                                if ( minLastSpriteX < minX )
                                    minX = minLastSpriteX;

                                if ( maxLastSpriteX > maxX )
                                    maxX = maxLastSpriteX;
                            }

                            // The comparison is strict, so a block whose center sits exactly on an
                            // edge survives.
                            if ( X < minX || X > maxX )
                            {
                                --newLength;

                                // Turn red
                                ColorFromToAnimation colorAnimation = new ColorFromToAnimation( ClockManager );
                                // The red fade and the explosion each take half of
                                // animationDuration, which matches the 0.5-second countdown set
                                // below before the next row appears.
                                colorAnimation.Duration = animationDuration / 2f;
                                colorAnimation.From = rect.Color;
                                colorAnimation.To = Color.Red;
                                colorAnimation.Apply = ( v ) => { rect.Color = v; rect.StrokeColor = v; };
                                colorAnimation.Complete += ( object sender, EventArgs e ) =>
                                { 
                                    rect.Explode( ClockManager, MathUtil.RandomInt( 3, 9 ), animationDuration / 2f, MathUtil.RandomFloat( 100, 300 ) );
                                };
                                colorAnimation.Start( );
                            }
                        }
                    }
                }

                _lastBlocks = _currentBlocks;
                _currentLength = newLength;
                _numScore += newLength;


                _currentTime = TimeSpan.FromSeconds( animationDuration );

                // A row with no survivors ends the level. The score has already been added, with
                // zero for this row.
                if ( _currentLength == 0 )
                {
                    OnLevelComplete( );
                }

                ++_currentBlockRow;
                _currentBlocks = null;
                
            }
        }


        /// <summary>
        /// Moves the row by exactly one block-width. The step animation lasts a third of the
        /// interval, so the row rests between steps. Direction persists across rows, and new rows
        /// start moving left.
        /// </summary>
        private void MoveBlockRow()
        {
            Vector2 current = _currentBlocks.Position;

            Vector2 posLeft = current - new Vector2( _blockSize, 0 );
            Vector2 posRight = current + new Vector2( _blockSize, 0 );
            
            Vector2 target = posLeft;
            if ( _isMovingRight )
            {
                target = posRight;
            }
            
            // Turns at the left bound when the left edge would pass 0.
            if ( !_isMovingRight && target.X < 0 )
            {
                target = posRight;
                _isMovingRight = true;
            }

            // Turns at the right bound using the row's full width. Example: length 4 at X 320
            // moving right gives 360 + 160 = 520 > 480, so the row steps left to 280.
            if ( _isMovingRight && target.X + _currentLength * _blockSize > 480 )
            {
                target = posLeft;
                _isMovingRight = false;
            }

            // Animate it over time
            _currentAnimation = new Vector2FromToAnimation( ClockManager );
            _currentAnimation.AutoReverse = false;
            _currentAnimation.From = current;
            _currentAnimation.To = target;
            _currentAnimation.Duration = _nextMoveTime.TotalSeconds / 3;
            _currentAnimation.Apply = ( value ) => { _currentBlocks.Position = value; };
            _currentAnimation.Start( );
        }

        /// <summary>
        /// Builds a row only when none is moving, but updates the camera on every call.
        /// </summary>
        private void EnsureCurrentBlockRow()
        {
            if ( _currentBlocks == null )
            {
                _currentBlocks = new Sprite( );

                float blockWidth = _blockSize;
                float blockHeight = blockWidth;

                // Children are centered at blockWidth/2 + i * blockWidth, so the row's Position.X
                // is its left edge.
                for ( int i = 0; i < _currentLength; ++i ) 
                {
                    TaptitudeRectangleSprite block = new TaptitudeRectangleSprite( ScreenManager.Game.Content )
                    {
                        Position = new Vector2( blockWidth / 2f + blockWidth * i, 0 ),
                        Width = blockWidth,
                        Height = blockHeight,
                        Color = Theme.CircleColor,
                        StrokeColor = Theme.CircleStrokeColor,
                        StrokeThickness = 2,
                    };

                    _currentBlocks.Children.Add( block );
                }

                // A new row starts at X 480, on the right bound, and the leftward steps bring it
                // in.
                _currentBlocks.Position = new Vector2( 480, _offsetZero - _currentBlockRow * _blockSize );
                _allBlocks.Add( _currentBlocks );

                _blockLayer.SpriteManager.Root.Children.Add( _currentBlocks );

                // Remove all items that are off screen
                float cameraBottom = ( _cameraManager.Cameras[0] as BasicCamera ).DesiredPosition.Y + 412f;
                for ( int i = 0; i < _allBlocks.Count; ++i ) 
                {
                    if ( _allBlocks[i].Position.Y - _blockSize > cameraBottom )
                    {
                        _blockLayer.SpriteManager.Root.Children.Remove( _allBlocks[i] ); 
                        _allBlocks.RemoveAt( i );
                        // Steps the index back after RemoveAt so that the element shifted into
                        // this slot is not skipped.
                        --i;
                    }
                }

                // Speed up the game
                _nextMoveTime -= _perRowSpeedIncrease;
                if ( _nextMoveTime < _minMoveTime )
                {
                    _nextMoveTime = _minMoveTime;
                }

            }

            // Update camera tracking
            BasicCamera camera = _cameraManager.Cameras[0] as BasicCamera;
            camera.Speed = 0.3f;
            // The camera eases toward the moving row's height. Clamping at 400 keeps it at or
            // above its starting view.
            camera.DesiredPosition = new Vector2( camera.DesiredPosition.X, Math.Min( _currentBlocks.Position.Y, 400f ) );

        }

        /// <summary>
        /// Detaches each block from its row into the row's parent, adding the row position to keep
        /// it in place, and then explodes it.
        /// </summary>
        private void ExplodeAll( )
        {
            int i = 0;
            foreach ( Sprite sprite in _allBlocks ) 
            {
                // Iterates backward because blocks are removed from the list being walked.
                for ( int j = sprite.Children.Count - 1; j >= 0; --j )
                {
                    TaptitudeRectangleSprite block = sprite.Children[j] as TaptitudeRectangleSprite;
                    if ( block != null )
                    {
                        sprite.Children.Remove( block );
                        block.Position += sprite.Position;
                        sprite.Parent.Children.Add( block );

                        // The delay is staggered by row order with a small random jitter. Example:
                        // with 10 rows, row 3 starts between 0.30 and 0.35 of
                        // FinishTransitionLength.
                        block.Explode( ClockManager, MathUtil.RandomInt( 3, 9 ), MathHelper.Lerp( 0, FinishTransitionLength, (float)i / _allBlocks.Count + MathUtil.RandomFloat( 0, 0.5f ) / _allBlocks.Count ), 0.25f, MathUtil.RandomFloat( 100, 300 ) );
                    }
                }

                ++i;
            }
        }

        public override void UpdateScore()
        {
            Score = _numScore;
        }
    }
}
