/*
 * License state for one product: id, consumable flag and active flag.
 */
namespace ApolloLauncher
{
    public class ProductLicenseBase
    {
        public virtual bool IsConsumable { get; set; }

        public virtual bool IsActive { get; set; }

        public virtual string ProductId { get; set; }
    }
}
