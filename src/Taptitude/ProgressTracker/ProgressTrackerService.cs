/*
 * Registers itself as a game service and passes events on to every listener added. Catalyze
 * forwards catalyst IDs and points straight through in order, and Update reports accumulated time
 * to all listeners about once per second.
 */
using System.Collections.Generic;
using MiveNix.Core;
using MiveNix.Util;

namespace Taptitude.ProgressTracker
{
    public class ProgressTrackerService : GameEngineComponent
    {
        public ProgressTrackerService(TaptitudeGame game)
            : base(game)
        {
            TaptitudeGame = game;
            Game.Services.AddService(typeof(ProgressTrackerService), this);
        }

        public TaptitudeGame TaptitudeGame { get; private set; }
        List<IProgressTrackerListener> _listeners = new List<IProgressTrackerListener>();
        float _elapsedSeconds = 0;

        public void AddProgressListener(IProgressTrackerListener listener)
        {
            _listeners.Add(listener);
        }

        public void Catalyze(string catalystID, int catalystPoints)
        {
            foreach (IProgressTrackerListener listener in _listeners)
            {
                listener.Catalyze(catalystID, catalystPoints);
            }
        }

        public override void Update(MiveNix.Core.GameEngineTime time)
        {
            _elapsedSeconds += (float)time.ElapsedGameTime.TotalSeconds;
            // Time is reported only after a full second builds up. Whole seconds are then
            // subtracted and the fraction is kept, so a total of 1.3 is reported as 1.3 and 0.3
            // carries into the next count.
            if (_elapsedSeconds >= 1.0f)
            {
                for (int i = 0; i < _listeners.Count; i++)
                {
                    IProgressTrackerListener listener = _listeners[i];
                    listener.UpdateProgress(_elapsedSeconds);
                }
                _elapsedSeconds -= (int)_elapsedSeconds;
            }
        }
    }
}
