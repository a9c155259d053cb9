/*
 * Draws the player's ship sprite in its own sprite batch, using the screen's viewport matrix;
 * Update only defers to the base layer. The ship is drawn at the sprite's own position with its
 * own color, because the offset is zero and alpha is 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using Taptitude.Source.Screens.Games.ParticleShooter;
using MiveNix.Screens;

namespace Taptitude.Screens
{
    public class PlayerShipLayer : ScreenLayer
    {
        #region Fields
        private SpriteBatch spriteBatch;
        private ParticleShooterScreen screen;
        #endregion

        #region Constructors
        public PlayerShipLayer(ParticleShooterScreen screen, CameraManager cameraManager, SpriteBatch spriteBatch)
            : base(screen, cameraManager)
        {
            this.screen = screen;
            this.spriteBatch = spriteBatch;
        }
        #endregion

        #region Methods
        public override void Update(GameEngineTime time)
        {
            base.Update(time);
        }

        public override void Draw(GameEngineTime time)
        {
            base.Screen.ScreenManager.DrawingContext.SetClip();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, base.Screen.ScreenManager.DrawingContext.GraphicsDevice.RasterizerState, null, base.Screen.ScreenManager.DrawingContext.ViewportMatrix);
            DrawSprite(screen.PlayerShip.Sprite, spriteBatch, Vector2.Zero, 1f);
            spriteBatch.End();

            base.Draw(time);
        }

        /// <summary>
        /// Places the frame's center point at position plus the sprite's position, rotates and
        /// scales about it, and tints by sprite color times alpha. A frame with no texture draws
        /// nothing. The 0.9 layer depth does not change order under the deferred batch used here.
        /// </summary>
        private void DrawSprite(FrameSprite sprite, SpriteBatch spriteBatch, Vector2 position, float alpha)
        {
            if (sprite.Frame.Texture != null)
            {
                spriteBatch.Draw(sprite.Frame.Texture,
                    position + sprite.Position, sprite.Frame.SourceRect,
                    sprite.Color * alpha, sprite.Rotation, sprite.Frame.CenterPoint,
                    sprite.Scale, SpriteEffects.None, 0.9f);
            }
        }
        #endregion
    }
}
