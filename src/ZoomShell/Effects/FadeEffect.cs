/*
 * Screen effect that draws a layer's texture with no shader, tinted white and scaled by Alpha.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class FadeEffect : ScreenEffect
    {
        /// <summary>
        /// Alpha is a float ranging from 0.0 to 1.0, representing the opacity.
        /// </summary>
        public float Alpha { get; set; }

        public FadeEffect(ScreenLayer layer)
            : base(layer)
        {

        }

        public override void Draw(Texture2D texture1)
        {
            Frame frame1 = new Frame(texture1);          

            Matrix transform = Matrix.Identity;

            // Color.White times Alpha scales every channel, so Alpha 0.5 draws at half strength;
            // Alpha starts at 0, leaving the layer invisible until it is set.
            ScreenLayer.Screen.ScreenManager.DrawingContext.Draw(ref frame1, Color.White * Alpha, ref transform);
        }
    }
}
