using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using XnaEngine.Components;
using MoonMiner.Components;

namespace Taptitude.Screens
{
    /// <summary>
    /// Shows a MoonMiner room entity in the sprite tree: the room's LightRenderer draws its tiles,
    /// items, gems and player under this sprite's transform.
    /// </summary>
    class TilesSprite : Sprite
    {
        private readonly Entity _room;

        public TilesSprite(Entity room)
        {
            _room = room;
        }

        protected override void DrawCore(DrawingContext context, ref Matrix global)
        {
            _room.GetComponent<LightRenderer>().Draw(context, ref global);
        }
    }
}
