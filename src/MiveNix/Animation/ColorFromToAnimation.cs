/*
 * Animates an XNA Color with Color.Lerp, which blends each channel, so black to white at progress
 * 0.5 gives roughly mid grey.
 */
using Microsoft.Xna.Framework;

namespace MiveNix.Animation
{
    public class ColorFromToAnimation : FromToAnimation<Color>
    {
        #region Constructors

        public ColorFromToAnimation(ClockManager manager) : base(manager)
        {
        }

        #endregion

        #region Methods

        protected override Color Lerp(Color from, Color to, float progress)
        {
            return Color.Lerp(from, to, progress);
        }

        #endregion
    }
}
