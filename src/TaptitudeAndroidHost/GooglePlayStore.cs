using System;
using System.Linq;
using Android.Content;
using ApolloLauncher;
using Com.Android.Iabhelper;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// Represents a Google Store for in-app purchases
    /// </summary>
    public class GooglePlayStore : StoreBase
    {
        /// <summary>
        /// One listener serves this store for its whole lifetime. It owns the helper and all
        /// pending operations.
        /// </summary>
        private readonly GooglePlayIabListener _listener;

        /// <summary>
        /// Creates a new <see cref="GooglePlayStore"/>
        /// </summary>
        public GooglePlayStore()
        {
            _listener = new GooglePlayIabListener(this);
        }

        /// <summary>
        /// Gets/sets the AppId for this application
        /// </summary>
        public override Guid AppId
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Called when game closes to cleanup store connections
        /// </summary>
        public void OnDestroy()
        {
            // After this, the listener's helper is gone and later queries and purchases complete
            // with Error.
            _listener.OnDestroy();
        }

        /// <summary>
        /// Called when we get the result of some activity (proably for the game's context)
        /// so we can notify store to finish the purchase.
        /// </summary>
        public void HandleActivityResult(int requestCode, int resultCode, Intent data)
        {
            // Must be called from the activity's result handler, or a purchase started with code
            // 7777 never completes.
            _listener.HandleActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Called to start connection process with store
        /// </summary>
        /// <returns>Whether setup succeeded</returns>
        public override IAsyncOperationBase<bool> InitializeSetup()
        {
            return _listener.StartSetup();
        }

        /// <summary>
        /// Called to load initial inventory
        /// </summary>
        /// <returns>Downloaded inventory</returns>
        public override IAsyncOperationBase<ListingInformationBase> LoadListingInformationAsync()
        {
            return _listener.QueryInventory();
        }

        /// <summary>
        /// Step added by google, which downloads metadata to the listing information object
        /// </summary>
        /// <param name="listing">Listing to initialize listing metadata with</param>
        /// <param name="service">Function to service json call</param>
        /// <param name="result">Callback</param>
        public override void InitializeListingMetadata(ListingInformationBase listing, Action<Action<JArray>> service, Action<ListingInformationBase> result)
        {
            try
            {
                // service passes back an array of objects with Id, Name, Description, Tag and
                // IsConsumable. Entries whose Id has no listing are skipped.
                service(jAry =>
                            {
                                try
                                {
                                    foreach (var product in jAry)
                                    {
                                        string sku = (string)product["Id"];
                                        if (listing.ProductListings.ContainsKey(sku))
                                        {
                                            var productListing = listing.ProductListings[sku];
                                            productListing.Name = (string)product["Name"];
                                            productListing.Description = (string)product["Description"];
                                            productListing.Tag = (string)product["Tag"];
                                            // A missing IsConsumable throws on the bool cast. Like
                                            // any exception in the loop, it makes the whole batch
                                            // report null.
                                            productListing.ProductType = (bool)product["IsConsumable"] ? ApolloProductType.Consumable : ApolloProductType.Durable;
                                        }
                                    }
                                    result(listing);
                                }
                                catch
                                {
                                    result(null);
                                }
                            });
            }
            catch
            {
                // Reached when service itself throws before calling back.
                result(null);
            }
        }

        /// <summary>
        /// This is the method which should be implemented by subclasses of the Store.
        /// </summary>
        /// <param name="productId">Product to launch purchase workflow for</param>
        /// <param name="includeReceipt">Receipt is encoded to base 64 for Windows (not implemented for Android)</param>
        /// <returns>Receipt as base 64 string</returns>
        protected override IAsyncOperationBase<string> RequestProductPurchaseAsyncCore(string productId, bool includeReceipt)
        {
            // includeReceipt is ignored. The operation completes with the fixed string "receipt"
            // on success.
            return _listener.LaunchPurchaseFlow(productId);
        }

        /// <summary>
        /// NOTE: To be called by the game developer once the receipt is validated.  Removes the entitlement if consumable
        /// </summary>
        /// <param name="product">Product license to mark as fulfilled</param>
        public override void ReportProductFulfillment(ProductLicenseBase product)
        {
            // Only licenses built by this store are accepted. Any other type makes b null and the
            // next line throw.
            var b = product as GooglePlayProductLicense;

            // Remove purchase record from store, this would be delayed normally but let's get it done with.
            _listener.ConsumePurchase(b.Purchase);
        }

        /// <summary>
        /// Loads existing license (purchases) information from store
        /// </summary>
        /// <returns>Active license for this user</returns>
        public override IAsyncOperationBase<LicenseInformationBase> GetLicenseInformation()
        {
            return _listener.GetPurchases();
        }
    }
}
