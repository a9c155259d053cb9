using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SelsaVik.Data;


namespace Taptitude.Screens.Games.NomMan
{
	/// <summary>
	/// Cyan enemy released after 30 counted pellets; its goal depends on the player and the red
	/// enemy.
	/// </summary>
	class ClydeGhostSprite : GhostSprite
	{
		public ClydeGhostSprite(NomManEngine engine, Frame frame, Vector2 position) :
			base(engine, frame, position) { Color = originalColor = Color.Cyan; pelletLimit = 30; }

		protected override Vector2 GetScatterTile() { return new Vector2(0, 33); }

		protected override Vector2 GetChaseTile()
		{
			Vector2 nomManTile = engine.WorldToTile(engine.NomMan.Position);

			//two tiles ahead of the player
			nomManTile += 2 * engine.NomMan.Direction;

			//when the player faces up, also shift two tiles to the left
			if (engine.NomMan.Direction.Y == -1)
				nomManTile -= new Vector2(2, 0);

			//double the vector from the red ghost to that tile
			Vector2 blinkyTile = engine.WorldToTile(engine.Blinky.Position);
			Vector2 offset = nomManTile - blinkyTile;

			// With the red enemy at (8,10) and the point at (12,10), the goal becomes (16,10); it
			// may fall off the board.
			return nomManTile + offset;
		}
	}
}
