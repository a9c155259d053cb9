/*
 * Declares and builds the room entity, which holds the tile grid, a spatial tree, the generator,
 * the camera, the particles and the lighting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;

namespace MoonMiner.Entities
{
  class Room
  {
    public const string ID = "Room";

    public static void Define(ComponentManager manager)
    {
      manager.DefineEntity(ID,
        typeof(BoundingBox),
        typeof(ItemGrid),
        typeof(ItemTree),
        typeof(RoomGenerator),
        typeof(Camera),
        typeof(ParticleManager),
        typeof(LightRenderer));
    }

    public static Entity Create(ComponentManager manager)
    {
      Entity entity = manager.CreateEntity(ID);
      // 9600 divided by the 32-pixel tile size gives 300 cells per side, the count behind
      // TileRenderer's last-row index 299.
      entity.GetComponent<BoundingBox>().LocalBounds = new Rectangle(0, 0, 9600, 9600);
      return entity;
    }

  }
}
