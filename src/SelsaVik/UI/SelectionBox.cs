/*
 * Draws a frame around a rectangle from the ItemBox texture in nine-slice style: fixed 8-pixel
 * corners and edges stretched between them, all tinted by one colour. LoadContent must run first
 * to fill the static textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SelsaVik.UI
{
	class SelectionBox
	{
		static Texture2D boxTexture;
		static Texture2D bit;

		public static void LoadContent(ContentManager Content)
		{
			boxTexture = Content.Load<Texture2D>("Sprites\\ItemBox");
			bit = Content.Load<Texture2D>("bit");
		}

		public static void Draw(GameTime gameTime, SpriteBatch spriteBatch, Rectangle area, Color color)
		{
			// Each destination corner is 8 by 8 and copies a matching 8 by 8 source corner, so
			// corners never stretch.
			spriteBatch.Draw(boxTexture, new Rectangle(area.X, area.Y, 8, 8), new Rectangle(0, 0, 8, 8), color);
			// Edges stretch a single 8 by 8 source tile over the width or height minus both
			// corners.
			spriteBatch.Draw(boxTexture, new Rectangle(area.X+8, area.Y, area.Width - 16, 8), new Rectangle(8, 0, 8, 8), color);
			spriteBatch.Draw(boxTexture, new Rectangle(area.Right-8, area.Y, 8, 8), new Rectangle(36, 0, 8, 8), color);
			spriteBatch.Draw(boxTexture, new Rectangle(area.X, area.Y+8, 8, area.Height - 16), new Rectangle(0, 8, 8, 8), color);
			spriteBatch.Draw(boxTexture, new Rectangle(area.Right-8, area.Y+8, 8, area.Height - 16), new Rectangle(36, 8, 8, 8), color);
			spriteBatch.Draw(boxTexture, new Rectangle(area.X, area.Bottom-8, 8, 8), new Rectangle(0, 36, 8, 8), color);
			spriteBatch.Draw(boxTexture, new Rectangle(area.X+8, area.Bottom-8, area.Width - 16, 8), new Rectangle(8, 36, 8, 8), color);
			spriteBatch.Draw(boxTexture, new Rectangle(area.Right-8, area.Bottom-8, 8, 8), new Rectangle(36, 36, 8, 8), color);
		}
	}
}
