/*
 * Holds the registered clocks and advances each of them by the frame's elapsed seconds. Update
 * takes the list from Open and calls Close after the loop, so those two calls stay paired.
 * UpdateClock indexes the collection directly and advances one clock.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MiveNix.Core;
using MiveNix.Util;

namespace MiveNix.Animation
{
    public class ClockManager
    {
        public ClockManager(GameEngine game)
        {
            GameEngine = game;
        }

        public void Update(GameEngineTime time)
        {
            // An empty collection skips the Open and Close pair entirely.
            if (_clocks.Count > 0)
            {
                double elapsedGameTime = time.ElapsedGameTime.TotalSeconds;
                ReadOnlyCollection<Clock> allClocks = _clocks.Open();

                // The count is read once from the opened list, not from the live collection.
                for (int i = 0, c = allClocks.Count; i < c; i++)
                {
                    allClocks[i].Update(elapsedGameTime);
                }

                _clocks.Close();
            }
        }

        public void UpdateClock(int i, GameEngineTime time)
        {
            // An index at or past the end is silently ignored; only the upper bound is checked.
            if (_clocks.Count > i)
            {
                double elapsedGameTime = time.ElapsedGameTime.TotalSeconds;
                _clocks[i].Update(elapsedGameTime);
            }
        }

        public IList<Clock> Clocks
        {
            get { return _clocks; }
        }
        
        private CopyOnWriteCollection<Clock> _clocks = new CopyOnWriteCollection<Clock>();

        public GameEngine GameEngine { get; private set; }
    }
}
