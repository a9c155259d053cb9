/*
 * Defines platform identifiers and thread affinity values.
 */
namespace MiveNix.Util
{
    public class Settings
    {
        public enum RuntimePlatform {
            WINDOWS, WINDOWS_PHONE, ANDROID, IOS
        }

        public enum ThreadAffinity
        {
            // Reserved case
            RESERVED_1 = 0,
            Game = 1,
            // Reserved case
            RESERVED_2 = 2,
            // Available case
            AVAILABLE_1 = 3,
            /// <summary>
            /// Network evaluates to 1 + 3 = 4, and Storage evaluates to Game + Network = 1 + 4 = 5.
            /// </summary>
            Network = Game + AVAILABLE_1,
            Storage = Game + Network,
        }
    }
}
