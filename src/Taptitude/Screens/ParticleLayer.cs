/*
 * Advances and draws the shooter screen's shared object pools: power-ups, particles, ship pieces,
 * player bullets and enemy bullets. Update runs the base layer first, then steps each pool by the
 * same elapsed seconds in that order. Draw renders the pools in the same order inside one deferred
 * sprite batch, so later pools are painted over earlier ones. The layer holds no game objects of
 * its own; it only works on collections held by the screen.
 */
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using Taptitude.Source.Screens.Games.ParticleShooter;
using XnaEngine.Particles;
using MiveNix.Screens;

namespace Taptitude.Screens
{
    public class ParticleLayer : ScreenLayer
    {
        #region Fields
        private ParticleShooterScreen screen;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        #endregion

        #region Constructors
        public ParticleLayer(ParticleShooterScreen screen, CameraManager cameraManager, SpriteBatch spriteBatch, SpriteFont font)
            : base(screen, cameraManager)
        {
            this.screen = screen;
            this.spriteBatch = spriteBatch;
            this.font = font;
        }
        #endregion

        #region Methods
        public override void Update(GameEngineTime time)
        {
            base.Update(time);

            // One float time step in seconds is shared by all five pools in this frame.
            float globalElapsed = (float)time.ElapsedGameTime.TotalSeconds;
            screen.PowerUps.Update(globalElapsed);
            screen.Particles.Update(globalElapsed);
            screen.ShipPieces.Update(globalElapsed);
            screen.PlayerBullets.Update(globalElapsed);
            screen.EnemyBullets.Update(globalElapsed);
        }

        public override void Draw(GameEngineTime time)
        {
            base.Screen.ScreenManager.DrawingContext.SetClip();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, base.Screen.ScreenManager.DrawingContext.GraphicsDevice.RasterizerState, null, base.Screen.ScreenManager.DrawingContext.ViewportMatrix);
            // Power-ups are drawn item by item through Run and the static PowerUp.Draw, unlike the
            // other pools, which draw themselves.
            screen.PowerUps.Run(p => PowerUp.Draw(p, spriteBatch));
            screen.Particles.Draw(spriteBatch, font);
            screen.ShipPieces.Draw(spriteBatch, font);
            screen.PlayerBullets.Draw(spriteBatch, font);
            screen.EnemyBullets.Draw(spriteBatch, font);

            spriteBatch.End();

            base.Draw(time);
        }
        #endregion
    }
}
