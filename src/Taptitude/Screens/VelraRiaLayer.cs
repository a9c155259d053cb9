/*
 * Passes each frame's elapsed time, as float seconds, to a game engine wrapper for its pre-draw
 * and draw passes. PreDraw overrides nothing, so the layer's owner must call it itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using Taptitude.Upgrades;
using SelsaVik;

namespace Taptitude.Screens {
    public class VelraRiaLayer : ScreenLayer
    {
        private GameWrapper gameEngine;

        public VelraRiaLayer(Screen screen, CameraManager cameraManager, GameWrapper gameEngine)
            : base(screen, cameraManager)
        {
            this.gameEngine = gameEngine;
        }

        public void PreDraw(GameEngineTime time)
		{
			this.gameEngine.PreDraw((float)time.ElapsedGameTime.TotalSeconds);
        }

		public override void Draw(GameEngineTime time)
		{
            // A ref argument needs a variable, not a property result, so the matrix is first
            // copied into a local.
            Matrix viewport = this.Screen.ScreenManager.DrawingContext.ViewportMatrix;
			this.gameEngine.Draw((float)time.ElapsedGameTime.TotalSeconds, ref viewport);
			
			base.Draw(time);
		}
    }
}
