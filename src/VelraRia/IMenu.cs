/*
 * Declares the per-frame Update and Draw pair that menus such as GameMenu implement.
 */
using Microsoft.Xna.Framework.Graphics;
using SelsaVik;
using Microsoft.Xna.Framework;

namespace VelraRia
{
    /// <summary>
    /// Interface for menu systems.
    /// </summary>
    public interface IMenu
    {
        void Update(float elapsed);
        void Draw(float elapsed, SpriteBatch spriteBatch, float percentage);
    }
}
