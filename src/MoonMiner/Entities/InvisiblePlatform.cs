/*
 * Registers and builds an entity kind that only takes part in collision: Define names its
 * components under ID, and Create makes one, marks it as a platform and places its bounds.
 */
using System;

using Microsoft.Xna.Framework;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;

namespace MoonMiner.Entities
{
  /// <summary>
  /// Invisible platform: collision only, nothing renders it.
  /// </summary>
  class InvisiblePlatform
  {
    public const string ID = "InvisiblePlatform";

    public static void Define(ComponentManager manager)
    {
      manager.DefineEntity(ID,
        typeof(Collidable), typeof(InRoom), typeof(BoundingBox));
    }

    public static Entity Create(ComponentManager manager, Vector2 position, Rectangle size)
    {
      Entity entity = manager.CreateEntity(ID);
      // Platform type on layer 1, the layer walls use.
      entity.GetComponent<Collidable>().Type = Collidable.CollisionType.Platform;
      entity.GetComponent<Collidable>().Layer = 1;
      // Physical is not in the Define list, so Create relies on it arriving with one of the listed
      // components.
      entity.GetComponent<Physical>().Position = position;
      // Bounds are local to the position, as with Ship's centred box.
      entity.GetComponent<BoundingBox>().LocalBounds = size;
      return entity;
    }

  }
}
