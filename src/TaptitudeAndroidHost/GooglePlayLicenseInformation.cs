/*
 * Builds the license set from a Google Play inventory by checking each known SKU for an owned
 * purchase.
 */
using System.Collections.Generic;
using ApolloLauncher;
using Com.Android.Iabhelper;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// Represents license information given by Google store
    /// </summary>
    public class GooglePlayLicenseInformation : LicenseInformationBase
    {
        /// <summary>
        /// Creates a new <see cref="GooglePlayLicenseInformation"/>
        /// </summary>
        public GooglePlayLicenseInformation(Inventory inventory, List<string> knownSkus)
        {
            // Only SKUs in knownSkus are checked, so purchases of other SKUs in the inventory are
            // left out.
            foreach (string sku in knownSkus)
            {
                // A lookup that throws skips only that SKU, and the loop goes on to the rest.
                try
                {
                    Purchase purchase = inventory.GetPurchase(sku);

                    if (purchase != null)
                    {
                        // Assigning through the indexer means a SKU repeated in knownSkus replaces
                        // its earlier entry instead of throwing.
                        _productLicenses[sku] = new GooglePlayProductLicense(purchase);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
