/*
 * Runs a one-heart drawing level: after the base level loads, it scores a single drawn heart,
 * shows the result with no follow-up action and then ends the level.
 */
using MiveNix.Screens;
using Taptitude.Descriptors;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    public class DrawHeartScreen : DrawShapeScreen
    {
        public DrawHeartScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {

        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            ScoreShape(ShapeType.Heart, (score, shape) =>
            {
                // Null means no follow-up action is scheduled after the result is shown.
                ShowResult(score, shape, null);
                OnLevelComplete();
            });
        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }
    }
}
