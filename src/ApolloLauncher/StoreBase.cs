using System;
using System.Threading;

namespace ApolloLauncher
{
    public abstract class StoreBase
    {
        public const string StarterPack = "starter_pack";

        /// <summary>
        /// Implementations supply setup, listings and licenses; purchases of the starter pack never
        /// reach the store.
        /// </summary>
        public abstract IAsyncOperationBase<bool> InitializeSetup();
        public abstract IAsyncOperationBase<ListingInformationBase> LoadListingInformationAsync();
        public abstract IAsyncOperationBase<LicenseInformationBase> GetLicenseInformation();

        /// <summary>
        /// Starts the purchase of a product.
        /// </summary>
        /// <remarks>
        /// It is important for implementing stores to be aware that the starter pack is not sold in itself.
        /// Implementations of the protected implementing method RequestProductPurchaseAsyncCore(string productId, bool includeReceipt) are only required
        /// to implement the purchasing logic of the actual product that was passed in. Inquiries regarding the starter pack will not be passed on to these implementations.
        /// </remarks>
        /// <param name="productId">The product id of the product to purchase.</param>
        /// <param name="includeReceipt">Whether or not to include the receipt for obtaining this purchase information later.</param>
        /// <returns>An asynchronous operation that yields the result of the product purchase.</returns>
        public IAsyncOperationBase<string> RequestProductPurchaseAsync(string productId, bool includeReceipt)
        {
            // Ordinal, case-sensitive match: only the exact id "starter_pack" is granted locally,
            // with a placeholder receipt string and no store call.
            if (String.Equals(productId, StarterPack))
            {
                // The operation completes before it is returned, so a Completed handler set later
                // runs at once with Completed status.
                var completion = new ManagedAsyncOperation<string>(SynchronizationContext);
                completion.SetResult("receipt", ApolloAsyncStatus.Completed);
                return completion;
            }
            else
            {
                return RequestProductPurchaseAsyncCore(productId, includeReceipt);
            }
        }

        /// <summary>
        /// With no store to restore from, the callback runs synchronously on the calling thread.
        /// </summary>
        public virtual void RestorePurchases(Action callback)
        {
            callback();
        }

        public abstract void InitializeListingMetadata(ListingInformationBase listing, Action<Action<Newtonsoft.Json.Linq.JArray>> service, Action<ListingInformationBase> result);
        public abstract void ReportProductFulfillment(ProductLicenseBase product);
        public abstract Guid AppId { get; }

        /// <summary>
        /// Set by the loader and handed to locally completed operations; it may be null.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected abstract IAsyncOperationBase<string> RequestProductPurchaseAsyncCore(string productId, bool includeReceipt);
    }
}
