using System;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using Taptitude;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// The XNA game that drives the engine: it owns the graphics device, creates the
    /// <see cref="Taptitude.TaptitudeGame"/> with the host's services, and runs its frames.
    /// </summary>
    public class TaptitudeXnaGame : Game, IGameEngineDriver
    {
        private readonly GraphicsDeviceManager _graphics;

        /// <summary>
        /// Creates a new <see cref="TaptitudeXnaGame"/>
        /// </summary>
        public TaptitudeXnaGame()
        {
            _graphics = new GraphicsDeviceManager(this);

            // The game is laid out for a 480x800 portrait phone screen
            _graphics.PreferredBackBufferWidth = 480;
            _graphics.PreferredBackBufferHeight = 800;
            _graphics.SupportedOrientations = DisplayOrientation.Portrait;

            Window.ClientSizeChanged += OnClientSizeChanged;
        }

        /// <summary>
        /// Gets the engine's game, made once the graphics device exists
        /// </summary>
        public TaptitudeGame TaptitudeGame { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            TaptitudeGame = new TaptitudeGame(_graphics);

            var platformServices = new AndroidPlatformServices(TaptitudeGame);

            // Frames come 30 times a second unless the platform asks for 60
            if (!platformServices.IsFeatureEnabled(PlatformFeatures.SixtyFPS))
                TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 30);

            // The engine reads these through ServiceCache, from Initialize on
            TaptitudeGame.Services.AddService(typeof(PlatformServices), platformServices);
            TaptitudeGame.Services.AddService(typeof(IGameEngineDriver), this);
            TaptitudeGame.Services.AddService(typeof(IFacebookDriver), new AndroidFacebookDriver());

            TaptitudeGame.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            TaptitudeGame.Update(ToEngineTime(gameTime));

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            TaptitudeGame.Draw(ToEngineTime(gameTime));

            base.Draw(gameTime);
        }

        private void OnClientSizeChanged(object sender, EventArgs e)
        {
            if (TaptitudeGame != null)
                TaptitudeGame.OnClientSizeChanged(sender, e);
        }

        private static GameEngineTime ToEngineTime(GameTime gameTime)
        {
            return new GameEngineTime { ElapsedGameTime = gameTime.ElapsedGameTime, TotalGameTime = gameTime.TotalGameTime };
        }

        /// <summary>
        /// Called by the engine when the game asks to close
        /// </summary>
        public void ExitGame()
        {
            Exit();
        }
    }
}
