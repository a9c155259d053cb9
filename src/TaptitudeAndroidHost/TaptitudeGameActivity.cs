using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Util;
using Taptitude;
using Taptitude.Store;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// The activity Android starts: it hosts the XNA game and the ad views, and passes the
    /// phone's lifecycle and activity results on to the game.
    /// </summary>
    public class TaptitudeGameActivity : AndroidGameActivity
    {
        private TaptitudeXnaGame _game;

        /// <summary>
        /// Gets the layout holding the game's view with the ad views stacked over it
        /// </summary>
        public FrameLayout StackLayout { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _game = new TaptitudeXnaGame();

            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                if (_game.TaptitudeGame != null)
                    _game.TaptitudeGame.OnCurrentUnhandledException((Exception)e.ExceptionObject, "Unhandled exception");
            };

            // On Android the game's surface is its View service; where the game draws in its own
            // window a plain view holds its place in the layout.
            var gameView = _game.Services.GetService(typeof(View)) as View ?? new View(this);

            StackLayout = new FrameLayout(this);
            StackLayout.AddView(gameView);
            SetContentView(StackLayout);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (_game.TaptitudeGame == null)
                return;

            if (requestCode == AndroidAuthManager.AccountPickerRequestCode)
            {
                var authManager = ServiceCache<PlatformServices>.Get(_game.TaptitudeGame).AuthManager as AndroidAuthManager;
                authManager.FinishLogin(resultCode, data);
            }
            else if (requestCode == GooglePlayIabListener.LaunchPurchaseFlowRequestCode)
            {
                var store = GetStore();
                if (store != null)
                    store.HandleActivityResult(requestCode, (int)resultCode, data);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (_game.TaptitudeGame != null)
                _game.TaptitudeGame.OnPhoneDeactivated();
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (_game.TaptitudeGame != null)
                _game.TaptitudeGame.OnPhoneActivated();
        }

        protected override void OnDestroy()
        {
            if (_game.TaptitudeGame != null)
            {
                _game.TaptitudeGame.OnPhoneClosing();

                var store = GetStore();
                if (store != null)
                    store.OnDestroy();
            }

            base.OnDestroy();
        }

        private GooglePlayStore GetStore()
        {
            var storeService = ServiceCache<StoreService>.Get(_game.TaptitudeGame);
            return storeService != null ? storeService.Store as GooglePlayStore : null;
        }
    }
}
