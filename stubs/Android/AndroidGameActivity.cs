// Stand-in for the Android flavour of MonoGame: AndroidGameActivity (the activity that hosts the
// game) and the static Game.Activity it sets, added to DesktopGL's Game by a C# 14 extension.
using Android.App;
using Android.OS;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Game.Activity = this;
        }
    }

    public static class AndroidGameExtensions
    {
        static Activity activity;

        extension(Game)
        {
            /// <summary>The activity hosting the game, set by AndroidGameActivity.OnCreate.</summary>
            public static Activity Activity
            {
                get { return activity; }
                set { activity = value; }
            }
        }
    }
}
