/*
 * Draws a scrolling, endlessly tiled starfield as two parallax planes, a foreground and a
 * background. Update fades each plane in over five seconds once its star texture is present. It
 * also moves the foreground offset by Velocity and the background offset by half of that on each
 * call, wrapping each offset to within one texture size. Draw then paints, from back to front, a
 * tinted space texture and a white star texture for each plane, adding up to three shifted copies
 * so the wrapped texture never leaves an empty strip. Draw only reads the offsets and alpha
 * values, so it shows whatever the last Update left.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Entities;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;

using Taptitude.Source.Screens.Games.ParticleShooter;


namespace Taptitude.Screens
{
    public class StarfieldLayer : ScreenLayer
    {
        #region Constants

        private const int width = 120;

        private const int height = 200;

        #endregion

        #region Members

        private ParticleShooterScreen screen;

        private Vector2 foregroundPosition;

        private Vector2 backgroundPosition;

        private SpriteBatch spriteBatch;


        /// <summary>
        /// Seconds counted since each plane's star texture was first seen, capped at 5.
        /// </summary>
        double fgTime, bgTime;
        /// <summary>
        /// Opacity for each plane, equal to its time divided by 5, so it runs from 0 to 1. Both
        /// start at 0, so nothing is visible until Update has run.
        /// </summary>
        float fgAlpha, bgAlpha;
        /// <summary>
        /// Tints picked at random in the constructor; they are public, so the owning screen can
        /// replace them at any time.
        /// </summary>
        public Color ForegroundColor, BackgroundColor;

        #endregion

        #region Properties

        /// <summary>
        /// Pixels added to the foreground offset on each Update call. The step is not scaled by
        /// elapsed time, so scroll speed follows the update rate; the default (0, 2) moves 2 pixels
        /// along +Y per call.
        /// </summary>
        public Vector2 Velocity = new Vector2(0, 2);

        #endregion

        /// <summary>
        /// Multiplier on Velocity for the background plane. At 0.5 the background moves half as far
        /// as the foreground, which gives the parallax depth; with the default Velocity that is 1
        /// pixel per update.
        /// </summary>
        private float backgroundSpeedOffset = 0.5f;

        ParticleShooterContent content;

        public StarfieldLayer(ParticleShooterScreen screen, CameraManager cameraManager,
            SpriteBatch spriteBatch, ParticleShooterContent content)
            : base(screen, cameraManager)
        {
            this.screen = screen;
            this.content = content;

            this.spriteBatch = spriteBatch;


            // Random.Next(192) returns 0 to 191 for each channel, so neither tint reaches full
            // brightness; the Color(r, g, b) constructor leaves alpha opaque.
            ForegroundColor = new Color(screen.Random.Next(192),
                    screen.Random.Next(192), screen.Random.Next(192));
            BackgroundColor = new Color(screen.Random.Next(192),
                    screen.Random.Next(192), screen.Random.Next(192));
        }

        public override void Update(GameEngineTime time)
        {
            base.Update(time);

            // The fade clock runs only while the star texture is loaded and the plane is not yet
            // opaque. If content arrives late, the fade starts then rather than at construction;
            // for example, 2.5 seconds after loading, fgAlpha is 0.5.
            if (content.StarsForeground != null && fgAlpha < 1)
            {
                fgTime += time.ElapsedGameTime.TotalSeconds;

                // Clamping makes the alpha land exactly on 1. The fgAlpha < 1 test then stops the
                // clock, so fgTime never grows past 5.
                if (fgTime >= 5)
                    fgTime = 5;

                fgAlpha = (float)fgTime / 5;
            }
            if (content.StarsBackground != null && bgAlpha < 1)
            {
                bgTime += time.ElapsedGameTime.TotalSeconds;

                if (bgTime >= 5)
                    bgTime = 5;

                bgAlpha = (float)bgTime / 5;
            }
            

            // The offset moves only while the star texture exists, because the wrap bounds below
            // come from that texture's size.
            if (content.StarsForeground != null)
            {
                foregroundPosition += Velocity;

                // Wrapping subtracts or adds one texture size so the offset stays in the range
                // (-size, size]. For example, with Height 512 and a step of 2, Y climbs to 512 and
                // then 514 becomes 2. Only one size is removed per call, so a single step larger
                // than the texture would leave the offset out of range for a frame.
                if (foregroundPosition.X > content.StarsForeground.Width)
                    foregroundPosition.X -= content.StarsForeground.Width;
                else if (foregroundPosition.X <= -content.StarsForeground.Width)
                    foregroundPosition.X += content.StarsForeground.Width;

                if (foregroundPosition.Y > content.StarsForeground.Height)
                    foregroundPosition.Y -= content.StarsForeground.Height;
                else if (foregroundPosition.Y <= -content.StarsForeground.Height)
                    foregroundPosition.Y += content.StarsForeground.Height;
            }

            if (content.StarsBackground != null)
            {
                // The background uses the scaled velocity and wraps against the background star
                // texture's size, independently of the foreground.
                backgroundPosition += Velocity * backgroundSpeedOffset;

                if (backgroundPosition.X > content.StarsBackground.Width)
                    backgroundPosition.X -= content.StarsBackground.Width;
                else if (backgroundPosition.X <= -content.StarsBackground.Width)
                    backgroundPosition.X += content.StarsBackground.Width;

                if (backgroundPosition.Y > content.StarsBackground.Height)
                    backgroundPosition.Y -= content.StarsBackground.Height;
                else if (backgroundPosition.Y <= -content.StarsBackground.Height)
                    backgroundPosition.Y += content.StarsBackground.Height;
            }
        }

        public override void Draw(GameEngineTime time)
        {
            Screen.ScreenManager.DrawingContext.SetClip();

            // Deferred sorting keeps calls in submission order, so each Draw below paints over the
            // earlier ones. AlphaBlend, together with colours multiplied by the plane alpha,
            // produces the fade. The null sampler, depth-stencil and effect arguments select the
            // defaults, and ViewportMatrix transforms every position drawn in this batch.
            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.AlphaBlend,
                null,
                null,
                Screen.ScreenManager.DrawingContext.GraphicsDevice.RasterizerState,
                null,
                Screen.ScreenManager.DrawingContext.ViewportMatrix);

            // The space background is tiled at the background offset and faded with bgAlpha, so it
            // follows the background plane's motion and fade. The first draw places the texture at
            // the offset itself; the copies below fill the gap the offset opens.
            if (content.SpaceBackground != null)
            {
                spriteBatch.Draw(content.SpaceBackground, backgroundPosition, BackgroundColor * bgAlpha);

                // A horizontal copy goes on the side opposite the shift. With X = 30, the main
                // image starts at 30, and a copy at 30 - Width covers the strip from 0 to 30. When
                // X is exactly 0, no copy is needed.
                if (backgroundPosition.X > 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(-content.SpaceBackground.Width, 0), BackgroundColor * bgAlpha);
                else if (backgroundPosition.X < 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(content.SpaceBackground.Width, 0), BackgroundColor * bgAlpha);

                // The vertical copy follows the same rule on the Y axis.
                if (backgroundPosition.Y > 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(0, -content.SpaceBackground.Height), BackgroundColor * bgAlpha);
                else if (backgroundPosition.Y < 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(0, content.SpaceBackground.Height), BackgroundColor * bgAlpha);

                // The corner copy is needed only when both axes are shifted; otherwise the
                // horizontal and vertical copies already cover the view. At most one branch
                // matches, so a texture is drawn at most four times.
                if (backgroundPosition.X > 0 && backgroundPosition.Y > 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(-content.SpaceBackground.Width, -content.SpaceBackground.Height),
                        BackgroundColor * bgAlpha);
                else if (backgroundPosition.X > 0 && backgroundPosition.Y < 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(-content.SpaceBackground.Width, content.SpaceBackground.Height),
                        BackgroundColor * bgAlpha);
                else if (backgroundPosition.X < 0 && backgroundPosition.Y > 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(content.SpaceBackground.Width, -content.SpaceBackground.Height),
                        BackgroundColor * bgAlpha);
                else if (backgroundPosition.X < 0 && backgroundPosition.Y < 0)
                    spriteBatch.Draw(content.SpaceBackground, backgroundPosition +
                        new Vector2(content.SpaceBackground.Width, content.SpaceBackground.Height),
                        BackgroundColor * bgAlpha);
            }

			// Star background, drawn over the space background with an untinted white colour
			// scaled by bgAlpha, so only its fade changes its appearance.
			if(content.StarsBackground != null) {

                spriteBatch.Draw(content.StarsBackground, backgroundPosition, Color.White * bgAlpha);

                if (backgroundPosition.X > 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(-content.StarsBackground.Width, 0), Color.White * bgAlpha);
                else if (backgroundPosition.X < 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(content.StarsBackground.Width, 0), Color.White * bgAlpha);

                if (backgroundPosition.Y > 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(0, -content.StarsBackground.Height), Color.White * bgAlpha);
                else if (backgroundPosition.Y < 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(0, content.StarsBackground.Height), Color.White * bgAlpha);

                if (backgroundPosition.X > 0 && backgroundPosition.Y > 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(-content.StarsBackground.Width, -content.StarsBackground.Height), Color.White * bgAlpha);
                else if (backgroundPosition.X > 0 && backgroundPosition.Y < 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(-content.StarsBackground.Width, content.StarsBackground.Height), Color.White * bgAlpha);
                else if (backgroundPosition.X < 0 && backgroundPosition.Y > 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(content.StarsBackground.Width, -content.StarsBackground.Height), Color.White * bgAlpha);
                else if (backgroundPosition.X < 0 && backgroundPosition.Y < 0)
                    spriteBatch.Draw(content.StarsBackground, backgroundPosition +
                        new Vector2(content.StarsBackground.Width, content.StarsBackground.Height), Color.White * bgAlpha);
            }

            // The foreground planes come after both background planes, so they appear on top. They
            // use foregroundPosition, which moves twice as fast as the background.
            if (content.SpaceForeground != null)
            {
                spriteBatch.Draw(content.SpaceForeground, foregroundPosition, ForegroundColor * bgAlpha);

                if (foregroundPosition.X > 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(-content.SpaceForeground.Width, 0), ForegroundColor * bgAlpha);
                else if (foregroundPosition.X < 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(content.SpaceForeground.Width, 0), ForegroundColor * bgAlpha);

                if (foregroundPosition.Y > 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(0, -content.SpaceForeground.Height), ForegroundColor * bgAlpha);
                else if (foregroundPosition.Y < 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(0, content.SpaceForeground.Height), ForegroundColor * bgAlpha);

                if (foregroundPosition.X > 0 && foregroundPosition.Y > 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(-content.SpaceForeground.Width, -content.SpaceForeground.Height),
                        ForegroundColor * bgAlpha);
                else if (foregroundPosition.X > 0 && foregroundPosition.Y < 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(-content.SpaceForeground.Width, content.SpaceForeground.Height),
                        ForegroundColor * bgAlpha);
                else if (foregroundPosition.X < 0 && foregroundPosition.Y > 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(content.SpaceForeground.Width, -content.SpaceForeground.Height),
                        ForegroundColor * bgAlpha);
                else if (foregroundPosition.X < 0 && foregroundPosition.Y < 0)
                    spriteBatch.Draw(content.SpaceForeground, foregroundPosition +
                        new Vector2(content.SpaceForeground.Width, content.SpaceForeground.Height),
                        ForegroundColor * bgAlpha);
            }

            // The foreground stars are drawn last, untinted, and faded by fgAlpha on their own
            // clock.
            if (content.StarsForeground != null)
            {
                spriteBatch.Draw(content.StarsForeground, foregroundPosition, Color.White * fgAlpha);

                if (foregroundPosition.X > 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(-content.StarsForeground.Width, 0), Color.White * fgAlpha);
                else if (foregroundPosition.X < 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(content.StarsForeground.Width, 0), Color.White * fgAlpha);

                if (foregroundPosition.Y > 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(0, -content.StarsForeground.Height), Color.White * fgAlpha);
                else if (foregroundPosition.Y < 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(0, content.StarsForeground.Height), Color.White * fgAlpha);

                if (foregroundPosition.X > 0 && foregroundPosition.Y > 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(-content.StarsForeground.Width, -content.StarsForeground.Height), Color.White * fgAlpha);
                else if (foregroundPosition.X > 0 && foregroundPosition.Y < 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(-content.StarsForeground.Width, content.StarsForeground.Height), Color.White * fgAlpha);
                else if (foregroundPosition.X < 0 && foregroundPosition.Y > 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(content.StarsForeground.Width, -content.StarsForeground.Height), Color.White * fgAlpha);
                else if (foregroundPosition.X < 0 && foregroundPosition.Y < 0)
                    spriteBatch.Draw(content.StarsForeground, foregroundPosition +
                        new Vector2(content.StarsForeground.Width, content.StarsForeground.Height), Color.White * fgAlpha);
            }

            // End flushes every queued sprite in the order submitted. base.Draw runs afterwards,
            // so whatever the base layer draws is outside this batch and lands on top of the
            // starfield.
            spriteBatch.End();

            base.Draw(time);
        }
    }
}
