/*
 * Cross-fade transition that draws the first screen opaque and then the second on top with its
 * tint scaled by EffectiveProgress.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;
using ZoomShell;

namespace ZoomShell.Effects
{
    public class Fade : ScreenTransition
    {
        public Fade(ScreenManager manager)
            : base(manager)
        {

        }

        public override void Draw(Texture2D texture1, Texture2D texture2)
        {
            Frame frame1 = new Frame(texture1);
            Frame frame2 = new Frame(texture2);

            Matrix transform = Matrix.Identity;

            ScreenManager.DrawingContext.Draw(ref frame1, Color.White, ref transform);
            // Multiplying White by EffectiveProgress scales all four channels, so at 0.25 the
            // second screen shows at a quarter strength; TransitionOut is not consulted here.
            ScreenManager.DrawingContext.Draw(ref frame2, Color.White * EffectiveProgress, ref transform);
        }
    }
}
