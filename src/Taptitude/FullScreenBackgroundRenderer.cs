using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;

namespace Taptitude
{
    /// <summary>
    /// Paints the Taptitude background across the whole back buffer instead of a black clear.
    /// With ClipGameArea set (the main menu's game-area-only mode) it paints only the game area
    /// and leaves the rest black.
    /// </summary>
    class FullScreenBackgroundRenderer : FullScreenRenderer
    {
        private Texture2D _texture;

        public FullScreenBackgroundRenderer(SpacialManager spacialManager)
            : base(spacialManager)
        {
        }

        public bool ClipGameArea { get; set; }

        protected override void DrawCore(GameEngineTime time)
        {
            var context = SpacialManager.DrawingContext;
            context.GraphicsDevice.Clear(Color.Black);
            if (_texture == null)
                _texture = SpacialManager.Game.Content.Load<Texture2D>("Images\\MainMenuBackground");

            var pp = context.GraphicsDevice.PresentationParameters;
            Rectangle area = ClipGameArea ? SpacialManager.GameReservedSpace : new Rectangle(0, 0, pp.BackBufferWidth, pp.BackBufferHeight);
            var frame = new Frame(_texture, Vector2.Zero);
            var transform = Matrix.CreateScale((float)area.Width / _texture.Width, (float)area.Height / _texture.Height, 1f) *
                            Matrix.CreateTranslation(area.X, area.Y, 0f);
            context.Draw(ref frame, Color.White, ref transform);
            context.Flush();
        }
    }
}
