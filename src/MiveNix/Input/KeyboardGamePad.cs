/*
 * Turns the keyboard snapshot held by InputManager into a gamepad state on each update, so code
 * written for gamepads can be driven from keys. UpdateState passes the manager to a private
 * builder, which starts every button, stick, trigger and DPad value at zero, sets them from the
 * keys held, and replaces State with one new GamePadState. InputManager.Update reads KeyboardState
 * before it updates any pad, so a pad updated from that loop sees the current frame's keys.
 * Nothing carries over between calls except State.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiveNix.Core;

#endregion

namespace MiveNix.Input {
    /// <summary>
    /// Maps keyboard keys onto a virtual gamepad; it reads no device, so its Index does not affect
    /// its input.
    /// </summary>
    public class KeyboardGamePad : BaseGamePad {
        #region Constructors

        public KeyboardGamePad() {}

        #endregion

        #region Methods

        /// <summary>
        /// Vibration requests are accepted and ignored, since this pad drives no hardware.
        /// </summary>
        public override void SetVibration(float low, float high) {}

        /// <summary>
        /// The time argument is not used, because the mapping depends only on which keys are held
        /// now.
        /// </summary>
        public override void UpdateState(InputManager inputManager, GameEngineTime time) {
            UpdateGamepadState(inputManager);
        }

        private void UpdateGamepadState(InputManager inputManager) {
            // Every value starts cleared on each call, so a released key simply drops out with no
            // memory of the previous frame; a cast zero means no button flags and
            // ButtonState.Released.
            Buttons buttons = 0;

            ButtonState up = 0,
                        down = 0,
                        left = 0,
                        right = 0;

            Vector2 leftVector = Vector2.Zero,
                    rightVector = Vector2.Zero;

            float leftTrigger = 0f, rightTrigger = 0f;


            // The keyboard state is read once, so every test below sees the same snapshot.
            KeyboardState keyboard = inputManager.KeyboardState;

            // Several keys can feed one button; they are ORed, so holding both acts as one press.
            if (keyboard.IsKeyDown(Keys.A) || keyboard.IsKeyDown(Keys.Space)) {
                buttons |= Buttons.A;
            }
            if (keyboard.IsKeyDown(Keys.B) || keyboard.IsKeyDown(Keys.LeftShift) ||
                keyboard.IsKeyDown(Keys.RightShift)) {
                buttons |= Buttons.B;
            }
            if (keyboard.IsKeyDown(Keys.Escape)) {
                buttons |= Buttons.Back;
            }
            if (keyboard.IsKeyDown(Keys.OemBackslash)) {
                buttons |= Buttons.BigButton;
            }
            if (keyboard.IsKeyDown(Keys.C)) {
                buttons |= Buttons.LeftShoulder;
            }
            if (keyboard.IsKeyDown(Keys.V)) {
                buttons |= Buttons.LeftStick;
            }
            if (keyboard.IsKeyDown(Keys.OemComma)) {
                buttons |= Buttons.RightShoulder;
            }
            if (keyboard.IsKeyDown(Keys.OemPeriod)) {
                buttons |= Buttons.RightStick;
            }
            if (keyboard.IsKeyDown(Keys.Enter)) {
                buttons |= Buttons.Start;
            }
            if (keyboard.IsKeyDown(Keys.X)) {
                buttons |= Buttons.X;
            }
            if (keyboard.IsKeyDown(Keys.Y)) {
                buttons |= Buttons.Y;
            }

            // Opposite keys cancel: F with H gives zero on X. Diagonals are not normalized, so F
            // with T gives (-1, 1), length about 1.41.
            if (keyboard.IsKeyDown(Keys.F)) {
                leftVector += new Vector2(-1f, 0f);
            }
            if (keyboard.IsKeyDown(Keys.H)) {
                leftVector += new Vector2(1f, 0f);
            }
            if (keyboard.IsKeyDown(Keys.T)) {
                leftVector += new Vector2(0f, 1f);
            }
            if (keyboard.IsKeyDown(Keys.G)) {
                leftVector += new Vector2(0f, -1f);
            }
            if (keyboard.IsKeyDown(Keys.J)) {
                rightVector += new Vector2(-1f, 0f);
            }
            if (keyboard.IsKeyDown(Keys.I)) {
                rightVector += new Vector2(0f, 1f);
            }
            if (keyboard.IsKeyDown(Keys.L)) {
                rightVector += new Vector2(1f, 0f);
            }
            if (keyboard.IsKeyDown(Keys.K)) {
                rightVector += new Vector2(0f, -1f);
            }

            // Triggers are digital here, either 0 or 1.
            if (keyboard.IsKeyDown(Keys.N)) {
                // Holding both trigger keys sets each trigger to 1 independently.
                leftTrigger = 1;
            }
            if (keyboard.IsKeyDown(Keys.M)) {
                rightTrigger = 1;
            }

            // Arrow keys set both the DPad state and the DPad button flags, so either one can be
            // tested.
            if (keyboard.IsKeyDown(Keys.Down)) {
                down = ButtonState.Pressed;
                buttons |= Buttons.DPadDown;
            }
            if (keyboard.IsKeyDown(Keys.Left)) {
                left = ButtonState.Pressed;
                buttons |= Buttons.DPadLeft;
            }
            if (keyboard.IsKeyDown(Keys.Right)) {
                right = ButtonState.Pressed;
                buttons |= Buttons.DPadRight;
            }
            if (keyboard.IsKeyDown(Keys.Up)) {
                up = ButtonState.Pressed;
                buttons |= Buttons.DPadUp;
            }

            // For example, holding Space and Down gives buttons A and DPadDown, the DPad's down
            // set to Pressed, and both sticks and triggers at zero.
            State = new GamePadState(
                new GamePadThumbSticks(leftVector, rightVector),
                new GamePadTriggers(leftTrigger, rightTrigger),
                new GamePadButtons(buttons),
                new GamePadDPad(up, down, left, right)
                );
        }
    }

    #endregion
}
