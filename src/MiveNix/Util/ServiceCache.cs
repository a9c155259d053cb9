/*
 * Caches one service instance per type T, looked up first in the game's Services and then in
 * PostServices. The lookup is repeated when a different game is passed or the cached value is
 * null, so a missing service is searched for again on every call.
 */
using MiveNix.Core;

namespace MiveNix.Util {
    public static class ServiceCache<T> where T : class {
        static GameEngine _game;
        static T _cachedService;

        public static T Get(GameEngine game) {
            if (_cachedService == null || _game != game) {
                _cachedService = (T)game.Services.GetService (typeof(T));
                if (_cachedService == null) {
                    // try postServices
                    _cachedService = (T)game.PostServices.GetService (typeof(T));
                }
                _game = game;
            }
            return _cachedService;
        }
    }
}
