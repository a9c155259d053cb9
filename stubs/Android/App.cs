// Stand-in for Mono.Android's Android.App, Android.Content, Android.Net, Android.OS, Android.Provider and Android.Accounts
// types the host and the SDK bindings use. No Android runs here: of the other activities only Google
// Play services' account picker answers StartActivityForResult, and the device holds one Google account.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The package the app is installed as: here its namespace in lower case.</summary>
        public string PackageName { get { return GetType().Namespace.ToLowerInvariant(); } }

        public ContentResolver ContentResolver { get { return new ContentResolver(); } }

        /// <summary>No other activity (browser, store, mail) exists here to start.</summary>
        public virtual void StartActivity(Intent intent) { }
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Intent value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            object value;
            return extras.TryGetValue(name, out value) ? value as string : null;
        }

        public string[] GetStringArrayExtra(string name)
        {
            object value;
            return extras.TryGetValue(name, out value) ? value as string[] : null;
        }

        /// <summary>An intent that lets the user pick the activity that handles target.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return uriString;
        }
    }
}

namespace Android.Provider
{
    using Android.Content;

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>Only AndroidId is known: 16 hex digits, stable for this machine and user.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0,
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    /// <summary>An activity: the launcher creates it and drives its lifecycle.</summary>
    public class Activity : Context
    {
        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The view set by SetContentView.</summary>
        public View ContentView { get; private set; }

        public virtual void SetContentView(View view)
        {
            ContentView = view;
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        // Android hands a started activity's result to the UI thread's loop, after the caller has
        // returned; here MonoGame's queue of UI-thread work (internal; its loop runs it each frame).
        static readonly MethodInfo OnUIThread = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("OnUIThread", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(Action) }, null);

        /// <summary>
        /// Only the account picker exists here to start: it picks at once and its result comes
        /// through OnActivityResult on the next turn of the loop. No other activity answers.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            Intent picked = Com.Google.Android.Gms.Common.AccountPicker.Pick(this, intent);
            if (picked != null)
                OnUIThread.Invoke(null, new object[] { (Action)(() => OnActivityResult(requestCode, Result.Ok, picked)) });
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public bool IsShowing { get; private set; }

        public virtual void Show()
        {
            IsShowing = true;
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        public Bundle() { }
    }

    /// <summary>android.os.IInterface: base of AIDL service interfaces.</summary>
    public interface IInterface : IJavaObject
    {
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        protected Handler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class AsyncTask : Java.Lang.Object
    {
        protected AsyncTask(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] native_parms);
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        Donut = 4,
        Eclair = 5,
        Froyo = 8,
        Gingerbread = 9,
        Honeycomb = 11,
        IceCreamSandwich = 14,
        JellyBean = 16,
    }

    /// <summary>The stand-in device: this machine, with the API level below.</summary>
    public static class Build
    {
        public static string Manufacturer { get { return "unknown"; } }
        public static string Model { get { return Environment.MachineName; } }
        public static string Hardware { get { return System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant(); } }

        public static class VERSION
        {
            /// <summary>The API level the stand-in device reports.</summary>
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.JellyBean; } }

            public static string Release { get { return "4.1"; } }
        }
    }
}

namespace Android.Accounts
{
    using Android.Content;

    public class Account : Java.Lang.Object
    {
        public Account(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public string Type { get; private set; }
    }

    public class AccountManager : Java.Lang.Object
    {
        public const string KeyAccountName = "authAccount";

        public static AccountManager Get(Context context)
        {
            return new AccountManager();
        }

        /// <summary>The device's one account: a Google account under a made-up name.</summary>
        static readonly Account GoogleAccount = new Account("player@example.com", "com.google");

        /// <summary>The accounts of one type: the Google account, or none.</summary>
        public Account[] GetAccountsByType(string type)
        {
            return type == GoogleAccount.Type ? new[] { GoogleAccount } : new Account[0];
        }
    }
}
