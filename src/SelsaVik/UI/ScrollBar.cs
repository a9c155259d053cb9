/*
 * Draws a progress bar: a background fill, a foreground fill whose width follows a fraction, and a
 * frame with 6-pixel corners and edges cut from the ProgressBar texture. LoadContent must run
 * before Draw, since both textures are static fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SelsaVik.UI
{
	class ScrollBar
	{
		static Texture2D progressTexture;
		static Texture2D bit;

		public static void LoadContent(ContentManager Content)
		{
			progressTexture = Content.Load<Texture2D>("Sprites\\ProgressBar");
			bit = Content.Load<Texture2D>("bit");
		}

		public static void Draw(GameTime gameTime, SpriteBatch spriteBatch, Rectangle area, float percentage, float truePercentage, Color color, Color backColor, Color trueColor)
		{
			// The fills sit 6 pixels inside each side, under the frame drawn next.
			spriteBatch.Draw(bit, new Rectangle(area.X+6, area.Y+6, area.Width - 12, area.Height - 12), null, backColor);
			// The width is the inner width times percentage, with no clamp; for a 112-wide area
			// and 0.25 the fill is 100 * 0.25 = 25 pixels.
			spriteBatch.Draw(bit, new Rectangle(area.X+6, area.Y+6, (int)((area.Width-12) * percentage), area.Height - 12), null, color);
			spriteBatch.Draw(progressTexture, new Rectangle(area.X, area.Y, 6, 6), new Rectangle(0, 8, 6, 6), Color.White); // Top Left
			// The top edge stretches a 20-pixel wide strip from the texture to fill the space
			// between the corners.
			spriteBatch.Draw(progressTexture, new Rectangle(area.X+6, area.Y, area.Width - 12, 6), new Rectangle(6, 8, 20, 6), Color.White);
			spriteBatch.Draw(progressTexture, new Rectangle(area.Right-6, area.Y, 6, 6), new Rectangle(26, 8, 6, 6), Color.White);
			// Side edges stretch a 4-pixel tall slice over the full inner height.
			spriteBatch.Draw(progressTexture, new Rectangle(area.X, area.Y+6, 6, area.Height - 12), new Rectangle(0, 14, 6, 4), Color.White);
			spriteBatch.Draw(progressTexture, new Rectangle(area.Right-6, area.Y+6, 6, area.Height - 12), new Rectangle(26, 14, 6, 4), Color.White);
			// Bottom row uses the texture strip starting at y 18, mirroring the top row at y 8.
			spriteBatch.Draw(progressTexture, new Rectangle(area.X, area.Bottom-6, 6, 6), new Rectangle(0, 18, 6, 6), Color.White);
			spriteBatch.Draw(progressTexture, new Rectangle(area.X+6, area.Bottom-6, area.Width - 12, 6), new Rectangle(6, 18, 20, 6), Color.White);
			spriteBatch.Draw(progressTexture, new Rectangle(area.Right-6, area.Bottom-6, 6, 6), new Rectangle(26, 18, 6, 6), Color.White);

		}
	}
}
