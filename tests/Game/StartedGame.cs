using System;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Layout;
using MiveNix.Screens;
using TalreRia;
using Taptitude;
using Taptitude.Screens;
using TaptitudeAndroidHost;
using Xunit;

// One game window at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Game
{
    /// <summary>
    /// The game as the launcher starts it: the game-server stand-ins on loopback with http_proxy
    /// pointing at them, then TaptitudeGameActivity created and its lifecycle called. Frames are
    /// stepped by hand at 30 a second of game time, through the XNA game's own Update and Draw.
    /// </summary>
    public class StartedGame : IDisposable
    {
        private const BindingFlags NonPublic = BindingFlags.Instance | BindingFlags.NonPublic;
        private static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 30);
        private TimeSpan _total;

        public StartedGame()
        {
            // A phone that never ran the game: no saved data.
            IsolatedStorageFile.GetUserStoreForApplication().Remove();

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            GameServers.TalreRiaServer.Start(port);
            GameServers.ServiceBusServer.Start(port);
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);

            Activity = new TaptitudeGameActivity();
            Call("OnCreate", new Bundle());
            Call("OnResume");
            Xna = (TaptitudeXnaGame)typeof(TaptitudeGameActivity).GetField("_game", NonPublic).GetValue(Activity);
            Xna.RunOneFrame();
        }

        public TaptitudeGameActivity Activity { get; private set; }
        public TaptitudeXnaGame Xna { get; private set; }
        public TaptitudeGame Game { get { return Xna.TaptitudeGame; } }
        /// <summary>The game time stepped so far.</summary>
        public TimeSpan GameTime { get { return _total; } }
        public Screen Current { get { return Game.ScreenManager.CurrentScreen; } }

        public void Call(string lifecycleMethod, params object[] args)
        {
            typeof(TaptitudeGameActivity).GetMethod(lifecycleMethod, NonPublic)
                .Invoke(Activity, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>Runs frames of game time; every frame is drawn too.</summary>
        public void Run(double seconds)
        {
            for (double t = 0; t < seconds; t += Frame.TotalSeconds)
                Step();
        }

        // MonoGame's platform loop runs the work other threads hand to the UI thread (textures made
        // while a level loads); stepping by hand has to do the same.
        private static readonly MethodInfo RunUIThreadWork = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>
        /// One frame. Without drawing, for a level that runs several minutes of game time: drawing
        /// every frame would take most of the test's time.
        /// </summary>
        public void Step(bool draw = true)
        {
            RunUIThreadWork.Invoke(null, null);
            _total += Frame;
            var time = new GameTime(_total, Frame);
            Invoke("Update", time);
            if (draw)
                Invoke("Draw", time);
        }

        /// <summary>The keys MonoGame's keyboard reports held: a key added here is down until removed.</summary>
        public static System.Collections.Generic.List<Microsoft.Xna.Framework.Input.Keys> HeldKeys
        {
            get
            {
                return (System.Collections.Generic.List<Microsoft.Xna.Framework.Input.Keys>)typeof(Microsoft.Xna.Framework.Input.Keyboard)
                    .GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            }
        }

        /// <summary>The phone's Back button: Escape on the engine's keyboard pad for one frame.</summary>
        public void Back()
        {
            HeldKeys.Add(Microsoft.Xna.Framework.Input.Keys.Escape);
            Step();
            HeldKeys.Remove(Microsoft.Xna.Framework.Input.Keys.Escape);
            Step();
        }

        /// <summary>Runs until the condition holds, at most the given seconds of game time.</summary>
        public bool RunUntil(Func<bool> condition, double seconds, bool draw = true)
        {
            for (double t = 0; t < seconds; t += Frame.TotalSeconds)
            {
                if (condition())
                    return true;
                Step(draw);
            }
            return condition();
        }

        /// <summary>Steps frames, giving background threads real time, until the condition holds.</summary>
        public bool RunUntilReal(Func<bool> condition, double realSeconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < realSeconds)
            {
                Step();
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Asserts the level ended, runs its finish transition, goes back to the menu and returns
        /// the level's stored high score (-1 is "no score yet").
        /// </summary>
        public float EndLevel(TaptitudeGameScreen screen)
        {
            Assert.True(screen.IsComplete, screen.LevelDescriptor.ID + " did not end, score " + screen.Score);
            Run(screen.FinishTransitionLength + 1);
            var high = Game.GetHighScore(screen.LevelDescriptor.ID);
            EnsureMainMenu();
            return high;
        }

        /// <summary>Asserts the level ended and its score was kept as the high score, and goes back to the menu.</summary>
        public void Finish(TaptitudeGameScreen screen, string id)
        {
            var high = EndLevel(screen);
            // The best score is the lowest in ascending levels.
            bool ascending = screen.LevelDescriptor.SortDirection == SortDirection.Ascending;
            Assert.True(high >= 0 && (ascending ? high <= screen.Score : high >= screen.Score), id + " high " + high + " score " + screen.Score);
        }

        /// <summary>Taps where the given function says until the level ends or the game time runs out.</summary>
        public void TapUntilComplete(TaptitudeGameScreen screen, Func<Vector2> where, double seconds, double pause = 0.3)
        {
            for (double t = 0; t < seconds && !screen.IsComplete; t += pause + 0.1)
            {
                Tap(where());
                Run(pause);
            }
        }

        /// <summary>A finger pressed, moved through the points and lifted.</summary>
        public void Drag(params Vector2[] points)
        {
            TouchScreen.Touch(0, TouchLocationState.Pressed, points[0]);
            Step();
            for (int i = 1; i < points.Length; i++)
            {
                TouchScreen.Touch(0, TouchLocationState.Moved, points[i]);
                Step();
            }
            TouchScreen.Touch(0, TouchLocationState.Released, points[points.Length - 1]);
            Step();
            Step();
        }

        /// <summary>A field of the object or of its base classes: tests read a game's state to know where to touch.</summary>
        public static T Field<T>(object o, string name)
        {
            for (var type = o.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>A random point of the play area, between the given heights.</summary>
        public static Vector2 Anywhere(Random random, int top = 150, int bottom = 760)
        {
            return new Vector2(random.Next(20, 460), random.Next(top, bottom));
        }

        /// <summary>A position of the 480x800 game (overlay layers) in window coordinates.</summary>
        public Vector2 Window(Vector2 gamePosition)
        {
            return Vector2.Transform(gamePosition, Game.ScreenManager.DrawingContext.ViewportMatrix);
        }

        public void TapAt(Vector2 gamePosition)
        {
            Tap(Window(gamePosition));
        }

        /// <summary>
        /// The phone held at a tilt: the accelerometer's reading handed to the host's device as the
        /// sensor hands it, for gravity (x, y) as the games read it (x right, y up, in g). The
        /// stand-in sensor's own readings (lying flat) are stopped first.
        /// </summary>
        public void Tilt(float x, float y)
        {
            var device = (AndroidAccelerometerDevice)MiveNix.Util.ServiceCache<MiveNix.Input.IInputManager>.Get(Game).Accelerometer;
            Field<Microsoft.Devices.Sensors.Accelerometer>(device, "_accelerometer").Stop();
            var length = Math.Min(1f, new Vector2(x, y).Length());
            var g = new Vector3(new Vector2(x, y) * (length == 0 ? 0 : length / new Vector2(x, y).Length()), 0);
            g.Z = -(float)Math.Sqrt(Math.Max(0, 1 - g.X * g.X - g.Y * g.Y));
            object reading = new Microsoft.Devices.Sensors.AccelerometerReading();
            typeof(Microsoft.Devices.Sensors.AccelerometerReading).GetProperty("Acceleration").SetValue(reading, -g * 9.80665f);
            device.OnCurrentValueChanged(null, new Microsoft.Devices.Sensors.SensorReadingEventArgs<Microsoft.Devices.Sensors.AccelerometerReading> { SensorReading = (Microsoft.Devices.Sensors.AccelerometerReading)reading });
        }

        /// <summary>A finger pressed and lifted at a window position.</summary>
        public void Tap(Vector2 position)
        {
            TouchScreen.Touch(0, TouchLocationState.Pressed, position);
            Step();
            TouchScreen.Touch(0, TouchLocationState.Released, position);
            Step();
            Step();
        }

        /// <summary>
        /// From the title: a tap, the first-start credits when they show, and the main menu.
        /// </summary>
        public void EnsureMainMenu()
        {
            if (Button("Facebook Login") != null)
                return;
            RunUntil(() => Current is TaptitudeTitleScreen && Game.IsFullyLoaded && !Current.IsTransitioning, 20);
            if (Current is TaptitudeTitleScreen)
            {
                Tap(new Vector2(240, 650));
                Run(1);
                if (Button("Continue") != null)
                    TapButton("Continue");
            }
            else
            {
                Current.RequestExit(new ExitRequestEventArgs(ExitRequestType.MainMenu));
            }
            Assert.True(RunUntil(() => Button("Facebook Login") != null, 10), "no main menu: " + Current);
        }

        /// <summary>
        /// Opens a level as the menu does, through its descriptor's factory and the count-down
        /// screen. The level loads on a background thread in real time; one tap leaves the
        /// count-down once it is ready to go, so no tap reaches the level itself (some levels
        /// start or end on a first touch).
        /// </summary>
        public TaptitudeGameScreen OpenLevel(string id)
        {
            EnsureMainMenu();
            var level = Game.LevelManager.AllLevels.Find(l => l.ID == id);
            var screen = level.Create(Game.ScreenManager, level);
            var countDown = new CountDownScreen(Game.ScreenManager, screen);
            Current.RequestExit(new ExitRequestEventArgs(countDown));
            RunUntilReal(() =>
            {
                if (Current == countDown && !countDown.IsTransitioning && Field<bool>(countDown, "_fGameReadyToGo")
                    && Field<bool>(countDown, "_fReadyToGo") && Field<bool>(countDown, "_fCountdownComplete"))
                    Tap(new Vector2(240, 400));
                return Current == screen && !screen.IsTransitioning;
            }, 30);
            Assert.True(Current == screen && !screen.IsComplete, id + " did not open: " + Current);
            return screen;
        }

        /// <summary>A page button of the current screen's ZoomUI, or null.</summary>
        public ButtonBase Button(string text)
        {
            var screen = Current as ZoomUIScreen;
            return screen == null ? null : Find<ButtonBase>(screen.ZoomUI, b => b.Text == text);
        }

        /// <summary>True when a page button of the current screen's ZoomUI shows in the 480-wide window.</summary>
        public bool ButtonOnScreen(string text)
        {
            var button = Button(text);
            return button != null && ScreenPosition(button).X < 480;
        }

        /// <summary>Taps the middle of a page button of the current screen's ZoomUI.</summary>
        public void TapButton(string text)
        {
            var button = Button(text);
            Assert.True(button != null, "no button " + text + " on " + Current);
            Tap(ScreenPosition(button));
        }

        public Vector2 ScreenPosition(Element element)
        {
            var sprite = element.Sprite;
            var center = Vector2.Transform(element.DesiredSize / 2, sprite.GetTransformToRoot());
            return Vector2.Transform(center, Game.ScreenManager.DrawingContext.ViewportMatrix);
        }

        public static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            var found = root as T;
            if (found != null && match(found))
                return found;
            foreach (var child in root.Children)
            {
                found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void Invoke(string name, GameTime time)
        {
            typeof(Microsoft.Xna.Framework.Game).GetMethod(name, NonPublic)
                .Invoke(Xna, BindingFlags.DoNotWrapExceptions, null, new object[] { time }, null);
        }

        /// <summary>
        /// Closes the activity. The window is left to the end of the test process: tearing SDL down
        /// under Xvfb can hang.
        /// </summary>
        public void Dispose()
        {
            Call("OnPause");
            Call("OnDestroy");
        }
    }

    /// <summary>The start on a phone that never ran the game.</summary>
    [CollectionDefinition("start")]
    public class StartCollection : ICollectionFixture<StartedGame> { }

    /// <summary>One started game that the job tests share, from its main menu.</summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<StartedGame> { }
}
