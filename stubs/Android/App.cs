// Stand-in for Mono.Android's Android.App, Android.Content, Android.OS and Android.Accounts types the
// host and the SDK bindings use. No Android runs here: there is no other activity to answer
// StartActivityForResult, and the device holds no accounts.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent() { }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            string value;
            return extras.TryGetValue(name, out value) ? value : null;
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

        /// <summary>No other activity exists here to start, so none answers.</summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) { }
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

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The API level the stand-in device reports.</summary>
            public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.JellyBean; } }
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

        /// <summary>The accounts of one type; this device holds none.</summary>
        public Account[] GetAccountsByType(string type)
        {
            return new Account[0];
        }
    }
}
