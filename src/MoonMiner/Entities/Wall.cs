/*
 * Declares and builds a wall tile. A wall is diggable, impassable on collision layer 1, sits in
 * the grid, is lit, has a material and is drawn by TileRenderer. The caller supplies its position
 * and bounds.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XnaEngine.Components;

using MoonMiner.Components;
using BoundingBox = MoonMiner.Components.BoundingBox;

namespace MoonMiner.Entities
{
  class Wall
  {
    public const string ID = "Wall";

    public static void Define(ComponentManager manager)
    {
      // TileRenderer depends on GridItem, Material and BoundingBox, and all three are listed here.
      manager.DefineEntity(ID,
        typeof(Digable), typeof(Collidable), typeof(GridItem), typeof(Lightable), typeof(InRoom), typeof(Material), typeof(BoundingBox), typeof(TileRenderer));
    }

    public static Entity Create(ComponentManager manager, Vector2 position, Rectangle size)
    {
      Entity entity = manager.CreateEntity(ID);
      entity.GetComponent<Collidable>().Type = Collidable.CollisionType.Impassable;
      entity.GetComponent<Collidable>().Layer = 1;
      entity.GetComponent<Physical>().Position = position;
      entity.GetComponent<BoundingBox>().LocalBounds = size;
      return entity;
    }

  }
}
