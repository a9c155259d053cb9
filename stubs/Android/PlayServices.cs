// Stand-in for Google Play services (GooglePlayServicesUtil, ConnectionResult, AccountPicker) as
// the host uses them. The phone has Google Play services: the check answers Success, and the account
// picker, started for a result, picks the phone's one account of an allowed type.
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
            return ConnectionResult.Success;
        }

        /// <summary>The dialog that tells the user what is wrong with Google Play services.</summary>
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
        {
            return new Dialog();
        }
    }

    public static class AccountPicker
    {
        const string ActionChooseAccount = "com.google.android.gms.common.account.CHOOSE_ACCOUNT";
        const string ExtraAllowableAccountTypes = "allowableAccountTypes";

        public static Intent NewChooseAccountIntent(Account selectedAccount, IList<Account> allowableAccounts, string[] allowableAccountTypes,
            bool alwaysPromptForAccount, string descriptionOverrideText, string addAccountAuthTokenType,
            string[] addAccountRequiredFeatures, Bundle addAccountOptions)
        {
            return new Intent(ActionChooseAccount).PutExtra(ExtraAllowableAccountTypes, allowableAccountTypes);
        }

        /// <summary>
        /// The picker's answer to an intent started for a result: the name of the phone's first
        /// account of an allowed type under KeyAccountName; null if the intent is not the picker's.
        /// </summary>
        internal static Intent Pick(Context context, Intent intent)
        {
            if (intent.Action != ActionChooseAccount)
                return null;
            Account account = AccountManager.Get(context).GetAccountsByType(intent.GetStringArrayExtra(ExtraAllowableAccountTypes)[0])[0];
            return new Intent().PutExtra(AccountManager.KeyAccountName, account.Name);
        }
    }
}
