using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using MiveNix.Core;

namespace MiveNix.Input {
	/// <summary>
	/// Represents a gamepad's current state.
	/// </summary>
	public interface IGamePad {
		#region Properties

		/// <summary>
		/// Returns the GamePadState struct for this gamepad.
		/// </summary>
		GamePadState State { get; }

		/// <summary>
		/// Returns the GamePadState from the last frame for this gamepad.
		/// </summary>
		GamePadState OldState { get; }

		/// <summary>
		/// The input mapper that manages this gamepad.
		/// </summary>
		InputMapper Mapper { get; }

		/// <summary>
		/// The gamepad index that this gamepad was connected as.
		/// </summary>
		PlayerIndexEx Index { get; set; }
		/// <summary>
		/// The player slot this gamepad is assigned to, set apart from the connection index.
		/// </summary>
		PlayerSlot Slot { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Sets the vibration of the controller.
		/// </summary>
		/// <param name="low">Low pulse motor speed, between 0.0 and 1.0</param>
		/// <param name="high">High pulse motor speed, between 0.0 and 1.0</param>
		void SetVibration(float low, float high);

		/// <summary>
		/// Updates the Gamepad.
		/// </summary>
		/// <param name="inputManager">The parent container for the gamepad.</param>
		/// <param name="time">The game engine time data.</param>
		void Update(InputManager inputManager, GameEngineTime time);

		/// <summary>
		/// Returns true if the button provided was pressed this frame.
		/// </summary>
		/// <param name="buttons">The flags representing the possible buttons.</param>
		bool GotPressed(Buttons buttons);

		/// <summary>
		/// Returns true if the button provided was released this frame.
		/// </summary>
		/// <param name="buttons">The flags representing the possible buttons.</param>
		bool GotReleased(Buttons buttons);

		/// <summary>
		/// Starts writing this gamepad's input to the stream, which the caller opens and owns.
		/// </summary>
		void StartRecording(Stream writeStream);
		void StopRecording();
		/// <summary>
		/// True between StartRecording and StopRecording.
		/// </summary>
		bool IsRecording { get; }

		/// <summary>
		/// Queues an input action for this gamepad that is meant to be applied one time only.
		/// </summary>
		void AddOneTimeAction(InputAction externalAction);
		#endregion
	}
}
