/*
 * Declares and builds the player entity, which combines touchpad input, gravity, breathing,
 * inventory, room bounds and collision. Create makes the player passable on collision layer 2,
 * puts its collider on layer 1 and centres a 16 by 24 box on the position.
 */
using System;

using Microsoft.Xna.Framework;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;

namespace MoonMiner.Entities
{
  class Player
  {
    public const string ID = "Player";

    public static void Define(ComponentManager manager)
    {
      manager.DefineEntity(ID,
        typeof(Collidable),
        typeof(Breathing),
        typeof(InRoom),
        typeof(TouchpadInput),
        typeof(Gravity),
        typeof(RoomBounded),
        typeof(Inventory),
        typeof(BasicCollider),
        typeof(SpacemanRenderer));
    }

    public static Entity Create(ComponentManager manager, Vector2 position)
    {
      Entity entity = manager.CreateEntity(ID);
      entity.GetComponent<Collidable>().Type = Collidable.CollisionType.Passable;
      entity.GetComponent<Collidable>().Layer = 2;
      // Collider layer 1 is the same number that Wall gives its Collidable.
      entity.GetComponent<BasicCollider>().Layer = 1;
      entity.GetComponent<Physical>().Position = position;
      // Spans x from -8 to 8 and y from -12 to 12 around the position.
      entity.GetComponent<BoundingBox>().LocalBounds = new Rectangle(-8, -12, 16, 24);
      return entity;
    }
  }
}
