using System;
using System.Collections.Generic;
using Android.Accounts;
using Android.App;
using Android.Content;
using Com.Google.Android.Gms.Common;
using Microsoft.Xna.Framework;
using Taptitude;
using MiveNix.Core;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// This is an implementation of abstract AuthManager.  Uses Google login.
    /// </summary>
    public class AndroidAuthManager : AuthManager
    {
        /// <summary>
        /// The activity routes results back by these request codes. They must differ from the
        /// purchase flow's 7777.
        /// </summary>
        public const int AccountPickerRequestCode = 6969;
        public const int AccountErrorDialogCode = 8888;
        private const string AccountProviderType = "com.google";

        /// <summary>
        /// A null or empty name means signed out. This field alone drives IsSignedIn, CanSignOut
        /// and AccountName.
        /// </summary>
        private string _accountName;
        private TaptitudeGame _game;

        /// <summary>
        /// Held between Login and FinishLogin. It is invoked once and then cleared.
        /// </summary>
        private Action _pendingCallback;

        /// <summary>
        /// Creates a new <see cref="AndroidAuthManager"/>
        /// </summary>
        public AndroidAuthManager(TaptitudeGame game)
        {
            _game = game;
        }

        /// <summary>
        /// Authenticates player without rendering UI but sets reasonable default if none.
        /// </summary>
        /// <param name="desiredName">Preferred name if multiple logins</param>
        public override void TryAutoSignIn(string desiredName)
        {
            // Attempt to find an account that matches the desired name
            try
            {
                AccountManager am = AccountManager.Get(Game.Activity);
                Account[] accounts = am.GetAccountsByType(AccountProviderType);

                // With one account, sign in when no name is wanted or the name matches exactly. An
                // empty desired name matches only an empty account name.
                if (accounts.Length == 1)
                {
                    Account a1 = accounts[0];

                    // Exactly one account.  Log in if we info is correct
                    if (desiredName == null || a1.Name == desiredName)
                    {
                        _accountName = a1.Name;
                        _game.OnAuthenticationChanged();
                    }
                }
                else if (accounts.Length > 0)
                {
                    // With several accounts, only an exact, non-empty name signs in. With none, or
                    // no match, the current state is left unchanged.
                    if (desiredName != null && desiredName != string.Empty)
                    {
                        foreach (Account a in accounts)
                        {
                            if (a.Name == desiredName)
                            {
                                _accountName = a.Name;
                                _game.OnAuthenticationChanged();
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows UI with a list of accounts.  This will automatically log if there is only one account.
        /// </summary>
        /// <param name="callback">Callback when command completes</param>
        public override void Login(Action callback)
        {
            // Get the list of Google accounts...
            try
            {
                var g = Game.Activity;
                int status = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(g);
                // The picker is shown only when Play services report Success.
                if (status == ConnectionResult.Success)
                {
                    try
                    {
                        AccountManager am = AccountManager.Get(Game.Activity);
                        Account[] accounts = am.GetAccountsByType(AccountProviderType);
                        // Only Google accounts are offered. The false argument lets the picker
                        // choose on its own when the choice is clear instead of always prompting.
                        var chooserIntent = AccountPicker.NewChooseAccountIntent(null, (IList<Account>)accounts, new[] { AccountProviderType }, false, null, null, null, null);
                        g.StartActivityForResult(chooserIntent, AccountPickerRequestCode);

                        // This is asynchornous, so save off the callback to invoke later...
                        _pendingCallback = callback;
                    }
                    catch (Exception)
                    {
                        // If the picker cannot start, the callback runs at once and nothing stays
                        // pending.
                        callback();
                        _pendingCallback = null;
                    }

                }
                else if (status == ConnectionResult.ServiceVersionUpdateRequired || status == ConnectionResult.ServiceMissing
                         || status == ConnectionResult.ServiceDisabled)
                {
                    // Proper handling, show a dialog box
                    try
                    {
                        // These statuses get the Play services error dialog. The callback runs
                        // immediately either way, without waiting for the dialog.
                        Dialog errorDialog = GooglePlayServicesUtil.GetErrorDialog(status, g, AccountErrorDialogCode);
                        errorDialog.Show();
                    }
                    catch
                    {
                    }
                    callback();
                }
            }
            catch
            {
                callback();
            }
        }

        /// <summary>
        /// This should occur after <see cref="TaptitudeGameActivity"/> receives notification that picking a Google account is complete.
        /// </summary>
        /// <param name="resultCode">Result code returned from picking an account</param>
        /// <param name="data">Data that should contain the chosen account</param>
        public void FinishLogin(Result resultCode, Intent data)
        {
            // Only Result.Ok changes the account. A cancel keeps whatever account was signed in
            // before.
            try
            {
                // User completed selection of account
                if (resultCode == Result.Ok)
                {
                    _accountName = data.GetStringExtra(AccountManager.KeyAccountName);
                    _game.OnAuthenticationChanged();
                }
            }
            catch
            {
            }

            // The pending callback runs whether or not an account was chosen, even if reading the
            // intent threw.
            if (_pendingCallback != null)
            {
                _pendingCallback();
                _pendingCallback = null;
            }
        }

        /// <summary>
        /// Logs the player out
        /// </summary>
        public override void Logout(Action callback)
        {
            // The change is raised even when already signed out. The callback runs synchronously.
            _accountName = null;

            _game.OnAuthenticationChanged();
            callback();
        }

        /// <summary>
        /// Gets whether the player is signed in
        /// </summary>
        public override bool IsSignedIn
        {
            get { return _accountName != null && _accountName != string.Empty; }
        }

        /// <summary>
        /// Gets whether the player is able to sign out
        /// </summary>
        public override bool CanSignOut
        {
            get { return IsSignedIn; }
        }

        /// <summary>
        /// Gets the current account name
        /// </summary>
        public override string AccountName
        {
            get { return _accountName; }
        }
    }
}
