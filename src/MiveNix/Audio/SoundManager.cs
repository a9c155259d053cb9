/*
 * Plays background music through the XNA MediaPlayer and short sound effects through
 * SoundEffectInstance objects. It honours a static IsEnabled switch shared by every SoundManager,
 * plus per-instance music and effect switches. The constructor registers the manager in the
 * engine's Services, which makes GameEngine.Update call its Update each frame. PlaySong remembers
 * the song list and subscribes once to MediaStateChanged; when a song ends on its own, the handler
 * only sets _fNeedReplay, and the next Update loads another random entry from that list. Effects
 * go into a capped list, and Update removes stopped instances from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Audio
{
    public partial class SoundManager : GameEngineComponent
    {
        /// <summary>
        /// Set on the first subscription so that repeated PlaySong calls attach OnMediaStateChanged
        /// only once.
        /// </summary>
        private bool _fAddedHandler;
        /// <summary>
        /// Raised only for the duration of MediaPlayer.Stop() inside StopSong, so
        /// OnMediaStateChanged does not treat that stop as a finished song.
        /// </summary>
        private bool _fIgnoreStopped;
        /// <summary>
        /// Set by OnMediaStateChanged and consumed by Update, which clears it before calling
        /// ReplaySong.
        /// </summary>
        bool _fNeedReplay;
        /// <summary>
        /// Last list passed to PlaySong, from which ReplaySong picks. It is assigned before the
        /// handler is attached, so a replay requested through the handler finds it set.
        /// </summary>
        string[] _songs;

        public SoundManager( GameEngine game )
            : base( game )
        {
            game.Services.AddService( typeof( SoundManager ), this );
            // Default cap on tracked effects; once the list holds this many, PlayEffectCore drops
            // new effects.
            this.MaxSoundEffects = 7; 
        }

        public override void Update( GameEngineTime time )
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited. Removing
            // stopped instances frees slots under MaxSoundEffects; looped effects do not stop by
            // themselves, so they keep their slot until stopped.
            for ( int i = _soundEffectInstances.Count - 1; i >= 0; i-- )
            {
                if ( _soundEffectInstances[i].Instance.State == SoundState.Stopped )
                {
                    _soundEffectInstances.RemoveAt( i );
                }
            }

            // The flag is cleared before ReplaySong runs, so a song end reported during the replay
            // can request another one.
            if ( _fNeedReplay )
            {
                _fNeedReplay = false;
                ReplaySong();
            }
        }

        #region Public Methods

        public void PlaySong( string[] songAssets, float volume )
        {
            // In XNA, GameHasControl is false while the user's own music is playing; in that case
            // nothing happens and the previous list stays in place.
            if ( IsEnabled && MusicEnabled && MediaPlayer.GameHasControl == true )
            {
                try
                {
                // StopSong raises _fIgnoreStopped around the stop, so replacing a song does not
                // queue a replay of the old list.
                StopSong();
                _songs = songAssets;
                // Picks one asset at random from the list through MathUtil.RandomInt.
                Song song = Game.Content.Load<Song>( _songs[MathUtil.RandomInt( _songs.Length )] );
                MediaPlayer.Volume = volume;
                MediaPlayer.Play( song );
                if ( !_fAddedHandler )
                {
                    _fAddedHandler = true;
                    MediaPlayer.MediaStateChanged += OnMediaStateChanged;
                }
            }
                catch ( Exception e )
                { }
            }
        }

        /// <summary>
        /// When a song stops on its own, the next Update starts a fresh random song from the last
        /// list; errors are swallowed.
        /// </summary>
        public void OnMediaStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Only the Stopped state counts; pauses and resumes leave the flag alone.
                if ( MediaPlayer.State == MediaState.Stopped && !_fIgnoreStopped )
                {
                    _fNeedReplay = true;
                }
            }
            catch ( Exception ex )
            {
                string[] song = _songs;
            }
        }

        public void ReplaySong()
        {
            // Draws a fresh random entry, so the same song can come up again. Volume stays at
            // whatever MediaPlayer.Volume was last set to.
            Song song = Game.Content.Load<Song>( _songs[MathUtil.RandomInt( _songs.Length ) ] );
            MediaPlayer.Play( song );
        }

        public void PauseSong()
        {
            // Pausing is skipped unless a song is actually playing and the game owns the player.
            if ( MediaPlayer.State == MediaState.Playing && MediaPlayer.GameHasControl == true )
            {
                MediaPlayer.Pause();
            }
        }

        public void ResumeSong()
        {
                    // Resume is requested whenever the game owns the player, whatever the current
                    // state.
                    if ( MediaPlayer.GameHasControl == true )
                    {
                        MediaPlayer.Resume();

                    }
        }

        public void StopSong()
        {
            if ( MediaPlayer.State != MediaState.Stopped && MediaPlayer.GameHasControl == true )
            {
                _fIgnoreStopped = true;
                MediaPlayer.Stop();
                _fIgnoreStopped = false;
            }
        }
        

        public void PlayEffect( SoundEffectPlayFlags flags, float volume, params string[] effectAssets )
        {
            // The asset is chosen before the enabled check, so the random pick runs even when
            // effects are off.
            string effectAsset = effectAssets[MathUtil.RandomInt( 0, effectAssets.Length )];

            if ( IsEnabled && EffectsEnabled )
            {
                // ContentManager caches loaded assets by name, so repeated plays reuse the loaded
                // effect while each call creates its own instance.
                SoundEffect effect = Game.Content.Load<SoundEffect>( effectAsset );
                try
                {
                    SoundEffectInstance instance = effect.CreateInstance();
                    instance.Volume = volume;
                    // Volume is set before PlayEffectCore, which may discard the instance when the
                    // cap is reached.
                    PlayEffectCore( instance, flags );
                } 
                catch
                {
                        // NOTE: WP7 RUNTIME limitation
                                            //http://social.msdn.microsoft.com/Forums/en/xnaframework/thread/858b924d-a58c-4977-b55f-cab262aa93f9
                }
            }
        }

        public void PlayEffect( string effectAsset, SoundEffectPlayFlags flags, float volume )
        {
            if ( IsEnabled && EffectsEnabled )
            {
                SoundEffect effect = Game.Content.Load<SoundEffect>( effectAsset );
                try
                {
                    SoundEffectInstance instance = effect.CreateInstance();
                    instance.Volume = volume;
                    PlayEffectCore( instance, flags );
                }
                catch
                {
                    // NOTE: WP7 RUNTIME limitation
                    //http://social.msdn.microsoft.com/Forums/en/xnaframework/thread/858b924d-a58c-4977-b55f-cab262aa93f9
                }
            }
        }

        /// <summary>
        /// This overload and the next leave the instance volume at its default.
        /// </summary>
        public void PlayEffect( SoundEffectPlayFlags flags, params string[] effectAssets )
        {
            
            string effectAsset = effectAssets[MathUtil.RandomInt( 0, effectAssets.Length )];

            if ( IsEnabled && EffectsEnabled )
            {
                SoundEffect effect = Game.Content.Load<SoundEffect>( effectAsset );

                try
                {
                    SoundEffectInstance instance = effect.CreateInstance();
                    PlayEffectCore( instance, flags );
                }
                catch
                {
                    // NOTE: WP7 RUNTIME limitation
                    //http://social.msdn.microsoft.com/Forums/en/xnaframework/thread/858b924d-a58c-4977-b55f-cab262aa93f9
                }
            }

        }

        public void PlayEffect( string effectAsset, SoundEffectPlayFlags flags )
        {
            if ( IsEnabled && EffectsEnabled )
            {
                SoundEffect effect = Game.Content.Load<SoundEffect>( effectAsset );

                try
                {
                    SoundEffectInstance instance = effect.CreateInstance();
                    PlayEffectCore( instance, flags );
                }
                catch
                {
                    // NOTE: WP7 RUNTIME limitation
                    //http://social.msdn.microsoft.com/Forums/en/xnaframework/thread/858b924d-a58c-4977-b55f-cab262aa93f9
                }
            }

        }

        #endregion

        #region Properties

        //NOTE/WP7 WPSEPCIFIC: 1 looped sound + 7 sound effects
        public int MaxSoundEffects
        {
            get;
            set;
        }
        #endregion

        #region Private Classes
        /// <summary>
        /// Admits an instance only while fewer than MaxSoundEffects are tracked; otherwise the
        /// instance is neither played nor stored. Example: with the default 7 and seven effects
        /// still playing, an eighth call is ignored until Update removes a stopped one.
        /// </summary>
        private void PlayEffectCore( SoundEffectInstance instance, SoundEffectPlayFlags flags )
        {
            if ( _soundEffectInstances.Count < this.MaxSoundEffects )
            {
                
                var data = new SoundEffectData()
                {
                    Instance = instance,
                    Flags = flags,
                };

                _soundEffectInstances.Add( data );
                // Looping comes from the Loop bit. The full flags are also stored with the
                // instance for PauseAllSoundEffects.
                instance.IsLooped = ( flags & SoundEffectPlayFlags.Loop ) == SoundEffectPlayFlags.Loop;
                instance.Play();
            }
        }

        public void PauseAllSoundEffects()
        {
            foreach ( var data in _soundEffectInstances )
            {
                // Effects with the IgnnorePause bit keep playing; of the rest, only those
                // currently playing are paused.
                if ( ( data.Flags & SoundEffectPlayFlags.IgnnorePause ) != SoundEffectPlayFlags.IgnnorePause &&
                    data.Instance.State == SoundState.Playing )
                {
                    data.Instance.Pause();
                }
            }
        }

        public void StopAllSoundEffects()
        {
            foreach ( var data in _soundEffectInstances )
            {
                // Stopped instances stay in the list until the next Update removes them.
                if ( data.Instance.State != SoundState.Stopped )
                {
                    data.Instance.Stop();
                }
            }
        }

        public void ResumeAllSoundEffects()
        {
            foreach ( var data in _soundEffectInstances )
            {
                // Resumes every paused tracked effect, including any paused other than through
                // PauseAllSoundEffects.
                if ( data.Instance.State == SoundState.Paused )
                {
                    data.Instance.Resume();
                }
            }
        }


        #endregion

        #region Private Members

        private List<SoundEffectData> _soundEffectInstances = new List<SoundEffectData>();
        


        /// <summary>
        /// Static, so one switch governs every SoundManager at once.
        /// </summary>
        public static bool IsEnabled = true;

        #endregion

        #region Public Access

        /// <summary>
        /// Checked only by PlaySong; clearing it does not stop a song already playing.
        /// </summary>
        public bool MusicEnabled = true;
        /// <summary>
        /// Checked only by the PlayEffect overloads; effects already playing continue.
        /// </summary>
        public bool EffectsEnabled = true;

        #endregion
    }
}
