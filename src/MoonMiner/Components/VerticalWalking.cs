/*
 * Drives an entity's vertical velocity on each "update" message. It accelerates by Movement, damps
 * by DragFactor and clamps to plus or minus MaxMoveSpeed, in that order. Another component sets
 * Movement.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using XnaEngine.Components;

namespace MoonMiner.Components
{
  class VerticalWalking : DependantComponent, IUpdateable
  {
    public float MoveAcceleration = 15000.0f;
    public float MaxMoveSpeed = 1750.0f;
    public float DragFactor = 0.58f;

    public float Movement { get; set; }

    protected override Type[] Dependencies
    {
      get
      {
        return new Type[] { typeof(Mobile) };
      }
    }

    public void Update(float elapsedTime)
    {
      Mobile mobile = Entity.GetComponent<Mobile>();

      // With Movement 1 and a 0.016 s step, 240 is added. A velocity of 0 becomes 240, and after
      // drag 139.2. Drag is applied once per update regardless of step length.
      mobile.Velocity.Y += Movement * MoveAcceleration * elapsedTime;
      mobile.Velocity.Y = mobile.Velocity.Y * DragFactor;

      mobile.Velocity.Y = MathHelper.Clamp(mobile.Velocity.Y,
          -MaxMoveSpeed, MaxMoveSpeed);

    }

    public override void Register(Entity entity)
    {
      base.Register(entity);
      entity.RegisterListener("update", this);
    }

    public override void Unregister(Entity entity)
    {
      entity.UnregisterListener("update", this);
      base.Unregister(entity);
    }

    public override void Receive(string message, object data)
    {
      if (message.Equals("update"))
      {
        // The data must be a boxed float; anything else makes the nullable null, and .Value then
        // throws InvalidOperationException.
        Update((data as float?).Value);
      }
    }
  }
}
