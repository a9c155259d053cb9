/*
 * A consumable resource count, stored as a long and keyed by upgrade ID.
 */
namespace Taptitude.Upgrades
{
    public struct ConsumableResource
    {
        public string UpgradeID;
        public long Count;
    }
}
