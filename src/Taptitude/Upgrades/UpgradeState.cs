/*
 * Per-upgrade state: purchased, enabled and quantity.
 */
namespace Taptitude.Upgrades
{
    public struct UpgradeState
    {
        public bool IsPurchased;
        public bool IsEnabled;
        public int Quantity;
    }
}
