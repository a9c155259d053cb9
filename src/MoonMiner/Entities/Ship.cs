/*
 * Declares and builds a ship entity that draws a whole texture centred on a position. Create sizes
 * the bounding box from the texture and gives the renderer a white, untinted frame that covers the
 * full image.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;
using MiveNix.Graphics;

namespace MoonMiner.Entities
{
  class Ship
  {
    public const string ID = "Ship";

    public static void Define(ComponentManager manager)
    {
      manager.DefineEntity(ID,
        typeof(InRoom),
        typeof(BoundingBox),
        typeof(TextureRenderer));
    }

    public static Entity Create(ComponentManager manager, Vector2 position, Texture2D texture)
    {
      Entity entity = manager.CreateEntity(ID);
      entity.GetComponent<Physical>().Position = position;
      // A 64 by 32 texture gives (-32, -16, 64, 32). Integer halving rounds odd sizes down.
      entity.GetComponent<BoundingBox>().LocalBounds = new Rectangle(-(texture.Width/2), -(texture.Height/2), texture.Width, texture.Height);
      entity.GetComponent<TextureRenderer>().Frame = new Frame(texture, new Rectangle(0, 0, texture.Width, texture.Height), Vector2.Zero);
      entity.GetComponent<TextureRenderer>().Color = Color.White;
      return entity;
    }
  }
}
