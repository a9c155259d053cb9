/*
 * Names five kinds of exit request, with MainMenu as the default value zero.
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Screens {
	public enum ExitRequestType {
		MainMenu,
		Title,
		Dashboard,
		Remove,
		Screen
	}
}
