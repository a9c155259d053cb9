/*
 * Runs a tap game on a 4x4 grid of 16 circle "bombs". LoadLevel builds the grid and a repeating
 * 0.75-second timer, which OnActivated starts, so LoadLevel must run first. Each tick arms
 * m_BombsToActivate random idle bombs, each with its own fuse. Tapping an armed bomb defuses it
 * and raises the count that drives both difficulty and Score. Tapping an idle bomb ends the level,
 * unless the "Oopsie" upgrade absorbs that one mistake. OnUpdate burns down every fuse, and the
 * first fuse to reach zero ends the level and blows up the whole grid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;

using MathUtil = MiveNix.Util.MathUtil;
using SoundEffectPlayFlags = MiveNix.Audio.SoundEffectPlayFlags;

namespace Taptitude.Screens
{
    public class BombDefuserScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Particle count used for the failure explosions, both on a wrong tap and when a fuse runs
        /// out.
        /// </summary>
        private const int c_particlesPerExplosion = 5;

        /// <summary>
        /// Maps each armed bomb to the fuse time it has left; a bomb counts as armed exactly when
        /// it is a key here.
        /// </summary>
        private readonly Dictionary<TaptitudeCircleSprite, TimeSpan> m_ActiveBombs = new Dictionary<TaptitudeCircleSprite, TimeSpan>();
        private readonly List<TaptitudeCircleSprite> m_Bombs = new List<TaptitudeCircleSprite>();
        /// <summary>
        /// Bombs armed per timer tick; it also lengthens each fuse and is raised in OnUpdate as
        /// more bombs are defused.
        /// </summary>
        private int m_BombsToActivate = 1;
        private int m_DiffusedBombs = 0;

        private ScreenLayer m_ScreenLayer;
        private Timer m_Timer;
        /// <summary>
        /// Set once the Oopsie upgrade has forgiven a wrong tap, so it works only once per level.
        /// </summary>
        private bool _oopsieUsed=false;

        public BombDefuserScreen( ScreenManager manager, LevelDescriptor level )
            : base( manager, level )
        {
        }
        private void ActivateBomb( TaptitudeCircleSprite sprite )
        {
            // Fuse seconds: with 1 bomb per tick this is 1.25 s, with 2 it is 1.5 s; the
            // orange-to-red fade lasts 75% of the fuse.
            float time = (1 + ( 0.25f * m_BombsToActivate ));
            sprite.StrokeColor = Color.Red;
            sprite.Color = Color.Orange;
            ColorFromToAnimation colorAnimation = new ColorFromToAnimation(ClockManager);
            colorAnimation.From = Color.Orange;
            colorAnimation.To = Color.Red;
            colorAnimation.Duration = time * 0.75f;
            colorAnimation.Apply = (v) =>
            {
                // The animation keeps running after a defuse; this check stops it from painting
                // over the green that DiffuseBomb sets.
                if (m_ActiveBombs.ContainsKey(sprite))
                {
                    sprite.Color = v;
                }
            };
            colorAnimation.Start();
            // Dictionary.Add throws on a duplicate key, so callers must only pass bombs that are
            // not already armed.
            m_ActiveBombs.Add( sprite, TimeSpan.FromSeconds( time ) );
        }

        private void ActivateBombs( object sender, EventArgs e )
        {
            if ( IsComplete == false )
            {
                Random rand = new Random();
                for ( int i = 0; i < m_BombsToActivate; ++i )
                {
                    // Once all 16 bombs are armed, stop here; otherwise the retry loop below could
                    // never find an idle bomb.
                    if ( m_ActiveBombs.Count == m_Bombs.Count )
                    {
                        return;
                    }
                    TaptitudeCircleSprite sprite = m_Bombs[ rand.Next( m_Bombs.Count ) ];
                    // Re-rolls until it hits an idle bomb. The check above guarantees at least one
                    // idle bomb remains.
                    while ( m_ActiveBombs.ContainsKey( sprite ) )
                    {
                        sprite = m_Bombs[ rand.Next( m_Bombs.Count ) ];
                    }
                    ActivateBomb( sprite );
                }
            }
        }

        private void DiffuseBomb( TaptitudeCircleSprite sprite )
        {
            // The tapped bomb was not armed, so this tap is a mistake.
            if ( m_ActiveBombs.ContainsKey( sprite ) == false )
            {
                if (!_oopsieUsed && EnabledUpgrades.ContainsKey("Oopsie"))
                {
                    ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect("Sounds\\oopsie", SoundEffectPlayFlags.None);
                    _oopsieUsed = true;
                }
                else
                {
                    OnLevelComplete();
                    // The wrongly tapped bomb explodes over the finish transition length.
                    sprite.Explode(ClockManager, c_particlesPerExplosion, FinishTransitionLength, 240f);
                }
            }
            else
            {
                m_DiffusedBombs++;
                // On success, a white copy of the bomb is laid over it on the overlay layer and
                // exploded as feedback.
                TaptitudeCircleSprite spriteOverlay = new TaptitudeCircleSprite(ScreenManager.Game.Content)
                {
                    Color = Color.White,
                    StrokeColor = Color.White,
                    Position = sprite.Position,
                    Radius = sprite.Radius
                };
                OverlayLayer.SpriteManager.Root.Children.Add( spriteOverlay );
                spriteOverlay.Explode( ClockManager, 5, 1.0f, 100.0f );
            }
            // For an idle bomb this Remove does nothing; either way the bomb goes back to its idle
            // green colors.
            m_ActiveBombs.Remove( sprite );
            sprite.StrokeColor = Color.Green;
            sprite.Color = Color.DarkGreen;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            // The bombs live on this layer, and touch hit-testing runs against it.
            m_ScreenLayer = AddLayer( CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters) );
            float circleRadius = 50;
            // Column i sets X to 90, 190, 290 or 390, and row j sets Y to 250 through 550. Spacing
            // is 100 and the radius is 50, so neighbouring circles touch.
            Vector2 firstPos = new Vector2( 90, 250 );
            for ( int i = 0; i < 4; ++i )
            {
                for ( int j = 0; j < 4; ++j )
                {
                    m_Bombs.Add( new TaptitudeCircleSprite( ScreenManager.Game.Content )
                    {
                        Color = Color.DarkGreen,
                        StrokeColor = Color.Green,
                        StrokeThickness = 4,
                        Radius = circleRadius,
                        Position = new Vector2( firstPos.X + i * 100, firstPos.Y + j * 100 )
                    } );
                }
            }
            foreach ( TaptitudeCircleSprite circleSprite in m_Bombs )
            {
                m_ScreenLayer.SpriteManager.Root.Children.Add( circleSprite );
            }

            m_Timer = new Timer( ClockManager );
            m_Timer.Duration = 0.75;
            // Repeats effectively without end; ActivateBombs stops arming once IsComplete is set.
            m_Timer.RepeatCount = Int32.MaxValue;
            m_Timer.Looped += ActivateBombs;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            m_Timer.Start();
        }

        protected override void OnTouchBegin( int id, Vector2 position )
        {
            base.OnTouchBegin( id, position );
            // Taps are ignored once the level is complete, while paused, or when the upgrade HUD
            // consumed the touch. The HUD flag is cleared afterwards so the next touch is judged
            // fresh.
            if ( IsComplete == false && IsPaused == false && UpgradeHudHandledInput == false )
            {
                // Only a hit that is one of the bombs counts; any other sprite or an empty spot is
                // ignored.
                TaptitudeCircleSprite sprite = m_ScreenLayer.SpriteManager.Root.HitTestPoint( position ) as TaptitudeCircleSprite;

                if ( sprite != null && m_Bombs.Contains( sprite ) )
                {
                    DiffuseBomb( sprite );
                }
                
            }
            UpgradeHudHandledInput = false;
        }

        protected override void OnUpdate( GameEngineTime time )
        {
            if ( IsComplete == false )
            {
                foreach ( TaptitudeCircleSprite sprite in m_Bombs )
                {
                    if ( m_ActiveBombs.ContainsKey( sprite ) )
                    {
                        // The fuse burns down by real elapsed game time each frame.
                        m_ActiveBombs[ sprite ] -= time.ElapsedGameTime ;
                        if ( m_ActiveBombs[ sprite ] <= TimeSpan.Zero )
                        {
                            OnLevelComplete();
                            foreach ( TaptitudeCircleSprite circSprite in m_Bombs )
                            {
                                var bombToExplode = circSprite;
                                // The expired bomb explodes at once (zero delay), and every other
                                // bomb explodes after a random delay of 0 to 0.5 s. Each sprite is
                                // captured in its own local for the callback.
                                new Timer( ClockManager, MathUtil.RandomFloat(0,circSprite==sprite?0:0.5f), true, (o, e) =>
                                {
                                    bombToExplode.StrokeColor = Theme.CircleColor;
                                    bombToExplode.Color = Theme.CircleColor;
                                    bombToExplode.Explode( ClockManager, c_particlesPerExplosion, FinishTransitionLength, 240f );
                                } );
                            }
                            // Only the first expired fuse is handled; the level is already over.
                            break;
                        }
                    }
                }

                // Difficulty step: 16 defused gives 16/15+1 = 2 bombs per tick, and 30 gives 3. At
                // 15 or fewer it stays at 1.
                if( m_DiffusedBombs > 15 )
                {
                    m_BombsToActivate = (m_DiffusedBombs /15 ) + 1;
                }
            }
            base.OnUpdate(time);
        }

        public override void UpdateScore()
        {
            // Score is simply the number of bombs defused.
            Score = m_DiffusedBombs;
        }
    }
}
