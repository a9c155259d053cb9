/*
 * Runs a one-circle drawing level: after the base level loads, it asks for a circle to be scored,
 * shows that score and then ends the level.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
    public class DrawCircleScreen : DrawShapeScreen
    {
        public DrawCircleScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {

        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // The callback passes null as the last ShowResult argument, so nothing is scheduled
            // after the result and the level completes at once.
            ScoreShape(ShapeType.Circle, (score, shape) =>
            {
                ShowResult(score, shape, null);
                OnLevelComplete();
            });
        }
    }
}
