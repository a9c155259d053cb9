/*
 * An Elematch button with an icon, a use count and an enabled flag; Execute returns a bool.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude.Source.Screens.Games.Elematch.Buttons
{
    public interface IButton
    {
        bool Execute();
        int Uses { get; }
        bool Enabled { get; }

        Texture2D Icon { get; }
    }
}
