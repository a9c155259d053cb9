/*
 * Declares and builds a small white particle that has a lifespan, is kept inside the room and is
 * drawn as its hit box. Create sets no position, so the caller has to place the particle
 * afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;

namespace MoonMiner.Entities
{
  class Particle
  {
    public const string ID = "Particle";

    public static void Define(ComponentManager manager)
    {
      manager.DefineEntity(ID,
        typeof(ParticleLifeSpan),
        typeof(InRoom),
        typeof(RoomBounded),
        typeof(BasicCollider),
        typeof(HitBoxRenderer));
    }

    public static Entity Create(ComponentManager manager)
    {
      Texture2D mytexture = manager.Content.Load<Texture2D>("Images\\MoonMiner\\moontiles");

      Entity entity = manager.CreateEntity(ID);
      entity.GetComponent<BasicCollider>().Layer = 1;
      // An 8 by 8 box centred on the position.
      entity.GetComponent<BoundingBox>().LocalBounds = new Rectangle(-4, -4, 8, 8);
      entity.GetComponent<HitBoxRenderer>().Color = Color.White;
      return entity;
    }

  }
}
