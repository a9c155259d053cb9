/*
 * Declares and builds a gem. The gem falls under gravity, walks horizontally, collides, stays on
 * screen and carries Treasure data. Create makes it impassable on collision layer 4 with a
 * collider on layer 5, and centres its box on the given position.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;
using MiveNix.Graphics;

namespace MoonMiner.Entities
{
  class Gem
  {
    public const string ID = "Gem";

    public static void Define(ComponentManager manager)
    {
      manager.DefineEntity(ID,
        typeof(Collidable),
        typeof(InRoom),
        typeof(Gravity),
        typeof(ScreenBounded),
        typeof(Treasure),
        typeof(HorizontalWalking),
        typeof(BasicCollider),
        typeof(GemRenderer));
    }

    public static Entity Create(ComponentManager manager, Vector2 position)
    {
      Entity entity = manager.CreateEntity(ID);
      entity.GetComponent<Collidable>().Type = Collidable.CollisionType.Impassable;
      entity.GetComponent<Collidable>().Layer = 4;
      entity.GetComponent<BasicCollider>().Layer = 5;
      entity.GetComponent<Physical>().Position = position;
      // A box of (-8, -8, 16, 16) centres the 16-pixel square on the position.
      entity.GetComponent<BoundingBox>().LocalBounds = new Rectangle(-8, -8, 16, 16);
      return entity;
    }
  }
}
