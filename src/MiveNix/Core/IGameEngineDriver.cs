/*
 * Declares the engine driver contract, which here exposes only a request to exit the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Storage;

namespace MiveNix.Core {
	public interface IGameEngineDriver {
		#region Methods

		void ExitGame();

		#endregion
	}
}
