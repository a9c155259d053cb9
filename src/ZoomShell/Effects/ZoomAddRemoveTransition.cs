/*
 * Transition that draws the first screen unchanged and then the second scaled by
 * EffectiveProgress, so the second grows from nothing to full size as progress rises.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class ZoomAddRemoveTransition : ScreenTransition
    {
        public ZoomAddRemoveTransition(ScreenManager manager) : base(manager)
        {
        
        }

        public override void Draw(Texture2D texture1, Texture2D texture2)
        {
            Frame popUpFrame = new Frame(texture1);
            Frame baseFrame = new Frame(texture2);

            Matrix matrix = Matrix.Identity;

            ScreenManager.DrawingContext.Draw(ref popUpFrame, Color.White, ref matrix);

            // Scale is applied about the texture's origin before the translation by half its size,
            // which uses integer division; an 800 by 600 texture at 0.5 is halved and moved by
            // (400, 300).
            matrix = Matrix.CreateScale(EffectiveProgress) * Matrix.CreateTranslation(new Vector3(texture2.Width / 2, texture2.Height / 2, 0));
            ScreenManager.DrawingContext.Draw(ref baseFrame, Color.White, ref matrix);
        }
    }
}
