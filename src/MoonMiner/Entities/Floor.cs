/*
 * Declares and builds the "Floor" entity, a grid cell drawn as a plain black tile. TileRenderer
 * treats cells of this type as empty, so walls next to a Floor show an edge on that side.
 */
using Microsoft.Xna.Framework;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;

namespace MoonMiner.Entities
{
  class Floor
  {
    public const string ID = "Floor";

    /// <summary>
    /// Define has to run once on a manager before Create can build this type by ID.
    /// </summary>
    public static void Define(ComponentManager manager)
    {
      manager.DefineEntity(ID,
        typeof(GridItem), typeof(ColorTileRenderer));
    }

    public static Entity Create(ComponentManager manager, Vector2 position, Rectangle size)
    {
      Entity entity = manager.CreateEntity(ID);
      entity.GetComponent<Physical>().Position = position;
      entity.GetComponent<BoundingBox>().LocalBounds = size;
      entity.GetComponent<ColorTileRenderer>().Color = Color.Black;
      return entity;
    }

  }
}
