/*
 * Supplies the engine's platform services on Android. The constructor builds the auth, task,
 * accelerometer and ad managers, then fills the shared device parameters from the secure settings'
 * id and the Build properties; the overriding getters hand these objects out. The player key is
 * decided at each call from the sign-in state. Async work runs on its own background thread, and
 * sharing goes through a chooser intent started on the game's activity.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Android.Content;
using Android.OS;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Input.Accelerometer;
using MiveNix.Storage;
using MiveNix.Util;
using Taptitude;

namespace TaptitudeAndroidHost
{
    /// <summary>
    /// The engine's platform services on Android: Google Play store and accounts, ads, intents,
    /// the accelerometer and isolated storage.
    /// </summary>
    public class AndroidPlatformServices : PlatformServices
    {
        private readonly AndroidAuthManager _authManager;
        private readonly AndroidAdManager _adManager;
        private readonly AndroidTaskManager _taskManager;
        private readonly AndroidAccelerometerDevice _accelerometer;

        /// <summary>
        /// Creates a new <see cref="AndroidPlatformServices"/>
        /// </summary>
        public AndroidPlatformServices(TaptitudeGame game)
        {
            _authManager = new AndroidAuthManager(game);
            _taskManager = new AndroidTaskManager();
            _accelerometer = new AndroidAccelerometerDevice();
            // The ad manager receives this instance while the constructor is still running, before
            // the device parameters below are filled in.
            _adManager = new AndroidAdManager(this, game);

            // This reads Game.Activity, so the activity must already be set when this constructor
            // runs. The ANID fallback and GetSupportText read this entry later.
            _parameters["DeviceUniqueId"] = Android.Provider.Settings.Secure.GetString(Game.Activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            _parameters["DeviceManufacturer"] = Build.Manufacturer;
            _parameters["DeviceName"] = Build.Model;
            _parameters["DeviceHardwareVersion"] = Build.Hardware;
            _parameters["OSVersion"] = Build.VERSION.Release;
        }

        public override bool IsFeatureEnabled(PlatformFeatures feature)
        {
            // Purchases go through Google Play
            if (feature == PlatformFeatures.Store)
                return true;

            // Every other feature gets the base class's answer.
            return base.IsFeatureEnabled(feature);
        }

        /// <summary>
        /// The player's key (ANID) is taken from the signed-in Google account, and is the device id otherwise
        /// </summary>
        public override bool TryGetUserParameter(string key, out object value)
        {
            if (key == "ANID")
            {
                // Sign-in is checked on every call, so signing in or out changes the key returned
                // from then on.
                value = _authManager.IsSignedIn ? GetAccountKey(_authManager.AccountName) : _parameters["DeviceUniqueId"];
                return true;
            }

            return base.TryGetUserParameter(key, out value);
        }

        private static string GetAccountKey(string accountName)
        {
            // The key is the SHA-256 of the UTF-8 account name as 64 lowercase hex digits. The
            // same name always gives the same key, and the name itself is never returned.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(accountName));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public override Settings.RuntimePlatform Platform
        {
            get { return Settings.RuntimePlatform.ANDROID; }
        }

        /// <summary>
        /// Gets a fresh store over the app's isolated storage; the storage manager closes it after each batch
        /// </summary>
        public override IUnifiedStorage UnifiedStorage
        {
            // Each read makes a separate object, and each holds its own handle on the store until
            // closed.
            get { return new AndroidUnifiedStorage(); }
        }

        public override IAccelerometerDevice AccelerometerDevice
        {
            get { return _accelerometer; }
        }

        public override ITaskManager TaskManager
        {
            get { return _taskManager; }
        }

        public override AdManager AdManager
        {
            get { return _adManager; }
        }

        public override AuthManager AuthManager
        {
            get { return _authManager; }
        }

        public override void StartAsyncOperation(Action operation)
        {
            // A new thread is started per call. Marking it background means it does not keep the
            // process running when the app shuts down.
            var thread = new Thread(() => operation());
            thread.IsBackground = true;
            thread.Start();
        }

        public override CultureInfo ThreadCulture
        {
            // This affects only the calling thread; a thread started by StartAsyncOperation does
            // not pick up a culture set here.
            get { return Thread.CurrentThread.CurrentCulture; }
            set { Thread.CurrentThread.CurrentCulture = value; }
        }

        public override CultureInfo ThreadUICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set { Thread.CurrentThread.CurrentUICulture = value; }
        }

        /// <summary>
        /// Gets the type the store launcher creates by name
        /// </summary>
        public override string StoreWrapperClass
        {
            // The name is assembly-qualified, so a lookup by name resolves the type from whichever
            // assembly defines it.
            get { return typeof(GooglePlayStore).AssemblyQualifiedName; }
        }

        public override void ShareLink(string message, string title, Uri link)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, title);
            // The link follows the message after one space; for example, message "Try this" gives
            // "Try this " followed by the link's text.
            intent.PutExtra(Intent.ExtraText, message + " " + link);

            // The chooser lets the user pick which app shares the text, with the title as its
            // heading.
            Game.Activity.StartActivity(Intent.CreateChooser(intent, title));
        }

        public override string GetSupportText(GameEngine game)
        {
            var taptitudeGame = game as TaptitudeGame;

            // The version is left blank when the engine game is not a TaptitudeGame. The leading
            // blank lines and dashes set this block apart from whatever text comes before it.
            return "\n\n--\n" +
                   "Version: " + (taptitudeGame != null ? taptitudeGame.LevelManager.GameReleaseDescriptor.Version : string.Empty) + "\n" +
                   "Device: " + Build.Manufacturer + " " + Build.Model + "\n" +
                   "Android: " + Build.VERSION.Release + "\n" +
                   "Id: " + _parameters["DeviceUniqueId"] + "\n";
        }
    }
}
