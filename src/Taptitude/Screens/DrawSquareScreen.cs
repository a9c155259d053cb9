/*
 * Runs a one-square drawing level: once the base level loads, it scores a single drawn square,
 * shows that result and then signals completion.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
    public class DrawSquareScreen : DrawShapeScreen
    {
        public DrawSquareScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {

        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // With a null follow-up action, OnLevelComplete runs straight after the result is
            // shown.
            ScoreShape(ShapeType.Square, (score, shape) =>
            {
                ShowResult(score, shape, null);
                OnLevelComplete();
            });
        }
    }
}
