// Stand-in for Google Play services (GooglePlayServicesUtil, ConnectionResult, AccountPicker) as
// the host uses them. Google Play services are not installed here: the check answers ServiceMissing.
using System.Collections.Generic;
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.OS;

namespace Com.Google.Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
    }

    public static class GooglePlayServicesUtil
    {
        public static int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.ServiceMissing;
        }

        /// <summary>The dialog that tells the user what is wrong with Google Play services.</summary>
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
        {
            return new Dialog();
        }
    }

    public static class AccountPicker
    {
        public static Intent NewChooseAccountIntent(Account selectedAccount, IList<Account> allowableAccounts, string[] allowableAccountTypes,
            bool alwaysPromptForAccount, string descriptionOverrideText, string addAccountAuthTokenType,
            string[] addAccountRequiredFeatures, Bundle addAccountOptions)
        {
            return new Intent();
        }
    }
}
