using ApolloLauncher;
using Com.Android.Iabhelper;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// Represents a license for Google Store
    /// </summary>
    public class GooglePlayProductLicense : ProductLicenseBase
    {
        /// <summary>
        /// Creates a new <see cref="GooglePlayProductLicense"/>
        /// </summary>
        public GooglePlayProductLicense(Purchase purchase)
        {
            // Purchase must be non-null, because every getter dereferences it.
            Purchase = purchase;
        }

        /// <summary>
        /// Purchase for this android store
        /// </summary>
        public Purchase Purchase { get; private set; }

        /// <summary>
        /// Gets/sets whether or not this is a consumable product.
        /// </summary>
        /// <remarks>
        /// Google hardcodes which products are consumable.
        /// </remarks>
        public override bool IsConsumable
        {
            // Every SKU except taptitude_gold counts as consumable. Adding a durable SKU means
            // changing this test.
            get { return Purchase.Sku != "taptitude_gold"; }
            // Writes are ignored, so the value always comes from the SKU.
            set { /* This value is read-only */ }
        }

        /// <summary>
        /// Gets/sets whether or not this license is active
        /// </summary>
        /// <remarks>
        /// Read-only, because it is marked as inactive once it queries the purchases.  No other state exists in Google
        /// </remarks>
        public override bool IsActive
        {
            // Only a PurchaseState of 0 counts as active.
            get { return Purchase.PurchaseState == 0; }
            set { /* This value is read-only */ }
        }

        /// <summary>
        /// Gets/sets the product id for this license
        /// </summary>
        public override string ProductId
        {
            get { return Purchase.Sku; }
            set { /* This is read-only */ }
        }
    }
}
