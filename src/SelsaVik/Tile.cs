using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik.Objects;

namespace SelsaVik
{
    /// <summary>
    /// One 32 px square of a level's grid: its kind, what stands on it, how well it is lit this
    /// frame, and whether the hero has seen it or knows it from a map. Being a PhysicalObject it
    /// has the level, grid position, centre position and tint of any object; the tint lasts one
    /// draw.
    /// </summary>
    public class Tile : PhysicalObject
    {
        public const int Width = 32;
        public const int Height = 32;

        private Texture2D texture;
        private Rectangle source;

        public TileType Type { get; set; }

        /// <summary>
        /// The object standing on this tile, or null.
        /// </summary>
        public PhysicalObject Object { get; set; }

        /// <summary>
        /// Light from 0 (dark) to 1, rebuilt by the level every frame from all viewers.
        /// </summary>
        public float Visibility { get; set; }

        /// <summary>
        /// The part of Visibility that comes from the hero's own light.
        /// </summary>
        public float PlayerVisibility { get; set; }

        /// <summary>
        /// Set once the tile has been in some viewer's field of view.
        /// </summary>
        public bool Seen { get; set; }

        /// <summary>
        /// Set when the floor's map is found, so the tile shows on the map unseen.
        /// </summary>
        public bool Known { get; set; }

        public Tile(TileType type)
        {
            Type = type;
        }

        /// <summary>
        /// Sets the picture, a source rectangle of the texture. A null texture draws nothing.
        /// </summary>
        public void UpdateTexture(Texture2D texture, Rectangle source)
        {
            this.texture = texture;
            this.source = source;
        }

        /// <summary>
        /// Drawn on its grid square, shaded by Visibility; a picture taller than the tile stands on
        /// the tile's bottom edge. Unlit tiles are not drawn.
        /// </summary>
        public override void Draw(float gameTime, SpriteBatch spriteBatch)
        {
            if (texture != null && Visibility > 0)
            {
                Vector2 topLeft = new Vector2(TileX * Width, TileY * Height + Height - source.Height);
                spriteBatch.Draw(texture, topLeft, source, Color * Visibility, 0f, Vector2.Zero, 1f, SpriteEffects.None, SpritePlayer.Layer);
            }
            Color = Color.White;
        }
    }
}
