/*
 * The red ghost chases the player's current tile, scatters toward fixed tile (26, -4), and adds
 * its own speed boost on top of the base ghost speed as pellets run low.
 */
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SelsaVik.Data;


namespace Taptitude.Screens.Games.NomMan
{
	class BlinkyGhostSprite : GhostSprite
	{
		public BlinkyGhostSprite(NomManEngine engine, Frame frame, Vector2 position) :
			base(engine, frame, position) { Color = originalColor = Color.Red; }

		protected override Vector2 GetScatterTile() { return new Vector2(26, -4); }

		protected override Vector2 GetChaseTile()
		{
			return engine.WorldToTile(engine.NomMan.Position);
		}

		protected override void UpdateSpeed()
		{
			base.UpdateSpeed();

			// When the count is at or below both thresholds, only the 1.1 boost applies because it
			// is checked first.
			if (engine.NumberPelletsRemaining <= engine.ElroyThreshhold2)
				Speed *= 1.1f;
			else if (engine.NumberPelletsRemaining <= engine.ElroyThreshhold1)
				Speed *= 1.05f;
		}
	}
}
