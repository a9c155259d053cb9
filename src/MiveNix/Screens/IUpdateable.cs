/*
 * Declares one Update method that takes the XNA framework's GameTime directly.
 */
namespace MiveNix.Screens
{
    public interface IUpdateable
    {
        void Update(Microsoft.Xna.Framework.GameTime gameTime);
    }
}
