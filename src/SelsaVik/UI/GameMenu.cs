/*
 * Implements IMenu for the dungeon game's interface. Both Update and Draw have empty bodies, so
 * code holding it as an IMenu can call them each frame with no effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VelraRia;
using SelsaVik;
using Microsoft.Xna.Framework.Input.Touch;
using SelsaVik.Particles;

namespace SelsaVik.UI
{
    /// <summary>
    /// Default dungeon game's user interface.
    /// </summary>
    public class GameMenu : IMenu
    {
        // __ IMenu Implementation ___________________________________
        public void Update(float elapsed)
        {
        }
        public void Draw(float elapsed, SpriteBatch spriteBatch, float percentage)
        {
        }
    }
}
