using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using ApolloLauncher;
using Com.Android.Iabhelper;
using Microsoft.Xna.Framework;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// Implements the logic linking all Google async methods with Apollo's async methods, as well as creating the helper and its
    /// settings.
    /// </summary>
    public class GooglePlayIabListener : Java.Lang.Object, IabHelper.IOnIabSetupFinishedListener, IabHelper.IQueryInventoryFinishedListener, IabHelper.IOnIabPurchaseFinishedListener, IabHelper.IOnConsumeFinishedListener
    {
        /// <summary>
        /// The purchase flow uses this request code. Activity results must reach
        /// HandleActivityResult for the helper to finish a purchase.
        /// </summary>
        public const int LaunchPurchaseFlowRequestCode = 7777;

        private IabHelper _helper;
        private readonly GooglePlayStore _store;

        /// <summary>
        /// Each kind of request has at most one pending operation. Starting another completes the
        /// old one as Canceled, so its waiters finish.
        /// </summary>
        private ManagedAsyncOperation<bool> _startSetupAsync;
        private ManagedAsyncOperation<ListingInformationBase> _getInventoryAsync;
        private ManagedAsyncOperation<string> _launchPurchaseFlowAsync;
        private ManagedAsyncOperation<LicenseInformationBase> _getPurchasesAsync;

        /// <summary>
        /// Only these SKUs are queried and turned into listings and licenses.
        /// GooglePlayProductLicense treats taptitude_gold as the one non-consumable.
        /// </summary>
        private readonly List<string> _knownSKUs = new List<string> { "credits_100", "credits_600", "credits_1800", "taptitude_gold" };
        /// <summary>
        /// Set after the first successful setup. Later StartSetup calls then complete immediately
        /// with true.
        /// </summary>
        private bool _fDidSetup;

        /// <summary>
        /// Creates a new <see cref="GooglePlayIabListener"/>
        /// </summary>
        public GooglePlayIabListener(GooglePlayStore store)
        {
            _store = store;

            // Create the helper, passing it our context and the public key to verify signatures with
            string base64EncodedPublicKey = "GOOGLE_PLAY_LICENSE_KEY";
            // The helper is bound to the activity current at construction.
            _helper = new IabHelper(Game.Activity, base64EncodedPublicKey);
        }

        /// <summary>
        /// Called when game is closing to clean up listeners.
        /// </summary>
        public void OnDestroy()
        {
            // Once _helper is null, later queries and purchases throw inside their try blocks and
            // complete with Error.
            _helper.Dispose();
            _helper = null;
        }

        #region Google Play Methods
        /// <summary>
        /// Wraps Google's StartSetup
        /// </summary>
        /// <returns>Whether setup succeeded</returns>
        public ManagedAsyncOperation<bool> StartSetup()
        {
            try
            {
                if (_startSetupAsync != null)
                {
                    _startSetupAsync.SetResult(false, ApolloAsyncStatus.Canceled);
                }

                _startSetupAsync = new ManagedAsyncOperation<bool>(_store.SynchronizationContext);

                if (!_fDidSetup)
                {
                    _helper.StartSetup(this);
                }
                else
                {
                    _startSetupAsync.SetResult(true, ApolloAsyncStatus.Completed);
                }
            }
            catch
            {
                // On an exception a fresh, already failed operation is returned, so callers never
                // get null.
                _startSetupAsync = new ManagedAsyncOperation<bool>(_store.SynchronizationContext);
                _startSetupAsync.SetResult(false, ApolloAsyncStatus.Error);
            }

            return _startSetupAsync;
        }

        /// <summary>
        /// Wraps Google's QueryInventoryAsync(true, ... )
        /// </summary>
        /// <returns>Whether query inventory succeeded</returns>
        public ManagedAsyncOperation<ListingInformationBase> QueryInventory()
        {
            try
            {
                if (_getInventoryAsync != null)
                {
                    _getInventoryAsync.SetResult(null, ApolloAsyncStatus.Canceled);
                }

                _getInventoryAsync = new ManagedAsyncOperation<ListingInformationBase>(_store.SynchronizationContext);

                // true requests SKU details for _knownSKUs as well. The result arrives in
                // OnQueryInventoryFinished.
                _helper.QueryInventoryAsync(true, _knownSKUs, this);
            }
            catch
            {
                _getInventoryAsync = new ManagedAsyncOperation<ListingInformationBase>(_store.SynchronizationContext);
                _getInventoryAsync.SetResult(null, ApolloAsyncStatus.Error);
            }

            return _getInventoryAsync;
        }

        /// <summary>
        /// Wraps Google's LaunchPurchaseFlow.
        /// </summary>
        /// <param name="sku">Product to purchase</param>
        /// <returns>Purchase receipt for this transaction</returns>
        public ManagedAsyncOperation<string> LaunchPurchaseFlow(string sku)
        {
            try
            {
                if (_launchPurchaseFlowAsync != null)
                {
                    _launchPurchaseFlowAsync.SetResult(null, ApolloAsyncStatus.Canceled);
                }

                _launchPurchaseFlowAsync = new ManagedAsyncOperation<string>(_store.SynchronizationContext);

                _helper.LaunchPurchaseFlow(Game.Activity, sku, LaunchPurchaseFlowRequestCode, this);
            }
            catch
            {
                _launchPurchaseFlowAsync = new ManagedAsyncOperation<string>(_store.SynchronizationContext);
                _launchPurchaseFlowAsync.SetResult(null, ApolloAsyncStatus.Error);
            }

            return _launchPurchaseFlowAsync;
        }

        /// <summary>
        /// Wraps Google's QueryInventoryAsync(false, null, ... )
        /// </summary>
        /// <returns>A listing of all active licenses</returns>
        public ManagedAsyncOperation<LicenseInformationBase> GetPurchases()
        {
            try
            {
                if (_getPurchasesAsync != null)
                {
                    _getPurchasesAsync.SetResult(null, ApolloAsyncStatus.Canceled);
                }

                _getPurchasesAsync = new ManagedAsyncOperation<LicenseInformationBase>(_store.SynchronizationContext);

                // false fetches purchases without SKU details. It shares the inventory callback
                // with QueryInventory.
                _helper.QueryInventoryAsync(false, null, this);
            }
            catch
            {
                _getPurchasesAsync = new ManagedAsyncOperation<LicenseInformationBase>(_store.SynchronizationContext);
                _getPurchasesAsync.SetResult(null, ApolloAsyncStatus.Error);
            }

            return _getPurchasesAsync;
        }

        /// <summary>
        /// Consumes a purchase (asynchronous)
        /// </summary>
        /// <param name="purchase">Purchase receipt to consume</param>
        public void ConsumePurchase(Purchase purchase)
        {
            try
            {
                _helper.ConsumeAsync(purchase, this);
            }
            catch
            {
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Called by Google when setup has finished; completes the pending setup operation.
        /// </summary>
        public void OnIabSetupFinished(IabResult result)
        {
            // A callback with no pending operation is ignored. The field is cleared afterwards in
            // every case.
            if (_startSetupAsync != null)
            {
                if (result.IsSuccess)
                {
                    _fDidSetup = true;
                    _startSetupAsync.SetResult(true, ApolloAsyncStatus.Completed);
                }
                else
                {
                    _startSetupAsync.SetResult(false, ApolloAsyncStatus.Error);
                }
            }

            _startSetupAsync = null;
        }

        /// <summary>
        /// Called by Google when an inventory query has finished; completes the pending listing or license operation.
        /// </summary>
        public void OnQueryInventoryFinished(IabResult result, Inventory inventory)
        {
            try
            {
                // Both queries share this callback, and the listing operation is checked first. If
                // both are pending, the first result completes the listing and the next completes
                // the licenses.
                if (_getInventoryAsync != null)
                {
                    // Query listing
                    if (result.IsSuccess)
                    {
                        _getInventoryAsync.SetResult(new GooglePlayListingInformation(inventory, _knownSKUs), ApolloAsyncStatus.Completed);
                    }
                    else
                    {
                        _getInventoryAsync.SetResult(null, ApolloAsyncStatus.Error);
                    }

                    _getInventoryAsync = null;
                }
                else if (_getPurchasesAsync != null)
                {
                    // Query licenses
                    if (result.IsSuccess)
                    {
                        _getPurchasesAsync.SetResult(new GooglePlayLicenseInformation(inventory, _knownSKUs), ApolloAsyncStatus.Completed);
                    }
                    else
                    {
                        _getPurchasesAsync.SetResult(null, ApolloAsyncStatus.Error);
                    }

                    _getPurchasesAsync = null;
                }
            }
            catch
            {
                _getPurchasesAsync = null;
            }
        }

        /// <summary>
        /// Used after starting activity to finish the transaction
        /// </summary>
        /// <param name="requestCode">Code global to the app</param>
        /// <param name="responseCode">Returned by store depicting error (success = OK)</param>
        /// <param name="intent">Return intent from store</param>
        public void HandleActivityResult(int requestCode, int responseCode, Intent intent)
        {
            try
            {
                // Every activity result goes to the helper. Exceptions are dropped so the
                // activity's result handling keeps going.
                _helper.HandleActivityResult(requestCode, responseCode, intent);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called by Google when a purchase flow has finished; completes the pending purchase operation.
        /// </summary>
        public void OnIabPurchaseFinished(IabResult result, Purchase purchase)
        {
            if (_launchPurchaseFlowAsync != null)
            {
                if (result.IsSuccess)
                {
                    // Completes with the fixed string "receipt". The Purchase object is not passed
                    // back to the caller.
                    _launchPurchaseFlowAsync.SetResult("receipt", ApolloAsyncStatus.Completed);
                }
                else
                {
                    _launchPurchaseFlowAsync.SetResult(null, ApolloAsyncStatus.Error);
                }
            }

            _launchPurchaseFlowAsync = null;
        }

        /// <summary>
        /// Called by Google when a purchase has been consumed.
        /// </summary>
        public void OnConsumeFinished(Purchase purchase, IabResult result)
        {
            // Nothing we can do here anyway
            var fSuccess = result.IsSuccess;
        }
        #endregion
    }
}
