/*
 * The goldenrod ghost scatters toward tile (28, 33) and chases the player's tile unless it is
 * nearby.
 */
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SelsaVik.Data;


namespace Taptitude.Screens.Games.NomMan
{
	class InkyGhostSprite : GhostSprite
	{
		public InkyGhostSprite(NomManEngine engine, Frame frame, Vector2 position) :
			base(engine, frame, position) { Color = originalColor = Color.Goldenrod; pelletLimit = 60; }

		protected override Vector2 GetScatterTile() { return new Vector2(28, 33); }

		protected override Vector2 GetChaseTile()
		{
			Vector2 tile = engine.WorldToTile(Position);
			Vector2 nomManTile = engine.WorldToTile(engine.NomMan.Position);

			//when close to the player, head for the scatter tile instead
			float dist = (tile - nomManTile).LengthSquared();
			// The distance is squared, so 64 means closer than 8 tiles: 5 across and 6 down gives
			// 61, choosing the scatter tile.
			if (dist < 64)
				return GetScatterTile();
			else
				return nomManTile;
		}
	}
}
