/*
 * Holds the game-loop state. The constructor creates the clock, the synchronization context, two
 * service registries and a ContentManager over Services. Initialize then builds the spacial,
 * screen and sound managers and registers storage and input. Each Update ticks the clock, updates
 * the MiveNix synchronization context, then updates every GameEngineComponent in Services and then
 * in PostServices, in registration order. GameEngineServices keeps types and providers in two
 * parallel lists matched by index, and PlatformServices supplies platform hooks with overridable
 * feature defaults and one shared parameter dictionary.
 */
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Storage;
using MiveNix.Util;
using static MiveNix.Util.Settings;
using System.Threading;

namespace MiveNix.Core
{
    public abstract class GameEngine
    {
        #region Constructors
        public GameEngine( IGraphicsDeviceService graphics )
        {
            ClockManager = new ClockManager( this );
            LaunchParameters = new Dictionary<string, string>();

            SynchronizationContext = new MiveNixSynchronizationContext();

            Services = new GameEngineServices();
            PostServices = new GameEngineServices();

            Services.AddService( typeof( IGraphicsDeviceService ), graphics );
            GraphicsDevice = graphics.GraphicsDevice;
            // ContentManager resolves IGraphicsDeviceService from Services when loading graphics
            // assets, so that registration must stay in this registry.
            Content = new ContentManager( Services, "Content" );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Must run before Draw or OnClientSizeChanged, because both use SpacialManager.
        /// SoundManager registers itself in Services from its own constructor, which puts it in the
        /// per-frame update loop.
        /// </summary>
        public virtual void Initialize()
        {
            SpacialManager = new SpacialManager( this );
            SpacialManager.Initialize();

            ScreenManager = new ScreenManager( this );

            SoundManager = new SoundManager( this );
            
            Services.AddService( typeof( IStorageManager ), new StorageManager( GameName, this ) );

            Services.AddService( typeof( IInputManager ), new InputManager( this ) );
        }

        public virtual void OnClientSizeChanged( object sender, System.EventArgs e )
        {
            SpacialManager.OnClientSizeChanged( sender, e );
        }

        /// <summary>
        /// Picks the ScreenManager call by which screens are non-null: both gives a replace, only
        /// newScreen gives an add, and a null newScreen removes oldScreen. In every case the
        /// transition comes from GetTransition.
        /// </summary>
        public virtual void TransitionToScreen( Screen oldScreen, Screen newScreen )
        {

            ScreenTransition transition = GetTransition( oldScreen, newScreen );

            if ( newScreen != null )
            {
                if ( oldScreen != null )
                {
                    ScreenManager.ReplaceScreen( oldScreen, newScreen, transition );
                }
                else
                {
                    ScreenManager.AddScreen( newScreen, transition );
                }
            }
            else
            {
                ScreenManager.RemoveScreen( oldScreen, transition );
            }
        }

        /// <summary>
        /// The default supplies no transition; subclasses can override this to choose one per
        /// screen pair.
        /// </summary>
        protected virtual ScreenTransition GetTransition( Screen oldScreen, Screen newScreen )
        {
            return null;
        }

        public virtual void Update( GameEngineTime elapsedTime )
        {
            // world clocks run on actual game frame time and do not take world time into account
            ClockManager.Update( elapsedTime );

            ( SynchronizationContext as MiveNixSynchronizationContext ).Update();

            // Count is re-read on every pass, so a service added while components are updating is
            // also updated in this frame.
            for ( int i = 0; i < Services.Count; i++ )
            {
                GameEngineComponent gameEngineComponent = Services.GetService( i ) as GameEngineComponent;
                if ( gameEngineComponent != null )
                {
                    gameEngineComponent.Update( elapsedTime );
                }
            }

            // PostServices run after all of Services, so components registered here, such as
            // AdManager, update after the others in the same frame.
            for ( int i = 0; i < PostServices.Count; i++ )
            {
                GameEngineComponent gameEngineComponent = PostServices.GetService( i ) as GameEngineComponent;
                if ( gameEngineComponent != null )
                {
                    gameEngineComponent.Update( elapsedTime );
                }
            }

        }

        public virtual void Draw( GameEngineTime elapsedTime )
        {
            SpacialManager.Draw( elapsedTime );
        }

        protected virtual void Exit()
        {
            // If no IGameEngineDriver is found, the call does nothing.
            IGameEngineDriver driver = ServiceCache<IGameEngineDriver>.Get( this );
            if ( driver != null )
            {
                driver.ExitGame();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// NOTE: This can be overridden. Currently the IStorageManager creates
        /// save game locations under this name for all zoom games.
        /// </summary>
        protected virtual string GameName
        {
            get
            {
                return "Game";
            }

        }

        protected bool IsDebugTraceOn { get; set; }
        public ContentManager Content { get; private set; }
        public SoundManager SoundManager { get; private set; }
        public ScreenManager ScreenManager { get; private set; }
        public SpacialManager SpacialManager { get; private set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public Dictionary<string, string> LaunchParameters { get; set; }
        public ClockManager ClockManager { get; private set; }
        public GameEngineServices Services { get; set; }
        public GameEngineServices PostServices { get; set; }
        public SynchronizationContext SynchronizationContext { get; private set; }

        #endregion
    }

    public class GameEngineServices : System.IServiceProvider
    {
        /// <summary>
        /// The first provider registered for a type wins, and a later AddService for the same type
        /// is silently ignored. Registering one GameEngineComponent instance under a second type
        /// throws, so Update never runs a component twice per frame; non-component providers may be
        /// shared across types. Example: adding a SoundManager under typeof(SoundManager) and then
        /// under another type throws ArgumentException.
        /// </summary>
        public void AddService( System.Type type, object provider )
        {
            if ( type == null )
            {
                throw new System.ArgumentNullException( "type" );
            }

            if ( provider == null )
            {
                throw new System.ArgumentNullException( "provider" );
            }

            if ( !serviceTypes.Contains( type ) )
            {
                if ( provider is GameEngineComponent && serviceValues.Contains( provider ) )
                {
                    throw new System.ArgumentException( "game engine component already exists" );
                }

                serviceTypes.Add( type );
                serviceValues.Add( provider );
            }
        }

        /// <summary>
        /// Removes the entries at the same index from both lists to keep them aligned; unknown
        /// types are ignored.
        /// </summary>
        public void RemoveService( System.Type type )
        {
            if ( type == null )
            {
                throw new System.ArgumentNullException( "type" );
            }

            if ( serviceTypes.Contains( type ) )
            {
                int index = serviceTypes.IndexOf( type );
                serviceTypes.RemoveAt( index );
                serviceValues.RemoveAt( index );
            }
        }

        #region IServiceProvider Members

        /// <summary>
        /// Matches only the exact registered Type, not base types or interfaces, and returns null
        /// when the type is absent.
        /// </summary>
        public object GetService( System.Type type )
        {
            if ( type == null )
            {
                throw new System.ArgumentNullException( "type" );
            }

            object obj2 = null;
            if ( serviceTypes.Contains( type ) )
            {
                int index = serviceTypes.IndexOf( type );
                obj2 = serviceValues[index];
            }

            return obj2;
        }

        #endregion

        /// <summary>
        /// Index view used by GameEngine.Update; an index outside 0..Count-1 returns null instead
        /// of throwing.
        /// </summary>
        public object GetService( int i )
        {
            object obj2 = null;
            if ( i > -1 && i < serviceValues.Count )
            {
                obj2 = serviceValues[i];
            }

            return obj2;
        }

        public int Count
        {
            get
            {
                return serviceTypes.Count;
            }
        }

        /// <summary>
        /// serviceTypes and serviceValues are parallel: entry i of one pairs with entry i of the
        /// other.
        /// </summary>
        private List<System.Type> serviceTypes = new List<System.Type>();
        private List<object> serviceValues = new List<object>();
    }

    public abstract class PlatformServices
    {
        protected Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>
        /// Features not listed default to enabled. CanUseTop80Pixels is derived through a virtual
        /// call, so an override returning true for ClipTop80Pixels makes CanUseTop80Pixels false
        /// with no further change.
        /// </summary>
        public virtual bool IsFeatureEnabled( PlatformFeatures feature )
        {
            switch ( feature )
            {
                case PlatformFeatures.Mouse: return false;
                case PlatformFeatures.Keyboard: return false;
                case PlatformFeatures.Store: return false;
                case PlatformFeatures.ClipTop80Pixels: return false;
                case PlatformFeatures.CanUseTop80Pixels: return IsFeatureEnabled( PlatformFeatures.ClipTop80Pixels ) == false;
                case PlatformFeatures.Touch720pHack: return false;
                case PlatformFeatures.SixtyFPS: return false;
                case PlatformFeatures.ApplyMinimumAdSpaceBottom: return true;
                case PlatformFeatures.SetBackgroundThreadCulture: return false;
                default:
                    return true;
            }
        }

        public abstract RuntimePlatform Platform
        {
            get;
        }

        public abstract IUnifiedStorage UnifiedStorage
        {
            get;
        }

        public abstract Input.Accelerometer.IAccelerometerDevice AccelerometerDevice
        {
            get;
        }

        public abstract ITaskManager TaskManager
        {
            get;
        }

        public abstract AdManager AdManager
        {
            get;
        }

        public abstract AuthManager AuthManager
        {
            get;
        }

        public abstract void StartAsyncOperation( System.Action operation );

        public abstract CultureInfo ThreadCulture
        {
            get;
            set;
        }

        public abstract CultureInfo ThreadUICulture
        {
            get;
            set;
        }

        public abstract string StoreWrapperClass
        {
            get;
        }

        public abstract void ShareLink( string message, string title, System.Uri link );

        public virtual int MaxBackgroundTiles
        {
            get
            {
                return 8;
            }
        }

        /// <summary>
        /// Device and user lookups read the same _parameters dictionary, so a key stored once
        /// answers both.
        /// </summary>
        public virtual bool TryGetDeviceParameter( string key, out object value )
        {
            bool success = false;
            value = null;
            if ( _parameters.ContainsKey( key ) )
            {
                value = _parameters[key];
                success = true;
            }
            return success;
        }

        public virtual bool TryGetUserParameter( string key, out object value )
        {
            bool success = false;
            value = null;
            if ( _parameters.ContainsKey( key ) )
            {
                value = _parameters[key];
                success = true;
            }
            return success;
        }

        public abstract string GetSupportText( GameEngine game );
    }
}
