// Plays Android's part on the desktop and no more: points HTTP at the game-server stand-ins, creates
// TaptitudeGameActivity and calls its lifecycle methods (protected, as on Android) around the game's
// window, which runs until it is closed.
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using TaptitudeAndroidHost;

static class Program
{
    const BindingFlags NonPublic = BindingFlags.Instance | BindingFlags.NonPublic;

    static void Main()
    {
        var port = FreeLoopbackPort();
        GameServers.TalreRiaServer.Start(port);
        GameServers.ServiceBusServer.Start(port);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);

        var activity = new TaptitudeGameActivity();
        Call(activity, "OnCreate", new Bundle());
        Call(activity, "OnResume");

        var game = (TaptitudeXnaGame)typeof(TaptitudeGameActivity).GetField("_game", NonPublic).GetValue(activity);

        // The phone's touch screen: the mouse touches the window.
        game.Components.Add(new MouseTouch(game));

        game.Run();

        Call(activity, "OnPause");
        Call(activity, "OnDestroy");
    }

    class MouseTouch : GameComponent
    {
        public MouseTouch(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            TouchScreen.FollowMouse();
        }
    }

    static void Call(TaptitudeGameActivity activity, string name, params object[] args)
    {
        typeof(TaptitudeGameActivity).GetMethod(name, NonPublic)
            .Invoke(activity, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    static int FreeLoopbackPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
