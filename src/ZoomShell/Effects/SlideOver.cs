/*
 * Defines the slide directions and a cover transition in which the first screen stays put while
 * the second slides over it from one edge. Unlike Slide, it ignores TransitionOut and always moves
 * texture2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public enum SlideDirection
    {
        Left,
        Right,
        Up,
        Down
    }

    public class SlideOver : ScreenTransition
    {       
		public SlideDirection SlideDirection {get;set;}

        public SlideOver(ScreenManager manager)
            : base(manager)
        {

        }

        /// <summary>
        /// Returns texture2's offset for a given remaining amount; Left places it to the right by
        /// texture1's width, Right to the left by texture2's width, and any other value at the
        /// origin.
        /// </summary>
        protected Vector2 GetTexturePosition(Texture2D texture1, Texture2D texture2, float progress)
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
            Frame frame1 = new Frame(texture1);
            Frame frame2 = new Frame(texture2);
            
            // Feeding 1 minus EffectiveProgress moves texture2 from a full screen away at progress
            // 0 to exactly over texture1 at 1; at 0.5 with Left and an 800 width it sits at x =
            // 400.
            Vector2 pos = GetTexturePosition(texture1, texture2, 1f - EffectiveProgress);

            Matrix transform = Matrix.Identity;
            Matrix transform2 = Matrix.CreateTranslation(pos.X, pos.Y, 0);

            ScreenManager.DrawingContext.Draw(ref frame1, Color.White, ref transform);
            ScreenManager.DrawingContext.Draw(ref frame2, Color.White, ref transform2);
        }
    }
}
