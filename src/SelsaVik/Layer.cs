/*
 * Draws a horizontally tiling parallax background from three textures loaded as basePath_0 to
 * basePath_2, offset by the camera position times ScrollRate and repeated until the viewport width
 * is filled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik
{
	public class Layer
	{
		public Texture2D[] Textures
		{
			get;
			private set;
		}

		public float ScrollRate
		{
			get;
			private set;
		}

		public Layer(ContentManager content, string basePath, float scrollRate)
		{
			Textures = new Texture2D[3];
			for (int i = 0; i < 3; ++i)
			{
				Textures[i] = content.Load<Texture2D>(basePath + "_" + i);
			}

			ScrollRate = scrollRate;
		}

		public void Draw(SpriteBatch spriteBatch, Vector2 cameraPosition, Viewport viewport)
		{
			int textureWidth = Textures[0].Width;
			int textureHeight = Textures[0].Height;

			float x = cameraPosition.X * ScrollRate;
			float y = (cameraPosition.Y-240) * ScrollRate;
			int i = (int)Math.Floor(x / textureWidth);
			// x becomes minus the leftover fraction of a texture width, so the first texture
			// starts at or left of zero; e.g. width 100 and scrolled x 250 give i = 2 and x = -50.
			x = ((x / textureWidth) - i) * -textureWidth;

			spriteBatch.Draw(Textures[i % Textures.Length], new Vector2(x, viewport.Height - textureHeight - y), Color.White);
			for (x += textureWidth; x < viewport.Width; x += textureWidth)
			{
				++i;
				spriteBatch.Draw(Textures[i % Textures.Length], new Vector2(x, viewport.Height - textureHeight - y), Color.White);
			}
		}
	}
}
