/*
 * Contract for components that load their content from a ContentManager for a MoonMiner game
 * screen.
 */
using Microsoft.Xna.Framework.Content;
using Taptitude.Screens;

namespace MoonMiner.Components
{
    interface IContentLoader
    {
        void LoadContent(MoonMinerGameScreen screen, ContentManager content);
    }
}
