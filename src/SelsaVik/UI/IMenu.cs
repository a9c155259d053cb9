/*
 * Declares an internal menu contract that is updated with elapsed time and drawn with an extra
 * percentage argument.
 */
#region

using Microsoft.Xna.Framework.Graphics;

#endregion

namespace SelsaVik.UI
{
    internal interface IMenu
    {
        void Update(float elapsed);
        void Draw(float elapsed, SpriteBatch spriteBatch, float percentage);
    }
}
