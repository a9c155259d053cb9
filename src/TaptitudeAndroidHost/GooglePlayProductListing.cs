using System;
using ApolloLauncher;
using Com.Android.Iabhelper;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// This represents an item in the storefront.
    /// </summary>
    public class GooglePlayProductListing : ProductListingBase
    {
        private readonly SkuDetails _details;

        /// <summary>
        /// Creates a new <see cref="GooglePlayProductListing"/>
        /// </summary>
        public GooglePlayProductListing(SkuDetails details)
        {
            // Details must be non-null, because every getter dereferences them.
            _details = details;
        }

        /// <summary>
        /// The display text (including pricing information) to present to your customer for this product.
        /// </summary>
        /// <remarks>This is usually the suggested retail price.</remarks>
        public override string FormattedPrice
        {
            // The store's price string is returned exactly as received.
            get { return _details.Price; }
            // Writes are ignored; values come only from SkuDetails.
            set { /* This property is read-only */ }
        }

        /// <summary>
        /// The unique identifier ("SKU") that identifies this product.
        /// </summary>
        public override string ProductId
        {
            get { return _details.Sku; }
            set { /* This property is read-only */ }
        }

        /// <summary>
        /// The URI for the image representing the product.
        /// </summary>
        public override Uri ImageUri
        {
            // Always null, so callers must cope with a missing image.
            get { return null; } // Not needed
            set { /* This property is read-only */ }
        }
    }
}
