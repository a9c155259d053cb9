/*
 * Turns a joystick vector into commands for the entity's walking, jumping, flying and digging
 * components, depending on Controls. Digging mode passes the whole vector to digging and clears
 * every other input. Flying mode clears digging and reads each axis against a 0.5 threshold.
 * Messages never drive this component, so its inputs change only when HandleInput is called.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using XnaEngine.Components;

namespace MoonMiner.Components
{
  class TouchpadInput : DependantComponent
  {
    public enum ControlMode { Digging, Flying, Count }

    /// <summary>
    /// New entities start in flying mode.
    /// </summary>
    public ControlMode Controls = ControlMode.Flying;

    protected override Type[] Dependencies
    {
      get
      {
        return new Type[] { 
          typeof(HorizontalWalking),
          typeof(Jumping),
          typeof(Flying),
          typeof(Digging),
        };
      }
    }

    public void HandleInput(
      float elapsedTime,
      Vector2 joystick)
    {
      HorizontalWalking walk = Entity.GetComponent<HorizontalWalking>();
      Jumping jump = Entity.GetComponent<Jumping>();
      Flying fly = Entity.GetComponent<Flying>();
      Digging dig = Entity.GetComponent<Digging>();

      switch (Controls)
      {
        case ControlMode.Digging:
          dig.DigVector = joystick;
          walk.Movement = 0;
          walk.WillingToDrop = false;
          jump.JumpButtonPressed = false;
          fly.FlyButtonPressed = false;
          break;

        case ControlMode.Flying:
          dig.DigVector = Vector2.Zero;
          // X below -0.5 walks left and X above 0.5 walks right. Anything in between stops, so X =
          // 0.3 gives 0.
          walk.Movement = (joystick.X < -0.5f) ? -1 : ((joystick.X > 0.5f) ? 1 : 0);
          walk.WillingToDrop = joystick.Y > 0.5;
          // Y below -0.5 presses jump. Fly is pressed only while jump reports it is not jumping,
          // so the two never hold together.
          if (joystick.Y < -0.5f)
          {
            jump.JumpButtonPressed = true;
            if (fly != null)
            {
              if (!jump.IsJumping)
                fly.FlyButtonPressed = true;
              else
                fly.FlyButtonPressed = false;
            }
          }
          else
          {
            jump.JumpButtonPressed = false;
            fly.FlyButtonPressed = false;

          }
          break;
      }

    }

  }
}
