/*
 * Draws the particle shooter's loading overlay: a caption naming the current loading task and a
 * progress bar. The bar's color slides from red through yellow to green as the content's
 * completion fraction rises. Each Draw reads the fraction from the shared content object, draws
 * with it, then stores it, so the next frame's bar gets both the new and the previous value. Once
 * the fraction passes 1, nothing is drawn, not even the base layer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using Taptitude.Source.Screens.Games.ParticleShooter;
using MiveNix.Screens;
using XNAEngine.PixelArt;

namespace Taptitude.Screens
{
    public class LoadingLayer : ScreenLayer
    {
        #region Fields
        private ParticleShooterScreen screen;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        #endregion

        #region Properties
        ParticleShooterContent content;
        /// <summary>
        /// Fraction drawn on the previous frame, handed to the progress bar next to the new one;
        /// starts at zero, so the first frame compares against an empty bar.
        /// </summary>
        private float currPerc = 0f;
        #endregion

        #region Constructors
        public LoadingLayer(ParticleShooterScreen screen, CameraManager cameraManager, SpriteBatch spriteBatch, SpriteFont font, ParticleShooterContent content)
            : base(screen, cameraManager)
        {
            this.screen = screen;
            this.spriteBatch = spriteBatch;
            this.font = font;
            this.content = content;
        }
        #endregion

        public override void Draw(GameEngineTime time)
        {
            float perc = content.PercentComplete;
            
            // Only values above 1 skip drawing; exactly 1 still draws a full bar.
            if (perc > 1f)
            {
                return;
            }

            float r, g = 0f, b = 0f;
            float netPercent = 0f;
            // Red falls and green rises across two halves, and blue stays 0. Example: at 0.25, r =
            // 1 and g = 0.5 (orange); at 0.75, netPercent = 0.5, so r = 0.5 and g = 1.
            if (perc > 0.5f)
            {
                netPercent = (perc - 0.5f) / 0.5f;
                r = 1f - netPercent;
                g = 1f;
            }
            else
            {
                r = 1f;
                g = perc * 2f;
            }

            Color color = new Color(r, g, b, 1f);
            // Multiplying a Color by 0.75 scales every channel, alpha included, giving a dimmer,
            // more transparent shade for the bar's outer parts.
            Color secondColor = color * 0.75f;

            base.Screen.ScreenManager.DrawingContext.SetClip();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, base.Screen.ScreenManager.DrawingContext.GraphicsDevice.RasterizerState, null, base.Screen.ScreenManager.DrawingContext.ViewportMatrix);
            Vector2 measure = font.MeasureString(content.Task);
            // Subtracting half the measured width and the full height centers the caption on x =
            // 240 with its bottom edge at y = 700.
            spriteBatch.DrawString(font, content.Task, new Vector2(240f, 700f) - new Vector2(measure.X / 2f, measure.Y), Color.White);
            ProgressBar.DrawProgress(time.ElapsedGameTime, spriteBatch, new Vector2(-4, 764), 484, 0, secondColor, color, secondColor, perc, currPerc);
            spriteBatch.End();

            // Stored only after drawing, so ProgressBar sees this frame's old value as currPerc.
            currPerc = perc;

            base.Draw(time);
        }
    }
}
