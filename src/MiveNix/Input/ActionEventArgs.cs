/*
 * Bundles an InputAction with the gamepad that raised it and the engine time, all read-only after
 * construction.
 */
using System;

namespace MiveNix.Input
{
	public class ActionEventArgs : EventArgs
	{
		public ActionEventArgs (InputAction action, IGamePad gamePad, MiveNix.Core.GameEngineTime time)
		{
			Action = action;
			GamePad = gamePad;
			GameTime = time;
		}

		public MiveNix.Core.GameEngineTime GameTime { get; private set; }
		public InputAction Action { get; private set; }
		public IGamePad GamePad { get; private set; }
	}
}
