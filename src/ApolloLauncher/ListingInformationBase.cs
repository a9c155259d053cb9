/*
 * Holds product listings keyed by product id and adds a zero-priced starter pack entry whenever
 * the listings are read.
 */
using System.Collections.Generic;

namespace ApolloLauncher
{
    public abstract class ListingInformationBase
    {
        protected Dictionary<string, ProductListingBase> _productListings = new Dictionary<string, ProductListingBase>();

        /// <summary>
        /// Gets all the product listings.
        /// </summary>
        public virtual Dictionary<string, ProductListingBase> ProductListings
        {
            get
            {
                // The check stops repeat reads from calling Add with an existing key, which would
                // throw; an entry already under that key is kept.
                if (!_productListings.ContainsKey(StoreBase.StarterPack))
                {
                    _productListings.Add(StoreBase.StarterPack, new ProductListingBase()
                    {
                        ProductId = StoreBase.StarterPack,
                        FormattedPrice = "0.00",
                        Name = "Starter Pack",
                        ProductType = ApolloProductType.Durable,
                    });
                }

                return _productListings;
            }
        }
    }
}
