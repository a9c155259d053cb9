/*
 * Draws a bordered box from two static textures, which LoadContent must load before Draw is
 * called. Draw fills the inner area with the plain texture in backColor. It then builds the border
 * from a 28-pixel source in nine-slice style: four 10-pixel corners drawn at their own size and
 * four 8-pixel edge strips stretched to fit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.UI
{
    /// <summary>
    /// A menu that can use outlined, black, borders of the game.
    /// </summary>
    public class MenuBox
    {
        // __ Singleton Members ______________________________________
        private static Texture2D boxTexture;
        private static Texture2D bit;

        // __ Constructors ___________________________________________
        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            boxTexture = Content.Load<Texture2D>("Sprites\\MenuBox");
            bit = Content.Load<Texture2D>(@"bit");
            
        }

        // __ Methods ________________________________________________
        public static void Draw(float elapsed, SpriteBatch spriteBatch, Rectangle area, Color color, Color backColor)
        {
            // The fill covers only the part inside the 10-pixel border, so it does not overlap the
            // edge pieces.
            spriteBatch.Draw(bit, new Rectangle(area.X + 10, area.Y + 10, area.Width - 20, area.Height - 20), null, backColor);

            spriteBatch.Draw(boxTexture, new Rectangle(area.X, area.Y, 10, 10), new Rectangle(0, 0, 10, 10), color);
            // For an area 100 wide, the 8-pixel top strip is stretched to 80 pixels between the
            // two corners.
            spriteBatch.Draw(boxTexture, new Rectangle(area.X + 10, area.Y, area.Width - 20, 10), new Rectangle(10, 0, 8, 10), color);
            spriteBatch.Draw(boxTexture, new Rectangle(area.Right - 10, area.Y, 10, 10), new Rectangle(18, 0, 10, 10), color);
            spriteBatch.Draw(boxTexture, new Rectangle(area.X, area.Y + 10, 10, area.Height - 20), new Rectangle(0, 10, 10, 8), color);
            spriteBatch.Draw(boxTexture, new Rectangle(area.Right - 10, area.Y + 10, 10, area.Height - 20), new Rectangle(18, 10, 10, 8), color);
            spriteBatch.Draw(boxTexture, new Rectangle(area.X, area.Bottom - 10, 10, 10), new Rectangle(0, 18, 10, 10), color);
            spriteBatch.Draw(boxTexture, new Rectangle(area.X + 10, area.Bottom - 10, area.Width - 20, 10), new Rectangle(10, 18, 8, 10), color);
            spriteBatch.Draw(boxTexture, new Rectangle(area.Right - 10, area.Bottom - 10, 10, 10), new Rectangle(18, 18, 10, 10), color);

        }
    }
}
