/*
 * Push transition in which both screens move together: the first slides out in SlideDirection
 * while the second follows from the opposite edge. Draw computes both offsets from
 * EffectiveProgress and draws each screen with its own translation matrix, swapping the inputs
 * first when TransitionOut is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace ZoomShell.Effects
{
    public class Slide : ScreenTransition
    {       
		public SlideDirection SlideDirection {get;set;}

        public Slide(ScreenManager manager)
            : base(manager)
        {

        }

        /// <summary>
        /// Offsets scale the screen size by progress; with the default Left direction, an 800-wide
        /// texture at progress 0.25 sits at x = -200. A direction outside the four cases leaves it
        /// at the origin.
        /// </summary>
        protected Vector2 GetTexture1Position(Texture2D texture1, Texture2D texture2, float progress)
        {
            switch(SlideDirection)
            {
                case SlideDirection.Left:
                   return new Vector2(-texture1.Width * (progress), 0);

                case SlideDirection.Right:
                   return new Vector2(texture2.Width * (progress), 0);

                case SlideDirection.Up:
                   return new Vector2(0, -texture1.Height * (progress));

                case SlideDirection.Down:
                   return new Vector2(0, texture2.Height * (progress));
            }

            return Vector2.Zero;
        }

        protected Vector2 GetTexture2Position(Texture2D texture1, Texture2D texture2, float progress)
        {
            switch(SlideDirection)
            {
                case SlideDirection.Left:
                   return new Vector2(texture1.Width * (progress), 0);

                case SlideDirection.Right:
                   return new Vector2(-texture2.Width * (progress), 0);

                case SlideDirection.Up:
                   return new Vector2(0, texture1.Height * (progress));

                case SlideDirection.Down:
                   return new Vector2(0, -texture2.Height * (progress));
            }

            return Vector2.Zero;
        }

        public override void Draw(Texture2D texture1, Texture2D texture2)
        {            
            if(TransitionOut)
                MathUtil.Swap(ref texture1, ref texture2);

            Frame frame1 = new Frame(texture1);
            Frame frame2 = new Frame(texture2);
            
            Vector2 pos = GetTexture1Position(texture1, texture2, EffectiveProgress);
            // Passing 1 minus progress keeps the screens edge to edge when both share a size: in
            // the Left case at 0.25, texture2 lands at 800 × 0.75 = 600, exactly where texture1's
            // right edge is at -200 + 800.
            Vector2 pos2 = GetTexture2Position(texture1, texture2, 1.0f - EffectiveProgress);
            
            Matrix transform = Matrix.CreateTranslation(pos.X, pos.Y, 0);
            Matrix transform2 = Matrix.CreateTranslation(pos2.X, pos2.Y, 0);

            ScreenManager.DrawingContext.Draw(ref frame1, Color.White, ref transform);
            ScreenManager.DrawingContext.Draw(ref frame2, Color.White, ref transform2);
        }
    }
}
