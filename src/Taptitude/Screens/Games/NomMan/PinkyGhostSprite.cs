/*
 * Gives the pink ghost its own targets: a fixed scatter tile with a negative Y, and a chase tile
 * four tiles ahead of Nom-Man.
 */
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Animation;
using MiveNix.Util;
using MiveNix.Graphics;

namespace Taptitude.Screens.Games.NomMan
{
    class PinkyGhostSprite : GhostSprite
    {
        public PinkyGhostSprite(NomManEngine engine, Frame frame, Vector2 position)
            : base(engine, frame, position)
        {
            Color = originalColor = Color.Pink;
        }

        protected override Vector2 GetScatterTile()
        {
            return new Vector2(2, -4);
        }

        protected override Vector2 GetChaseTile()
        {
            Vector2 target = engine.WorldToTile(engine.NomMan.Position);
            target += 4 * engine.NomMan.Direction;
            // When Nom-Man faces up, the target also shifts four tiles left. Nom-Man at tile (10,
            // 15) heading (0, -1) gives (10, 11), then (6, 11).
            if (engine.NomMan.Direction.Y == -1)
            {
                target -= new Vector2(4, 0);
            }
            return target;
        }
    }
}
