/*
 * Presents several gamepads as one virtual pad. UpdateState folds the current State of every pad
 * in the shared array into a single GamePadState: a button or D-pad direction counts as pressed if
 * any pad presses it, each thumbstick takes the vector with the greatest length, and each trigger
 * takes the highest value. Because it reads the other pads' State, it has to be updated after them
 * in the same frame to see this frame's input. Vibration requests are passed on to every pad in
 * the array.
 */
namespace MiveNix.Input
{
	public class AnyGamePad : BaseGamePad {

		/// <summary>
		/// Holds the caller's array itself rather than a copy, so a pad later stored into one of
		/// its slots is merged from then on; every element must be non-null whenever UpdateState or
		/// SetVibration runs.
		/// </summary>
		private IGamePad[] _gamePads;

		public AnyGamePad(IGamePad[] gamePads) {
			_gamePads = gamePads;
		}

		public override void SetVibration (float low, float high)
		{
			for (int i = 0, count = _gamePads.Length; i < count; i++) {
				_gamePads[i].SetVibration(low, high);
			}
		}
		
		public override void UpdateState (InputManager inputManager, MiveNix.Core.GameEngineTime time)
		{
			// Buttons start with no flags set and each ButtonState starts at 0, which is Released,
			// so a direction stays released unless some pad presses it.
			Microsoft.Xna.Framework.Input.Buttons buttons = 0;

			Microsoft.Xna.Framework.Input.ButtonState up = 0,
			                                   down = 0,
			                                   left = 0,
			                                   right = 0;

			Microsoft.Xna.Framework.Vector2 left_vector = Microsoft.Xna.Framework.Vector2.Zero,
									        right_vector = Microsoft.Xna.Framework.Vector2.Zero;

			float left_trigger = 0f, right_trigger = 0f;

			for (int i = 0, count = _gamePads.Length; i < count; i++) {
				Microsoft.Xna.Framework.Input.GamePadState state = _gamePads[i].State;
				
				Microsoft.Xna.Framework.Input.GamePadButtons bt = state.Buttons;
				if (bt.A == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.A;
				if (bt.B == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.B;
				if (bt.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.Back;
				if (bt.BigButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.BigButton;
				if (bt.LeftShoulder == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.LeftShoulder;
				if (bt.LeftStick == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.LeftStick;
				if (bt.RightShoulder == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.RightShoulder;
				if (bt.RightStick == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.RightStick;
				if (bt.Start == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.Start;
				if (bt.X == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.X;
				if (bt.Y == Microsoft.Xna.Framework.Input.ButtonState.Pressed) buttons |= Microsoft.Xna.Framework.Input.Buttons.Y;

				Microsoft.Xna.Framework.Vector2 test;
				test = state.ThumbSticks.Left;
				// Compares squared lengths with a strict less-than, so on a tie the earlier pad is
				// kept; for example, left sticks (0.3, 0.4) and (0.6, 0) give 0.25 against 0.36,
				// so (0.6, 0) wins.
				if (left_vector.LengthSquared() < test.LengthSquared()) left_vector = test;
				test = state.ThumbSticks.Right;
				if (right_vector.LengthSquared() < test.LengthSquared()) right_vector = test;

				Microsoft.Xna.Framework.Input.GamePadTriggers tr = state.Triggers;
				// Triggers take the maximum over all pads, so 0.2 on one pad and 0.7 on another
				// yield 0.7.
				if (left_trigger < tr.Left) left_trigger = tr.Left;
				if (right_trigger < state.Triggers.Right) right_trigger = state.Triggers.Right;

				Microsoft.Xna.Framework.Input.GamePadDPad dpad = state.DPad;
				if (dpad.Down == Microsoft.Xna.Framework.Input.ButtonState.Pressed) down = Microsoft.Xna.Framework.Input.ButtonState.Pressed;
				if (dpad.Left == Microsoft.Xna.Framework.Input.ButtonState.Pressed) left = Microsoft.Xna.Framework.Input.ButtonState.Pressed;
				if (dpad.Right == Microsoft.Xna.Framework.Input.ButtonState.Pressed) right = Microsoft.Xna.Framework.Input.ButtonState.Pressed;
				if (dpad.Up == Microsoft.Xna.Framework.Input.ButtonState.Pressed) up = Microsoft.Xna.Framework.Input.ButtonState.Pressed;
			}

			State = new Microsoft.Xna.Framework.Input.GamePadState(
				new Microsoft.Xna.Framework.Input.GamePadThumbSticks(left_vector, right_vector),
				new Microsoft.Xna.Framework.Input.GamePadTriggers(left_trigger, right_trigger),
				new Microsoft.Xna.Framework.Input.GamePadButtons(buttons),
				new Microsoft.Xna.Framework.Input.GamePadDPad(up, down, left, right)
				);
		}
	}
}
