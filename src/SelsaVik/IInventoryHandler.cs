/*
 * Declares item lookups: consumables or upgrades by coin value, and upgrades by name.
 */
using SelsaVik.Objects;

namespace SelsaVik
{
    public interface IInventoryHandler
    {
        SelsaVik.Objects.Item GetConsumable(int coinValue);
        SelsaVik.Objects.Item GetUpgrade(int coinValue);
        SelsaVik.Objects.Item GetUpgrade(string name);
    }
}
