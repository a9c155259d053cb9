/*
 * Builds the store listing from a Google Play inventory, adding one product entry for each known
 * SKU that has details.
 */
using System.Collections.Generic;
using ApolloLauncher;
using Com.Android.Iabhelper;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// Represents listing information for Google store
    /// </summary>
    public class GooglePlayListingInformation : ListingInformationBase
    {
        private readonly Inventory _inventory;

        /// <summary>
        /// Creates a new <see cref="GooglePlayListingInformation"/>
        /// </summary>
        public GooglePlayListingInformation(Inventory inventory, List<string> knownSkus)
        {
            _inventory = inventory;

            foreach (string sku in knownSkus)
            {
                // An exception while reading one SKU is swallowed, and the loop moves on to the
                // next SKU.
                try
                {
                    SkuDetails details = _inventory.GetSkuDetails(sku);

                    // SKUs without details are skipped, so the listing can hold fewer products
                    // than knownSkus.
                    if (details != null)
                    {
                        // Assigning through the indexer means a SKU repeated in knownSkus replaces
                        // its earlier entry instead of throwing.
                        _productListings[sku] = new GooglePlayProductListing(details);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
