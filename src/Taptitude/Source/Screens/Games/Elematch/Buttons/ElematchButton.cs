/*
 * Base class for Elematch power-up buttons that each spend one unit of a named consumable upgrade.
 * Enabled and Uses read that upgrade's quantity for the "elematch" state from the inventory
 * service on every call. Execute spends a unit and pops the screen, and subclasses apply their
 * effect only when it returns true.
 */
using Microsoft.Xna.Framework.Graphics;

using MiveNix.Util;

using Taptitude.Upgrades;
using Taptitude.Screens;

namespace Taptitude.Source.Screens.Games.Elematch.Buttons
{
    public abstract class ElematchButton : IButton
    {
        private ElematchScreen screen;
        public ElematchScreen Screen
        {
            get { return screen; }
        }

        /// <summary>
        /// Name of the upgrade in the inventory, fixed by each subclass's constructor.
        /// </summary>
        private string consumableName;
        
        public ElematchButton(ElematchScreen screen, string consumableName)
        {
            this.screen = screen;
            this.consumableName = consumableName;
        }

        public virtual bool Enabled
        {
            get
            {
                UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(screen.TaptitudeGame);
                Upgrade upgrade = inventory.GetUpgrade(consumableName);

                // True only when at least one unit remains, so a quantity of zero disables the
                // button.
                return upgrade.GetUpgradeState("elematch").Quantity > 0;
            }
        }
        public virtual int Uses
        {
            get
            {
                UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(screen.TaptitudeGame);
                Upgrade upgrade = inventory.GetUpgrade(consumableName);

                return upgrade.GetUpgradeState("elematch").Quantity;
            }
        }
        public virtual bool Execute()
        {
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(screen.TaptitudeGame);
            Upgrade upgrade = inventory.GetUpgrade(consumableName);

            // Enabled is virtual, so subclass conditions apply here too, and because of && nothing
            // is consumed when it is false. TryConsume can still fail, and then the screen is not
            // popped.
            if (Enabled && upgrade.TryConsume("elematch", 1))
            {
                Screen.Pop();

                return true;
            }
            return false;
        }

        public abstract Texture2D Icon
        {
            get;
        }
    }
}
