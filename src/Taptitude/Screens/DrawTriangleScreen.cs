/*
 * Scores one traced triangle against the ideal outline, then shows the result and completes the
 * level.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
    public class DrawTriangleScreen : DrawShapeScreen
    {
        public DrawTriangleScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {

        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // The level ends after this single triangle is scored, and its score and reference
            // outline go to the result display.
            ScoreShape(ShapeType.Triangle, (score, shape) =>
            {
                ShowResult(score, shape, null);
                OnLevelComplete();
            });
        }
    }
}
