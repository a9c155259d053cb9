// Stand-in for XNA's marketplace Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame
// DesktopGL lacks. There is no marketplace here: the game is always in trial (unpaid) mode, and only
// a test's own call to SimulateTrialMode may change that.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool _isTrialMode = true;

        public static bool IsTrialMode
        {
            get { return _isTrialMode; }
        }

        public static bool SimulateTrialMode
        {
            get { return _isTrialMode; }
            set { _isTrialMode = value; }
        }

        /// <summary>No marketplace to open; the trial stays as it is.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
