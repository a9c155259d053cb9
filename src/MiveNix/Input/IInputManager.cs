using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiveNix.Core;
using MiveNix.Input.Accelerometer;
using Microsoft.Xna.Framework.Input.Touch;

namespace MiveNix.Input {
	/// <summary>
	/// None is zero, so a default or unassigned value means no controller; One to Four follow.
	/// </summary>
	public enum PlayerIndexEx {
		None,
		One,
		Two,
		Three,
		Four
	}

	/// <summary>
	/// None is zero, so a default value means no slot; First to Forth follow.
	/// </summary>
	public enum PlayerSlot {
		None,
		First,
		Second,
		Third,
		Forth
	}

	/// <summary>
	/// Interface that provides access to the input system.
	/// </summary>
	public interface IInputManager {
		#region Properties

		/// <summary>
		/// The accelerometer device for this platform.
		/// </summary>
		IAccelerometerDevice Accelerometer { get; }
		
		/// <summary>
		/// Returns the touch collection for the current frame.
		/// </summary>
		TouchCollection TouchState { get; }

		/// <summary>
		/// Returns the MouseState structure for the current frame.
		/// </summary>
		MouseState MouseState { get; }

		/// <summary>
		/// Returns the KeyboardState structure for the current frame.
		/// </summary>
		KeyboardState KeyboardState { get; }

		/// <summary>
		/// Returns a list of gestures for the current frame, or null is thr target device does not support them.
		/// </summary>
		IList<GestureSample> Gestures { get; }

		/// <summary>
		/// Returns the singleton gamepad collection.
		/// </summary>
		GamePadsCollection GamePads { get; }

		/// <summary>
		/// Which gamepad index plays as each player; None leaves that player unassigned.
		/// </summary>
		PlayerIndexEx FirstPlayer { get; set; }
		PlayerIndexEx SecondPlayer { get; set; }
		PlayerIndexEx ThirdPlayer { get; set; }
		PlayerIndexEx ForthPlayer { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Passes a one-time action to the gamepad at the given index.
		/// </summary>
		void AddOneTimeAction(PlayerIndexEx index, InputAction oneTimeAction);
		#endregion
	}

}
