using MiveNix.Screens;
using System.Collections.Generic;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// What a Velranex Bounce screen exposes to platforms and spawners.
    /// </summary>
    public interface IVelranexScreen
    {
        void OnHitKillerPlatform();
        ScreenManager ScreenManager { get; }
        /// <summary>
        /// Upgrades the player has turned on, keyed by ID.
        /// </summary>
        Dictionary<string, Upgrade> EnabledUpgrades { get; }
    }
}
